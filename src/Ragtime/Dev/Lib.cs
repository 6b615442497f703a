/*
 * Catalogs the client modules and exported names that generated TypeScript refers to, as static
 * readonly ImportSymbol values grouped in nested classes. Each entry pairs a module path with one
 * exported name. Builders reach an entry by its dotted class path: WebFileBuilder wraps them in
 * Symbol(...) and appends generic arguments, or interpolates them straight into emitted code.
 * Static readonly fields are initialized once per type, so every builder shares the same
 * instances.
 */
using Ragtime.Dev.Templating;

namespace Ragtime.Dev
{
  /// <summary>
  /// Lib only roots the tree; every symbol sits under Ragtime, so a reference reads Lib.Ragtime
  /// followed by a path that mostly mirrors the module string.
  /// </summary>
  public static class Lib
  {
    /// <summary>
    /// Inside Lib, the name Ragtime resolves to this nested class rather than the Ragtime
    /// namespace. Likewise the nested Enum, Form or Format shadow same-named types, so code placed
    /// in here must fully qualify those outer types. To add a symbol, put it under the class whose
    /// path matches its module string.
    /// </summary>
    public static class Ragtime
    {
      /// <summary>
      /// The export name here is "*", TypeScript's wildcard form, where every other entry names a
      /// single identifier.
      /// </summary>
      public static readonly ImportSymbol Metadata = new("Ragtime.Metadata", "*");

      public static class Format
      {
        /// <summary>
        /// Field names copy the export's own casing, such as the lower-case format, so the C# path
        /// reads the same as the imported identifier.
        /// </summary>
        public static readonly ImportSymbol format = new("Ragtime.Format", "format");
      }

      public static class Types
      {
        /// <summary>
        /// Observables and IMap both come from one module, so they share one class.
        /// </summary>
        public static readonly ImportSymbol Observables = new("Ragtime.Types", "Observables");
        public static readonly ImportSymbol IMap = new("Ragtime.Types", "IMap");
      }

      public static class Utils
      {
        /// <summary>
        /// Utility functions are grouped by their module, Ragtime.Utils, regardless of what they
        /// do.
        /// </summary>
        public static readonly ImportSymbol emptyGuid = new("Ragtime.Utils", "emptyGuid");
        public static readonly ImportSymbol readonlyObservable = new("Ragtime.Utils", "readonlyObservable");
      }

      public static class DataService
      {
        /// <summary>
        /// This is the symbol WebFileBuilder.ApiMethods interpolates into each emitted API function
        /// as the call that reaches the server.
        /// </summary>
        public static readonly ImportSymbol Call = new("Ragtime.DataService", "call");
      }

      public static class ViewModel
      {
        /// <summary>
        /// Classes and present* helper functions share this group because grouping follows the
        /// module, not the kind of export.
        /// </summary>
        public static readonly ImportSymbol Model = new("Ragtime.ViewModel", "Model");
        public static readonly ImportSymbol IModelHost = new("Ragtime.ViewModel", "IModelHost");
        /// <summary>
        /// AggFunction shares its name with the C# enum in Ragtime.Metadata; this entry points at
        /// the client module's export of that name.
        /// </summary>
        public static readonly ImportSymbol AggFunction = new("Ragtime.ViewModel", "AggFunction");
        public static readonly ImportSymbol ParametersDto = new("Ragtime.ViewModel", "ParametersDto");
        public static readonly ImportSymbol ParametersModel = new("Ragtime.ViewModel", "ParametersModel");
        public static readonly ImportSymbol ParameterModel = new("Ragtime.ViewModel", "ParameterModel");
        public static readonly ImportSymbol FieldModel = new("Ragtime.ViewModel", "FieldModel");
        public static readonly ImportSymbol DescriptedFieldModel = new("Ragtime.ViewModel", "DescriptedFieldModel");
        public static readonly ImportSymbol CollectionFieldModel = new("Ragtime.ViewModel", "CollectionFieldModel");
        public static readonly ImportSymbol TableFieldModel = new("Ragtime.ViewModel", "TableFieldModel");
        public static readonly ImportSymbol FieldGroupModel = new("Ragtime.ViewModel", "FieldGroupModel");
        public static readonly ImportSymbol presentField = new("Ragtime.ViewModel", "presentField");
        public static readonly ImportSymbol presentDescriptedField = new("Ragtime.ViewModel", "presentDescriptedField");
        public static readonly ImportSymbol presentCollectionField = new("Ragtime.ViewModel", "presentCollectionField");
        public static readonly ImportSymbol tableFieldValue = new("Ragtime.ViewModel", "tableFieldValue");
      }

      public static class Metametadata
      {
        /// <summary>
        /// Metametadata holds a single field-model export for type identifiers.
        /// </summary>
        public static readonly ImportSymbol TypeIdFieldModel = new("Ragtime.Metametadata", "TypeIdFieldModel");
      }

      public static class Enum
      {
        /// <summary>
        /// The class is named Enum to match the module path Ragtime.Enum, which is also why
        /// System.Enum needs full qualification inside Lib.
        /// </summary>
        public static readonly ImportSymbol EnumCellViewer = new("Ragtime.Enum", "EnumCellViewer");
      }

      /// <summary>
      /// Reference objects have the deepest tree: the class's own entries come from
      /// Ragtime.RefObject, and each nested class maps to one submodule under it.
      /// </summary>
      public static class RefObject
      {
        public static readonly ImportSymbol handleBatchErrors = new("Ragtime.RefObject", "handleBatchErrors");
        public static readonly ImportSymbol BatchResultDto = new("Ragtime.RefObject", "BatchResultDto");
        public static readonly ImportSymbol RefCellViewer = new("Ragtime.RefObject", "RefCellViewer");

        public static class ViewModel
        {
          public static readonly ImportSymbol Dto = new("Ragtime.RefObject.ViewModel", "Dto");
          public static readonly ImportSymbol ItemModel = new("Ragtime.RefObject.ViewModel", "ItemModel");
          public static readonly ImportSymbol DocumentDto = new("Ragtime.RefObject.ViewModel", "DocumentDto");
          public static readonly ImportSymbol DocumentModel = new("Ragtime.RefObject.ViewModel", "DocumentModel");
          public static readonly ImportSymbol ReferenceFieldModel = new("Ragtime.RefObject.ViewModel", "ReferenceFieldModel");
          public static readonly ImportSymbol presentReferenceField = new("Ragtime.RefObject.ViewModel", "presentReferenceField");
          /// <summary>
          /// HierarchyType and DeleteSemantics share their names with the C# enums in
          /// Ragtime.Metadata. These entries point at the TypeScript exports of the same names.
          /// </summary>
          public static readonly ImportSymbol HierarchyType = new("Ragtime.RefObject.ViewModel", "HierarchyType");
          public static readonly ImportSymbol DeleteSemantics = new("Ragtime.RefObject.ViewModel", "DeleteSemantics");
        }

        public static class ItemForm
        {
          /// <summary>
          /// ItemForm_, FolderForm_, ListForm_ and similar fields end in an underscore because C#
          /// forbids a member named like its enclosing class. The export name string keeps the
          /// plain name.
          /// </summary>
          public static readonly ImportSymbol ItemForm_ = new("Ragtime.RefObject.ItemForm", "ItemForm");
          public static readonly ImportSymbol Motion = new("Ragtime.RefObject.ItemForm", "Motion");
          public static readonly ImportSymbol ItemFormExtension = new("Ragtime.RefObject.ItemForm", "ItemFormExtension");
        }
        public static class FolderForm
        {
          public static readonly ImportSymbol FolderForm_ = new("Ragtime.RefObject.FolderForm", "FolderForm");
        }
        public static class ListForm
        {
          public static readonly ImportSymbol ListForm_ = new("Ragtime.RefObject.ListForm", "ListForm");
        }
        public static class LookupForm
        {
          public static readonly ImportSymbol LookupForm_ = new("Ragtime.RefObject.LookupForm", "LookupForm");
        }
        public static class TableViewer
        {
          /// <summary>
          /// Options and TableViewer are exported by several modules and are told apart only by the
          /// enclosing class path, so a wrong path imports another module's symbol of the same
          /// name.
          /// </summary>
          public static readonly ImportSymbol Options = new("Ragtime.RefObject.TableViewer", "Options");
          public static readonly ImportSymbol TableViewer_ = new("Ragtime.RefObject.TableViewer", "TableViewer");
        }
        public static class TablePartViewer
        {
          public static readonly ImportSymbol TablePartViewer_ = new("Ragtime.RefObject.TablePartViewer", "TablePartViewer");
          public static readonly ImportSymbol Options = new("Ragtime.RefObject.TablePartViewer", "Options");
        }
        public static class Trait
        {
          public static readonly ImportSymbol ItemModel = new("Ragtime.RefObject.Trait", "ItemModel");
        }
      }

      public static class StateModel
      {
        /// <summary>
        /// StateControl's module string, Ragtime.StateModel.StateControl, is one segment deeper
        /// than its class path, which stops at StateModel.
        /// </summary>
        public static readonly ImportSymbol StateControl = new("Ragtime.StateModel.StateControl", "StateControl");

        public static class ViewModel
        {
          public static readonly ImportSymbol StateFieldModel = new("Ragtime.StateModel.ViewModel", "StateFieldModel");
        }
      }

      public static class Form
      {
        /// <summary>
        /// Form mixes the base form class, its behavior options and the showItem and getListType
        /// functions, all from Ragtime.Form.
        /// </summary>
        public static readonly ImportSymbol Form_ = new("Ragtime.Form", "Form");
        public static readonly ImportSymbol BehaviorOptions = new("Ragtime.Form", "BehaviorOptions");
        public static readonly ImportSymbol showItem = new("Ragtime.Form", "showItem");
        public static readonly ImportSymbol getListType = new("Ragtime.Form", "getListType");
      }

      public static class ListForm
      {
        public static readonly ImportSymbol ListForm_ = new("Ragtime.ListForm", "ListForm");

        public static class Settings
        {
          /// <summary>
          /// Manager also appears under DataPort.Settings; the two come from different modules and
          /// are not interchangeable.
          /// </summary>
          public static readonly ImportSymbol Manager = new("Ragtime.ListForm.Settings", "Manager");
          public static readonly ImportSymbol DataService = new("Ragtime.ListForm.Settings", "DataService");
        }
      }

      public static class LookupForm
      {
        public static readonly ImportSymbol LookupForm_ = new("Ragtime.LookupForm", "LookupForm");
      }

      public static class BlockForm
      {
        public static readonly ImportSymbol BlockForm_ = new("Ragtime.BlockForm", "BlockForm");
        public static readonly ImportSymbol Block = new("Ragtime.BlockForm", "Block");
        public static readonly ImportSymbol BlockType = new("Ragtime.BlockForm", "BlockType");
      }

      public static class Ui
      {
        /// <summary>
        /// Ui entries do not share one module. setup and IOptions come from Ragtime.Ui.Markup, and
        /// each control comes from a module named after it, so this class spans many modules.
        /// </summary>
        public static readonly ImportSymbol setup = new("Ragtime.Ui.Markup", "setup");
        public static readonly ImportSymbol IOptions = new("Ragtime.Ui.Markup", "IOptions");

        public static readonly ImportSymbol Control = new("Ragtime.Ui.Control", "Control");
        public static readonly ImportSymbol RefBox = new("Ragtime.Ui.RefBox", "RefBox");
        public static readonly ImportSymbol TypeIdBox = new("Ragtime.Ui.TypeIdBox", "TypeIdBox");
        public static readonly ImportSymbol LinkBox = new("Ragtime.Ui.LinkBox", "LinkBox");
        public static readonly ImportSymbol EnumBox = new("Ragtime.Ui.EnumBox", "EnumBox");
        public static readonly ImportSymbol NumberBox = new("Ragtime.Ui.NumberBox", "NumberBox");
        public static readonly ImportSymbol DateBox = new("Ragtime.Ui.DateBox", "DateBox");
        public static readonly ImportSymbol TimeBox = new("Ragtime.Ui.TimeBox", "TimeBox");
        public static readonly ImportSymbol CheckBox = new("Ragtime.Ui.CheckBox", "CheckBox");
        public static readonly ImportSymbol TextBox = new("Ragtime.Ui.TextBox", "TextBox");
        public static readonly ImportSymbol TextArea = new("Ragtime.Ui.TextArea", "TextArea");
        public static readonly ImportSymbol TagBox = new("Ragtime.Ui.TagBox", "TagBox");

        public static readonly ImportSymbol Button = new("Ragtime.Ui.Button", "Button");
        public static readonly ImportSymbol Panel = new("Ragtime.Ui.Panel", "Panel");
        public static readonly ImportSymbol Title = new("Ragtime.Ui.Title", "Title");
        public static readonly ImportSymbol Text = new("Ragtime.Ui.Text", "Text");

        public static class TableViewer
        {
          public static readonly ImportSymbol TableViewer_ = new("Ragtime.Ui.TableViewer", "TableViewer");
          public static readonly ImportSymbol Options = new("Ragtime.Ui.TableViewer", "Options");
          public static readonly ImportSymbol ServerSideDataSource = new("Ragtime.Ui.TableViewer", "ServerSideDataSource");
          public static readonly ImportSymbol markEmptyValue = new("Ragtime.Ui.TableViewer", "markEmptyValue");
          public static readonly ImportSymbol presentable = new("Ragtime.Ui.TableViewer", "presentable");
          /// <summary>
          /// ChartType shares its name with the C# enum in Ragtime.Metadata; this entry is the
          /// client module's export.
          /// </summary>
          public static readonly ImportSymbol ChartType = new("Ragtime.Ui.TableViewer", "ChartType");
        }

        public static class EditGrid
        {
          public static readonly ImportSymbol EditGrid_ = new("Ragtime.Ui.EditGrid", "EditGrid");
          public static readonly ImportSymbol Options = new("Ragtime.Ui.EditGrid", "Options");
        }

        public static class ToolbarBuilder
        {
          public static readonly ImportSymbol Settings = new("Ragtime.Ui.ToolbarBuilder", "Settings");
          public static readonly ImportSymbol Item = new("Ragtime.Ui.ToolbarBuilder", "Item");
        }
      }

      public static class DataPort
      {
        public static readonly ImportSymbol TableViewer = new("Ragtime.DataPort", "TableViewer");
        /// <summary>
        /// The field is named Options, but the exported name is TableViewerOptions, so the C# path
        /// and the imported identifier differ here.
        /// </summary>
        public static readonly ImportSymbol Options = new("Ragtime.DataPort", "TableViewerOptions");
        public static readonly ImportSymbol ListForm = new("Ragtime.DataPort", "ListForm");

        public static class Settings
        {
          public static readonly ImportSymbol Manager = new("Ragtime.DataPort.Settings", "Manager");
        }
      }

      public static class EditLock
      {
        /// <summary>
        /// Dto comes from Ragtime.EditLock.Lock, one module deeper than the class path.
        /// </summary>
        public static readonly ImportSymbol Dto = new("Ragtime.EditLock.Lock", "Dto");
      }

      public static class EntityCloud
      {
        public static readonly ImportSymbol HeadDto = new("Ragtime.EntityCloud", "HeadDto");
        public static readonly ImportSymbol createViewer = new("Ragtime.EntityCloud", "createViewer");
      }

      public static class Reports
      {
        public static readonly ImportSymbol Report = new("Ragtime.Reports", "Report");
        public static readonly ImportSymbol SettingsManager = new("Ragtime.Reports", "SettingsManager");
      }

      public static class Data
      {
        public static class Link
        {
          public static readonly ImportSymbol LinkFieldModel = new("Ragtime.Data.Link", "LinkFieldModel");
          public static readonly ImportSymbol presentLinkField = new("Ragtime.Data.Link", "presentLinkField");
        }
      }

      /// <summary>
      /// Config splits into four submodules, each with a single export used by generated
      /// configuration code.
      /// </summary>
      public static class Config
      {
        public static class Storage
        {
          public static readonly ImportSymbol Get = new("Ragtime.Config.Storage", "Get");
        }

        public static class Scope
        {
          public static readonly ImportSymbol Values = new("Ragtime.Config.Scope", "Values");
        }

        public static class ViewModel
        {
          public static readonly ImportSymbol ItemModel = new("Ragtime.Config.ViewModel", "ItemModel");
        }

        public static class ItemForm
        {
          public static readonly ImportSymbol ItemForm_ = new("Ragtime.Config.ItemForm", "ItemForm");
        }
      }

      /// <summary>
      /// InfoReg, AccReg and HistoryReg each pair a TableViewer group (Options plus the viewer
      /// class) with a ListForm base. WebFileBuilder uses the AccReg pair as generic bases with
      /// Dto, and with Dto and TypeId for the list form.
      /// </summary>
      public static class InfoReg
      {
        public static class TableViewer
        {
          public static readonly ImportSymbol Options = new("Ragtime.InfoReg.TableViewer", "Options");
          public static readonly ImportSymbol TableViewer_ = new("Ragtime.InfoReg.TableViewer", "TableViewer");
        }

        public static class ListForm
        {
          public static readonly ImportSymbol ListForm_ = new("Ragtime.InfoReg.ListForm", "ListForm");
        }
      }

      public static class AccReg
      {
        public static class TableViewer
        {
          public static readonly ImportSymbol Options = new("Ragtime.AccReg.TableViewer", "Options");
          public static readonly ImportSymbol TableViewer_ = new("Ragtime.AccReg.TableViewer", "TableViewer");
        }

        public static class ListForm
        {
          public static readonly ImportSymbol ListForm_ = new("Ragtime.AccReg.ListForm", "ListForm");
        }
      }

      public static class HistoryReg
      {
        public static class TableViewer
        {
          public static readonly ImportSymbol Options = new("Ragtime.HistoryReg.TableViewer", "Options");
          public static readonly ImportSymbol TableViewer_ = new("Ragtime.HistoryReg.TableViewer", "TableViewer");
        }

        public static class ListForm
        {
          public static readonly ImportSymbol ListForm_ = new("Ragtime.HistoryReg.ListForm", "ListForm");
        }
      }

      /// <summary>
      /// The cross-filter dashboard form is the only analysis export listed.
      /// </summary>
      public static class Analysis
      {
        public static class CrossFilterDashboard
        {
          public static readonly ImportSymbol Form = new("Ragtime.Analysis.CrossFilterDashboard", "Form");
        }
      }

      /// <summary>
      /// Rm repeats the TableViewer and ListForm pairing for XQuery, RefBook and Pd, so these
      /// module strings have four segments, such as Ragtime.Rm.XQuery.TableViewer.
      /// </summary>
      public static class Rm
      {
        public static class XQuery
        {
          public static class TableViewer
          {
            public static readonly ImportSymbol Options = new("Ragtime.Rm.XQuery.TableViewer", "Options");
            public static readonly ImportSymbol TableViewer_ = new("Ragtime.Rm.XQuery.TableViewer", "TableViewer");
          }

          public static class ListForm
          {
            public static readonly ImportSymbol ListForm_ = new("Ragtime.Rm.XQuery.ListForm", "ListForm");
          }
        }

        public static class RefBook
        {
          public static class TableViewer
          {
            public static readonly ImportSymbol Options = new("Ragtime.Rm.RefBook.TableViewer", "Options");
            public static readonly ImportSymbol TableViewer_ = new("Ragtime.Rm.RefBook.TableViewer", "TableViewer");
          }

          public static class ListForm
          {
            public static readonly ImportSymbol ListForm_ = new("Ragtime.Rm.RefBook.ListForm", "ListForm");
          }
        }

        public static class Pd
        {
          public static class TableViewer
          {
            public static readonly ImportSymbol Options = new("Ragtime.Rm.Pd.TableViewer", "Options");
            public static readonly ImportSymbol TableViewer_ = new("Ragtime.Rm.Pd.TableViewer", "TableViewer");
          }

          public static class ListForm
          {
            public static readonly ImportSymbol ListForm_ = new("Ragtime.Rm.Pd.ListForm", "ListForm");
          }
        }
      }
    }
  }
}
