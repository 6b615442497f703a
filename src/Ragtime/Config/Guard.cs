using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.Config
{
	/// <summary>
	/// Доступ к хранимым настройкам: объект разрешений на каждый тип настроек с действиями
	/// просмотра и изменения. Свои личные настройки пользователь видит и меняет всегда.
	/// </summary>
	public class Guard : Guard<IGuardedConfig>
	{
		const string OBJECT_NAME = "Ragtime.Config";
		public const string ID = "6E0F4B8A-2C71-4D93-A5B6-0C9E3D2F1A47";

		public override Guid Id => new Guid(ID);

		public override IEnumerable<PermissionObject2> GetObjects()
		{
			foreach (var obj in base.GetObjects())
				yield return obj;

			foreach (var item in Cataloque.GetItems<Ragtime.Metadata.Config>().OrderBy(a => a.Ui.Caption))
			{
				yield return new PermissionObject2(OBJECT_NAME, item.FullName)
				{
					Caption = item.Ui.Caption,
					Description = "Настройки: " + item.Ui.Caption,
					Folders = new[] { "Настройки" },
					Actions = new IAction[] { new ViewAction(), new UpdateAction() }
				};
			}
		}

		/// <summary>
		/// Без явного разрешения на тип настроек доступ к общим настройкам закрыт.
		/// </summary>
		protected override bool CalculatePermission(Principal principal, IGuardedConfig entity, IAction action)
		{
			if (entity == null)
				return principal.GetExplicitPermission(new PermissionObject(OBJECT_NAME), action) ?? false;

			if (entity.UserRef != Guid.Empty && principal.User != null && entity.UserRef == principal.User.Ref)
				return true;

			var item = Cataloque.GetItem(entity.TypeId, false) as Ragtime.Metadata.Config;
			var po = new PermissionObject(OBJECT_NAME, item?.FullName ?? entity.TypeId.ToString());
			return principal.GetExplicitPermission(po, action) ?? false;
		}

		public override bool UsesPermissionObject(PermissionObject po, Guid actionId) => po.Name == OBJECT_NAME;

		public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IGuardedConfig entity) => UsesPermissionObject(po, actionId);
	}
}
