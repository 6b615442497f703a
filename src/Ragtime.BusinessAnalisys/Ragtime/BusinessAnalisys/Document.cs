using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using Ragtime;
using Ragtime.Data;

namespace Ragtime.BusinessAnalisys
{
  [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
  [global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACs1X3U4bRxR+ldVe1zbBBhFp7chgW7EUEgSmt2jYnSXbrD3W7BjiXhWjthcQIaWVWlVqo/aivapE3LghYPArzD5JX6FnZsfr/TP5gUq9MfbMnHO+c77vnBn+uZwYD563XW0fU88hnbJ+L7+ga7hjEsvp7JX1HrNzK/qDirGJ7Se7X2CTaU2rrK+tFRsr92srudJCvZ4rVUvF3OpifTm3vFZcWry/XCyWqsu69hi1sddFJi7rm2iPOW2cX+15Tgd7XrWDXMfre8Ghsl4jZq+NO0yvGNuOtoa6TKLh3/NrfuEf8TEf8St/oE+3NtweRW76gH+sa01TmNrI02yUsx0X55zOPnFMrGuFirHFCEV7WMVVuHaSuHZCQMJm28N1yxFxvQqjPWwUoivGQwdTRM2n/UqT4Tb4sBrEtaCiRmG2ZbQoMp89dDyI31deYksiSpUxZD4VcSOBootG4Lki0H9Ww55JHVkPo6A2jIaDXUtlJz51rdXvwnePUWBU17ad/Ky8P/Mz/pYP4fOKn/ORrqnq5LecL8FmcWlJ1zZ7LvbyTbve7rJ+Wa9TSuhstUXIIyKUotZr2EY9l5V1AV8WLwpIQJkCmlY4WIvB+g3ATN7nK5L9jTn+wif83D+cl2MbPU+5XscMWYihphV4FpIPMMQ8J7Sn8aHGJ/5XsPoXfJ7BOuxI5y206+INRJkKsMUQw+vEwq78BuXENqbQduJcZqxf+bV/6A/g83Sax2w/7IbEKf9U/2jB7yhEiZJsUOzBLgrKDaE3MbKedFxQhI1cD8/TSSFLkbHMfuRjwJlgMEOHSSlh2nYAfEo6I6j9GCp0BQxc+ifw91pUK/C/S4grXRVCSm5iBxq048k2/wCKXsnQI/9rCPgmk57YCRhVH09OFND/naEGJW0oWrIdQZ6iad7wM1nTFslqhw9B2iJp7z/diee65W1hlu5AmJXgHAgcQJedavxP/jt/JY9FhpFAAYcu+Bkc8V/wS5gOF2Ah5sKVUKWwnAgFBIPJP9FgOqV8i0FyDvaim/lYWES0MxN0Nh1LC1k51SjpppJ6LUYVhDyW18B/kdqcCHedYNNbhds0NfyD6AMY0Mf8XSLKjVNhJh31fXrvUGSDNj5Hbg9+AQ65kDkR/pDBxAAawkC6kLsNQg8QhQtlHT3DokX7wQ0RNvb0Dppti0YK4wpVb1AinmKJaN/B2Be1HGY7fESQleFLLGMr4eoHIAruMGimt8DjwD9RT6dZFUIIqg73ksNQikLKI522MgZTByI/xgfqLVV1XXKAw8t2Xlni5kFGIR6RU9VkvdTNECAaSkpAwe913+zszw0Q7t0qgmIhw7/aSb7VNP/bpKIStEzZVKwszuX1b/FmSTMT2H8qMTHrIK0poNvTEni6G1aiJZuiUiUrph55I/5OPqqGUDaYXjfXJeo5xKNcl1KMjoLRL/p2qCZjGEe9Jf1v4MehfL+OP4EShSHGSYjrdqSIcdsiMRHHPGeJ+GWgX/9IDBXxYJYP5deiAv5RMIKjc7cQ/ttZ+Rel4OtFqw4AAA==", true)]
  [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\Document.metadata")]
  [global::Ragtime.Metadata.MetadataItemAttribute(typeof(Document), "cc3f89d8-40ee-4a43-b2e6-6c35296334a6", "")]
  [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document", IsColumnAttributeRequired = true)]
  public class Document : global::Ragtime.RefObject.IRefObject, global::Ragtime.RefObject.IReferencable, global::Ragtime.Security.IAny, global::Ragtime.RefObject.IHasEditions, global::Ragtime.RefObject.IHasHistory, global::Ragtime.StateModel.IHasStateModel, global::Ragtime.Data.IHasHierarchy, global::Ragtime.Data.IHasHierarchy<Document>, global::Ragtime.RefObject.IHasFulltextLookup, global::Ragtime.ImportExport.IExportable, global::Ragtime.ImportExport.IImportable
  {
    #region Fields

    Guid ΞRef;
    Guid ΞFamilyRef;
    string ΞPresentation;
    bool ΞHidden;
    List<Log> ΞLog;
    List<global::Ragtime.RefObject.IRefObject> ΞSlaves;
    Guid ΞVer;
    bool ΞKilled;
    int ΞAttachmentsCount;
    Guid ΞParentRef;
    Document ΞParent;
    bool ΞIsFolder;
    bool ΞCanHaveChildren;
    Guid ΞLabelThumbprint;
    int ΞEdition;
    DateTimeOffset ΞCreateEditionDate;
    Guid ΞCreateEditionUserRef;
    global::Ragtime.Security.User ΞCreateEditionUser;
    bool ΞIsOldEdition;
    Guid ΞDraftRef;
    bool ΞHasDraft;
    DocumentState Ξ_State;
    Guid ΞCreateUserRef;
    global::Ragtime.Security.User ΞCreateUser;
    DateTimeOffset ΞCreateDate;
    Guid ΞModifyUserRef;
    global::Ragtime.Security.User ΞModifyUser;
    DateTimeOffset ΞModifyDate;
    string ΞLookupText;
    string ΞName;
    DocumentType ΞType;
    string ΞDescription;
    Guid ΞMetadataId;
    RefObject.Traits ΞTraits;
    List<Document.StateModelState> ΞStateModelStates;
    List<Document.StateModelTransition> ΞStateModelTransitions;
    BitVector32 ΞHasValue = default(BitVector32);

    public static EntityEventHandler<Document> OnDeserialized;

    #endregion

    #region ImportStateModel

    [Client.Ui]
    public void ImportStateModel()
    {
      var metadata = global::Ragtime.Metadata.Cataloque.GetItem<global::Ragtime.Metadata.RefObject>(MetadataId, false);
      if (metadata == null)
        return;
      var stateModel = metadata.StateModel;
      StateModelStates.Clear();
      var stateN = 1;
      foreach (var state in stateModel.States.OrderBy(a => a.Value))
      {
        StateModelStates.Add(new Document.StateModelState
        {
          N = stateN++,
          Ref = GetRef(state),
          FamilyRef = GetRef(state),
          Name = state.Name,
          Presentation = state.Ui.Caption,
          Terminal = !stateModel.Transitions.Any(a => a.From == state.Name),
        });
      }
      StateModelTransitions.Clear();
      var transitionN = 1;
      foreach (var transition in stateModel.Transitions.OrderBy(a => a.FromState.Value))
      {
        StateModelTransitions.Add(new Document.StateModelTransition
        {
          N = transitionN++,
          Ref = GetRef(transition),
          Name = transition.Name,
          Presentation = transition.Ui.Caption,
          FromRef = GetRef(transition.FromState),
          ToRef = GetRef(transition.ToState),
        });
      }
      RefObject.Record.Update(Document.StateModelState.Metadata.Id, this.Ref, StateModelStates);
      RefObject.Record.Update(Document.StateModelTransition.Metadata.Id, this.Ref, StateModelTransitions);
    }

    Guid GetRef(global::Ragtime.Metadata.State state)
      => Utils.MurmurGuid(new BinaryKeyBuilder().Append(this.Ref).Append(MetadataId).Append("State").Append(state.Name).Build(true, false));

    Guid GetRef(global::Ragtime.Metadata.Transition transition)
      => Utils.MurmurGuid(new BinaryKeyBuilder().Append(this.Ref).Append(MetadataId).Append("Transition").Append(transition.Name).Build(true, false));

    #endregion

    #region Properties

    public static global::Ragtime.Metadata.RefObject Metadata => global::Ragtime.Metadata.Cataloque.GetItem<global::Ragtime.Metadata.RefObject>(typeof(Document), true);
    public global::Ragtime.Metadata.RefObject GetMetadata() => Metadata;

    [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
    [Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
    public Guid Ref
    {
      get => ΞRef;
      set
      {
        ΞRef = value;
        DoAfterChangeRef(value);
      }
    }
    void DoAfterChangeRef(Guid value)
    {
      LinkTableParts(false);
    }
    public static Metadata.Field RefMetadata => Metadata.Fields.Get("Ref");

    [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
    public Guid FamilyRef { get => ΞFamilyRef; set => ΞFamilyRef = value; }
    public static Metadata.Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

    [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
    [Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
    public string Presentation { get => ΞPresentation; set => ΞPresentation = value; }
    public static Metadata.Field PresentationMetadata => Metadata.Fields.Get("Presentation");

    [LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
    [Ragtime.Data.ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
    public bool Hidden { get => ΞHidden; set => ΞHidden = value; }
    public static Metadata.Field HiddenMetadata => Metadata.Fields.Get("Hidden");

    public List<Log> Log
    {
      get
      {
        if (GetHasValue(0))
          return ΞLog;
        SetHasValue(0, true);
        return ΞLog;
      }
      set
      {
        ΞLog = value;
        SetHasValue(0, true);
      }
    }
    public static Metadata.Field LogMetadata => Metadata.Fields.Get("Log");

    public List<global::Ragtime.RefObject.IRefObject> Slaves
    {
      get
      {
        if (GetHasValue(1))
          return ΞSlaves;
        DoLoadSlaves(ref ΞSlaves);
        SetHasValue(1, true);
        return ΞSlaves;
      }
      set
      {
        ΞSlaves = value;
        SetHasValue(1, true);
      }
    }
    void DoLoadSlaves(ref List<global::Ragtime.RefObject.IRefObject> value)
    {
      value = RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
    }
    public static Metadata.Field SlavesMetadata => Metadata.Fields.Get("Slaves");

    [LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
    public Guid Ver { get => ΞVer; set => ΞVer = value; }
    public static Metadata.Field VerMetadata => Metadata.Fields.Get("Ver");

    [LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
    [Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
    public bool Killed { get => ΞKilled; set => ΞKilled = value; }
    public static Metadata.Field KilledMetadata => Metadata.Fields.Get("Killed");

    public int AttachmentsCount
    {
      get
      {
        if (GetHasValue(2))
          return ΞAttachmentsCount;
        DoLoadAttachmentsCount(ref ΞAttachmentsCount);
        SetHasValue(2, true);
        return ΞAttachmentsCount;
      }
      set
      {
        ΞAttachmentsCount = value;
        SetHasValue(2, true);
      }
    }
    void DoLoadAttachmentsCount(ref int value)
    {
      value = RefObject.Attachment.GetCount(this.Ref);
    }
    public static Metadata.Field AttachmentsCountMetadata => Metadata.Fields.Get("AttachmentsCount");

    [LinqToDB.Mapping.Column("ParentRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "ParentRef", DataType = LinqToDB.DataType.Guid)]
    public Guid ParentRef { get => ΞParentRef; set => ΞParentRef = value; }
    public static Metadata.Field ParentRefMetadata => Metadata.Fields.Get("ParentRef");

    [LinqToDB.Mapping.Association(ThisKey = "ParentRef", OtherKey = "Ref", CanBeNull = true)]
    public Document Parent
    {
      get => CodeHelper.GetCached<Document>(ParentRef, ref ΞParent);
      set => CodeHelper.SetCached<Document>(ref ΞParent, value, a => ParentRef = a);
    }
    public string ParentPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), ParentRef, null);

    [LinqToDB.Mapping.Column("IsFolder", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
    [Ragtime.Data.ColumnDeclaration(Name = "IsFolder", DataType = LinqToDB.DataType.Boolean)]
    public bool IsFolder { get => ΞIsFolder; set => ΞIsFolder = value; }
    public static Metadata.Field IsFolderMetadata => Metadata.Fields.Get("IsFolder");

    [LinqToDB.Mapping.Column("CanHaveChildren", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
    [Ragtime.Data.ColumnDeclaration(Name = "CanHaveChildren", DataType = LinqToDB.DataType.Boolean)]
    public bool CanHaveChildren { get => ΞCanHaveChildren; set => ΞCanHaveChildren = value; }
    public static Metadata.Field CanHaveChildrenMetadata => Metadata.Fields.Get("CanHaveChildren");

    [LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
    public Guid LabelThumbprint { get => ΞLabelThumbprint; set => ΞLabelThumbprint = value; }
    public static Metadata.Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint");

    [LinqToDB.Mapping.Column("Edition", CanBeNull = false, DataType = LinqToDB.DataType.Int32)]
    [Ragtime.Data.ColumnDeclaration(Name = "Edition", DataType = LinqToDB.DataType.Int32, ExplicitDefault = "1")]
    public int Edition { get => ΞEdition; set => ΞEdition = value; }
    public static Metadata.Field EditionMetadata => Metadata.Fields.Get("Edition");

    [LinqToDB.Mapping.Column("CreateEditionDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
    [Ragtime.Data.ColumnDeclaration(Name = "CreateEditionDate", DataType = LinqToDB.DataType.DateTimeOffset)]
    public DateTimeOffset CreateEditionDate { get => ΞCreateEditionDate; set => ΞCreateEditionDate = value; }
    public static Metadata.Field CreateEditionDateMetadata => Metadata.Fields.Get("CreateEditionDate");

    [LinqToDB.Mapping.Column("CreateEditionUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "CreateEditionUserRef", DataType = LinqToDB.DataType.Guid)]
    public Guid CreateEditionUserRef { get => ΞCreateEditionUserRef; set => ΞCreateEditionUserRef = value; }
    public static Metadata.Field CreateEditionUserRefMetadata => Metadata.Fields.Get("CreateEditionUserRef");

    [LinqToDB.Mapping.Association(ThisKey = "CreateEditionUserRef", OtherKey = "Ref", CanBeNull = true)]
    public global::Ragtime.Security.User CreateEditionUser
    {
      get => CodeHelper.GetCached<global::Ragtime.Security.User>(CreateEditionUserRef, ref ΞCreateEditionUser);
      set => CodeHelper.SetCached<global::Ragtime.Security.User>(ref ΞCreateEditionUser, value, a => CreateEditionUserRef = a);
    }
    public string CreateEditionUserPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateEditionUserRef, null);

    public bool IsOldEdition
    {
      get
      {
        if (GetHasValue(3))
          return ΞIsOldEdition;
        SetHasValue(3, true);
        return ΞIsOldEdition;
      }
      set
      {
        ΞIsOldEdition = value;
        SetHasValue(3, true);
      }
    }
    public static Metadata.Field IsOldEditionMetadata => Metadata.Fields.Get("IsOldEdition");

    [LinqToDB.Mapping.Column("DraftRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "DraftRef", DataType = LinqToDB.DataType.Guid)]
    public Guid DraftRef { get => ΞDraftRef; set => ΞDraftRef = value; }
    public static Metadata.Field DraftRefMetadata => Metadata.Fields.Get("DraftRef");

    [LinqToDB.Mapping.Column("HasDraft", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
    [Ragtime.Data.ColumnDeclaration(Name = "HasDraft", DataType = LinqToDB.DataType.Boolean)]
    public bool HasDraft { get => ΞHasDraft; set => ΞHasDraft = value; }
    public static Metadata.Field HasDraftMetadata => Metadata.Fields.Get("HasDraft");

    [LinqToDB.Mapping.Column("State", CanBeNull = false, DataType = LinqToDB.DataType.Int16)]
    [Ragtime.Data.ColumnDeclaration(Name = "State", DataType = LinqToDB.DataType.Int16)]
    public DocumentState _State { get => Ξ_State; set => Ξ_State = value; }
    public static Metadata.Field _StateMetadata => Metadata.Fields.Get("_State");
    public string _StatePresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("112ce939-b93a-fd25-3b7c-5beebfe2ea60"), _State, null);

    [LinqToDB.Mapping.Column("CreateUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "CreateUserRef", DataType = LinqToDB.DataType.Guid)]
    public Guid CreateUserRef { get => ΞCreateUserRef; set => ΞCreateUserRef = value; }
    public static Metadata.Field CreateUserRefMetadata => Metadata.Fields.Get("CreateUserRef");

    [LinqToDB.Mapping.Association(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
    public global::Ragtime.Security.User CreateUser
    {
      get => CodeHelper.GetCached<global::Ragtime.Security.User>(CreateUserRef, ref ΞCreateUser);
      set => CodeHelper.SetCached<global::Ragtime.Security.User>(ref ΞCreateUser, value, a => CreateUserRef = a);
    }
    public string CreateUserPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef, null);

    [LinqToDB.Mapping.Column("CreateDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
    [Ragtime.Data.ColumnDeclaration(Name = "CreateDate", DataType = LinqToDB.DataType.DateTimeOffset)]
    public DateTimeOffset CreateDate { get => ΞCreateDate; set => ΞCreateDate = value; }
    public static Metadata.Field CreateDateMetadata => Metadata.Fields.Get("CreateDate");

    [LinqToDB.Mapping.Column("ModifyUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "ModifyUserRef", DataType = LinqToDB.DataType.Guid)]
    public Guid ModifyUserRef { get => ΞModifyUserRef; set => ΞModifyUserRef = value; }
    public static Metadata.Field ModifyUserRefMetadata => Metadata.Fields.Get("ModifyUserRef");

    [LinqToDB.Mapping.Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
    public global::Ragtime.Security.User ModifyUser
    {
      get => CodeHelper.GetCached<global::Ragtime.Security.User>(ModifyUserRef, ref ΞModifyUser);
      set => CodeHelper.SetCached<global::Ragtime.Security.User>(ref ΞModifyUser, value, a => ModifyUserRef = a);
    }
    public string ModifyUserPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef, null);

    [LinqToDB.Mapping.Column("ModifyDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
    [Ragtime.Data.ColumnDeclaration(Name = "ModifyDate", DataType = LinqToDB.DataType.DateTimeOffset)]
    public DateTimeOffset ModifyDate { get => ΞModifyDate; set => ΞModifyDate = value; }
    public static Metadata.Field ModifyDateMetadata => Metadata.Fields.Get("ModifyDate");

    [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
    [Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
    public string LookupText { get => ΞLookupText; set => ΞLookupText = value; }
    public static Metadata.Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

    [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
    [Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
    public string Name { get => ΞName; set => ΞName = value; }
    public static Metadata.Field NameMetadata => Metadata.Fields.Get("Name");

    [LinqToDB.Mapping.Column("Type", CanBeNull = false, DataType = LinqToDB.DataType.Int16)]
    [Ragtime.Data.ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Int16)]
    public DocumentType Type { get => ΞType; set => ΞType = value; }
    public static Metadata.Field TypeMetadata => Metadata.Fields.Get("Type");
    public string TypePresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("838351c9-c51f-41e4-b2e6-a63a9732494d"), Type, null);

    [LinqToDB.Mapping.Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
    [Ragtime.Data.ColumnDeclaration(Name = "Description", DataType = LinqToDB.DataType.NVarChar, Length = int.MaxValue, Null = true)]
    public string Description { get => ΞDescription; set => ΞDescription = value; }
    public static Metadata.Field DescriptionMetadata => Metadata.Fields.Get("Description");

    [LinqToDB.Mapping.Column("MetadataId", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
    [Ragtime.Data.ColumnDeclaration(Name = "MetadataId", DataType = LinqToDB.DataType.Guid)]
    public Guid MetadataId { get => ΞMetadataId; set => ΞMetadataId = value; }
    public static Metadata.Field MetadataIdMetadata => Metadata.Fields.Get("MetadataId");
    public string MetadataIdPresentation => global::Ragtime.Presentation.Service.Get(global::Ragtime.Metadata.PresentationProvider.TypeId, MetadataId, null);

    bool GetHasValue(int flag) => ΞHasValue[1 << flag];

    void SetHasValue(int flag, bool value = true) => ΞHasValue[1 << flag] = value;

    #endregion

    #region Tables

    public static ITable<Document> Table() => Database.GetTable<Document>();

    public static ITable<T> Table<T>() where T : Document => Database.GetTable<T>();

    public static ITable<Document> Table(bool withCalculatedFields) => Database.GetTable<Document>();

    public static IQueryable<Document> ApplyParameters(IQueryable<Document> data, Parameters parameters)
    {
      parameters.Complete();
      parameters.Validate();
      data = global::Ragtime.TableViewer.TableFilterExtensions.Where(data, parameters.GetFilter<Document>());
      if (!parameters.WithKilled)
        data = data.Where(_ => !_.Killed);
      return data;
    }

    public static RuleSet GetRuleSet(object _entity)
    {
      var entity = _entity as Document;
      var result = new RuleSet();
      if (entity != null)
        foreach (var trait in entity.ΞTraits.GetActive(entity))
          result.Traits[trait.TypeId] = trait.GetRuleSet();
      var state = global::Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)entity?._State, null, entity?.IsOldEdition ?? false);
      result._State = state;
      if (state.State?.ReadOnly ?? false)
        result.ReadOnly();
      result._State.Hidden = false;
      result._State.ReadOnly = true;
      if (state.State?.Draft == false)
        result.TurnRecommendedIntoRequired();
      if (entity?.Killed ?? false)
        result.ReadOnly();
      else if (entity?.IsOldEdition ?? false)
        result.ReadOnly();
      else if (entity?.HasDraft ?? false)
        result.ReadOnly();
      if (state.State?.Draft == false)
        result.TurnRecommendedIntoRequired();
      return result;
    }

    #endregion

    public void MakeNew()
    {
      BeforeMakeNew.Delegate?.Invoke(this);
      var old = Ref;
      Ref = Guid.Empty;
      FamilyRef = Guid.Empty;
      Killed = false;
      if (ΞStateModelStates != null)
        foreach (var item in ΞStateModelStates)
        {
          item.Ref = Guid.Empty;
          item.FamilyRef = Guid.Empty;
        }
      if (ΞStateModelTransitions != null)
        foreach (var item in ΞStateModelTransitions)
        {
          item.Ref = Guid.Empty;
          item.FamilyRef = Guid.Empty;
        }
      OnMakeNew.Delegate?.Invoke(this, old);
    }

    public static Event<EntityEventHandler<Document>> BeforeMakeNew = new Event<EntityEventHandler<Document>>();
    public static Event<RefObject.NewEventHandler<Guid, Document>> OnMakeNew = new Event<RefObject.NewEventHandler<Guid, Document>>();

    public static IQueryable<Document> Records(bool withKilled, bool withHidden)
    {
      IQueryable<Document> result = Table(true);
      if (!withKilled)
        result = result.Where(_ => !_.Killed);
      if (!withHidden)
        result = result.Where(_ => !_.Hidden);
      return result;
    }

    public static IQueryable<Document> Records() => Records(false, false);
    
    public static IQueryable<Document> Records(bool withKilled) => Records(withKilled, false);

    #region Presentation

    public void GeneratePresentation()
    {
      Presentation = null;
      if (Presentation == null || Presentation == "")
        Presentation = Name ?? "";
    }

    public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") => global::Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), @ref, null) ?? defaultValue;

    [Runtime.Init]
    static void ΞPresentationInitΞ()
    {
      var typeId = new Guid("cc3f89d8-40ee-4a43-b2e6-6c35296334a6");
      OnMakeNew.Add(
        (e, sourceRef) => { e.Presentation = null; },
        "Presentation", new[] { "Numerator" });
      OnComplete.Add(
        (e) => e.GeneratePresentation(),
        "Presentation", new[] { "Numerator" });
      global::Ragtime.Presentation.Service.RegisterProvider(typeId, RefObject.Presentation.Provider);
      AfterStore.Add(
        (e) => RefObject.Record.Update(e),
        "Presentation", new[] { "Numerator" });
      AfterDelete.Add(
        (@ref, getOld) => RefObject.Record.Update(typeId, @ref),
        "Presentation", new[] { "Numerator" });
    }
    #endregion

    #region Get, TryGet
    public static Document Get(Guid @ref, bool withTableParts = false)
    {
      var result = TryGet(@ref, withTableParts);
      OperationError.ThrowIf(result == null, "C549B6378222.Document", $"Document не найден.Ref={@ref}");
      return result;
    }

    public static Document TryGet(Guid @ref, bool withTableParts = false)
    {
      var result = Records(true, true)
        .Where(_ => _.Ref == @ref)
        .FirstOrDefault();
      if (result != null && withTableParts)
        result.LoadTableParts();
      return result;
    } 
    #endregion

    #region Write
    public void Write()
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        Complete();
        Calculate();
        Validate();
        Store();
        trans.Commit();
      }
    }
    public static void Write(IEnumerable<Document> records)
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        foreach (var rec in records)
        {
          rec.Complete();
          rec.Calculate();
          rec.Validate();
        }
        Store(records);
        trans.Commit();
      }
    }
    #endregion

    #region Complete
    public void Complete()
    {
      Ver = Guid.NewGuid();
      OnComplete.Delegate?.Invoke(this);
      ApplyRules();
      if (FamilyRef.IsNullOrEmpty())
        FamilyRef = this.Ref;
    }

    public static Event<EntityEventHandler<Document>> OnComplete = new Event<EntityEventHandler<Document>>();
    #endregion

    #region Calculate
    public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
    {
      var result = new HashSet<string>();
      Action<IEnumerable<string>> callback = value =>
      {
        foreach (var member in value)
          result.Add(member);
      };
      OnCalculate.Delegate?.Invoke(this, sources, callback);
      return result;
    }

    public static Event<Calculation.CalculationEventHandler<Document>> OnCalculate = new Event<Calculation.CalculationEventHandler<Document>>();
    #endregion

    #region Validate
    public void Validate()
    {
      Document old = null;
      Func<Document> getOld = () =>
      {
        if (old == null && this.Ref != Guid.Empty)
          using (Ragtime.Data.Database.UseMarsClone())
            old = TryGet(this.Ref);
        return old;
      };
      EntityDiff diff = null;
      Func<EntityDiff> getDiff = () => { if (diff == null) diff = new Diff().Get(getOld(), this); return diff; };
      var ruleSet = GetRuleSet(this);
      string location = $"Документ{(this.Presentation == null ? "" : ".\n(" + this.Presentation + ")")}";
      ApplicationError.ThrowIf(ruleSet.Ref.Required == true & Ref.IsNullOrEmpty(), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true & FamilyRef.IsNullOrEmpty(), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Presentation.Required == true & (this.Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Hidden.Required == true & Hidden.IsNullOrEmpty(), () => $"Поле 'Признак скрытой записи': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Ver.Required == true & Ver.IsNullOrEmpty(), () => $"Поле 'Ver': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Killed.Required == true & Killed.IsNullOrEmpty(), () => $"Поле 'Удалено': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Parent.Required == true & ParentRef.IsNullOrEmpty(), () => $"Поле 'Родитель': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.IsFolder.Required == true & IsFolder.IsNullOrEmpty(), () => $"Поле 'IsFolder': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.CanHaveChildren.Required == true & CanHaveChildren.IsNullOrEmpty(), () => $"Поле 'CanHaveChildren': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.LabelThumbprint.Required == true & LabelThumbprint.IsNullOrEmpty(), () => $"Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Edition.Required == true & Edition.IsNullOrEmpty(), () => $"Поле 'Редакция': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.CreateEditionDate.Required == true & CreateEditionDate.IsNullOrEmpty(), () => $"Поле 'Дата создания редакции': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.CreateEditionUser.Required == true & CreateEditionUserRef.IsNullOrEmpty(), () => $"Поле 'Кто создал редакцию': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.DraftRef.Required == true & DraftRef.IsNullOrEmpty(), () => $"Поле 'Ссылка на черновик': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.HasDraft.Required == true & HasDraft.IsNullOrEmpty(), () => $"Поле 'Есть черновик': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.CreateUser.Required == true & CreateUserRef.IsNullOrEmpty(), () => $"Поле 'Кто создал': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.CreateDate.Required == true & CreateDate.IsNullOrEmpty(), () => $"Поле 'Дата создания': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.ModifyUser.Required == true & ModifyUserRef.IsNullOrEmpty(), () => $"Поле 'Кто изменил': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.ModifyDate.Required == true & ModifyDate.IsNullOrEmpty(), () => $"Поле 'Дата изменения': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.LookupText.Required == true & (LookupText?.Trim() ?? "") == "", () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Name.Required == true & (Name?.Trim() ?? "") == "", () => $"Поле 'Название': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.Description.Required == true & (Description?.Trim() ?? "") == "", () => $"Поле 'Описание': значение не указано. Расположение: {location}");
      ApplicationError.ThrowIf(ruleSet.MetadataId.Required == true & MetadataId.IsNullOrEmpty(), () => $"Поле 'Документ в программе': значение не указано. Расположение: {location}");
      Document.StateModelState.Validate(ΞStateModelStates, ruleSet.StateModelState.Columns);
      Document.StateModelTransition.Validate(ΞStateModelTransitions, ruleSet.StateModelTransition.Columns);

      OnValidate.Delegate?.Invoke(this, getOld, getDiff);
    }

    public static Event<RefObject.ValidateEventHandler<Document>> OnValidate = new Event<RefObject.ValidateEventHandler<Document>>();
    #endregion

    #region ApplyRules
    public void ApplyRules()
    {
      if (Ref.IsNullOrEmpty())
        Ref = DbId.New();
      if (Presentation != null && Presentation.Length > 255)
        Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000)
        LookupText = LookupText.Substring(0, 1000);
      LabelThumbprint = Guard.CreateLabel(this);
      Document.StateModelState.Complete(this, ΞStateModelStates);
      Document.StateModelTransition.Complete(this, ΞStateModelTransitions);

      OnApplyRules.Delegate?.Invoke(this);
    }

    public static Event<EntityEventHandler<Document>> OnApplyRules = new Event<EntityEventHandler<Document>>();
    #endregion

    #region Store
    public void Store()
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        ΞPreStore();
        BeforeStore.Delegate?.Invoke(this);
        Database.InsertOrReplace(this);
        if (ΞStateModelStates != null)
        {
          Document.StateModelState.Table(Ref).Delete();
          Database.BulkCopy(ΞStateModelStates);
        }
        if (ΞStateModelTransitions != null)
        {
          Document.StateModelTransition.Table(Ref).Delete();
          Database.BulkCopy(ΞStateModelTransitions);
        }
        WriteLog();
        AfterStore.Delegate?.Invoke(this);
        trans.Commit();
      }
      RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
    }

    public static void Store(IEnumerable<Document> records)
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        foreach (var record in records)
        {
          record.ΞPreStore();
          BeforeStore.Delegate?.Invoke(record);
        }
        Database.Merge(records);
        {
          var refs = records.Where(r => r.ΞStateModelStates != null).Select(a => a.Ref).ToArray();
          Document.StateModelState
            .Table()
            .Where(_ => refs.Contains(_.OwnerRef))
            .Delete();
          Database.BulkCopy(records.Where(r => r.ΞStateModelStates != null).SelectMany(a => a.ΞStateModelStates));
        }
        {
          var refs = records.Where(r => r.ΞStateModelTransitions != null).Select(a => a.Ref).ToArray();
          Document.StateModelTransition
            .Table()
            .Where(_ => refs.Contains(_.OwnerRef))
            .Delete();
          Database.BulkCopy(records.Where(r => r.ΞStateModelTransitions != null).SelectMany(a => a.ΞStateModelTransitions));
        }
        WriteLog(records);
        foreach (var record in records)
          AfterStore.Delegate?.Invoke(record);
        trans.Commit();
      }
      foreach (var record in records)
        RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
    }
    void ΞPreStore()
    {
      string location = $"Документ{(this.Presentation == null ? "" : ".\n(" + this.Presentation + ")")}";
      if (Presentation != null && Presentation.Length > 255)
        Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000)
        LookupText = LookupText.Substring(0, 1000);
      ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => $"Поле 'Название' слишком длинное. Расположение: {location}");
      Document.StateModelState.ΞPreStore(this, ΞStateModelStates);
      Document.StateModelTransition.ΞPreStore(this, ΞStateModelTransitions);
    }

    public static Event<EntityEventHandler<Document>> BeforeStore = new Event<EntityEventHandler<Document>>();
    public static Event<EntityEventHandler<Document>> AfterStore = new Event<EntityEventHandler<Document>>();
    #endregion

    #region Delete
    public static void Delete(Guid @ref)
    {
      Document old;
      using (Data.Database.UseMarsClone())
        old = TryGet(@ref);
      Delete(@ref, () => old);
    }

    static void Delete(Guid @ref, Func<Document> getOld)
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        BeforeDelete.Delegate?.Invoke(@ref, getOld);
        _Delete(@ref);
        AfterDelete.Delegate?.Invoke(@ref, getOld);
        trans.Commit();
      }
    }
    static void _Delete(Guid @ref)
    {
      Document.StateModelState.Table(@ref).Delete();
      Document.StateModelTransition.Table(@ref).Delete();
      Table().Where(_ => _.Ref == @ref).Delete();
    }
    void RefObject.IRefObject._Delete() => _Delete(Ref);
    public void Delete() => Delete(Ref, () => this);

    public static Event<RefObject.DeleteEventHandler<Guid, Document>> BeforeDelete = new Event<RefObject.DeleteEventHandler<Guid, Document>>();
    public static Event<RefObject.DeleteEventHandler<Guid, Document>> AfterDelete = new Event<RefObject.DeleteEventHandler<Guid, Document>>();
    #endregion

    #region Kill
    public void Kill()
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        BeforeKill.Delegate?.Invoke(this);
        Killed = true;
        Store();
        AfterKill.Delegate?.Invoke(this);
        trans.Commit();
      }
    }

    public static Event<EntityEventHandler<Document>> BeforeKill = new Event<EntityEventHandler<Document>>();
    public static Event<EntityEventHandler<Document>> AfterKill = new Event<EntityEventHandler<Document>>();
    #endregion

    #region Revive
    public void Revive()
    {
      OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
      using (var trans = Database.Current.EnterTransaction())
      {
        BeforeRevive.Delegate?.Invoke(this);
        Killed = false;
        Write();
        AfterRevive.Delegate?.Invoke(this);
        trans.Commit();
      }
    }

    public static Event<EntityEventHandler<Document>> BeforeRevive = new Event<EntityEventHandler<Document>>();
    public static Event<EntityEventHandler<Document>> AfterRevive = new Event<EntityEventHandler<Document>>();
    #endregion

    #region Present
    public void Present()
    {
    }
    #endregion

    #region Log

    public void WriteLog() => RefObject.Log.CodeHelper.WriteLog(this);

    public static void WriteLog(IEnumerable<Document> records) => RefObject.Log.CodeHelper.WriteLog(records, Metadata);

    public void AddLog(Log logRecord) => RefObject.Log.CodeHelper.AddLog(this, logRecord);

    public Log AddLog(Action<Log> init) => RefObject.Log.CodeHelper.AddLog(this, init);

    public Log[] GetLog(string op = null) => RefObject.Log.CodeHelper.GetLog(this, op);

    #endregion

    #region IReferencable

    Guid RefObject.IReferencable.TypeId => GetMetadata().Id;

    public IEnumerable<Object> GetTablePart(string name) => name switch
    {
      "StateModelState" => StateModelStates,
      "StateModelTransition" => StateModelTransitions,
      _ => throw new OperationError("18E98E730B62", $"Табличная часть не найдена: {name}"),
    };
    #endregion

    public void RemoveEmptyLinesFromTableParts()
    {
      if (StateModelStates != null)
        for (int i = StateModelStates.Count - 1; i >= 0; i--)
          if (StateModelStates[i].IsEmpty)
            StateModelStates.RemoveAt(i);
      if (StateModelTransitions != null)
        for (int i = StateModelTransitions.Count - 1; i >= 0; i--)
          if (StateModelTransitions[i].IsEmpty)
            StateModelTransitions.RemoveAt(i);
    }

    public void LoadTableParts()
    {
      LoadStateModelStates();
      LoadStateModelTransitions();
    }

    public void LinkTableParts(bool finalize)
    {
      LinkStateModelStates(finalize);
      LinkStateModelTransitions(finalize);
    }

    #region Table parts

    public List<Document.StateModelState> StateModelStates
    {
      get
      {
        LoadStateModelStates();
        return ΞStateModelStates;
      }
      set => ΞStateModelStates = value;
    }

    public void LoadStateModelStates()
    {
      if (ΞStateModelStates == null)
      {
        List<Document.StateModelState> items;
        if (this.Ref == Guid.Empty)
          items = new List<Document.StateModelState>();
        else
          using (Data.Database.UseMarsClone())
            items = Document.StateModelState.Records(this.Ref).ToList();
        ΞStateModelStates = items;
        LinkStateModelStates(false);
      }
    }

    public void LinkStateModelStates(bool finalize)
    {
      if (finalize)
        ΞStateModelStates = ΞStateModelStates ?? new List<Document.StateModelState>();
      if (ΞStateModelStates != null)
        foreach (var item in ΞStateModelStates)
          item.Owner = this;
    }

    public List<Document.StateModelTransition> StateModelTransitions
    {
      get
      {
        LoadStateModelTransitions();
        return ΞStateModelTransitions;
      }
      set => ΞStateModelTransitions = value;
    }

    public void LoadStateModelTransitions()
    {
      if (ΞStateModelTransitions == null)
      {
        List<Document.StateModelTransition> items;
        if (this.Ref == Guid.Empty)
          items = new List<Document.StateModelTransition>();
        else
          using (Data.Database.UseMarsClone())
            items = Document.StateModelTransition.Records(this.Ref).ToList();
        ΞStateModelTransitions = items;
        LinkStateModelTransitions(false);
      }
    }

    public void LinkStateModelTransitions(bool finalize)
    {
      if (finalize)
        ΞStateModelTransitions = ΞStateModelTransitions ?? new List<Document.StateModelTransition>();
      if (ΞStateModelTransitions != null)
        foreach (var item in ΞStateModelTransitions)
          item.Owner = this;
    }

    #endregion

    #region Api

    [Runtime.Init]
    static void ΞApiInitΞ()
    {
      Ragtime.Ref<Document>.Initialize();
      Array<Ragtime.Ref<Document>>.Initialize();
      OnTransition += RefObject.Attachment.ProcessTransition;
      OnDeserialized += (e) => e.LinkTableParts(true);
    }

    [System.Runtime.Serialization.OnDeserialized]
    void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
    {
      OnDeserialized?.Invoke(this);
    }

    #endregion

    #region Guard

    public static Security.UnsecuredGuard Guard => new Security.UnsecuredGuard();

    Security.IGuard RefObject.IRefObject.Guard => Guard;

    #endregion

    #region Security

    public static IQueryable<Document> PermittedRecords(bool withKilled)
      => Guard.Permitted<Document>(Records(withKilled), _ => _.LabelThumbprint);

    public static IQueryable<Document> PermittedRecords()
      => PermittedRecords(false);

    #endregion

    #region Editions

    public void NewEdition()
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        var getOld = RefObject.Edition.CodeHelper.Create(this);
        Write();
        trans.Commit();
      }
    }

    public Document DeleteEdition()
    {
      using (var trans = Database.Current.EnterTransaction())
      {
        var snapshot = RefObject.Edition.CodeHelper.GetPrevEdition(this);
        var result = RefObject.Edition.CodeHelper.Delete<Document>(this, snapshot);
        result.Write();
        trans.Commit();
        return result;
      }
    }

    RefObject.IRefObject RefObject.IHasEditions.DeleteEdition() => DeleteEdition();

    [Client.Ui]
    public static Guid PrintEdition(Guid @ref, int edition)
    {
      Guid result = Guid.Empty;
      return result;
    }

    public static Document TryGetEdition(Guid @ref, int n) => RefObject.Data.GetEdition(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), @ref, n) as Document;

    public static Document GetEdition(Guid @ref, int n) => RefObject.Data.GetEdition(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), @ref, n) as Document;

    public static Document GetEditionAt(Guid @ref, DateTimeOffset date) => RefObject.Edition.CodeHelper.TryGetAt<Document>(@ref, date);

    public Document TryGetPrevEdition() => TryGetEdition(this.Ref, Edition - 1);

    [Runtime.Init]
    public static void ΞEditionInitΞ()
    {
      OnMakeNew += (e, sourceRef) =>
      {
        e.DraftRef = Guid.Empty;
        e.HasDraft = false;
        e.Edition = 0;
        e.CreateEditionUserRef = Guid.Empty;
        e.CreateEditionDate = default;
      };
      OnComplete += (e) =>
      {
        if (e.Edition == 0)
        {
          e.Edition = 1;
          e.CreateEditionUserRef = Security.User.Current.Ref;
          e.CreateEditionDate = DateUtils.ClientNow;
        }
        e.HasDraft = e.DraftRef.IsNotNullOrEmpty();
      };
      OnValidate += (e, getOld, getDiff) =>
      {
        OperationError.ThrowIf(e.IsOldEdition, "A582CF1EECB2.Document", "IsOldEdition==true");
        if (e.DraftRef.IsNotNullOrEmpty())
        {
          var old = getOld();
          if (old.DraftRef.IsNotNullOrEmpty())
          {
            var modified = getDiff().GetQuery().IgnoreUnstable().Modified();
            ApplicationError.ThrowIf(modified, $"У документа имеется черновик следущей редакции, поэтому его изменения запрещены. Документ: {old.Presentation}");
          }
        }
      };
    }
    #endregion

    #region History

    [Runtime.Init]
    public static void ΞHistoryInitΞ()
    {
      BeforeKill += (e) => e.AddLog(RefObject.Log.Killed());
      BeforeRevive += (e) => e.AddLog(RefObject.Log.Revived());
      OnMakeNew += (e, sourceRef) =>
      {
        e.CreateUserRef = Guid.Empty;
        e.CreateDate = default;
        e.ModifyUserRef = Guid.Empty;
        e.ModifyDate = default;
      };
      OnComplete += (e) =>
      {
        if (e.Ref.IsNullOrEmpty())
        {
          e.CreateUserRef = Security.User.Current.Ref;
          e.CreateDate = DateUtils.ClientNow;
        }
        e.ModifyUserRef = Security.User.Current.Ref;
        e.ModifyDate = DateUtils.ClientNow;
      };
    }
    #endregion

    #region StateModel

    public void ExecuteTransition(string name, string comment = null, bool checkPermission = false, Func<Metadata.Transition, bool> checkTransition = null)
    {
      var stateModel = GetStateModel(this);
      var stateBefore = stateModel.GetState((int)_State);
      var transition = stateModel.GetTransition(name, true);
      var transitionInstance = new global::Ragtime.StateModel.TransitionInstance(transition);
      var stateAfter = transition.ToState;
      var result = new global::Ragtime.StateModel.TransitionResult(transition);
      stateModel.IsValidTransition(stateBefore, transition, true);
      // Проверка наличия прав на выполнения перехода
      if (checkTransition != null && !checkTransition(transition))
        return;
      using (var trans = Database.Current.EnterTransaction())
      {
        if (stateBefore.Draft && !stateAfter.Draft)
        {
          RefObject.Edition.CodeHelper.LeaveDraft<Document>(this);
        }
        var builtIn = stateModel.GetBuiltInTransition(transition);
        if (builtIn != null)
        {
          var motions = new Motions(this, transitionInstance);
          motions.Write();
        }
        this._State = (DocumentState)stateAfter.Value;
        AddLog(global::Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, builtIn, Security.User.Current.Ref, comment));
        Write();
        if (!stateBefore.Draft && stateAfter.Draft)
        {
          RefObject.Edition.CodeHelper.EnterDraft<Document>(this, false);
        }
        if (!result.Success)
          throw new Ragtime.StateModel.TransitionFailedException(result.ErrorMessage, transition);
        OnTransition.Delegate?.Invoke(this, transition);
        trans.Commit();
      }
    }

    public void ProcessFailedTransition(Ragtime.StateModel.TransitionFailedException error)
    {
      var rethrow = true;
      if (rethrow)
        throw error;
    }

    int global::Ragtime.StateModel.IHasStateModel._State 
    {
      get => (int)_State;
      set => _State = (DocumentState)value;
    }

    Metadata.StateModel StateModel.IHasStateModel.GetStateModel() => GetStateModel(this);

    public DocumentState State() => this._State & (DocumentState)255;

    public bool IsDraft => GetStateModel().GetState((int)_State, false)?.Draft ?? false;

    public string StateCaption => GetStateModel().States.Get((int)_State).Ui.Caption;

    public static Metadata.StateModel GetStateModel() => GetStateModel(null);
    
    public static Metadata.StateModel GetStateModel(Document entity) 
    {
      var result = Ragtime.StateModel.Metadata.Extend(Metadata.Id, Metadata.StateModel);
      return result;
    }

    public bool CheckState(DocumentState state, bool strict = true, bool throwException = true) =>
      Ragtime.RefObject.Data.CheckState(this, (int)state, strict, throwException);

    
    public void ExecuteMakeReadyTransition() => ExecuteTransition("MakeReady");
  
    public void ExecuteLoadTransition() => ExecuteTransition("Load");
  
    public void ExecuteMakeProjectValidTransition() => ExecuteTransition("MakeProjectValid");
  
    public void ExecuteMakeProjectInvalidTransition() => ExecuteTransition("MakeProjectInvalid");
  
    public void ExecuteMakeProjectDraftTransition() => ExecuteTransition("MakeProjectDraft");
  
    public void ExecuteMakeLoadedValidTransition() => ExecuteTransition("MakeLoadedValid");
  
    public void ExecuteMakeLoadedInvalidTransition() => ExecuteTransition("MakeLoadedInvalid");
  
    public void ExecuteMakeInvalidValidTransition() => ExecuteTransition("MakeInvalidValid");
  
    public void ExecuteBackToDraftTransition() => ExecuteTransition("BackToDraft");
    

    [Runtime.Init]
    public static void ΞStateModelInitΞ()
    {
      Array<DocumentState>.Initialize();
      LinqToDB.Linq.Expressions.MapMember<Document>(_ => _.State(), (Expression<Func<Document, int>>)(r => (int)r._State & 255));
      BeforeKill += (e) =>
      {
        ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии 'Черновик'");
      };
      BeforeRevive += (e) =>
      {
        e._State = DocumentState.Draft;
      };
      OnMakeNew += (e, sourceRef) =>
      {
        e._State = DocumentState.Draft;
      };
      global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("112ce939-b93a-fd25-3b7c-5beebfe2ea60"), global::Ragtime.Enum.Presentation.Provider);
      global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("b283f184-b5e4-dca3-0191-794af2f516d0"), global::Ragtime.Enum.Presentation.Provider);
    }

    [Runtime.InitContent]
    public static void ΞStateModelInitContentΞ()
    {
      using (Data.Database.Use("Main"))
      {
        global::Ragtime.Enum.Record.Update(GetStateModel().StateEnum);
        global::Ragtime.Enum.Record.Update(GetStateModel().TransitionEnum);
      }
    }
    #endregion

    #region Hierarchy

    public static void _Repost(Guid @ref, bool ignoreTotals)
    {
      new Reposter(@ref, ignoreTotals).Run();
    }

    public static IEnumerable<DbService.Job> _GetRecalcTotalsJobs()
    {
      yield break;
    }

    [Runtime.Init]
    public static void ΞHierarchyInitΞ()
    {
      var typeId = Metadata.Id;
      OnValidate += (e, getOld, getDiff) =>
      {
        var tree = RefObject.Data.GetTree<Document>(null, null);
        // Проверяем на цикличность
        ApplicationError.ThrowIf(
          tree.IsSubtreePart(e.ParentRef, e.Ref),
          "Родитель указан неверно. Указанный родитель является ребенком этой записи или этой же записью");
        // Проверяем может ли тот, кого указали в родители, иметь детей
        ApplicationError.ThrowIf(
          e.ParentRef != Guid.Empty && !tree.CanHaveChildren(e.ParentRef),
          "Указанный родитель не может иметь дочерних элементов");
        // Проверяем, если элемент не папка, на наличие детей-папок
        ApplicationError.ThrowIf(
          !e.IsFolder && tree.HasChildFolders(e.Ref),
          "Среди детей элемента имеются папки, что не допускается");
      };
      AfterStore += (e) => Ragtime.Data.Hierarchy.Service.Update(typeId, e.Ref, e.ParentRef, e.IsFolder, e.CanHaveChildren);
      AfterDelete += (@ref, getOld) =>
      {
        Ragtime.Data.Hierarchy.Service.Forget(typeId);
      };
    }
    #endregion

    #region FullTextLookup

    public void GenerateLookupText()
    {
      var builder = new RefObject.FullTextBuilder();
      builder.Add(Presentation, false);
      LookupText = builder.Build();
    }

    [Runtime.Init]
    public static void ΞFullTextLookupInitΞ()
    {
      OnMakeNew.Add(
        (e, sourceRef) => { e.LookupText = null; },
        "FullText", new[] { "Presentation" });
      OnComplete.Add(
        (e) =>
        {
          e.GenerateLookupText();
          if (e.ΞStateModelStates != null)
            foreach (var item in e.ΞStateModelStates)
              item.GenerateLookupText();
          if (e.ΞStateModelTransitions != null)
            foreach (var item in e.ΞStateModelTransitions)
              item.GenerateLookupText();
        },
        "FullText", new[] { "Presentation" });
    }
    #endregion

    #region Traits

    public T GetTrait<T>(bool create = false) where T : RefObject.ITrait => ΞTraits.Get<T>(this, create, false);

    public IEnumerable<RefObject.ITrait> GetTraits() => ΞTraits.GetActive(this);

    public void SetTrait<T>(T value) where T : RefObject.ITrait => ΞTraits.Set(this, value);

    public void RemoveTrait<T>() => ΞTraits.Remove<T>();

    ref RefObject.Traits RefObject.IRefObject.Traits => ref this.ΞTraits;

    public static void OnQueryTrait<T>(Func<Document, T> handler) where T : RefObject.ITrait => RefObject.Traits.SetQueryTraitHandle(typeof(Document), typeof(T), (a => handler(a as Document)));

    [Runtime.Init]
    public static void ΞTraitsInitΞ()
    {
      var type = typeof(Document);
      if (!RefObject.Trait.Exists(type))
        return;
      BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
      OnMakeNew += (owner, sourceRef) => RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
      OnComplete += (owner) => RefObject.Trait.CodeHelper.Complete(owner);
      OnCalculate += (owner, sources, result) => RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
      OnValidate += (owner, getOld, getDiff) => RefObject.Trait.CodeHelper.Validate(owner);
      OnApplyRules += (owner) => RefObject.Trait.CodeHelper.ApplyRules(owner);
      BeforeStore += (owner) => RefObject.Trait.CodeHelper.BeforeStore(owner);
      AfterStore += (owner) => RefObject.Trait.CodeHelper.Store(owner);
      BeforeDelete += (ownerRef, getOld) => RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, () => getOld());
      AfterDelete += (ownerRef, getOld) => RefObject.Trait.CodeHelper.Delete(type, ownerRef, () => getOld());
      BeforeKill += (owner) => RefObject.Trait.CodeHelper.BeforeKill(owner);
      AfterKill += (owner) => RefObject.Trait.CodeHelper.AfterKill(owner);
      BeforeRevive += (owner) => RefObject.Trait.CodeHelper.BeforeRevive(owner);
      AfterRevive += (owner) => RefObject.Trait.CodeHelper.AfterRevive(owner);
    }
    #endregion

    #region Slaves

    public static IEnumerable<global::Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
    {
      return null;
    }

    public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
    {
      return null;
    }

    public static TypedRef GetMaster(Guid @ref)
    {
      var result = new TypedRef();
      return result;
    }

    [Runtime.Init]
    static void ΞSlavesInitΞ()
    {
      AfterStore.Add((e) =>
      {
        if (e.GetHasValue(1))
          RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
      });
      AfterDelete.Add((@ref, getOld) =>
      {
        RefObject.Slaves.CodeHelper.DeleteSlaves<Document>(Metadata.Id, @ref);
      });
      AfterKill.Add((e) =>
      {
        RefObject.Slaves.CodeHelper.KillSlaves<Document>(Metadata.Id, e.Ref);
        e.ΞSlaves = null;
        e.SetHasValue(1, false);
      });
      AfterRevive.Add((e) =>
      {
        RefObject.Slaves.CodeHelper.ReviveSlaves<Document>(Metadata.Id, e.Ref);
        e.ΞSlaves = null;
        e.SetHasValue(1, false);
      });
      BeforeMakeNew.Add((e) =>
      {
        e.Slaves = e.Slaves;
      });
      OnMakeNew.Add((e, sourceRef) =>
      {
        foreach (var slave in e.Slaves)
        {
          slave.MakeNew();
        }
      });
    }
    #endregion

    #region IExportable
    Metadata.IMetadataObject ImportExport.IExportable.Metadata => Metadata;

    string ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

    string ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;

    void ImportExport.IExportable.Validate() => RefObject.ImportExport.CodeHelper.ExportValidate(this);

    IEnumerable<ImportExport.IExportable> ImportExport.IExportable.GetSlaves() => Slaves.Cast<ImportExport.IExportable>();

    #endregion

    #region IImportable

    string ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

    string ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;

    bool ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

    void ImportExport.IImportable.Write() => Write();

    void ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

    #endregion

    #region nested types

    public static Event<RefObject.TransitionEventHandler<Document>> OnTransition = new Event<RefObject.TransitionEventHandler<Document>>();
    public static Event<RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<RefObject.StoreSlaveEventHandler<Guid>>();

    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.Metadata.MetadataAttribute(typeof(Document), "TableParts[StateModelState]", false)]    
    [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\Document.metadata")]
    [global::Ragtime.Metadata.MetadataItemAttribute(typeof(Document), "5e3e26fc-da32-b040-e5d4-50e892597917", "TableParts[StateModelState]")]
    [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_State", IsColumnAttributeRequired = true)]
    public class StateModelState : global::Ragtime.RefObject.IHasFulltextLookup, global::Ragtime.RefObject.IReferencable
    {
      Guid ΞRef;
      Guid ΞFamilyRef;
      string ΞPresentation;
      Guid ΞOwnerRef;
      Document ΞOwner;
      int ΞN;
      string ΞLookupText;
      string ΞName;
      bool ΞTerminal;

      public static Metadata.TablePart Metadata => Document.Metadata.TableParts.Get("StateModelState");
      public Metadata.TablePart GetMetadata() => Metadata;

      #region Properties

      [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
      public Guid Ref { get => ΞRef; set => ΞRef = value; }
      public static Metadata.Field RefMetadata => Metadata.Fields.Get("Ref");

      [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
      public Guid FamilyRef { get => ΞFamilyRef; set => ΞFamilyRef = value; }
      public static Metadata.Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

      [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
      public string Presentation { get => ΞPresentation; set => ΞPresentation = value; }
      public static Metadata.Field PresentationMetadata => Metadata.Fields.Get("Presentation");

      [LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
      [Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
      public Guid OwnerRef { get => ΞOwnerRef; set => ΞOwnerRef = value; }
      public static Metadata.Field OwnerRefMetadata => Metadata.Fields.Get("OwnerRef");

      [LinqToDB.Mapping.Association(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull = true)]
      public Document Owner
      {
        get => CodeHelper.GetCached<Document>(OwnerRef, ref ΞOwner);
        set => CodeHelper.SetCached<Document>(ref ΞOwner, value, a => OwnerRef = a);
      }
      public string OwnerPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), OwnerRef, null);

      [LinqToDB.Mapping.Column("N", CanBeNull = false, DataType = LinqToDB.DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
      [Ragtime.Data.ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
      public int N { get => ΞN; set => ΞN = value; }
      public static Metadata.Field NMetadata => Metadata.Fields.Get("N");

      [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
      public string LookupText { get => ΞLookupText; set => ΞLookupText = value; }
      public static Metadata.Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

      [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
      public string Name { get => ΞName; set => ΞName = value; }
      public static Metadata.Field NameMetadata => Metadata.Fields.Get("Name");

      [LinqToDB.Mapping.Column("Terminal", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
      [Ragtime.Data.ColumnDeclaration(Name = "Terminal", DataType = LinqToDB.DataType.Boolean)]
      public bool Terminal { get => ΞTerminal; set => ΞTerminal = value; }
      public static Metadata.Field TerminalMetadata => Metadata.Fields.Get("Terminal");

      #endregion

      public static ITable<Document.StateModelState> Table() => Database.GetTable<Document.StateModelState>();
      public static ITable<T> Table<T>() where T : Document.StateModelState => Database.GetTable<T>();
      public static ITable<Document.StateModelState> Table(bool withCalculatedFields) => Database.GetTable<Document.StateModelState>();

      #region Queries
      public void GenerateLookupText()
      {
        var builder = new RefObject.FullTextBuilder();
        builder.Add(Presentation, false);
        LookupText = builder.Build();
      }
      public static IQueryable<StateModelState> Records(bool withKilled, bool withHidden)
      {
        IQueryable<StateModelState> result = Table(true);
        if (!withKilled)
          result = result.Where(_ => !_.Owner.Killed);
        if (!withHidden)
          result = result.Where(_ => !_.Owner.Hidden);
        return result;
      }
      public static IQueryable<StateModelState> Records() => Records(false, false);
      public static IQueryable<StateModelState> Records(bool withKilled) => Records(withKilled, false);
      public static IQueryable<StateModelState> Records(Guid ownerRef) => Records(true, true).Where(_ => _.OwnerRef == ownerRef);
      public static IQueryable<StateModelState> Table(Guid ownerRef) => Table().Where(_ => _.OwnerRef == ownerRef);
      public static IQueryable<StateModelState> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.Owner.LabelThumbprint);
      public static IQueryable<StateModelState> PermittedRecords() => PermittedRecords(false);
      #endregion

      public static StateModelState Get(Guid @ref, bool withTableParts = false)
      {
        var result = TryGet(@ref);
        OperationError.ThrowIf(result == null, "B2510A2F093F.Document.StateModelState", $"Document.StateModelState not found. Ref={@ref}");
        return result;
      }

      public static StateModelState TryGet(Guid @ref, bool withTableParts = false) => Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
      Guid RefObject.IReferencable.TypeId => GetMetadata().Id;

      #region IClonable
      public StateModelState Clone()
      {
        var result = new StateModelState
        {
          Ref = this.Ref,
          FamilyRef = this.FamilyRef,
          Presentation = this.Presentation,
          OwnerRef = this.OwnerRef,
          N = this.N,
          LookupText = this.LookupText,
          Name = this.Name,
          Terminal = this.Terminal,
        };
        result.OwnerRef = Guid.Empty;
        result.Ref = Guid.Empty;
        result.FamilyRef = Guid.Empty;

        return result;
      }
      #endregion

      public void GeneratePresentation()
      {
      }

      [Runtime.Init]
      static void ΞPresentationInitΞ()
      {
        var typeId = new Guid("5e3e26fc-da32-b040-e5d4-50e892597917");
        Document.BeforeStore += (e) => RefObject.Record.ForgetLater(typeId, e.Ref, e.StateModelStates);
        Document.AfterStore += (e) => RefObject.Record.Update(typeId, e.Ref, e.StateModelStates);
        Document.BeforeDelete += (@ref, getOld) => RefObject.Record.Update(typeId, getOld().StateModelStates.Select(a => a.Ref), null);
        global::Ragtime.Presentation.Service.RegisterProvider(typeId, RefObject.Presentation.Provider);
      }


      public static void Complete(Document owner, List<Document.StateModelState> items)
      {
        if (items != null)
        {
          for (var i = 0; i < items.Count; i++)
          {
            var item = items[i];
            item.N = i + 1;
            item.Owner = owner;
            item.GeneratePresentation();
            if (item.Ref.IsNullOrEmpty())
              item.Ref = DbId.New();
            if (item.Presentation != null && item.Presentation.Length > 255)
              item.Presentation = item.Presentation.Substring(0, 255);
            if (item.LookupText != null && item.LookupText.Length > 1000)
              item.LookupText = item.LookupText.Substring(0, 1000);
            if (item.FamilyRef.IsNullOrEmpty())
              item.FamilyRef = item.Ref;
          }
        }
      }
      public static void Validate(List<Document.StateModelState> items, StateModelState.RuleSet ruleSet)
      {
        if (items != null)
          foreach (var item in items)
          {
            string location = $"Состояние, строка {item.N}";
            ApplicationError.ThrowIf(ruleSet.Ref.Required == true & item.Ref.IsNullOrEmpty(), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true & item.FamilyRef.IsNullOrEmpty(), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Presentation.Required == true & (item.Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Owner.Required == true & item.OwnerRef.IsNullOrEmpty(), () => $"Поле 'Объект-владелец': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.N.Required == true & item.N.IsNullOrEmpty(), () => $"Поле '№': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.LookupText.Required == true & (item.LookupText?.Trim() ?? "") == "", () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Name.Required == true & (item.Name?.Trim() ?? "") == "", () => $"Поле 'Имя': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Terminal.Required == true & item.Terminal.IsNullOrEmpty(), () => $"Поле 'Терминальное': значение не указано. Расположение: {location}");
          }
      }
      internal static void ΞPreStore(Document owner, List<Document.StateModelState> items)
      {
        if (items != null)
        {
          for (var i = 0; i < items.Count; i++)
          {
            var item = items[i];
            string location = $"Состояние, строка {item.N}";
            item.N = i + 1;
            item.Owner = owner;
            if (item.Presentation != null && item.Presentation.Length > 255)
              item.Presentation = item.Presentation.Substring(0, 255);
            if (item.LookupText != null && item.LookupText.Length > 1000)
              item.LookupText = item.LookupText.Substring(0, 1000);
            ApplicationError.ThrowIf(item.Name != null && item.Name.Length > 255, () => $"Поле 'Имя' слишком длинное. Расположение: {location}");
          }
        }
      }
      public bool IsEmpty
      {
        get
        {
          bool? result = null;
          if (result == null)
            result = Presentation.IsNullOrEmpty() &&
              LookupText.IsNullOrEmpty() &&
              Name.IsNullOrEmpty() &&
              Terminal.IsNullOrEmpty();
          return result.Value;
        }
      }

      [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
      public class RuleSet : Ragtime.ViewModel.IRuleSet
      {
        public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = true,
          Recommended = true,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Owner = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState N = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        [Newtonsoft.Json.JsonIgnore]
        public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Terminal = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
        public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
        {
          if (action == null) return;
          action(Ref);
          action(FamilyRef);
          action(Presentation);
          action(Owner);
          action(N);
          action(Name);
          action(Terminal);
        }
        public void ReadOnly() => ForEach((a) => a.ReadOnly = true);
        public void TurnRecommendedIntoRequired() => ForEach((a) => { if (a.Recommended == true) a.Required = true; });
      }
    }

    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.Metadata.MetadataAttribute(typeof(Document), "TableParts[StateModelTransition]", false)]    
    [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\Document.metadata")]
    [global::Ragtime.Metadata.MetadataItemAttribute(typeof(Document), "28085eb3-76a3-8c0e-a6a0-4966dfe6a545", "TableParts[StateModelTransition]")]
    [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_Transition", IsColumnAttributeRequired = true)]
    public class StateModelTransition : global::Ragtime.RefObject.IHasFulltextLookup, global::Ragtime.RefObject.IReferencable
    {
      Guid ΞRef;
      Guid ΞFamilyRef;
      string ΞPresentation;
      Guid ΞOwnerRef;
      Document ΞOwner;
      int ΞN;
      string ΞLookupText;
      string ΞName;
      Guid ΞFromRef;
      Document.StateModelState ΞFrom;
      Guid ΞToRef;
      Document.StateModelState ΞTo;
      string ΞEdsSet;
      string ΞEdsDrop;
      bool ΞIsBack;

      public static Metadata.TablePart Metadata => Document.Metadata.TableParts.Get("StateModelTransition");
      public Metadata.TablePart GetMetadata() => Metadata;

      #region Properties

      [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
      public Guid Ref { get => ΞRef; set => ΞRef = value; }
      public static Metadata.Field RefMetadata => Metadata.Fields.Get("Ref");

      [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
      public Guid FamilyRef { get => ΞFamilyRef; set => ΞFamilyRef = value; }
      public static Metadata.Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

      [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
      public string Presentation { get => ΞPresentation; set => ΞPresentation = value; }
      public static Metadata.Field PresentationMetadata => Metadata.Fields.Get("Presentation");

      [LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
      [Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
      public Guid OwnerRef { get => ΞOwnerRef; set => ΞOwnerRef = value; }
      public static Metadata.Field OwnerRefMetadata => Metadata.Fields.Get("OwnerRef");

      [LinqToDB.Mapping.Association(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull = true)]
      public Document Owner
      {
        get => CodeHelper.GetCached<Document>(OwnerRef, ref ΞOwner);
        set => CodeHelper.SetCached<Document>(ref ΞOwner, value, a => OwnerRef = a);
      }
      public string OwnerPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), OwnerRef, null);

      [LinqToDB.Mapping.Column("N", CanBeNull = false, DataType = LinqToDB.DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
      [Ragtime.Data.ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
      public int N { get => ΞN; set => ΞN = value; }
      public static Metadata.Field NMetadata => Metadata.Fields.Get("N");

      [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
      public string LookupText { get => ΞLookupText; set => ΞLookupText = value; }
      public static Metadata.Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

      [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
      public string Name { get => ΞName; set => ΞName = value; }
      public static Metadata.Field NameMetadata => Metadata.Fields.Get("Name");

      [LinqToDB.Mapping.Column("FromRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "FromRef", DataType = LinqToDB.DataType.Guid)]
      public Guid FromRef { get => ΞFromRef; set => ΞFromRef = value; }
      public static Metadata.Field FromRefMetadata => Metadata.Fields.Get("FromRef");

      [LinqToDB.Mapping.Association(ThisKey = "FromRef", OtherKey = "Ref", CanBeNull = true)]
      public Document.StateModelState From
      {
        get => CodeHelper.GetCached<Document.StateModelState>(FromRef, ref ΞFrom);
        set => CodeHelper.SetCached<Document.StateModelState>(ref ΞFrom, value, a => FromRef = a);
      }
      public string FromPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("5e3e26fc-da32-b040-e5d4-50e892597917"), FromRef, null);

      [LinqToDB.Mapping.Column("ToRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
      [Ragtime.Data.ColumnDeclaration(Name = "ToRef", DataType = LinqToDB.DataType.Guid)]
      public Guid ToRef { get => ΞToRef; set => ΞToRef = value; }
      public static Metadata.Field ToRefMetadata => Metadata.Fields.Get("ToRef");

      [LinqToDB.Mapping.Association(ThisKey = "ToRef", OtherKey = "Ref", CanBeNull = true)]
      public Document.StateModelState To
      {
        get => CodeHelper.GetCached<Document.StateModelState>(ToRef, ref ΞTo);
        set => CodeHelper.SetCached<Document.StateModelState>(ref ΞTo, value, a => ToRef = a);
      }
      public string ToPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("5e3e26fc-da32-b040-e5d4-50e892597917"), ToRef, null);

      [LinqToDB.Mapping.Column("EdsSet", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "EdsSet", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
      public string EdsSet { get => ΞEdsSet; set => ΞEdsSet = value; }
      public static Metadata.Field EdsSetMetadata => Metadata.Fields.Get("EdsSet");

      [LinqToDB.Mapping.Column("EdsDrop", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
      [Ragtime.Data.ColumnDeclaration(Name = "EdsDrop", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
      public string EdsDrop { get => ΞEdsDrop; set => ΞEdsDrop = value; }
      public static Metadata.Field EdsDropMetadata => Metadata.Fields.Get("EdsDrop");

      [LinqToDB.Mapping.Column("IsBack", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
      [Ragtime.Data.ColumnDeclaration(Name = "IsBack", DataType = LinqToDB.DataType.Boolean)]
      public bool IsBack { get => ΞIsBack; set => ΞIsBack = value; }
      public static Metadata.Field IsBackMetadata => Metadata.Fields.Get("IsBack");

      #endregion

      public static ITable<Document.StateModelTransition> Table() => Database.GetTable<Document.StateModelTransition>();
      public static ITable<T> Table<T>() where T : Document.StateModelTransition => Database.GetTable<T>();
      public static ITable<Document.StateModelTransition> Table(bool withCalculatedFields) => Database.GetTable<Document.StateModelTransition>();

      #region Queries
      public void GenerateLookupText()
      {
        var builder = new RefObject.FullTextBuilder();
        builder.Add(Presentation, false);
        LookupText = builder.Build();
      }
      public static IQueryable<StateModelTransition> Records(bool withKilled, bool withHidden)
      {
        IQueryable<StateModelTransition> result = Table(true);
        if (!withKilled)
          result = result.Where(_ => !_.Owner.Killed);
        if (!withHidden)
          result = result.Where(_ => !_.Owner.Hidden);
        return result;
      }
      public static IQueryable<StateModelTransition> Records() => Records(false, false);
      public static IQueryable<StateModelTransition> Records(bool withKilled) => Records(withKilled, false);
      public static IQueryable<StateModelTransition> Records(Guid ownerRef) => Records(true, true).Where(_ => _.OwnerRef == ownerRef);
      public static IQueryable<StateModelTransition> Table(Guid ownerRef) => Table().Where(_ => _.OwnerRef == ownerRef);
      public static IQueryable<StateModelTransition> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.Owner.LabelThumbprint);
      public static IQueryable<StateModelTransition> PermittedRecords() => PermittedRecords(false);
      #endregion

      public static StateModelTransition Get(Guid @ref, bool withTableParts = false)
      {
        var result = TryGet(@ref);
        OperationError.ThrowIf(result == null, "B2510A2F093F.Document.StateModelTransition", $"Document.StateModelTransition not found. Ref={@ref}");
        return result;
      }

      public static StateModelTransition TryGet(Guid @ref, bool withTableParts = false) => Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
      Guid RefObject.IReferencable.TypeId => GetMetadata().Id;

      #region IClonable
      public StateModelTransition Clone()
      {
        var result = new StateModelTransition
        {
          Ref = this.Ref,
          FamilyRef = this.FamilyRef,
          Presentation = this.Presentation,
          OwnerRef = this.OwnerRef,
          N = this.N,
          LookupText = this.LookupText,
          Name = this.Name,
          FromRef = this.FromRef,
          ToRef = this.ToRef,
          EdsSet = this.EdsSet,
          EdsDrop = this.EdsDrop,
          IsBack = this.IsBack,
        };
        result.OwnerRef = Guid.Empty;
        result.Ref = Guid.Empty;
        result.FamilyRef = Guid.Empty;

        return result;
      }
      #endregion

      public void GeneratePresentation()
      {
      }

      [Runtime.Init]
      static void ΞPresentationInitΞ()
      {
        var typeId = new Guid("28085eb3-76a3-8c0e-a6a0-4966dfe6a545");
        Document.BeforeStore += (e) => RefObject.Record.ForgetLater(typeId, e.Ref, e.StateModelTransitions);
        Document.AfterStore += (e) => RefObject.Record.Update(typeId, e.Ref, e.StateModelTransitions);
        Document.BeforeDelete += (@ref, getOld) => RefObject.Record.Update(typeId, getOld().StateModelTransitions.Select(a => a.Ref), null);
        global::Ragtime.Presentation.Service.RegisterProvider(typeId, RefObject.Presentation.Provider);
      }


      public static void Complete(Document owner, List<Document.StateModelTransition> items)
      {
        if (items != null)
        {
          for (var i = 0; i < items.Count; i++)
          {
            var item = items[i];
            item.N = i + 1;
            item.Owner = owner;
            item.GeneratePresentation();
            if (item.Ref.IsNullOrEmpty())
              item.Ref = DbId.New();
            if (item.Presentation != null && item.Presentation.Length > 255)
              item.Presentation = item.Presentation.Substring(0, 255);
            if (item.LookupText != null && item.LookupText.Length > 1000)
              item.LookupText = item.LookupText.Substring(0, 1000);
            if (item.FamilyRef.IsNullOrEmpty())
              item.FamilyRef = item.Ref;
          }
        }
      }
      public static void Validate(List<Document.StateModelTransition> items, StateModelTransition.RuleSet ruleSet)
      {
        if (items != null)
          foreach (var item in items)
          {
            string location = $"Переход, строка {item.N}";
            ApplicationError.ThrowIf(ruleSet.Ref.Required == true & item.Ref.IsNullOrEmpty(), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true & item.FamilyRef.IsNullOrEmpty(), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Presentation.Required == true & (item.Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Owner.Required == true & item.OwnerRef.IsNullOrEmpty(), () => $"Поле 'Объект-владелец': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.N.Required == true & item.N.IsNullOrEmpty(), () => $"Поле '№': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.LookupText.Required == true & (item.LookupText?.Trim() ?? "") == "", () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.Name.Required == true & (item.Name?.Trim() ?? "") == "", () => $"Поле 'Имя': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.From.Required == true & item.FromRef.IsNullOrEmpty(), () => $"Поле 'Откуда': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.To.Required == true & item.ToRef.IsNullOrEmpty(), () => $"Поле 'Куда': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.EdsSet.Required == true & (item.EdsSet?.Trim() ?? "") == "", () => $"Поле 'Создается ЭЦП': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.EdsDrop.Required == true & (item.EdsDrop?.Trim() ?? "") == "", () => $"Поле 'Сбрасывается ЭЦП': значение не указано. Расположение: {location}");
            ApplicationError.ThrowIf(ruleSet.IsBack.Required == true & item.IsBack.IsNullOrEmpty(), () => $"Поле 'Обратный переход': значение не указано. Расположение: {location}");
          }
      }
      internal static void ΞPreStore(Document owner, List<Document.StateModelTransition> items)
      {
        if (items != null)
        {
          for (var i = 0; i < items.Count; i++)
          {
            var item = items[i];
            string location = $"Переход, строка {item.N}";
            item.N = i + 1;
            item.Owner = owner;
            if (item.Presentation != null && item.Presentation.Length > 255)
              item.Presentation = item.Presentation.Substring(0, 255);
            if (item.LookupText != null && item.LookupText.Length > 1000)
              item.LookupText = item.LookupText.Substring(0, 1000);
            ApplicationError.ThrowIf(item.Name != null && item.Name.Length > 255, () => $"Поле 'Имя' слишком длинное. Расположение: {location}");
            ApplicationError.ThrowIf(item.EdsSet != null && item.EdsSet.Length > 50, () => $"Поле 'Создается ЭЦП' слишком длинное. Расположение: {location}");
            ApplicationError.ThrowIf(item.EdsDrop != null && item.EdsDrop.Length > 50, () => $"Поле 'Сбрасывается ЭЦП' слишком длинное. Расположение: {location}");
          }
        }
      }
      public bool IsEmpty
      {
        get
        {
          bool? result = null;
          if (result == null)
            result = Presentation.IsNullOrEmpty() &&
              LookupText.IsNullOrEmpty() &&
              Name.IsNullOrEmpty() &&
              FromRef.IsNullOrEmpty() &&
              ToRef.IsNullOrEmpty() &&
              EdsSet.IsNullOrEmpty() &&
              EdsDrop.IsNullOrEmpty() &&
              IsBack.IsNullOrEmpty();
          return result.Value;
        }
      }

      [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
      public class RuleSet : Ragtime.ViewModel.IRuleSet
      {
        public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = true,
          Recommended = true,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Owner = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = true,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState N = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        [Newtonsoft.Json.JsonIgnore]
        public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState From = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = true,
          Recommended = true,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState To = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = true,
          Recommended = true,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState EdsSet = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState EdsDrop = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public Ragtime.ViewModel.FieldState IsBack = new Ragtime.ViewModel.FieldState
        {
          ReadOnly = false,
          Hidden = false,
          Required = false,
          Recommended = false,
          Disabled = false,
        };
        public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
        public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
        {
          if (action == null) return;
          action(Ref);
          action(FamilyRef);
          action(Presentation);
          action(Owner);
          action(N);
          action(Name);
          action(From);
          action(To);
          action(EdsSet);
          action(EdsDrop);
          action(IsBack);
        }
        public void ReadOnly() => ForEach((a) => a.ReadOnly = true);
        public void TurnRecommendedIntoRequired() => ForEach((a) => { if (a.Recommended == true) a.Required = true; });
      }
    }

    [Metadata.MetadataAttribute(typeof(Document), "Parameters", true)]
    public class Parameters : Ragtime.Data.Parameters
    {
      public static Ragtime.Metadata.Parameter.Collection Metadata => Document.Metadata.Parameters;
      public bool WithKilled { get; set; }
      public static Ragtime.Metadata.Parameter WithKilledMetadata => Metadata.Get("WithKilled");
      public override void Complete()
      {
        if (!HasValue("WithKilled")) WithKilled = false;
      }
      public override void Validate()
      {
        ValidateRequired(Metadata);
      }
      public TableViewer.TableFilter GetFilter<T>()
      {
        return GetFilter<T>(Metadata);
      }

    }

    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    public class RuleSet : Ragtime.ViewModel.IRuleSet
    {
      public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      [Newtonsoft.Json.JsonIgnore]
      public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState AttachmentsCount = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Parent = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState IsFolder = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState CanHaveChildren = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      [Newtonsoft.Json.JsonIgnore]
      public Ragtime.ViewModel.FieldState LabelThumbprint = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Edition = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState CreateEditionDate = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState CreateEditionUser = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState IsOldEdition = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState DraftRef = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = true,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState HasDraft = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState _State = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState CreateUser = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState CreateDate = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState ModifyUser = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState ModifyDate = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = true,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      [Newtonsoft.Json.JsonIgnore]
      public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Type = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState Description = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.FieldState MetadataId = new Ragtime.ViewModel.FieldState
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.TableFieldState<StateModelState.RuleSet> StateModelState = new Ragtime.ViewModel.TableFieldState<StateModelState.RuleSet>(new StateModelState.RuleSet())
      {
        ReadOnly = false,
        Hidden = false,
        Required = true,
        Recommended = false,
        Disabled = false,
      };
      public Ragtime.ViewModel.TableFieldState<StateModelTransition.RuleSet> StateModelTransition = new Ragtime.ViewModel.TableFieldState<StateModelTransition.RuleSet>(new StateModelTransition.RuleSet())
      {
        ReadOnly = false,
        Hidden = false,
        Required = false,
        Recommended = false,
        Disabled = false,
      };
      public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
      public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
      {
        if (action == null) return;
        action(Ref);
        action(this.FamilyRef);
        action(Presentation);
        action(Hidden);
        action(Log);
        action(Ver);
        action(Killed);
        action(AttachmentsCount);
        action(Parent);
        action(IsFolder);
        action(CanHaveChildren);
        action(Edition);
        action(CreateEditionDate);
        action(CreateEditionUser);
        action(IsOldEdition);
        action(DraftRef);
        action(HasDraft);
        action(_State);
        action(CreateUser);
        action(CreateDate);
        action(ModifyUser);
        action(ModifyDate);
        action(Name);
        action(Type);
        action(Description);
        action(MetadataId);
        action(StateModelState);
        StateModelState.Columns.ForEach(action);
        action(StateModelTransition);
        StateModelTransition.Columns.ForEach(action);

        foreach (var ruleSet in Traits.Values)
          ruleSet.ForEach(action);
      }
      public void ReadOnly() => ForEach((a) => a.ReadOnly = true);
      public void TurnRecommendedIntoRequired() => ForEach((a) => { if (a.Recommended == true) a.Required = true; });
    }

    #endregion

    #region Data services
    [Ragtime.DataService.Service("Ragtime.BusinessAnalisys.Document")]
    internal class ΞDataServiceΞ
    {
      [Ragtime.DataService.Method]
      public static void Querycc3f89d840ee4a43b2e66c35296334a6(Ragtime.DataService.Call call)
      {
        var candidates = Document.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Document>>("filter")).ToArray();
        call.SetResult(candidates, new global::Ragtime.Serialization.SerializerSettings(false, true, Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
      }

      [Ragtime.DataService.Method]
      public static void Query5e3e26fcda32b040e5d450e892597917(Ragtime.DataService.Call call)
      {
        var candidates = Document.StateModelState.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Document.StateModelState>>("filter")).ToArray();
        call.SetResult(candidates, new global::Ragtime.Serialization.SerializerSettings(false, true, Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
      }

      [Ragtime.DataService.Method]
      public static void Query28085eb376a38c0ea6a04966dfe6a545(Ragtime.DataService.Call call)
      {
        var candidates = Document.StateModelTransition.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Document.StateModelTransition>>("filter")).ToArray();
        call.SetResult(candidates, new global::Ragtime.Serialization.SerializerSettings(false, true, Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
      }
    }
    #endregion

    #region Comparer

    public class Diff
    {
      public EntityDiff Get(Document a, Document b)
      {
        CompareDocument(a, b);
        return _Result.Build();
      }

      bool CompareDocument(Document a, Document b)
      {
        var result = false;
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("ParentRef"), a.ParentRef != b.ParentRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("IsFolder"), a.IsFolder != b.IsFolder);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("CanHaveChildren"), a.CanHaveChildren != b.CanHaveChildren);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Edition"), a.Edition != b.Edition);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("CreateEditionDate"), a.CreateEditionDate != b.CreateEditionDate);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("CreateEditionUserRef"), a.CreateEditionUserRef != b.CreateEditionUserRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("DraftRef"), a.DraftRef != b.DraftRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("HasDraft"), a.HasDraft != b.HasDraft);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("_State"), a._State != b._State);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("CreateUserRef"), a.CreateUserRef != b.CreateUserRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("CreateDate"), a.CreateDate != b.CreateDate);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("ModifyUserRef"), a.ModifyUserRef != b.ModifyUserRef);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("ModifyDate"), a.ModifyDate != b.ModifyDate);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Type"), a.Type != b.Type);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("Description"), a.Description != b.Description);
        result |= _Result.Set(Document.Metadata.Fields.GetGetter("MetadataId"), a.MetadataId != b.MetadataId);
        result |= CompareStateModelState(a.StateModelStates, b.StateModelStates);
        result |= CompareStateModelTransition(a.StateModelTransitions, b.StateModelTransitions);
        return result;
      }

      bool CompareDocument(IReadOnlyList<Document> a, IReadOnlyList<Document> b)
      {
        var result = false;
        if (a == b) result = false;
        else if (a == null || b == null) result = true;
        else if (a.Count != b.Count) result = true;
        else for (int i = 0; i < a.Count; i++)
            if (CompareDocument(a[i], b[i]))
            {
              result = true;
              break;
            }
        return _Result.Set(Document.Metadata, result);
      }
      bool CompareStateModelState(Document.StateModelState a, Document.StateModelState b)
      {
        var result = false;
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("N"), a.N != b.N);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
        result |= _Result.Set(Document.StateModelState.Metadata.Fields.GetGetter("Terminal"), a.Terminal != b.Terminal);
        return result;
      }

      bool CompareStateModelState(IReadOnlyList<Document.StateModelState> a, IReadOnlyList<Document.StateModelState> b)
      {
        var result = false;
        if (a == b) result = false;
        else if (a == null || b == null) result = true;
        else if (a.Count != b.Count) result = true;
        else for (int i = 0; i < a.Count; i++)
            if (CompareStateModelState(a[i], b[i]))
            {
              result = true;
              break;
            }
        return _Result.Set(Document.StateModelState.Metadata, result);
      }
      bool CompareStateModelTransition(Document.StateModelTransition a, Document.StateModelTransition b)
      {
        var result = false;
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("N"), a.N != b.N);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("FromRef"), a.FromRef != b.FromRef);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("ToRef"), a.ToRef != b.ToRef);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("EdsSet"), a.EdsSet != b.EdsSet);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("EdsDrop"), a.EdsDrop != b.EdsDrop);
        result |= _Result.Set(Document.StateModelTransition.Metadata.Fields.GetGetter("IsBack"), a.IsBack != b.IsBack);
        return result;
      }

      bool CompareStateModelTransition(IReadOnlyList<Document.StateModelTransition> a, IReadOnlyList<Document.StateModelTransition> b)
      {
        var result = false;
        if (a == b) result = false;
        else if (a == null || b == null) result = true;
        else if (a.Count != b.Count) result = true;
        else for (int i = 0; i < a.Count; i++)
            if (CompareStateModelTransition(a[i], b[i]))
            {
              result = true;
              break;
            }
        return _Result.Set(Document.StateModelTransition.Metadata, result);
      }



      EntityDiff.Builder _Result = new EntityDiff.Builder();
    }
    #endregion

    #region Reposter

    class Reposter : RefObject.ReposterBase<Document, Motions>
    {
      public Reposter(Guid @ref, bool ignoreTotals) : base(@ref) 
      {
        _IgnoreTotals = ignoreTotals;
      }
      bool _IgnoreTotals;

      protected override Motions DoMotion(Document instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written = null)
      {
        var stateModel = GetStateModel(instance);
        var transition = new global::Ragtime.StateModel.TransitionInstance(stateModel.GetTransition(transitionName, false));
        var result = new Motions(instance, moment, userRef, transition, written);
        return result;
      }

      protected override void Write(IEnumerable<Motions> motions)
      {
      }


    }
    #endregion

    #region Motions

    public interface IMotions
    {
      Document Owner { get; }
      DateTimeOffset Moment { get; }
      Guid UserRef { get; }
      Guid TransitionRef { get; }
    }

    class Motions : IMotions
    {
      public Motions(Document owner, Ragtime.StateModel.TransitionInstance transition)
      {
        Transition = transition;
        Owner = owner;
        Moment = Ragtime.DataService.Context.GetMoment();
        UserRef = Security.User.Current.Ref;
      }

      public Motions(Document instance, DateTimeOffset moment, Guid userRef, Ragtime.StateModel.TransitionInstance transition, IEnumerable<Motions> written = null)
      {
        Owner = instance;
        Moment = moment;
        UserRef = userRef;
        Transition = transition;
      }

      public Document Owner { get; set; }
      public DateTimeOffset Moment { get; set; }
      public Guid UserRef { get; set; }
      public global::Ragtime.StateModel.TransitionInstance Transition { get; set; }

      public Guid TransitionRef { get { return Transition.TransitionRef; } }

      public void Write()
      {
      }
    }

    #endregion
  }
}
