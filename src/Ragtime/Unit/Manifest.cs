using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
namespace Ragtime.Unit {
	/// <summary>
	/// Описание юнита.
	/// Этот класс используется при сериализации-десериализации в JSON, поэтому нельзя использовать JsonProperty[WithDefaultIgnoring],
	/// достаточно DataMember
	/// </summary>
	[DataContract]
	public class Manifest {

		/// <summary>
		/// Название юнита
		/// </summary>
		[DataMember(Name = "unitName", EmitDefaultValue = false)]
		public string UnitName;

		/// <summary>
		/// Продукт
		/// </summary>
		[DataMember(Name = "product", EmitDefaultValue = false)]
		public string Product;

		/// <summary>
		/// описание юнита
		/// </summary>
		[DataMember(Name = "summary", EmitDefaultValue = false)]
		public string Summary;

		/// <summary>
		/// Версия юнита
		/// </summary>
		[DataMember(Name = "version", EmitDefaultValue = false)]
		public string Version;

		/// <summary>
		/// Используемые модули
		/// </summary>
		[DataMember(Name = "references", EmitDefaultValue = false)]
		public Reference[] References;

		/// <summary>
		/// Зависимости юнита
		/// </summary>
		[DataMember(Name = "dependencies", EmitDefaultValue = false)]
		public Reference[] Dependencies;

		/// <summary>
		/// Алиасы путей
		/// </summary>
		[DataMember(Name = "aliases", EmitDefaultValue = false)]
		public Alias[] Aliases;

		/// <summary>
		/// Файлы, подключаемые первыми
		/// </summary>
		[DataMember(Name = "boot", EmitDefaultValue = false)]
		public BootFile[] Boot;

		/// <summary>
		/// Формы объекта редактирования
		/// </summary>
		[DataMember(Name = "forms", EmitDefaultValue = false)]
		public Form[] Forms;

		/// <summary>
		/// Команды
		/// </summary>
		[DataMember(Name = "commands", EmitDefaultValue = false)]
		public Command[] Commands;

		/// <summary>
		/// виджеты на стартовую страницу
		/// </summary>
		[DataMember(Name = "widgets", EmitDefaultValue = false)]
		public Widget[] Widgets;

		/// <summary>
		/// облако сущностей
		/// </summary>
		[DataMember(Name = "entityClouds", EmitDefaultValue = false)]
		public EntityCloud[] EntityClouds;

		/// <summary>
		/// отчеты
		/// </summary>
		[DataMember(Name = "reports", EmitDefaultValue = false)]
		public Report[] Reports;

		/// <summary>
		/// обработчики отчетов, печатных форм
		/// </summary>
		[DataMember(Name = "reportHandlers", EmitDefaultValue = false)]
		public ReportHandler[] ReportHandlers;

		/// <summary>
		/// Дополнительные файлы
		/// </summary>
		[DataMember(Name = "files", EmitDefaultValue = false)]
		public File[] Files;

		/// <summary>
		/// Файлы преобразования БД
		/// </summary>
		[DataMember(Name = "dbTransitions", EmitDefaultValue = false)]
		public DbTransition[] DbTransitions;

		[DataMember(Name = "metadataObjects", EmitDefaultValue = false)]
		public MetadataObject[] MetadataObjects;

		[DataMember(Name = "resourceRefs", EmitDefaultValue = false)]
		public ResourceRef[] ResourceRefs;

		[DataMember(Name = "debug", EmitDefaultValue = false)]
		public Debug Debug;

		[DataMember(Name = "commits", EmitDefaultValue = false)]
		public Commit[] Commits;

		[DataMember(Name = "whatsNew", EmitDefaultValue = false)]
		public WhatsNewItem[] WhatsNew;

		/// <summary>
		/// модели данных, типы которых нужно обработать для каждого итема
		/// </summary>
		[DataMember(Name = "itemModels", EmitDefaultValue = false)]
		public ClassInfo[] ItemModels;

		[DataMember(Name = "itemFormExtensions", EmitDefaultValue = false)]
		public ClassInfo[] ItemFormExtensions;

		[DataMember(Name = "packScript", EmitDefaultValue = false)]
		public string PackScript;

		[DataMember(Name = "sideEffects", EmitDefaultValue = false)]
		public string[] SideEffects;

		/// <summary>
		/// динамические модули
		/// </summary>
		[DataMember(Name = "dynamics", EmitDefaultValue = false)]
		public string[] Dynamics;

		/// <summary>
		/// файлы содержимого (значения "Content" в .csproj)
		/// </summary>
		[DataMember(Name = "contentFiles", EmitDefaultValue = false)]
		public string[] ContentFiles;

		/// <summary>
		/// классы в сборке, задекорированные тегом
		/// </summary>
		[DataMember(Name = "taggedClasses", EmitDefaultValue = false)]
		public TaggedClass[] TaggedClasses;

		/// <summary>
		/// контракты SettingsManager.SettingItem
		/// </summary>
		[DataMember(Name = "settingsManagers", EmitDefaultValue = false)]
		public SettingsManager[] SettingsManagers;

		/// <summary>
		/// Объединить манифесты, для соединения секций
		/// </summary>
		/// <param name="parts">Манифесты для объединения</param>
		/// <returns>Объединенный манифест</returns>
		public static Manifest Compose(IEnumerable<Manifest> parts) {
			var aliases = new List<Alias>();
			var forms = new List<Form>();
			var commands = new List<Command>();
			var widgets = new List<Widget>();
			var entityCloud = new List<EntityCloud>();
			var reports = new List<Report>();
			var reportHandlers = new List<ReportHandler>();
			var dbTransitions = new List<DbTransition>();
			var metadataObjects = new List<MetadataObject>();
			var resourceRefs = new List<ResourceRef>();
			var itemModels = new List<ClassInfo>();
			var taggedClasses = new List<TaggedClass>();
			var managers = new List<SettingsManager>();
			var itemFormExtensions = new List<ClassInfo>();

			var sideEffects = new List<string>();
			var dynamics = new List<string>();

			foreach (var part in parts) {
				if (part == null) {
					continue;
				}

				AddArrayPart(aliases, part.Aliases);
				AddArrayPart(forms, part.Forms);
				AddArrayPart(commands, part.Commands);
				AddArrayPart(widgets, part.Widgets);
				AddArrayPart(entityCloud, part.EntityClouds);
				AddArrayPart(reports, part.Reports);
				AddArrayPart(reportHandlers, part.ReportHandlers);
				AddArrayPart(dbTransitions, part.DbTransitions);
				AddArrayPart(metadataObjects, part.MetadataObjects);
				AddArrayPart(resourceRefs, part.ResourceRefs);
				AddArrayPart(itemModels, part.ItemModels);
				AddArrayPart(taggedClasses, part.TaggedClasses);
				AddArrayPart(managers, part.SettingsManagers);
				AddArrayPart(itemFormExtensions, part.ItemFormExtensions);
				AddArrayPart(sideEffects, part.SideEffects);
				AddArrayPart(dynamics, part.Dynamics);
			}

			var result = new Manifest {
				Aliases = GetArrayPart(aliases),
				Forms = GetArrayPart(forms),
				Commands = GetArrayPart(commands),
				Widgets = GetArrayPart(widgets),
				EntityClouds = GetArrayPart(entityCloud),
				Reports = GetArrayPart(reports),
				ReportHandlers = GetArrayPart(reportHandlers),
				DbTransitions = GetArrayPart(dbTransitions),
				MetadataObjects = GetArrayPart(metadataObjects),
				ResourceRefs = GetArrayPart(resourceRefs),
				ItemModels = GetArrayPart(itemModels),
				TaggedClasses = GetArrayPart(taggedClasses),
				SettingsManagers = GetArrayPart(managers),
				ItemFormExtensions = GetArrayPart(itemFormExtensions),
				PackScript = parts.Select(a => a?.PackScript).FirstOrDefault(),
				SideEffects = GetArrayPart(sideEffects),
				Dynamics = GetArrayPart(dynamics)
			};

			return result;
		}

		/// <summary>
		/// Прочитать манифест из файла
		/// </summary>
		/// <param name="filePath">Путь к файлу манифеста</param>
		/// <param name="throwException">Признак - выбрасывать исключения</param>
		/// <returns>Манифест</returns>
		public static Manifest FromFile(string filePath, bool throwException = true) {
			if (!throwException && !System.IO.File.Exists(filePath)) {
				return null;
			}
			try {
				var json = System.IO.File.ReadAllText(filePath);
				var manifest = JsonConvert.DeserializeObject<Manifest>(json);
				return manifest;
			} catch {
				if (throwException) throw;
				return null;
			}
		}

		/// <summary>
		/// Проверка модели на ошибки. Выбрасывает исключение ApplicationException 
		/// </summary>
		public void Validate() {
			ValidateAliases();
			ValidateForms();
			ValidateCommands();
			ValidateWidgets();
			ValidateReports();
			ValidateReportHandlers();
			ValidateFiles();
			ValidateDbTransitions();
			ValidateMetadataObjects();
			ValidateResourceRefs();
			ValidateItemModels();
			ValidateItemFormExtensions();
			ValidateTaggedClasses();
			ValidateSettingsManagers();
		}

		private void ValidateAliases() {
			if (Aliases != null) {
				{
					var a = Aliases.FirstOrDefault(b => string.IsNullOrWhiteSpace(b.Name));
					ApplicationError.ThrowIf(a != null, () => "Не указано имя для алиаса. Path:" + a.Path);
				}
				{
					var a = Aliases.FirstOrDefault(c => string.IsNullOrWhiteSpace(c.Path));
					ApplicationError.ThrowIf(a != null, () => "Не указан путь для алиаса. Name:" + a.Name);
				}
				var names = Utils.Join(
					from a in Aliases where !string.IsNullOrWhiteSpace(a.Name)
					group a by new { a.Name, a.Priority } into a
					where a.Count() > 1
					select a.Key.Name, ", "
				);
				ApplicationError.ThrowIf(names != "", () => "Алиасы с неуникальными именами: " + names + ".");
			}
		}

		private void ValidateForms() {
			if (Forms != null) {
				{
					var frm = Forms.FirstOrDefault(a => string.IsNullOrEmpty(a.Path));
					ApplicationError.ThrowIf(frm != null, () => "Не указан путь для формы. ClassName:" + frm.ClassName + "; ModuleName:" + frm.ModuleName);
				}

				var badPath = (
					from a in Forms
					group a by a.Path into g
					where g.Count() > 1
					select g
				).FirstOrDefault();
				ApplicationError.ThrowIf(badPath != null,
					() => string.Format("Неуникальный {0} формы: {1}. Модули: {2}", "Path", badPath.Key, Utils.Join(badPath.Select(a => a.ModuleName), "; ")));

			}
		}

		private void ValidateCommands() {
			if (Commands != null) {
				{
					var cmd = Commands.FirstOrDefault(a => string.IsNullOrEmpty(a.Id));
					ApplicationError.ThrowIf(cmd != null, () => "Не указан Id команды. ModuleName:" + cmd.ModuleName);
				}
				var ids = (
						from a in Commands
						group a by a.Id into g
						where g.Count() > 1
						select g
					).FirstOrDefault();
				ApplicationError.ThrowIf(ids != null,
					() => "Неуникальный Id команды: " + ids.Key + ". Модули: " + Utils.Join(ids.Select(a => a.ModuleName), "; "));
			}
		}

		private void ValidateWidgets() {
			if (Widgets != null) {
				{
					var wgt = Widgets.FirstOrDefault(a => string.IsNullOrEmpty(a.Name));
					ApplicationError.ThrowIf(wgt != null, () => "Не указан Name виджета. ModuleName:" + wgt.ModuleName);
				}
				var names = (
						from a in Widgets
						group a by a.Name into g
						where g.Count() > 1
						select g
					).FirstOrDefault();
				ApplicationError.ThrowIf(names != null,
					() => "Неуникальный Name виджета: " + names.Key + ". Модули: " + Utils.Join(names.Select(a => a.ModuleName), "; "));
			}
		}

		private void ValidateReports() {

		}

		private void ValidateReportHandlers() {

		}

		private void ValidateFiles() {

		}

		private void ValidateDbTransitions() {

		}

		private void ValidateMetadataObjects() {
			if (MetadataObjects != null) {
				var ids = (
						from a in MetadataObjects
						group a by a.Id into g
						where g.Count() > 1
						select g
					).FirstOrDefault();
				ApplicationError.ThrowIf(ids != null, () => string.Format("Неуникальный Id объекта метаданных: {0}", ids.Key));
			}
		}

		private void ValidateResourceRefs() {

		}

		private void ValidateItemModels() {
		}

		private void ValidateItemFormExtensions() {

		}

		private void ValidateTaggedClasses() {

		}

		private void ValidateSettingsManagers() {

		}

		/// <summary>
		/// Получить имена модулей, имеющие сборки в юните.
		/// </summary>
		public IEnumerable<string> GetModuleNames() {
			var result = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			AddItemNames(Forms, a => a.ModuleName, ref result);
			AddItemNames(Commands, a => a.ModuleName, ref result);
			AddItemNames(Widgets, a => a.ModuleName, ref result);
			AddItemNames(ReportHandlers, a => a.ModuleName, ref result);
			AddItemNames(ItemModels, a => a.ModuleName, ref result);
			AddItemNames(TaggedClasses, a => a.ModuleName, ref result);
			AddItemNames(SettingsManagers, a => a.ModuleName, ref result);
			AddItemNames(ItemFormExtensions, a => a.ModuleName, ref result);
			AddItemNames(Dynamics, a => a, ref result);
			return result;
		}

		/// <summary>
		/// Копирует экземпляр, использует MemberwiseClone
		/// </summary>
		/// <returns>Клон</returns>
		public Manifest Clone() => (Manifest)MemberwiseClone();

		private static void AddArrayPart<T>(List<T> to, T[] from) {
			if (from != null && from.Length != 0) to.AddRange(from);
		}

		private static T[] GetArrayPart<T>(List<T> from) => from.Count == 0 ? null : from.ToArray();

		private static void AddItemNames<T>(IEnumerable<T> source, Func<T, string> selector, ref HashSet<string> hashSet) {
			if (source != null) {
				foreach (var item in source) {
					var value = selector(item);
					if (!string.IsNullOrWhiteSpace(value)) {
						hashSet.Add(value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Ссылка на другую сборку
	/// </summary>
	/// <remarks>
	/// Можно не указывать полный путь, имя сборки может просто указывать на dll
	/// </remarks>
	[DebuggerDisplay("{Name} {Version}")]
	[DataContract]
	public class Reference {
		/// <summary>
		/// Имя сборки
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		/// Версия сборки
		/// </summary>
		[DataMember(Name = "version", EmitDefaultValue = false)]
		public string Version;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Reference Clone() => (Reference)MemberwiseClone();
	}

	/// <summary>
	/// Алиас для пути, чтобы не искать в других юнитах
	/// </summary>
	[DataContract]
	public class Alias {
		/// <summary>
		/// Имя
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		/// Путь
		/// </summary>
		[DataMember(Name = "path", EmitDefaultValue = false)]
		public string Path;

		/// <summary>
		/// Приоритет
		/// </summary>
		[DataMember(Name = "priority", EmitDefaultValue = false)]
		public int Priority;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Alias Clone() => (Alias)MemberwiseClone();
	}

	/// <summary>
	/// Файл юнита с указанием порядка подключения
	/// </summary>
	[DataContract]
	public class BootFile {
		/// <summary>
		/// Имя файла
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		/// Порядок подключения
		/// </summary>
		[DataMember(Name = "order", EmitDefaultValue = false)]
		public int Order = int.MaxValue;

		/// <summary>
		/// Type
		/// </summary>
		[DataMember(Name = "type", EmitDefaultValue = false)]
		public string Type = "Script";

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public BootFile Clone() => (BootFile)MemberwiseClone();
	}

	/// <summary>
	/// Описание модели
	/// </summary>
	[DataContract]
	public class ClassInfo {
		/// <summary>
		/// Идентификатор компонента 
		/// </summary>
		[DataMember(Name = "typeId", EmitDefaultValue = false)]
		public Guid TypeId;

		/// <summary>
		/// Имя модуля с типом компонента
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		/// Имя класса модели
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public ClassInfo Clone() => (ClassInfo)MemberwiseClone();
	}

	/// <summary>
	/// Описание менеджера настроек
	/// </summary>
	[DataContract]
	public class SettingsManager {
		/// <summary>
		/// Идентификатор
		/// </summary>
		[DataMember(Name = "id", EmitDefaultValue = false)]
		public string Id;

		/// <summary>
		/// Имя модуля с классом
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		/// Имя класса
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public SettingsManager Clone() => (SettingsManager)MemberwiseClone();
	}

	/// <summary>
	/// Информация о классе, задекорированном тегом.
	/// </summary>
	[DataContract]
	public class TaggedClass {
		/// <summary>
		/// Тег
		/// </summary>
		[DataMember(Name = "tag", EmitDefaultValue = false)]
		public string Tag;

		/// <summary>
		/// Имя модуля с типом класса
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		/// Имя класса
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public TaggedClass Clone() => (TaggedClass)MemberwiseClone();
	}

	/// <summary>
	/// Форма объекта редактирования
	/// </summary>
	[DataContract]
	public class Form {
		/// <summary>
		///экранный путь к форме
		/// </summary>
		[DataMember(Name = "path", EmitDefaultValue = false)]
		public string Path;

		/// <summary>
		///Имя модуля, в котором ищется форма
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		///полное имя класса формы
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		///параметры открытия формы
		/// </summary>
		[DataMember(Name = "params", EmitDefaultValue = false)]
		public FormParam[] Params;

		/// <summary>
		/// Идентификатор формы
		/// </summary>
		[DataMember(Name = "typeId", EmitDefaultValue = false)]
		public Guid TypeId;

		/// <summary>
		/// Роли открытия формы
		/// </summary>
		[DataMember(Name = "role", EmitDefaultValue = false)]
		public FormRole Role;

		/// <summary>
		/// Приоритет формы
		/// </summary>
		[DataMember(Name = "priority", EmitDefaultValue = false)]
		public int? Priority;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Form Clone() => (Form)MemberwiseClone();
	}

	/// <summary>
	/// Параметры формы
	/// </summary>
	[DataContract]
	public class FormParam {
		/// <summary>
		///Имя параметра формы
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		///тип передаваемого параметра в форму
		/// </summary>
		[DataMember(Name = "type", EmitDefaultValue = false)]
		public string Type;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public FormParam Clone() => (FormParam)MemberwiseClone();
	}

	/// <summary>
	/// Информация о виджете на стартовой странице
	/// </summary>
	[DataContract]
	public class Widget {
		/// <summary>
		///Имя
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		///Заголовок
		/// </summary>
		[DataMember(Name = "title", EmitDefaultValue = false)]
		public string Title;

		/// <summary>
		///Текст описания
		/// </summary>
		[DataMember(Name = "description", EmitDefaultValue = false)]
		public string Description;

		/// <summary>
		///Иконка
		/// </summary>
		[DataMember(Name = "icon", EmitDefaultValue = false)]
		public string Icon;

		/// <summary>
		///Имя модуля с реализацией виджета
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		///Имя класса, реализующего виджет
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Widget Clone() => (Widget)MemberwiseClone();
	}

	/// <summary>
	/// Команда
	/// </summary>
	[DataContract]
	public class Command {
		/// <summary>
		///Идентификатор команды
		/// </summary>
		[DataMember(Name = "id", EmitDefaultValue = false)]
		public string Id;

		/// <summary>
		///Имя
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		///Текст в меню или подсказка
		/// </summary>
		[DataMember(Name = "text", EmitDefaultValue = false)]
		public string Text;

		/// <summary>
		///Иконка
		/// </summary>
		[DataMember(Name = "icon", EmitDefaultValue = false)]
		public string Icon;

		/// <summary>
		///Команда публичная
		/// </summary>
		[DataMember(Name = "public", EmitDefaultValue = false)]
		public bool Public;

		/// <summary>
		///Имя модуля с реализацией
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		///выражение обработчика команды
		/// </summary>
		[DataMember(Name = "handlerExpression", EmitDefaultValue = false)]
		public string HandlerExpression;

		/// <summary>
		///папки доступа
		/// </summary>
		[DataMember(Name = "permissionFolders", EmitDefaultValue = false)]
		public string[] PermissionFolders;

		/// <summary>
		///идентификатор Entity, для которого вызывается команда
		/// </summary>
		[DataMember(Name = "typeId", EmitDefaultValue = false)]
		public Guid? TypeId;

		/// <summary>
		///использовать TypeId только при указании
		/// </summary>
		[DataMember(Name = "typeIdExplicit", EmitDefaultValue = false)]
		public bool TypeIdExplicit;

		/// <summary>
		///идентификатор Guard
		/// </summary>
		[DataMember(Name = "guardId", EmitDefaultValue = false)]
		public Guid? GuardId;

		/// <summary>
		///идентификатор Action
		/// </summary>
		[DataMember(Name = "actionId", EmitDefaultValue = false)]
		public Guid? ActionId;

		/// <summary>
		///Текст в пункте меню
		/// </summary>
		[DataMember(Name = "label", EmitDefaultValue = false)]
		public string Label;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Command Clone() => (Command)MemberwiseClone();
	}

	/// <summary>
	/// Узел облака сущностей
	/// </summary>
	[DataContract]
	public class EntityCloud {
		/// <summary>
		///Идентификатор типа сущности
		/// </summary>
		[DataMember(Name = "typeId", EmitDefaultValue = false)]
		public Guid TypeId;

		/// <summary>
		///заголовок узла в Облаке
		/// </summary>
		[DataMember(Name = "caption", EmitDefaultValue = false)]
		public string Caption;

		/// <summary>
		///Идентификатор семени
		/// </summary>
		[DataMember(Name = "seedTypeId", EmitDefaultValue = false)]
		public Guid SeedTypeId;

		/// <summary>
		///Путь к форме редактирования, используемый при создании
		/// </summary>
		[DataMember(Name = "formPath", EmitDefaultValue = false)]
		public string FormPath;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public EntityCloud Clone() => (EntityCloud)MemberwiseClone();
	}

	/// <summary>
	/// Отчет или печатная форма
	/// </summary>
	[DataContract]
	public class Report {
		/// <summary>
		/// Полное имя отчета или печатной формы
		/// </summary>
		[DataMember(Name = "fullName", EmitDefaultValue = false)]
		public string FullName;

		/// <summary>
		/// Заголовок отчета или печатной формы
		/// </summary>
		[DataMember(Name = "title", EmitDefaultValue = false)]
		public string Title;

		/// <summary>
		/// Группа отчетов
		/// </summary>
		[DataMember(Name = "group", EmitDefaultValue = false)]
		public string Group;

		/// <summary>
		/// Образец отчета
		/// </summary>
		[DataMember(Name = "templatePath", EmitDefaultValue = false)]
		public string TemplatePath;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Report Clone() => (Report)MemberwiseClone();
	}

	/// <summary>
	/// Обработчик отчетов, печатных форм
	/// </summary>
	[DataContract]
	public class ReportHandler {
		/// <summary>
		///идентификатор типа сущности, для которой отображать опции печати
		/// </summary>
		[DataMember(Name = "typeId", EmitDefaultValue = false)]
		public Guid TypeId;

		/// <summary>
		///Имя модуля, в котором ищется класс
		/// </summary>
		[DataMember(Name = "moduleName", EmitDefaultValue = false)]
		public string ModuleName;

		/// <summary>
		///полное имя класса обработчика
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		///Приоритет
		/// </summary>
		[DataMember(Name = "priority", EmitDefaultValue = false)]
		public int? Priority;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public ReportHandler Clone() => (ReportHandler)MemberwiseClone();
	}

	/// <summary>
	/// Дополнительный файл юнита
	/// </summary>
	[DataContract]
	public class File {
		/// <summary>
		///Имя файла
		/// </summary>
		[DataMember(Name = "name", EmitDefaultValue = false)]
		public string Name;

		/// <summary>
		///Файл модуля
		/// </summary>
		[DataMember(Name = "isModule", EmitDefaultValue = false)]
		public bool IsModule;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public File Clone() => (File)MemberwiseClone();
	}

	/// <summary>
	/// Файл преобразования БД
	/// </summary>
	[DataContract]
	public class DbTransition {
		/// <summary>
		///Имя БД
		/// </summary>
		[DataMember(Name = "dbName", EmitDefaultValue = false)]
		public string DbName;

		/// <summary>
		///Номер для сортировки
		/// </summary>
		[DataMember(Name = "order", EmitDefaultValue = false)]
		public int Order;

		/// <summary>
		///Суффикс
		/// </summary>
		[DataMember(Name = "suffix", EmitDefaultValue = false)]
		public string Suffix;

		/// <summary>
		///Имя класса, реализующего преобразование
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public DbTransition Clone() => (DbTransition)MemberwiseClone();
	}

	/// <summary>
	/// Информация об объекте метаданных
	/// </summary>
	[DataContract]
	public class MetadataObject {
		/// <summary>
		/// Идентификатор объекта
		/// </summary>
		[DataMember(Name = "id", EmitDefaultValue = false)]
		public Guid Id;

		/// <summary>
		/// Тип объекта метаданных
		/// </summary>
		[DataMember(Name = "metadataTypeName", EmitDefaultValue = false)]
		public string MetadataTypeName;

		/// <summary>
		/// Полное имя типа объекта
		/// </summary>
		[DataMember(Name = "fullName", EmitDefaultValue = false)]
		public string FullName;

		/// <summary>
		/// Имя типа объекта сущности
		/// </summary>
		[DataMember(Name = "entityTypeName", EmitDefaultValue = false)]
		public string EntityTypeName;

		/// <summary>
		/// Дата-время метаданных
		/// </summary>
		[DataMember(Name = "date", EmitDefaultValue = false)]
		public long Date;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public MetadataObject Clone() => (MetadataObject)MemberwiseClone();
	}

	/// <summary>
	/// Ссылка на ресурс
	/// </summary>
	[DataContract]
	public class ResourceRef {
		/// <summary>
		/// Имя класса или структуры с ссылкой
		/// </summary>
		[DataMember(Name = "className", EmitDefaultValue = false)]
		public string ClassName;

		/// <summary>
		/// Имя свойства или поля ссылки
		/// </summary>
		[DataMember(Name = "memberName", EmitDefaultValue = false)]
		public string MemberName;

		/// <summary>
		/// Полное пути к файлу с содержимым
		/// </summary>
		[DataMember(Name = "filePath", EmitDefaultValue = false)]
		public string FilePath;

		/// <summary>
		/// Длина файла
		/// </summary>
		[DataMember(Name = "length", EmitDefaultValue = false)]
		public int Length;

		/// <summary>
		/// Дата-время
		/// </summary>
		[DataMember(Name = "date", EmitDefaultValue = false)]
		public long Date;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public ResourceRef Clone() => (ResourceRef)MemberwiseClone();
	}

	/// <summary>
	/// Настройки отладки
	/// </summary>
	[DataContract]
	public class Debug {
		/// <summary>
		///Профиллирование кода
		/// </summary>
		[DataMember(Name = "profilingEnabled", EmitDefaultValue = false)]
		public bool ProfilingEnabled;

		/// <summary>
		///Доступ к отчетам профиллирования кода только для разработчиков
		/// </summary>
		[DataMember(Name = "profilingIsForEngineersOnly", EmitDefaultValue = false)]
		public bool ProfilingIsForEngineersOnly;

		/// <summary>
		/// Создаёт копию объекта
		/// </summary>
		/// <returns>Клон</returns>
		public Debug Clone() => (Debug)MemberwiseClone();
	}
}
