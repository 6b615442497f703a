using System;
using System.Collections.Generic;
using System.Linq;
using BizDocs = global::Docs;
using Ragtime;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Metadata;

namespace Docs
{
	/// <summary>Страж документа</summary>
	public class Docs_Guard : Guard<IDocsGuardKeys>
	{
		/// <summary>
		/// RefName, Caption and GuardId are set only by the three-argument constructor; the
		/// IgnoreAll instance leaves them at their defaults, including an empty GuardId.
		/// </summary>
		private readonly String RefName;
		private readonly String Caption;
		private readonly Boolean IgnoreAll;
		private Guid GuardId;

		/// <summary>
		/// This name, paired with RefName as the parameter, identifies the permission object;
		/// GetObjects, UsesPermissionObject and GetDocPermissionObject must agree on both parts or
		/// granted permissions will not match.
		/// </summary>
		private static readonly String DocPermissionObjectName = "Docs_Doc_Guard";

		/// <summary>Создает экземпляр класса Docs_Guard</summary>
		/// <remarks>Используется для создания общего стража, игнорирующего все объекты-формулировки.</remarks>
		public Docs_Guard()
		{
			//Установим признак игнорирования всех
			IgnoreAll = true;
		}

		/// <summary>Создает экземпляр класса Docs_Guard</summary>
		/// <param name="refName">Имя документа</param>
		/// <param name="caption">Заголовок документа</param>
		/// <param name="guardId">Идентификатор стража</param>
		public Docs_Guard(String refName, String caption, Guid guardId)
		{
			//Запоминаем
			this.RefName = refName;
			// Caption is shown as the object caption and also inserted into the description text.
			this.Caption = caption;
			this.GuardId = guardId;
			//Установим признак игнорирования всех
			IgnoreAll = false;
		}

		/// <summary>Получить модель состояний. Используется для получения всех состояний для документов с workflow</summary>
		/// <returns>Модель состояний</returns>
		protected virtual StateModel GetStateModel()
		{
			//Вернем null
			return null;
		}

		/// <summary>Получить все объекты-формулировки</summary>
		/// <returns>Все объекты-формулировки</returns>
		public override IEnumerable<PermissionObject2> GetObjects()
		{
			// An IgnoreAll guard publishes no permission objects, so nothing about it can appear
			// in the permission editor; this only happens with the parameterless constructor,
			// where RefName and Caption stay null.
			if(IgnoreAll)
				yield break;
			//Создадим список действий
			var actions = new List<IAction>(4);
			//Создадим действия
			actions.Add(new CreateAction());
			// Create, view, update, delete and edition actions are always offered; workflow
			// transitions are appended after them only when GetStateModel is overridden to return
			// a model.
			actions.Add(new ViewAction());
			// The list starts with capacity 4 but five fixed actions follow, so it grows at least
			// once.
			actions.Add(new UpdateAction());
			actions.Add(new DeleteAction());
			//Добавим действие работы с редакциями
			actions.Add(new AddRemoveEditionAction());
			//Получим модель состояний
			var stateModel = GetStateModel();
			//Если модель состояний есть
			if(stateModel != null)
				//Переберем видимые переходы
				foreach(var transition in stateModel.Transitions.Where(a => !a.Ui.Hidden && !a.Internal))
					//Добавим новое действие
					actions.Add(Ragtime.Security.Action.For(transition));
			//Вернем результат
			yield return new PermissionObject2(DocPermissionObjectName, RefName)
			{
				Caption = Caption,
				Description = "Разрешения, действующие на документ '" + Caption + "'",
				Folders = new[] { "Документы" },
				Actions = actions.ToArray()
			};
		}

		/// <summary>Проверяет использует ли страж данный объект в данном действии</summary>
		/// <param name="po">Объект-формулировка</param>
		/// <param name="actionId">Действие</param>
		/// <returns></returns>
		public override Boolean UsesPermissionObject(PermissionObject po, Guid actionId)
		{
			//Если игнорируем все
			if(IgnoreAll)
				//Вернем false
				return false;
			//Вернем результат
			return po.Name.Contains(DocPermissionObjectName) && po.Param == this.RefName;
		}

		/// <summary>Проверяет нужно ли кэшировать разрешения для данного объекта</summary>
		/// <param name="po">Объект-формулировка</param>
		/// <param name="actionId">Действие</param>
		/// <param name="entity">Сущность, для которой высчитываются разрешения</param>
		/// <returns></returns>
		public override Boolean ShouldRecalculate(PermissionObject po, Guid actionId, IDocsGuardKeys entity)
		{
			//Вернем результат
			return this.UsesPermissionObject(po, actionId);
		}

		/// <summary>Высчитывает разрешения для субъекта на объект для действия</summary>
		/// <param name="principal">Субъект безопасности</param>
		/// <param name="object">Объект</param>
		/// <param name="action">Действие</param>
		/// <returns></returns>
		protected override Boolean CalculatePermission(Principal principal, IDocsGuardKeys @object, IAction action)
		{
			//Если игнорируем все
			if(IgnoreAll)
				//Вернем false
				return false;
			//Вернем результат
			return principal.GetExplicitPermission(GetDocPermissionObject(), action).GetValueOrDefault();
		}

		/// <summary>Получить разрешения для общего объекта</summary>
		/// <returns>Объект-формулировка</returns>
		private PermissionObject GetDocPermissionObject()
		{
			//Создадим объект-формулировку
			var po = new PermissionObject(DocPermissionObjectName, RefName);
			//Вернем результат
			return po;
		}

		/// <summary>Получить идентификатор объекта-формулировки</summary>
		public override Guid Id
		{
			//Вернем результат
			get { return this.GuardId; }
		}
	}
}
