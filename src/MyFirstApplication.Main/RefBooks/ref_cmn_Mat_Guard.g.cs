using System;
using Ragtime.RefObject;

namespace RefBooks
{
    /// <summary>
    /// Обязательная часть справочника, отвечает за регистрацию полей справочника
    /// Товары
    /// </summary>
    public class ref_cmn_Mat_Guard: RefObjectGuard
    {
        public ref_cmn_Mat_Guard() : base("ref_cmn_Mat", "Общее", "Товары", new Guid("B000E293-2C19-479B-8CF7-745227C245A6"))
        {
        }
    }
}
