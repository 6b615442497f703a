/*
 * Generates the TypeScript source of an item view model: a class ItemModel and a Columns type,
 * built from entity metadata. The Entity setter fills the field, group and table-part arrays, and
 * Run walks them in a fixed order through Constructor, TypeId, Field, FieldGroup, TablePartField,
 * Iterator, GetDto and SetDto. Field picks a model kind for each field and hands it to a per-kind
 * helper. Most helpers first call GenericField with some of its flags off, then write their own
 * cell, encoding and editor members. Entity may be left null: the null-conditional reads then act
 * as if there were no base, id or traits.
 */
using Ragtime.Metadata;
using System.Collections.Generic;
using System.Linq;
using static Ragtime.Utils;

namespace Ragtime.Dev.ViewModel
{
  /// <summary>
  /// T is passed through to the WebBuilder base and to the UI-methods builder created in Run; only
  /// a DevObject qualifies.
  /// </summary>
  public class ItemModelBuilder<T> : WebBuilder<T>
    where T : DevObject
  {
    /// <summary>
    /// Backing store for Entity. TypeId, Iterator, GetDto, SetDto, Field and Run all read it
    /// through the property.
    /// </summary>
    private ITableLike _Entity;
    /// <summary>
    /// Starts as an empty array, so Run still emits a valid class with no field members when
    /// neither Entity nor Fields was set.
    /// </summary>
    private FieldBase[] _Fields = new FieldBase[] { };
    /// <summary>
    /// Starts empty for the same reason. Its entries feed FieldGroup and the group names in
    /// getItems.
    /// </summary>
    private FieldGroup[] _FieldGroups = new FieldGroup[] { };
    /// <summary>
    /// Starts empty. Its entries become TableFieldModel members, are listed for
    /// calculateWhenTableFields, and map DTO properties through NamePlural.
    /// </summary>
    private Ragtime.Metadata.TablePart[] _TableParts = new Ragtime.Metadata.TablePart[] { };
    /// <summary>
    /// The TypeScript expression written after "extends" in the class header. Replace it only
    /// before Run, since ClassDeclaration reads it once.
    /// </summary>
    public string Base;
    /// <summary>
    /// Written into the generated constructor inside backticks, so the model receives the text of
    /// the C# bool, for example `True`, rather than a JavaScript boolean.
    /// </summary>
    public bool UseCalculation;
    /// <summary>
    /// Optional callbacks that emit extra code. Body runs inside the class after all generated
    /// members, GetDtoBody runs inside _getDto after result is built and before it is returned, and
    /// SetDtoBody runs at the end of _setDto.
    /// </summary>
    public System.Action Body, GetDtoBody, SetDtoBody;

    /// <summary>
    /// The owner is handed to the WebBuilder base. The only extra work here is choosing the default
    /// Base.
    /// </summary>
    public ItemModelBuilder(TsBuilder<T> owner) : base(owner)
    {
      // The default base is the library Model class, typed with the local Dto type. The Entity
      // setter replaces it when the entity has a base entity.
      Base = Symbol(Lib.Ragtime.ViewModel.Model) + "<Dto>";
    }

    public ITableLike Entity
    {
      get => _Entity;
      set
      {
        // Setting Entity replaces fields, groups and table parts, and overrides Base when a base
        // entity exists. Any earlier direct assignment to these properties is lost.
        _Entity = value;
        // Goes through the Fields setter, so internal fields are filtered out here as well.
        Fields = value.Fields;
        // Groups are copied as given. Unlike fields and table parts, groups are not filtered on
        // Internal.
        FieldGroups = value.FieldGroups;
        // Only children that are table parts are kept. Any other kind of child entity is ignored
        // by this builder.
        TableParts = value.Children.OfType<Ragtime.Metadata.TablePart>();
        // With a base entity, the generated class extends the base entity's ItemModel. The super
        // calls emitted in Iterator, GetDto and SetDto depend on that inheritance.
        if (value.Base != null)
          Base = Symbol(new ImportSymbol(value.Base.FullName, "ItemModel"));
      }
    }

    public IEnumerable<FieldBase> Fields
    {
      // Internal fields and internal table parts are dropped here, so no generated member, DTO
      // mapping or column is ever produced for them.
      set => _Fields = value.Where(f => !f.Internal).ToArray();
    }

    public IEnumerable<FieldGroup> FieldGroups
    {
      // Materialized with ToArray, so later changes to the source sequence do not affect
      // generation.
      set => _FieldGroups = value.ToArray();
    }

    public IEnumerable<Ragtime.Metadata.TablePart> TableParts
    {
      // Internal table parts are dropped, so they get no member, no DTO mapping and no entry in
      // calculateWhenTableFields.
      set => _TableParts = value.Where(b => !b.Internal).ToArray();
    }

    public override void Run()
    {
      BlankLine();
      JsDoc("Модель элемента");

      // Members are written in this order: constructor, typeId, fields, groups, table parts, then
      // methods. Body is called last, so it can add members after the generated ones.
      using (WriteScope(ClassDeclaration, RBrace))
      {
        Constructor();
        TypeId();
        // Field runs once for each non-internal field, in the order the metadata lists them.
        this.WriteEach(_Fields, Field);
        this.WriteEach(_FieldGroups, FieldGroup);
        this.WriteEach(_TableParts, TablePartField);
        Iterator();
        GetDto();
        SetDto();
        // Emits the entity's UI methods inside the class. It runs after _setDto and before Body.
        Dev.Helper.NewUiMethodsTsBuilder<T>(this, Entity, false, true).Run();
        Body?.Invoke();
      }

      // Columns lists only scalar fields by ColName. With none, an empty interface is emitted,
      // because Pick with an empty key union would not compile.
      var fields = _Fields.Where(b => !b.ValueType.IsTableLikeCollection);
      // Each name is quoted as a string-literal key. For example, fields with ColName Code and
      // Owner give Pick<ItemModel, 'Code'|'Owner'>.
      var columns = fields.Select(b => $"'{b.ColName}'").ToArray();
      BlankLine();
      if (columns.Length == 0)
        WriteLine($"export interface Columns {{}};");
      else
        WriteLine($"export type Columns = Pick<ItemModel, {columns.Join("|")}>;");
    }

    private void ClassDeclaration()
    {
      // The class header is written in three pieces, and the matching closing brace comes from the
      // RBrace passed to WriteScope in Run.
      Write($"export class ItemModel ");
      Write($"extends {Base} ");
      WriteLine($"{{");
    }

    private void Constructor()
    {
      BlankLine();
      // The generated constructor passes null to super and assigns host only when one is given. It
      // then lists every field member by ColName, and every table part member by Name, as
      // calculation triggers.
      WriteLine($@"
        constructor(host: {Lib.Ragtime.ViewModel.IModelHost}) {{
          super(null);
          if(host)
            super.host = host;
          this.calculateWhenFields([{this.ITEMS(_Fields, b => $"this.{b.ColName}", ", ")}]);
          this.calculateWhenTableFields([{this.ITEMS(_TableParts, b => $"this.{b.Name}", ", ")}]);
          this.useCalculation = `{UseCalculation}`;
        }}
      ");
      // new() builds a fresh ItemModel on the same host. The model can then create siblings
      // without knowing its own constructor arguments.
      WriteLine($"public new() {{ return new ItemModel(this.host); }}");
    }

    public void TypeId()
    {
      // typeId is emitted only when the entity has a non-empty id; a null entity counts as empty.
      if ((Entity?.Id ?? System.Guid.Empty) != System.Guid.Empty)
      {
        BlankLine();
        // Written as a template string, so typeId holds the Guid's text as C# formats it.
        WriteLine($"readonly typeId: string = `{Entity.Id}`; ");
      }
    }

    private void Iterator()
    {
      BlankLine();
      // The item order is fields first, then groups. For derived entities the base items come
      // first through the spread of super.getItems().
      var items = _Fields.Select(b => b.ColName).Concat(_FieldGroups.Select(b => b.Name)).Select(b => $"this.{b}");
      if (Entity?.Base != null)
        items = items.Prepend("...super.getItems()");
      WriteLine($@"
        getItems() {{
          return [{this.ITEMS(items, (b) => $"{b}", ", ")}];
        }}
      ");
    }

    private void GetDto()
    {
      BlankLine();
      // The method is async because a derived model awaits super._getDto and the traits call.
      using (WriteBlock($"async _getDto(): Promise<Dto>", " {", "}"))
      {
        // getText is emitted only when some enum field exists, so the generated function is never
        // left unused. A value with no matching text falls back to the value converted to a
        // string.
        if (_Fields.Any(f => f.ValueType.IsEnum))
          WriteLine($"function getText(f: any): string {{ return (f.texts().filter((_:any) => _.value === f.value())[0] || {{ text: f.value() + '' }}).text }};");
        using (WriteBlock($"let result =", " {", "}"))
        {
          // Base DTO properties are spread first so that this class's fields override any that
          // share a name.
          if (Entity?.Base != null)
            WriteLine($"...(await super._getDto()),");
          // The three branches mirror SetDto. Arrays and plain fields read the member named by
          // Name, while references, links and typeId fields read the member named by ColName.
          // Every presentation property is keyed by ColName plus "Presentation".
          foreach (var f in _Fields)
            if (f.ValueType.IsRefArray || (f.ValueType.IsArray && f.ValueType.ElementType.IsEnum))
            {
              // For reference and enum arrays, text() holds the presentation, which SetDto later
              // restores from the same DTO property.
              WriteLine($"{f.Name}: this.{f.Name}.value(),");
              WriteLine($"{f.ColName}Presentation: this.{f.Name}.text(),");
            }
            else if (f.IsActiveLink || f.IsReference || f.TypeId)
            {
              WriteLine($"{f.Name}: this.{f.ColName}.value(),");
              WriteLine($"{f.ColName}Presentation: this.{f.ColName}.text(),");
            }
            else
            {
              WriteLine($"{f.Name}: this.{f.Name}.value(),");
              if (f.ValueType.IsEnumObject)
                WriteLine($"{f.ColName}Presentation: getText(this.{f.Name}),");
            }
          foreach (var p in _TableParts)
          {
            // Table parts are stored in the DTO under their plural name, while the model member
            // uses the singular Name.
            WriteLine($"{p.NamePlural}: this.{p.Name}.value(),");
          }
        }
        // The traits are added to the result after all fields are set, so they can read the
        // finished result object.
        if (Entity?.UseTraits ?? false)
          WriteLine($"await this.getTraitsDto(result);");
        // GetDtoBody runs after the traits, so the code it emits sees and can change the complete
        // result before it is returned.
        GetDtoBody?.Invoke();
        WriteLine($"return result;");
      }
    }

    private void SetDto()
    {
      BlankLine();
      // modifiedOnly is passed on to the base _setDto and to each table part's set.
      using (WriteBlock($"async _setDto(dto: Dto, modifiedOnly: boolean): Promise<void>", " {", "}"))
      {
        // The base part is applied first so that derived fields set afterwards win.
        if (Entity?.Base != null)
          WriteLine($"await super._setDto(dto,modifiedOnly);");
        foreach (var f in _Fields)
          if (f.ValueType.IsRefArray || (f.ValueType.IsArray && f.ValueType.ElementType.IsEnum))
          {
            // The array value and its presentation come from separate DTO properties: the value
            // under Name, the text under ColName plus "Presentation".
            WriteLine($"this.{f.Name}.value(dto.{f.Name});");
            WriteLine($"this.{f.Name}.text(dto.{f.ColName}Presentation);");
          }
          else if (f.IsActiveLink || f.IsReference || f.TypeId)
          {
            // The member named by ColName receives the DTO value stored under Name, which matches
            // how GetDto writes it.
            WriteLine($"this.{f.ColName}.value(dto.{f.Name});");
            WriteLine($"this.{f.ColName}.text(dto.{f.ColName}Presentation);");
          }
          else
          {
            var defaultValue = "";
            // A non-nullable boolean that is missing from the DTO becomes false instead of
            // undefined.
            if (f.ValueType.IsBoolean && !f.ValueType.IsNullable) defaultValue = " || false";
            // For example, a non-nullable boolean Active gives this.Active.value(dto.Active ||
            // false), while a nullable one gives this.Active.value(dto.Active).
            WriteLine($"this.{f.Name}.value(dto.{f.Name}{defaultValue});");
          }
        foreach (var p in _TableParts)
          WriteLine($"this.{p.Name}.value.set(dto.{p.NamePlural}, modifiedOnly);");
        // The traits are restored after all fields, and SetDtoBody runs last of all.
        if (Entity?.UseTraits ?? false)
          WriteLine($"await this.setTraitsDto(dto);");
        SetDtoBody?.Invoke();
      }
    }

    private void FieldGroup(FieldGroup fieldGroup)
    {
      // Member fields are listed first, then nested groups, each name quoted and comma-joined. For
      // example, two fields and one group give 'Code','Name','Address'.
      string Children = Utils.Join(fieldGroup.Fields.Select(b => b.Name).Concat(fieldGroup.FieldGroups.Select(b => b.Name)).Select(b => $"'{b}'"), ",");
      BlankLine();
      // The block closes with "});", so the literal written inside becomes the single constructor
      // argument.
      using (WriteBlock($"readonly {fieldGroup.Name} = new {Lib.Ragtime.ViewModel.FieldGroupModel}(", "{", "});"))
        WriteLine($@"
        name: `{fieldGroup.Name}`,
        label: `{fieldGroup.Caption}`,
        hidden: ko.observable(false),
        children: [{Children}],
        order: `{GetOrder(fieldGroup, fieldGroup.Order)}`,
      ");

      // The static name constant is emitted only when the group name was set explicitly.
      if (fieldGroup[_ => _.Name].Explicit)
        WriteLine($"static {fieldGroup.Name} = '{fieldGroup.Name}';");
    }

    private void Field(FieldBase field)
    {
      BlankLine();

      // The field's doc text is written just before its member.
      JsDoc(field.Doc);
      // Order matters: a reference inside a hierarchical entity must be tested before the generic
      // reference branch, and state before enum, because a state field is also an enum.
      if (field is Field f && f.IsRef && Entity is IHierarchical h && h.Hierarchical)
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.ViewModel.FieldModel}(", "{", "});"))
          TreeField(field as Field);

      else if (IsState(field))
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.StateModel.ViewModel.StateFieldModel}(", "{", "});"))
          StateField(field);

      else if (field.ValueType.IsEnum)
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.ViewModel.DescriptedFieldModel}(", "{", "});"))
        {
          // The state branch above also calls EnumField, so both enum-backed kinds end up with
          // typeId, texts and the cell members.
          EnumField(field);
          WriteLine($"editor: {Lib.Ragtime.Ui.EnumBox},");
        }

      else if (field.ValueType.IsArray && field.ValueType.ElementType.IsEnum)
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.ViewModel.CollectionFieldModel}(", "{", "});"))
        {
          // An empty member list is passed in, so no texts are emitted for enum arrays. Their
          // options come from items below instead.
          EnumField(field, false, false, new EnumMember[] { });
          WriteLine($"text: ko.observable([]),");
          WriteLine($"editor: {Lib.Ragtime.Ui.TagBox},");
          WriteLine($"autoHeight: true,");
          WriteLine($"present: {Lib.Ragtime.ViewModel.presentCollectionField},");
          WriteLine($@"
            items: ko.observable([
              {this.LINES(field.ValueType.ElementType.EnumMembers, m => $"{{ value: {m.Value}, text: `{m.Caption}` }},")}
            ]),
          ");
        }

      else if (field.ValueType.IsRefArray)
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.ViewModel.CollectionFieldModel}(", "{", "});"))
        {
          // Editor, presenter and formatter are turned off because this branch writes its own.
          // Only the type-based encoders may come from GenericField.
          GenericField(field, false, false, false, true);
          WriteLine($"text: ko.observable([]),");
          // The element type's first generic argument is taken as the referenced type.
          WriteLine($"typeId: `{field.ValueType.ElementType.GetArguments()[0].MetadataId}`,");
          // The row's presentation array is joined with commas for the cell, and a missing array
          // shows as an empty string.
          WriteLine($"getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ value: r.{field.Name}, presentation: (r.{field.ColName}Presentation || []).join(',') }}),");
          WriteLine($"getCellPresentation: v => v?.presentation || '',");
          // Rows are sorted by presentation text, not by the referenced values.
          WriteLine($"compareCellValues: (a,b) => a.presentation.localeCompare(b.presentation),");
          WriteLine($"editor: {Lib.Ragtime.Ui.TagBox},");
          WriteLine($"autoHeight: true,");
          WriteLine($"present: {Lib.Ragtime.ViewModel.presentCollectionField},");
          // Clearing resets both the value and the presentation array.
          WriteLine($"clear() {{ this.value(null); this.text([]); }},");
        }

      else if (field.IsReference)
        using (WriteBlock($"readonly {field.ColName} = new {Lib.Ragtime.RefObject.ViewModel.ReferenceFieldModel}(", "{", "});"))
          ReferenceField(field);

      else if (field.IsActiveLink)
        using (WriteBlock($"readonly {field.ColName} = new {Lib.Ragtime.Data.Link.LinkFieldModel}(", "{", "});"))
          LinkField(field);

      else if (field.TypeId)
        using (WriteBlock($"readonly {field.ColName} = new {Lib.Ragtime.Metametadata.TypeIdFieldModel}(", "{", "});"))
          TypeIdField(field);

      else if (field.ValueType.IsTableLikeCollection)
      {
        // Nested table types are named after their DTO type with ".Dto" removed, so the namespace
        // holds ItemModel, Columns and Dto side by side.
        var entityName = DropLast(GetTypeName(field.ValueType.ElementType), ".Dto");
        // The element DTO type name gives the nested model and column types. For example,
        // Lines.Dto yields TableFieldModel<Lines.ItemModel, Lines.Columns>.
        using (WriteBlock($"readonly {field.ColName} = new {Lib.Ragtime.ViewModel.TableFieldModel}<{entityName}.ItemModel, {entityName}.Columns>(", "{", "});"))
          TableField(field, entityName);
      }

      else
        using (WriteBlock($"readonly {field.Name} = new {Lib.Ragtime.ViewModel.FieldModel}(", "{", "});"))
          GenericField(field);

      // These static name constants are emitted for every field kind, including those declared
      // under ColName.
      WriteLine($"static {field.Name} = '{field.Name}';");

      // The presentation name constant is emitted only for fields that carry a presentation
      // column.
      if (field.IsPresentable)
        WriteLine($"static {field.ColName}Presentation = '{field.ColName}Presentation';");

    }

    /// <summary>
    /// Writes the members that all field kinds share. The flags let a caller drop the editor, the
    /// present function, getCellPresentation and the cell encoders when it writes its own.
    /// </summary>
    private void GenericField(
      FieldBase field,
      bool emitEditor = true,
      bool emitPresenter = true,
      bool emitFormatter = true,
      bool emitEncoder = true)
    {
      // Virtual fields are always read-only whatever the UI metadata says; other fields take the
      // lowered ReadOnly text as a JS literal, for example "True" becomes true.
      var readOnly = (field is Field && (field as Field).IsVirtual == true) ? Symbol(Lib.Ragtime.Utils.readonlyObservable) + "(true)" : $"ko.observable({field.Ui.ReadOnly.ToLower()})";

      // hidden, required and recommended are written as template strings of C# bools, for example
      // `True`. order comes from GetOrder.
      WriteLine($@"
        name: `{field.Name}`,
        hidden: ko.observable(`{field.Ui.Hidden == FieldHide.@true}`),
        disabled: ko.observable(false),
        readOnly: {readOnly},
        required: ko.observable(`{field.IsRequired}`),
        recommended: ko.observable(`{field.IsRecommended}`),
        value: ko.observable(null) as KnockoutObservable<{GetTypeName(field.ValueType)}>,
        order: `{GetOrder(field, field.Ui.Order)}`,
        chartDataType: `{GetChartDataType(field)}`,
      ");


      // Table-like collections are kept out of both the form and the list, whatever their Hidden
      // setting.
      if (field.ValueType.IsTableLikeCollection)
      {
        WriteLine($"notForForm: true,");
        WriteLine($"notForList: true,");
      }
      else
      {
        // FieldHide.true sets both flags, while Form or List sets only one.
        if (field.Ui.Hidden.In(FieldHide.@true, FieldHide.Form))
          WriteLine($"notForForm: true,");
        if (field.Ui.Hidden.In(FieldHide.@true, FieldHide.List))
          WriteLine($"notForList: true,");
      }

      if (field.Ui.Hidden == FieldHide.WhenGroupClosed)
        WriteLine($"hideWhenGroupClosed: true,");
      if (field.Ui.Hidden == FieldHide.WhenGroupOpen)
        WriteLine($"hideWhenGroupOpen: true,");

      // Only Field instances can carry these flags. For other FieldBase members the checks fail
      // and nothing is written.
      if (field is Field && (field as Field).Default)
        WriteLine($"default: true,");

      // A width of zero or less writes nothing.
      if (field.Ui.Width > 0)
        WriteLine($"width: `{field.Ui.Width}`,");

      // Caption and description are written only when they are non-empty.
      if (field.Ui.Caption.IsNotNullOrEmpty())
        WriteLine($"label: ko.observable(`{field.Ui.Caption}`),");
      if (field.Ui.Description.IsNotNullOrEmpty())
        WriteLine($"description: ko.observable(`{field.Ui.Description}`),");
      if (field is Field && (field as Field).RecNo)
        WriteLine($"recNo: true,");

      if (field is Field && (field as Field).NonClonable)
        WriteLine($"nonClonable: true,");

      var format = field.Ui.Format;
      // A format set explicitly is kept. Otherwise it is taken from the value type, and that
      // choice then picks the editor, alignment and cell formatter below.
      if (format == Format.None)
      {
        // For example, a DateTime with no explicit format gets shortDate. That value then gives
        // DateBox as the editor, right alignment, compact and a date formatter.
        if (field.ValueType.IsDateTime)
          format = Format.shortDate;
        else if (field.ValueType.IsDateTimeOffset)
          format = Format.shortDateShortTime;
        else if (field.ValueType.IsTime)
          format = Format.timeHMmSs;
        else if (field.ValueType.IsEnum)
          format = Format.None;
        else if (field.ValueType.IsNumber)
          format = Format.fixedPoint;
        else if (field.ValueType.IsBoolean)
          format = Format.boolean;
      }

      // The format itself is written whenever it is set, even when emitFormatter is false.
      if (format != Format.None)
        WriteLine($"format: '{format}',");
      // TreeField, EnumField and the reference builders pass emitFormatter false because they emit
      // their own getCellPresentation, and a second one in the same object literal would override
      // it.
      if (emitFormatter && format != Format.None)
      {
        // When no precision is set, the JavaScript literal undefined is passed to the formatter.
        var precision = field.Ui.Precision.IsNotNullOrEmpty() ? field.Ui.Precision.Value.ToString() : "undefined";
        WriteLine($"getCellPresentation: v => {Lib.Ragtime.Format.format}(v, '{format}', {precision}),");
      }

      if (emitEncoder)
      {
        // Only date-like, integer, float and boolean values get encoders. Other types emit none,
        // leaving the grid defaults in place.
        string encoder = null, decoder = null, pivotEncoder = null;
        // Date-like and integer values share the same encoder, which turns the value into a
        // string, and the same decoder, which uses parseInt.
        if (field.ValueType.IsDateLike || field.ValueType.IsInteger)
        {
          encoder = $"v => v + ''";
          decoder = $"s => parseInt(s)";
          pivotEncoder = $"v => v + ''";
        }
        else if (field.ValueType.IsFloat)
        {
          encoder = $"v => v + ''";
          decoder = $"s => parseFloat(s)";
          pivotEncoder = $"v => v + ''";
        }
        else if (field.ValueType.IsBoolean)
        {
          encoder = $"v => v + ''";
          // Only the exact string 'true' decodes to true. Every other string decodes to false.
          decoder = $"s => s === 'true'";
          pivotEncoder = $"v => v + ''";
        }
        if (encoder != null)
          WriteLine($"encodeCellValue: {encoder},");
        if (decoder != null)
          WriteLine($"decodeCellValue: {decoder},");
        if (pivotEncoder != null)
          WriteLine($"encodePivotValue: {pivotEncoder},");
      }

      if (emitEditor)
      {
        // The editor follows the final format, so an explicit format overrides the type. Any other
        // format falls through to TextArea for multiline fields and to TextBox for all others.
        switch (format)
        {
          case Format.fixedPoint:
          case Format.year:
            WriteLine($"editor: {Lib.Ragtime.Ui.NumberBox},");
            break;
          case Format.shortDate:
          case Format.shortDateShortTime:
          case Format.shortDateTime:
            WriteLine($"editor: {Lib.Ragtime.Ui.DateBox},");
            break;
          case Format.timeHMmSsMs:
          case Format.timeHMmSs:
          case Format.timeHMm:
          case Format.timeMmSs:
          case Format.timeMmSsMs:
            WriteLine($"editor: {Lib.Ragtime.Ui.TimeBox},");
            break;
          case Format.boolean:
            WriteLine($"editor: {Lib.Ragtime.Ui.CheckBox},");
            break;
          default:
            if (field.Ui.Multiline)
              WriteLine($"editor: {Lib.Ragtime.Ui.TextArea},");
            else
              WriteLine($"editor: {Lib.Ragtime.Ui.TextBox},");
            break;
        }
      }

      if (emitPresenter)
        WriteLine($"present: {Lib.Ragtime.ViewModel.presentField},");

      // shortDateShortTime and shortDateTime are not in this list, so date-and-time fields keep
      // the default alignment.
      switch (format)
      {
        case Format.shortDate:
        case Format.year:
        case Format.timeHMm:
        case Format.timeHMmSs:
        case Format.timeHMmSsMs:
        case Format.timeMmSs:
        case Format.timeMmSsMs:
        case Format.fixedPoint:
        case Format.boolean:
          WriteLine($"textAlign: 'right',"); break;
      }

      // This list matches the alignment list above, so the same formats are made compact.
      switch (format)
      {
        case Format.shortDate:
        case Format.year:
        case Format.timeHMm:
        case Format.timeHMmSs:
        case Format.timeHMmSsMs:
        case Format.timeMmSs:
        case Format.timeMmSsMs:
        case Format.fixedPoint:
        case Format.boolean:
          WriteLine($"compact: true,"); break;
      }

      // The precision is also written as a separate member, apart from its use in the cell
      // formatter.
      if (field.Ui.Precision.IsNotNullOrEmpty())
        WriteLine($"precision: {field.Ui.Precision.Value},");

      {
        // The filter type is written only when GetFilterType returns a value.
        var filterType = GetFilterType(field);

        if (filterType != null)
          WriteLine($"filterType: `{filterType}`,");
      }

      if (_.GetTotals(field))
        WriteLine($"totals: true,");
      if (_.GetGrouping(field))
        WriteLine($"grouping: true,");
      if (_.GetPivoting(field))
        WriteLine($"pivoting: true,");
      // Every string field gets autoHeight, so its cells can grow with the text.
      if (field.ValueType.IsString)
        WriteLine($"autoHeight: true,");

      // An empty list writes no aggFunctions member. Otherwise each name is written as a template
      // string.
      var aggFunctions = _.GetAggFunctions(field);
      if (aggFunctions.Count > 0)
        WriteLine($"aggFunctions: [{this.ITEMS(aggFunctions, b => $"`{b}`", ", ")}],");

      // These flags exist only on Parameter members, and each is written only when it is set.
      if (field is Parameter)
      {
        var p = field as Parameter;
        if (p.Oblivious)
          WriteLine($"oblivious: true,");
        if (p.Important)
          WriteLine($"important: true,");
        if (p.QuickAccess)
          WriteLine($"quickAccess: true,");
        if (p.Group != null)
          WriteLine($"group: `{p.Group}`,");
      }
    }

    /// <summary>
    /// The formatter and encoders are turned off because the tree branch writes its own
    /// getCellPresentation and encoders. Its cells read the row's Ref and Presentation columns, not
    /// columns named after the field.
    /// </summary>
    private void TreeField(Field field)
    {
      GenericField(field, true, true, false, false);
      // The encoders join presentation and value with one fixed separator character, and decode
      // splits on the same character, so the presentation always comes first. The icon depends on
      // the row's IsFolder flag.
      WriteLine($@"
        getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ value: {Lib.Ragtime.Ui.TableViewer.markEmptyValue}(r.Ref), presentation: r.Presentation}}),
        getCellPresentation: v => v?.presentation || '',
        encodeCellValue: v => v && [v.presentation, String(v.value)].join(String.fromCharCode(0x241c)),
        decodeCellValue: v => {{ const [presentation,value]=(v||"""").split(String.fromCharCode(0x241c)); return {{value,presentation}}; }},
        encodePivotValue: (value,presentation) => [presentation, String(value)].join(String.fromCharCode(0x241c)),
        compareCellValues: (a, b) => a.value === b.value ? 0 : a.value > b.value ? 1 : -1, 
        getServerSideKey: v => v && v.value,
        icon: r => !r ? null : r.IsFolder ? 'fas fa-folder' : 'fas fa-file',
        showTree: true,
      ");
    }

    /// <summary>The built-in state field of a document (an enum of its states).</summary>
    private bool IsState(FieldBase field) => field.Name == Ragtime.Metadata.StateModel.STATE && field.ValueType.IsEnum;

    /// <summary>
    /// A state field is an enum field plus a state block and a transitions block. Every observable
    /// in them starts as null, to be filled at run time.
    /// </summary>
    private void StateField(FieldBase field)
    {
      EnumField(field);
      WriteLine($@"
        editor: {Lib.Ragtime.Ui.EnumBox},
        state: {{
          draft: ko.observable(null) as KnockoutObservable<boolean>,
          readOnly: ko.observable(null) as KnockoutObservable<boolean>,
          newEditionAllowed: ko.observable(null) as KnockoutObservable<boolean>,
          deleteEditionAllowed: ko.observable(null) as KnockoutObservable<boolean>,
        }},
        transitions: {{
          forward: ko.observable(null),
          backward: ko.observable(null),
          other: ko.observable(null),
        }},
      ");
    }

    /// <summary>
    /// The emitPresenter and emitTexts flags and the member list let the enum-array branch reuse
    /// this code without texts and with its own presenter.
    /// </summary>
    private void EnumField(FieldBase field, bool emitPresenter = true, bool emitTexts = true, EnumMember[] members = null)
    {
      // If no member list is passed in, the members come from the field's own enum type.
      if (members == null)
        members = field.ValueType.EnumMembers;
      // Every GenericField flag is off, because this method writes its own cell members. The
      // editor is added by the caller.
      GenericField(field, false, false, false, false);
      // Cell values pair the row's raw value under Name with its presentation under ColName plus
      // "Presentation". Comparison uses the raw value, not the text.
      WriteLine($@"
        typeId: `{field.ValueType.MetadataId}`,
        getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ value: {Lib.Ragtime.Ui.TableViewer.markEmptyValue}(r.{field.Name}), presentation: r.{field.ColName}Presentation}}),
        getCellPresentation: v => v?.presentation || '',
        encodeCellValue: v => v && [v.presentation, String(v.value)].join(String.fromCharCode(0x241c)),
        decodeCellValue: v => {{const [presentation,value]=(v||"""").split(String.fromCharCode(0x241c)); return {{value,presentation}};}},
        encodePivotValue: (value,presentation) => [presentation, String(value)].join(String.fromCharCode(0x241c)),
        compareCellValues: (a, b) => a.value === b.value ? 0 : a.value > b.value ? 1 : -1, 
        getServerSideKey: v => v && v.value,
        cellViewer: {Lib.Ragtime.Enum.EnumCellViewer},
      ");
      // Each member supplies its value, caption and description to texts.
      if (emitTexts)
      {
        WriteLine($@"
          texts: ko.observable([
            {this.LINES(members, m => $"{{ value: {m.Value}, text: `{m.Caption}`, description: `{m.Description}` }},")}
          ]),
        ");
      }
      // presentDescriptedField is the default. The enum-array branch turns it off and writes
      // presentCollectionField instead.
      if (emitPresenter)
        WriteLine($"present: {Lib.Ragtime.ViewModel.presentDescriptedField},");
    }

    /// <summary>
    /// GenericField is called with every flag off, and this method writes the editor, presenter,
    /// cell members and clear for references.
    /// </summary>
    private void ReferenceField(FieldBase field)
    {
      GenericField(field, false, false, false, false);

      string typeIdParameter, typeIdPresentationParameter;

      // A static reference has one known target type, so that type's id serves the model, the row
      // cell and the pivot key alike.
      if (field.IsStaticReference)
      {
        WriteLine($"typeId: `{field.RefTo.TargetType.MetadataId}`,");
        typeIdParameter = $"'{field.RefTo.TargetType.MetadataId}'";
        typeIdPresentationParameter = typeIdParameter;
      }
      else
      {
        // For a dynamic reference the target type comes from the row's own TypeId column, which is
        // not known when pivot values are built, so the pivot key carries an empty typeId.
        typeIdParameter = $"r.{field.ColName}TypeId";
        typeIdPresentationParameter = "''";
      }

      // Encoded cells hold presentation, ref and typeId, in that order. Sorting is by presentation
      // text, and foldersOnly is true only for a Field whose rules set it.
      WriteLine($@"
        reference: true,
        getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ ref: {Lib.Ragtime.Ui.TableViewer.markEmptyValue}(r.{field.Name}), typeId: {typeIdParameter}, presentation: r.{field.ColName}Presentation }}),
        getCellPresentation: v => v?.presentation || '',
        encodeCellValue: v => v && [v.presentation, v.ref, v.typeId].join(String.fromCharCode(0x241c)),
        decodeCellValue: v => {{const [presentation,ref,typeId]=(v||"""").split(String.fromCharCode(0x241c)); return {{ref,typeId,presentation}};}},
        encodePivotValue: (value,presentation) => [presentation, value, {typeIdPresentationParameter}].join(String.fromCharCode(0x241c)),
        compareCellValues: (a, b) => a.presentation.localeCompare(b.presentation), 
        getServerSideKey: v => v && v.ref,
        text: ko.observable(null) as KnockoutObservable<string>,
        noFollow: ko.observable(false),
        autoHeight: true,
        present: {Lib.Ragtime.RefObject.ViewModel.presentReferenceField},
        foldersOnly: {(field is Field && (field as Field).Rules.FoldersOnly ? "true" : "false")},
        editor: {Lib.Ragtime.Ui.RefBox}, 
        cellViewer: {Lib.Ragtime.RefObject.RefCellViewer},
        clear() {{ this.value(null); this.text(null); }},
      ");
    }

    /// <summary>
    /// A typeId field always uses the fixed Metametadata.TypeId type id, both in cells and in pivot
    /// keys. Its clear resets only the value.
    /// </summary>
    private void TypeIdField(FieldBase field)
    {
      GenericField(field, false, false, false, false);

      var typeIdParameter = $"'{Metadata.Metametadata.TypeId}'";

      WriteLine($@"
        typeId: {typeIdParameter},
        getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ ref: {Lib.Ragtime.Ui.TableViewer.markEmptyValue}(r.{field.Name}), typeId: {typeIdParameter}, presentation: r.{field.ColName}Presentation }}),
        getCellPresentation: v => v?.presentation || '',
        encodeCellValue: v => v && [v.presentation, v.ref, v.typeId].join(String.fromCharCode(0x241c)),
        decodeCellValue: v => {{const [presentation,ref,typeId]=(v||"""").split(String.fromCharCode(0x241c)); return {{ref,typeId,presentation}};}},
        encodePivotValue: (value,presentation) => [presentation, value, {typeIdParameter}].join(String.fromCharCode(0x241c)),
        compareCellValues: (a, b) => a.presentation.localeCompare(b.presentation), 
        getServerSideKey: v => v && v.ref,
        text: ko.observable(null) as KnockoutObservable<string>,
        autoHeight: true,
        present: {Lib.Ragtime.RefObject.ViewModel.presentReferenceField},
        editor: {Lib.Ragtime.Ui.TypeIdBox}, 
        clear() {{ this.value(null); }},
      ");
    }

    /// <summary>
    /// A link has a single target type, written as typeId. Its encoded cells hold only presentation
    /// and value, with no type part.
    /// </summary>
    private void LinkField(FieldBase field)
    {
      GenericField(field, false, false, false, false);
      WriteLine($"typeId: `{field.LinkTo.TargetType.MetadataId}`,");
      WriteLine($@"
        link: true,
        getCellValue: r => r && new {Lib.Ragtime.Ui.TableViewer.presentable}({{ value: {Lib.Ragtime.Ui.TableViewer.markEmptyValue}(r.{field.Name}), presentation: r.{field.ColName}Presentation }}),
        getCellPresentation: v => v?.presentation || '',
        encodeCellValue: v => v && [v.presentation, v.value].join(String.fromCharCode(0x241c)),
        decodeCellValue: v => {{const [presentation,value]=(v||"""").split(String.fromCharCode(0x241c)); return {{value,presentation}};}},
        encodePivotValue: (value,presentation) => [presentation, value].join(String.fromCharCode(0x241c)),
        compareCellValues: (a, b) => a.presentation.localeCompare(b.presentation), 
        getServerSideKey: v => v && v.value,
        text: ko.observable(null) as KnockoutObservable<string>,
        editor: {Lib.Ragtime.Ui.LinkBox}, 
        autoHeight: true,
        present: {Lib.Ragtime.Data.Link.presentLinkField},
        clear() {{ this.value(null); this.text(null); }},
      ");
    }

    /// <summary>
    /// Only the table value, its model and the tracking observables are written. No GenericField
    /// members are emitted for table-like fields.
    /// </summary>
    private void TableField(FieldBase field, string entityName)
    {
      WriteLine($@"
        name: `{field.ColName}`,
        value: {Lib.Ragtime.ViewModel.tableFieldValue}<{entityName}.Dto>(null),
        modifiedBy: ko.observable(null) as KnockoutObservable<string>,
        readOnly: ko.observable(false),
        itemModel: new {entityName}.ItemModel(null),
      ");
    }

    /// <summary>
    /// A table part is named by NamePlural inside the model, matching the DTO key used by GetDto
    /// and SetDto. readOnly is a template string of the UI metadata value.
    /// </summary>
    private void TablePartField(Ragtime.Metadata.TablePart tablePart)
    {
      BlankLine();
      JsDoc(tablePart.Doc);
      WriteLine($@"
        readonly {tablePart.Name} = new {Lib.Ragtime.ViewModel.TableFieldModel}<{tablePart.Name}.ItemModel, {tablePart.Name}.Columns>({{
          name: `{tablePart.NamePlural}`,
          value: {Lib.Ragtime.ViewModel.tableFieldValue}<{tablePart.Name}.Dto>(null),
          modifiedBy: ko.observable(null) as KnockoutObservable<string>,
          readOnly: ko.observable(`{tablePart.Ui.ReadOnly}`),
          itemModel: new {tablePart.Name}.ItemModel(null),
        }});
      ");
      WriteLine($"static {tablePart.Name} = '{tablePart.Name}';");
    }

    private int GetOrder(Item item, int order)
    {
      // Unordered items get int.MaxValue, which maps to 1000000 + position * 100. For example
      // position 3 becomes 1000300, which sorts after every explicit order below one million and
      // leaves gaps between neighbours.
      if (order == int.MaxValue)
        return 1000000 + item.GetPosition() * 100;
      // Explicit orders are returned unchanged, including zero and negative values.
      return order;
    }

    /// <summary>
    /// Only Field instances can get a filter type, and any other FieldBase returns null. References
    /// are tested before enums, so an enum-typed reference still gets valueSet.
    /// </summary>
    public string GetFilterType(FieldBase _field)
    {
      var field = _field as Field;
      string filterType = null;
      if (field != null)
      {
        // "none" turns filtering off explicitly; any other non-empty value is passed through
        // unchanged, and only an empty value falls back to a type-based default.
        if (field.FilterType == "none") filterType = null;
        else if (field.FilterType.IsNotNullOrEmpty()) filterType = field.FilterType;
        else if (field.IsReference) filterType = "valueSet";
        else if (field.ValueType.IsEnum) filterType = "valueSet";
        else if (field.ValueType.IsString) filterType = "text";
        else if (field.ValueType.IsNumber) filterType = "number";
        else if (field.ValueType.IsDateLike) filterType = "date";
        else if (field.ValueType.IsTime) filterType = "time";
        else if (field.ValueType.IsBoolean) filterType = "boolean";
      }
      // A null result means GenericField writes no filterType member.
      return filterType;
    }

    public ChartDataType GetChartDataType(FieldBase _field)
    {
      var field = _field as Field;
      // Members that are not Field, such as plain FieldBase items, are excluded from charting and
      // get no filter type.
      var chartDataType = ChartDataType.excluded;
      if (field != null)
      {
        // An explicit, non-Auto setting wins. Otherwise the kind is chosen from the value type in
        // the order shown, with references tested first.
        if (field.ChartDataType != ChartDataType.Auto) chartDataType = field.ChartDataType;
        else if (field.IsReference) chartDataType = ChartDataType.category;
        else if (field.ValueType.IsEnum) chartDataType = ChartDataType.category;
        else if (field.ValueType.IsString) chartDataType = ChartDataType.category;
        else if (field.ValueType.IsNumber) chartDataType = ChartDataType.series;
        else if (field.ValueType.IsDateLike) chartDataType = ChartDataType.time;
        else if (field.ValueType.IsTime) chartDataType = ChartDataType.time;
        else if (field.ValueType.IsBoolean) chartDataType = ChartDataType.category;
        // Numbers formatted as year or boolean are charted as categories, and numbers with a date
        // format become a time axis; an explicit ChartDataType is never changed here, since it is
        // not series unless set so.
        if (chartDataType == ChartDataType.series)
        {
          // For example, a number formatted as year becomes category instead of series.
          switch (field.Ui.Format)
          {
            case Format.year:
            case Format.boolean:
              chartDataType = ChartDataType.category;
              break;
          }
          // This check runs after the switch, so a date format turns a series number into time.
          if (field.Ui.Format.IsDate())
            chartDataType = ChartDataType.time;
        }
      }
      return chartDataType;
    }



  }
}
