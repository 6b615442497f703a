using System;
using Ragtime.RefObject;

namespace RefBooks
{
	/// <summary>Страж справочника "Единицы измерения"</summary>
	public class ref_cmn_OKEI_Guard : RefObjectGuard
	{
		/// <summary>Создает экземпляр стража справочника</summary>
		public ref_cmn_OKEI_Guard()
			: base("ref_cmn_OKEI", "Общее", "Единицы измерения", new Guid("4B252298-7320-483F-942C-80A36DDA47D2"))
		{
		}
	}
}
