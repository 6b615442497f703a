/*
 * Turns a sequence of T rows into a compact binary command stream. The stream holds a schema
 * version and one field description per output column, then one Add record per distinct row keyed
 * by a hash of its field values, then summaries of repeated rows and of how the rows differ from a
 * previous export. Fields are registered with AddField or AddOwnerField before Serialize. Each
 * Field object claims its column numbers from GetFieldN when built, writes its headers in that
 * same order, and for each row loads, captures, hashes and writes its value. Rows go through in
 * batches so captions can be loaded in bulk before they are read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Ragtime.Metadata;


namespace Ragtime.DataPort.Excel
   {
public class Serializer<T>
  {
  public const int SCHEMA_VERSION = 1;

  public IEnumerable<T> Data;

  /// <summary>
  /// Hash counts from an earlier export; setting it switches on delete tracking (HasMaster), and a
  /// null value is treated as an empty master. It also resets _Retain, so set it before Serialize.
  /// </summary>
  public Dictionary<Guid, int> Master
    {
    set
      {
      _Delete = value ?? new Dictionary<Guid, int>();
      _Retain = new Dictionary<Guid, int>();
      }
    }

  /// <summary>
  /// Picks the Field subclass by metadata; serviceMode makes reference and enum fields emit their
  /// raw id or value as an extra column before the caption. Fields must be added before Serialize,
  /// since headers and hashes cover exactly the list present then.
  /// </summary>
  public void AddField(Metadata.Field field, bool serviceMode)
    {
    if (field.IsReference)
      _Fields.Add(new ReferenceField(this, field, serviceMode));
    else if (field.ValueType.IsEnumObject)
      _Fields.Add(new EnumField(this, field, serviceMode));
    else if (field.ValueType.IsString)
      _Fields.Add(new StringField(this, field));
    else
      _Fields.Add(new ValueField(this, field));
    }


  public void AddOwnerField(Metadata.Field field)
    {
    if (field != null)
      {
      var uri = DataService.Context.Current?.Url;
      if (uri != null)
        _Fields.Add(new OwnerField(this, field, uri.Scheme + "://" + uri.Authority));
      }
    }

  /// <summary>
  /// The order is fixed: the dup and delete summaries are built while WriteData runs, so they can
  /// only follow it. The Writer leaves the caller's stream open when disposed.
  /// </summary>
  public void Serialize(Stream stream)
    {
    using (Output = new Writer(stream))
      {
      this.WriteHeader();
      this.WriteData();
      this.WriteDups();
      this.WriteDels();

      Output.Write(Command.Eof);
      Output.Flush();
      }
    }


  /// <summary>
  /// Writes an enum value as its caption from Presentation.Service, plus the value cast to int in
  /// service mode.
  /// </summary>
  private class EnumField : Field
    {
    private Metadata.Field _Metadata;
    private bool _ServiceMode;
    private Guid _TypeId;
    private int _NValue;
    private int _NPresentation;
    private object _Value;
    private string _Presentation;

    public EnumField(Serializer<T> owner, Metadata.Field metadata, bool serviceMode)
      : base(owner, GetGetter<object>(metadata.Name))
      {
      this._Metadata = metadata;
      this._ServiceMode = serviceMode;
      this._TypeId = this._Metadata.ValueType.MetadataId;

      // Column numbers are claimed in the same order WriteHeader emits the headers, so number k
      // always matches the k-th header.
      if (serviceMode)
        this._NValue = owner.GetFieldN();
      _NPresentation = owner.GetFieldN();
      }


    public override void WriteHeader()
      {
      if (_ServiceMode)
        _Owner.WriteFieldHeader(_Metadata.Name, "System.Int32", Format.None);
      _Owner.WriteFieldHeader(_Metadata.Ui.Caption, "System.String", Format.None);
      }


    public override void Prepare(T row)
      {
      // Runs for every row of the batch before any Complete call, queuing captions so the later
      // Get calls find them loaded.
      _Value = _Getter(row);
      if (_Value != null)
        {
        Presentation.Service.Load(_TypeId, _Value);
        }
      }

    public override void Complete(T row)
      {
      _Value = _Getter(row);
      _Presentation = null;
      if (_Value != null)
        _Presentation = Presentation.Service.Get(_TypeId, _Value);
      }

    /// <summary>
    /// The hash always gets a value for every column (0 or "" when absent), so absent and empty
    /// values hash the same and every row's hash input has the same layout.
    /// </summary>
    public override void WriteHash(Writer w)
      {
      if (_ServiceMode)
        w.Write(_Value == null ? 0 : (int)_Value);
      w.Write(_Presentation == null ? "" : _Presentation);
      }

    /// <summary>
    /// Nothing is written for a null value, and an empty caption is skipped. The state is cleared
    /// afterwards so a stale value cannot leak into the next row.
    /// </summary>
    public override void Write(T row)
      {
      if (_Value != null)
        {
        if (_ServiceMode)
          {
          _Owner.Output.WriteShort(_NValue);
          _Owner.Output.Write((int)_Value);
          }
        if (_Presentation != null && _Presentation != "")
          {
          _Owner.Output.WriteShort(_NPresentation);
          _Owner.Output.Write(_Presentation);
          }
        }
      _Value = null;
      _Presentation = null;
      }
    }
  /// <summary>
  /// Per-column strategy; for each row WriteChunk calls Prepare (whole batch first), then Complete,
  /// WriteHash and, if the row is emitted, Write, so Write relies on state captured by Complete.
  /// </summary>
  private abstract class Field
    {
    protected Serializer<T> _Owner;
    protected Func<T, object> _Getter;
    public abstract void WriteHeader();
    public abstract void WriteHash(Writer writer);
    public abstract void Write(T row);
    protected Field(Serializer<T> owner, Func<T, object> getter)
      {
      this._Owner = owner;
      this._Getter = getter;
      }
    public virtual void Prepare(T row) { }
    public virtual void Complete(T row

      ) { }

    static private ConcurrentDictionary<string, object> _Getters = new ConcurrentDictionary<string, object>();

    /// <summary>
    /// Compiles a typed property reader once per property name and caches it for all fields of this
    /// T; the property value is boxed or converted to V.
    /// </summary>
    protected static Func<T, V> GetGetter<V>(string propertyName)
      {
      return _Getters.GetOrAdd(propertyName, _ => {
        var param = Expression.Parameter(typeof(T), "r");
        var property = typeof(T).GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
        var expr = Expression.Convert(Expression.MakeMemberAccess(param, property), typeof(V));
        return Expression.Lambda<Func<T, V>>(expr, param).Compile();
        }) as Func<T, V>;
      }
    }
  /// <summary>
  /// Emits a "$HREF" column holding a link to the item form of the referenced object, built from
  /// the site prefix, the form path and the reference id.
  /// </summary>
  private class OwnerField : Field
    {
    private Dictionary<Guid, string> _FormPath = new Dictionary<Guid, string>();
    private Metadata.Field _Metadata;
    private string _Site;
    private Func<T, Guid> _TypeGetter;
    private int _N;
    private Guid _TypeId;
    private string _Value;

    public OwnerField(Serializer<T> owner, Metadata.Field metadata, string site)
      : base(owner, GetGetter<object>(metadata.Name))
      {
      this._Metadata = metadata;
      this._Site = site;


      if (metadata.IsVarReference)
        _TypeGetter = GetGetter<Guid>(metadata.ColName + "TypeId");


      if (metadata.IsStaticReference)
        {
        _TypeId = metadata.RefTo.TargetType.MetadataId;
        // For a fixed target type the form path is resolved up front; a type without an item form
        // stores null.
        _FormPath[_TypeId] = Cataloque.GetItem<IMetadataObject>(_TypeId, false)?.Ui.ItemForm?.Path;
        }

      this._N = owner.GetFieldN();
      }


    public override void WriteHeader()
      {
      _Owner.WriteFieldHeader("Автор", "$HREF", Format.None );
      }


    public override void Complete(T row)
      {
      _Value = null;
      var uid = (Guid?)_Getter(row);
      if (uid.HasValue)
        {
        // Если динамическая типизация, получим _TypeId
        if (_TypeGetter != null)
          _TypeId = _TypeGetter(row);

        // Если такой тип ещё не посещался - определим маршрут в приложении
        if (!_FormPath.TryGetValue(_TypeId, out var path))
          {
          // A null path is cached too, so a type without a form is not looked up again, and its
          // rows get no link.
          path = Cataloque.GetItem<IMetadataObject>(_TypeId, false)?.Ui.ItemForm?.Path;
          _FormPath[_TypeId] = path;
          }

        // Если маршрут для редактирования объекта определён - сформируем ссылку
        if (path != null)
          _Value = $"{_Site}/#{path}?ref={uid.Value}";
        }
      }


    public override void WriteHash(Writer w)
      {
      w.Write(_Value ?? "");
      }

    public override void Write(T row)
      {
      if (_Value != null)
        {
        _Owner.Output.WriteShort(this._N);
        _Owner.Output.Write(this._Value);
        }
      _Value = null;
      }
    }

  /// <summary>
  /// Writes a reference as its caption and, in service mode, also as the raw 16-byte id; the target
  /// type is fixed or read per row like OwnerField.
  /// </summary>
  private class ReferenceField : Field
    {
    private Metadata.Field _Metadata;
    private bool _ServiceMode;
    private Func<T, Guid> _TypeGetter;
    private Guid _TypeId;
    private int _NRef;
    private int _NPresentation;
    private Guid? _Ref;
    private string _Presentation;

    public ReferenceField(Serializer<T> owner, Metadata.Field metadata, bool serviceMode)
      : base(owner, GetGetter<object>(metadata.Name))
      {
      this._Metadata = metadata;
      this._ServiceMode = serviceMode;

      if (metadata.IsVarReference)
        _TypeGetter = GetGetter<Guid>(metadata.ColName + "TypeId");

      if (metadata.IsStaticReference)
        _TypeId = metadata.RefTo.TargetType.MetadataId;

      if (serviceMode)
        this._NRef = owner.GetFieldN();
      _NPresentation = owner.GetFieldN();
      }


    public override void WriteHeader()
      {
      if (_ServiceMode)
        _Owner.WriteFieldHeader(_Metadata.Name, "System.Guid", Format.None);
      _Owner.WriteFieldHeader(_Metadata.Ui.Caption, "System.String", Format.None);
      }

    public override void Prepare(T row)
      {
      // Guid.Empty is not queued for loading, only non-empty ids.
      _Ref = (Guid?)_Getter(row);
      if (_Ref != null && _Ref.Value != Guid.Empty)
        {
        if (_TypeGetter != null)
          _TypeId = _TypeGetter(row);

        Presentation.Service.Load(_TypeId, _Ref);
        }
      }

    public override void Complete(T row)
      {
      _Ref = (Guid?)_Getter(row);
      _Presentation = null;
      if (_Ref != null)
        {
        if (_TypeGetter != null)
          _TypeId = _TypeGetter(row);
        _Presentation = Presentation.Service.Get(_TypeId, _Ref);
        }
      }

    /// <summary>
    /// In service mode the id joins the hash, so two rows with the same caption but different
    /// targets count as different rows.
    /// </summary>
    public override void WriteHash(Writer w)
      {
      if (_ServiceMode)
        w.Write((_Ref == null ? Guid.Empty : _Ref.Value).ToByteArray());
      w.Write(_Presentation == null ? "" : _Presentation);
      }

    public override void Write(T row)
      {
      if (_Ref != null)
        {
        if (_ServiceMode)
          {
          _Owner.Output.WriteShort(this._NRef);
          // Raw 16 bytes with no length prefix; the reader must know a Guid column is fixed-size.
          _Owner.Output.Write(_Ref.Value.ToByteArray());
          }
        if (_Presentation != null && _Presentation != "")
          {
          _Owner.Output.WriteShort(_NPresentation);
          _Owner.Output.Write(_Presentation);
          }
        }
      _Ref = null;
      _Presentation = null;
      }
    }

  private class StringField : Field
    {
    private Metadata.Field _Metadata;
    private int _N;
    private string _Value;

    public StringField(Serializer<T> owner, Metadata.Field metadata)
      : base(owner, GetGetter<object>(metadata.Name))
      {
      this._Metadata = metadata;
      this._N = owner.GetFieldN();
      }

    public override void WriteHeader()
      {
      _Owner.WriteFieldHeader(_Metadata.Ui.Caption, "System.String", _Metadata.Ui.Format);
      }

    /// <summary>
    /// An empty string becomes null, so "" and null hash alike and neither is written.
    /// </summary>
    public override void Complete(T row)
      {
      _Value = (string)_Getter(row);
      if (_Value == "")
        _Value = null;
      }

    public override void WriteHash(Writer w)
      {
      w.Write(_Value ?? "");
      }

    public override void Write(T row)
      {
      if (_Value != null)
        {
        _Owner.Output.WriteShort(this._N);
        _Owner.Output.Write(this._Value);
        }
      }
    }

  private class ValueField : Field
    {
    private Metadata.Field _Metadata;
    private static ConcurrentDictionary<Type, Action<Writer, object>> _Writers = new();
    private Action<Writer, object> _WriteValue;
    private int _N;
    private Type _Type;
    private object _Default;
    private object _Value;

    /// <summary>
    /// Nullable types are unwrapped so the header type, the default value and the Write overload
    /// all use the underlying type.
    /// </summary>
    public ValueField(Serializer<T> owner, Metadata.Field metadata)
      : base(owner, GetGetter<object>(metadata.Name))
      {
      this._Metadata = metadata;
      this._Type = metadata.ValueType.Type;
      if (this._Type.IsGenericType && this._Type.GetGenericTypeDefinition() == typeof(Nullable<>))
        _Type = _Type.GetGenericArguments() [ 0 ];
      this._N = owner.GetFieldN();
      this._Default = Utils.Default(_Type);
      this._WriteValue = GetWriter(this._Type);
      }

    public override void WriteHeader()
      {
      _Owner.WriteFieldHeader(_Metadata.Ui.Caption, _Type.FullName, _Metadata.Ui.Format);
      }

    public override void Complete(T row)
      {
      _Value = _Getter(row);
      }

    /// <summary>
    /// A null is hashed as the type's default, so null and default produce the same row hash.
    /// </summary>
    public override void WriteHash(Writer w)
      {
      var v = _Value == null ? _Default : _Value;
      _WriteValue(w, v);
      }

    public override void Write(T row)
      {
      // Default values are omitted like nulls; a reader must restore the default for a missing
      // column number.
      if (_Value != null && !_Value.Equals(_Default))
        {
        _Owner.Output.WriteShort(_N);
        _WriteValue(_Owner.Output, _Value);
        }
      }

    /// <summary>
    /// Finds the Writer.Write overload taking exactly this type and compiles an unboxing call to
    /// it, cached per type. A type with no matching overload fails with an OperationError. DateTime
    /// and DateTimeOffset resolve to the overloads below.
    /// </summary>
    protected static Action<Writer, object> GetWriter(Type actualType)
      {
      return _Writers.GetOrAdd(actualType, _ => {
        var writeMethod = typeof(Writer).GetMethod("Write", BindingFlags.Instance | BindingFlags.Public, null, new[] { actualType }, null);
        OperationError.ThrowIf(writeMethod == null, "73BFF9B10BB7", () => "Writer.Write(" + actualType.FullName + "): not found");
        var writer = Expression.Parameter(typeof(Writer), "w");
        var value = Expression.Parameter(typeof(object), "v");
        var expr = Expression.Call(writer, writeMethod, Expression.Convert(value, actualType));
        return Expression.Lambda<Action<Writer, object>>(expr, writer, value).Compile();
        });
      }
    }


  /// <summary>
  /// BinaryWriter with UTF-8 strings (length-prefixed) that leaves the stream open, plus overloads
  /// for the project's extra types.
  /// </summary>
  protected class Writer : BinaryWriter
    {
    public Writer(Stream stream) : base(stream, Encoding.UTF8, true)
      {
      }

    /// <summary>
    /// 7-bit variable length: 0–127 take one byte, while -1, used as a terminator, takes five.
    /// </summary>
    public void WriteShort(int value)
      {
      this.Write7BitEncodedInt(value);
      }

    public void Write(Guid value)
      {
      this.Write(value.ToByteArray());
      }

    public void Write(Command command)
      {
      this.Write((byte)command);
      }
    public void Write(DateTime value)
      {
      this.Write(value.Ticks);
      }
    /// <summary>
    /// Stored as UTC ticks followed by the offset in whole minutes, e.g. +03:00 gives 180.
    /// </summary>
    public void Write(DateTimeOffset value)
      {
      this.Write(value.UtcTicks);
      this.WriteShort((int)value.Offset.TotalMinutes);
      }
    }

    /// <summary>
    /// Master rows not yet matched, by hash and remaining count; null means no master was given.
    /// </summary>
    Dictionary <Guid, int> _Delete;
    Dictionary <Guid, int> _Retain;

    Writer Output;

    /// <summary>
    /// Hashes already emitted as Add records; _Dups counts only the extra occurrences, so three
    /// equal rows give one Add and a count of 2.
    /// </summary>
    HashSet <Guid> _Hashes = new();
    Dictionary <Guid, int> _Dups = new();


    void WriteHeader ()
      {
      Output.WriteShort ( SCHEMA_VERSION );
      foreach ( var field in _Fields )
        field.WriteHeader ();
      }

    void WriteData ()
      {
      foreach ( var chunk in Data.Batch ( 1000 ) )
        WriteChunk ( chunk.ToArray () );
      }

    /// <summary>
    /// Only written when some row repeated; lists each repeated hash with its extra count.
    /// </summary>
    void WriteDups ()
      {
      if ( _Dups.Count > 0 )
        {
        Output.Write ( Command.Dup );
        Output.WriteShort ( _Dups.Count );
        foreach ( var h in _Dups.Keys )
          {
          Output.Write ( h );
          Output.WriteShort ( _Dups [ h ] );
          }
        }
      }

    /// <summary>
    /// Sends whichever list is shorter: the unmatched master rows or the matched ones. Example:
    /// master {A:2, B:1} and one A row leave delete {A:1, B:1} and retain {A:1}, so Command.Retain
    /// lists A with 1.
    /// </summary>
    void WriteDels ()
      {
      if (HasMaster)
        {
        // No master row matched at all, so a count of -1 is written in place of a list.
        if ( _Retain.Count == 0 )
          {
          Output.Write ( Command.Delele );
          Output.WriteShort ( -1 );
          return;
          }

        // Every master row was matched, so nothing is written.
        if ( _Delete.Count == 0 )
          return;
        if ( _Delete.Count < _Retain.Count )
          {
          Output.Write ( Command.Delele );
          Output.WriteShort ( _Delete.Count );
          foreach ( var h in _Delete.Keys )
            {
            Output.Write ( h );
            Output.WriteShort ( _Delete [ h ] );
            }
          }
        else
          {
          Output.Write ( Command.Retain );
          Output.WriteShort ( _Retain.Count );
          foreach ( var h in _Retain.Keys )
            {
            Output.Write ( h );
            Output.WriteShort ( _Retain [ h ] );
            }
          }
        }
      }

    /// <summary>
    /// True once Master has been set, even to null.
    /// </summary>
    bool HasMaster => _Delete != null;

    /// <summary>
    /// Each column is a Field command with Name, Type and Format properties, each as a property
    /// command, a key string and a value string.
    /// </summary>
    void WriteFieldHeader ( string name, string type, Format format )
      {
      Output.Write ( Command.Field );
      Output.Write ( Command.Property );
      Output.Write ( "Name" );
      Output.Write ( name );
      Output.Write ( Command.Property );
      Output.Write ( "Type" );
      Output.Write ( type );
      Output.Write ( Command.Property );
      Output.Write ( "Format" );
      Output.Write ( format.ToString () );
      }

    /// <summary>
    /// Two passes over the batch: all Prepare calls first so lookups can be loaded in bulk, then
    /// Complete and output row by row.
    /// </summary>
    void WriteChunk ( T[] chunk )
      {
      foreach ( var row in chunk )
        foreach ( var field in _Fields )
          field.Prepare ( row );

      foreach ( var row in chunk )
        {
        foreach ( var field in _Fields )
          field.Complete ( row );

        // Row identity is the hash of all field values, so rows that differ in any column,
        // including service columns, get different hashes.
        var rowHash = GetHash ( row );
        if ( HasMaster )
          {
          // A row found in the master is moved one count from _Delete to _Retain and not written.
          // Once a count reaches zero its key is removed, so a further equal row falls through to
          // the Add path.
          if ( _Delete.TryGetValue ( rowHash, out var m ) )
            {
            m--;
            if ( m == 0 )
              _Delete.Remove ( rowHash );
            else
              _Delete [ rowHash ] = m;
            if ( !_Retain.TryGetValue ( rowHash, out var n ) )
              n = 0;
            _Retain [ rowHash ] = n + 1;
            continue;
            }
          }
        
        // The first occurrence is written as Add, its hash, then number/value pairs for non-empty
        // columns, ended by -1.
        if ( _Hashes.Add ( rowHash ) )
          {
          Output.Write ( Command.Add );
          Output.Write ( rowHash );
          foreach ( var field in _Fields )
            field.Write ( row );
          Output.WriteShort ( -1 );
          }
        else
          {
          if ( !_Dups.TryGetValue ( rowHash, out var n ) )
            n = 0;
          _Dups [ rowHash ] = n + 1;
          }
        }
      }

    /// <summary>
    /// Feeds every field's hash bytes into a separate in-memory Writer and turns the bytes into a
    /// Guid with Utils.MurmurGuid; Complete must have run for the row first.
    /// </summary>
    Guid GetHash ( T row )
      {
      using ( var ms = new MemoryStream () )
      using ( var w = new Writer ( ms ) )
        {
        foreach ( var field in _Fields )
          field.WriteHash ( w );
        w.Flush ();
        return Utils.MurmurGuid ( ms.ToArray () );
        }
      }

    /// <summary>
    /// Column numbers come from a counter shared by all fields, so numbering follows the order of
    /// AddField and AddOwnerField calls.
    /// </summary>
    List <Field> _Fields = new();
    int _NextFieldN = 0;

    int GetFieldN ()
      {
      return _NextFieldN++;
      }
    }
}
