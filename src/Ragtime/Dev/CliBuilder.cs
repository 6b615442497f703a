/*
 * Generates C# source text for COM interop: it emits the usings, a wrapper namespace, COM
 * attributes whose GUIDs come from names, and the expressions that convert values between native
 * and COM-facing types. Type names are looked up in two caches, first a static concurrent
 * dictionary shared by every builder, then a per-builder dictionary that holds only names marked
 * unsuitable for global caching. Both constructors run Construct, so the usings are filled in
 * before ComNamespace repeats them inside the namespace. Cs2Com and Com2Cs build matching cast
 * expressions in opposite directions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.Dev
{
  /// <summary>
  /// Base for builders that emit COM-visible wrappers and the conversions between native and
  /// COM-facing types.
  /// </summary>
  public abstract class CliBuilder<DevObject> : CsBuilder<DevObject>
		where DevObject : Dev.DevObject
	{
    // ----------------------------------------------------------------------
    public CliBuilder(DevObject devObject) : base(devObject) => Construct();
    /// <summary>
    /// Both constructors call Construct, so every builder starts with the same usings whether it
    /// was created from a dev object or from an owner builder.
    /// </summary>
    public CliBuilder(CsBuilder<DevObject> owner) : base(owner) => Construct();

    // ----------------------------------------------------------------------
    private void Construct()
    {
      // These are the usings that ComNamespace later repeats inside the namespace, so they must be
      // added before any scope is written.
      Using.Add("global::System");
      Using.Add("global::System.Linq");
      Using.Add("global::System.Collections.Generic");
      Using.Add("global::System.Threading.Tasks");
      Using.Add("global::System.Runtime.InteropServices");
    }

    // ----------------------------------------------------------------------
    public void EndIf()
    {
      WriteLine($"#endif");
    }

    // ----------------------------------------------------------------------
    public void TypeId
    (
      IHasId entity)
    {
      // A null entity emits nothing, so the generated type then has no TypeId field.
      if (entity != null)
        WriteLine($"public static readonly Guid TypeId = `{entity.Id}`;");
    }

    /// <summary>
    /// Shared across all builders; only names independent of the builder's context go here.
    /// </summary>
    private static ConcurrentDictionary<TypeInfo, string> _TypeNamesGlobal = new ConcurrentDictionary<TypeInfo, string>();

    // ----------------------------------------------------------------------
    public string GetTypeName
    (
      TypeInfo type )
    {
      // Null maps to "void", so a missing return type can be passed straight in.
      if (type == null) 
        return "void";

      string typeName;
      // The global cache is checked first, then the per-builder cache.
      if (_TypeNamesGlobal.TryGetValue(type, out typeName))
        return typeName;

      // This cache only holds names that BuildTypeName flagged as not globally cacheable, which
      // are metadata items and collections of them.
      if (_TypeNamesLocal.TryGetValue(type, out typeName))
        return typeName;

      var built = BuildTypeName(type);

      // For example, a collection of metadata items builds "X[]" with false and goes to the local
      // cache, while a Ref<...> builds "System.Guid" with true and goes to the global one.
      // Cacheable names depend only on the type, so two builders that race on the indexer write
      // the same value.
      if (built.suitableForGlobalCaching) 
        _TypeNamesGlobal[type] = built.typeName; 
      else
        _TypeNamesLocal[type] = built.typeName;

      return built.typeName;
    }

    /// <summary>
    /// Per-builder cache for metadata item names, which the builder marks unsuitable for global
    /// caching.
    /// </summary>
    private Dictionary<TypeInfo, string> _TypeNamesLocal => this.Field("_TypeNamesLocal", () => new Dictionary<TypeInfo, string>());

    // ----------------------------------------------------------------------
    internal static (string typeName, bool suitableForGlobalCaching) BuildTypeName
    (
      TypeInfo type )
    {
      // Metadata item names are never cached globally; a collection inherits its element's
      // cacheability.
      if (type.IsMetadataItem)
      {
        return (type.FullName, false);
      }
      else
      if (type.IsCollection)
      {
        // The recursion stops at the first non-collection element and adds one "[]" per level, so
        // element name T nested twice gives "T[][]".
        var element = BuildTypeName(type.ElementType);

        return (element.typeName + "[]", element.suitableForGlobalCaching);
      }
      else
      if (type.FullName.StartsWith("Ragtime.Ref<"))
        return ("System.Guid", true);
      else
        return (type.FullName, true);
    }

    // ----------------------------------------------------------------------
    public Scope ComNamespace()
    {
      // The first action opens the namespace and the second writes the closing brace, so the
      // emitted body falls between them.
      return WriteScope
      (
        true,
         () =>
         {
           // The usings are repeated inside the namespace so code in it resolves the same names.
           WriteLine($"namespace {ComNamespaceName} {{");

           // The indent is pushed only around the repeated usings and popped before the action
           // ends, which leaves the indentation outside this block unchanged.
           PushIndent(2);

           foreach (var ns in Using)
           {
             WriteLine($"using {ns};");
           }

           PopIndent();
         },
         () =>
         {
           WriteLine($"}}");
         }
      );
    }

    // ----------------------------------------------------------------------
    public string ComNamespaceName => "_COM";

    /// <summary>
    /// COM names get their own cache because the same TypeInfo maps to a different name here than
    /// in _TypeNamesGlobal.
    /// </summary>
    private static ConcurrentDictionary<TypeInfo, string> _ComTypeNamesGlobal = new ConcurrentDictionary<TypeInfo, string>();

    // ----------------------------------------------------------------------
    public string GetComTypeName
    (
      TypeInfo type)
    {
      if (type == null)
        return "void";

      string typeName;
      if (_ComTypeNamesGlobal.TryGetValue(type, out typeName))
        return typeName;

      // As with native names, this local cache only holds what BuildComTypeName flagged false,
      // which are metadata items and collections of them.
      if (_ComTypeNamesLocal.TryGetValue(type, out typeName))
        return typeName;

      var built = BuildComTypeName(type);

      if (built.suitableForGlobalCaching)
        _ComTypeNamesGlobal[type] = built.typeName;
      else
        _ComTypeNamesLocal[type] = built.typeName;

      return built.typeName;
    }

    private Dictionary<TypeInfo, string> _ComTypeNamesLocal => this.Field("_ComTypeNamesLocal", () => new Dictionary<TypeInfo, string>());

    // ----------------------------------------------------------------------
    private (string typeName, bool suitableForGlobalCaching) BuildComTypeName(TypeInfo type)
    {
      if (type.IsMetadataItem)
      {
        // For example, A.B+C becomes _COM.A_B_C, or _COM.I_A_B_C when the type is table-like.
        var name = ComFlatten(type.FullName);

        // Table-like types are exposed through an interface whose name gets the I_ prefix.
        if (type.IsTableLike) name = "I_" + name;

        return (ComNamespaceName + "." + name, false);
      }
      else
    if (type.IsCollection)
      {
        var element = BuildComTypeName(type.ElementType);

        return (element.typeName + "[]", element.suitableForGlobalCaching);
      }
      else
    if (type.FullName.StartsWith("Ragtime.Ref<"))
        return ("System.Guid", true);
      else
        return (type.FullName, true);
    }

    // ----------------------------------------------------------------------
    public string NullableComTypeName
    (
      TypeInfo type )
    {
      // The name comes from the shared COM cache, so the suffix below is added on every call and
      // is never stored.
      string result = GetComTypeName(type);
      // Adds ? only when the type is not already nullable, so the name is never doubled.
      if (!type.IsNullable) result += "?";
      return result;
    }

    // ----------------------------------------------------------------------
    public string ComFlatten
    (
      string hierarchicalName )
    {
      // Dots and nested-type pluses become underscores, e.g. A.B+C gives A_B_C.
      return hierarchicalName.Replace(".", "_").Replace("+", "_");
    }

    // ----------------------------------------------------------------------
    public string GetProgId
    (
      string csTypeFullName )
    {
      // Nested-type pluses become dots while the existing dots stay, so A.B+C gives the ProgId
      // A.B.C.
      return csTypeFullName.Replace("+", ".");
    }

    // ----------------------------------------------------------------------
    public void ComInterfaceAttributes
    (
      string interfaceName)
    {
      // The GUID is a Murmur hash of the UTF-8 name, so it stays the same across builds while the
      // name does; renaming changes it.
      var iid = Utils.MurmurGuid(interfaceName.AsUtf8());

      // The verbatim string writes the attribute lines with the literal's own line breaks and
      // leading spaces.
      WriteLine
      (
        $@"
        [ComVisible(true)]
        [Guid(`{iid.ToString()}`)]
      "
      );
    }

    // ----------------------------------------------------------------------
    public void CoClassAttributes
    (
      string coClassName,
      string progId)
    {
      // The coclass GUID is hashed from its name in the same way as an interface GUID, so it stays
      // the same while the name does. ClassInterfaceType.None stops .NET from generating a class
      // interface, so COM clients reach the class only through the interfaces it declares.
      var iid = Utils.MurmurGuid(coClassName.AsUtf8());

      WriteLine
      (
        $@"
        [ComVisible(true)]
        [Guid(`{iid.ToString()}`)]
        [ProgId(`{progId}`)]
        [ClassInterface(ClassInterfaceType.None)]
      "
      );
    }

    // ----------------------------------------------------------------------
    public void ComEnumAttributes
    (
      string enumName)
    {
      // Enum GUIDs are derived from the enum name, the same way as interface and coclass GUIDs.
      var iid = Utils.MurmurGuid(enumName.AsUtf8());

      WriteLine
      (
        $@"
        [ComVisible(true)]
        [Guid(`{iid.ToString()}`)]
      "
      );
    }

    // ----------------------------------------------------------------------
    public string Cs2Com
    (
      string valueExpression,
      TypeInfo type,
      bool makeNullable = false)
    {
      // Each case returns a text expression, not a value; for an enum A.E and the expression v,
      // the result is "(_COM.A_E)(int)v".
      string result;

      if (type.IsEnum)
      {
        // Enums cross by their int value, so the native and COM enums must keep matching numeric
        // members.
        result = "(" + ComNamespaceName + "." + ComFlatten(type.FullName) + ")(int)" + valueExpression;
        // The nullable form keeps null as null and casts only present values.
        if (makeNullable)
          result = valueExpression + ".HasValue ? " + result + " : null";
      }
      else
      if (type.IsTableLike)
        result = valueExpression + " as " + ComNamespaceName + ".I_" + ComFlatten(type.FullName);
      else
      if (type.IsArray)
        result = valueExpression + " as " + ComNamespaceName + ".I_" + ComFlatten(type.ElementType.FullName) + "[]";
      else
      if (type.IsList)
        result = valueExpression + ".ToArray() as " + ComNamespaceName + ".I_" + ComFlatten(type.ElementType.FullName) + "[]";
      else
        result = valueExpression;

      // Types that match none of the cases pass through unchanged, so their expression must
      // already be valid on both the native and COM sides.
      return result;
    }

    // ----------------------------------------------------------------------
    public string Com2Cs
    (
      string valueExpression,
      TypeInfo type,
      bool makeNullable = false)
    {
      // This is the reverse of Cs2Com: the enum A.E with expression v gives "(A.E)(int)v", and a
      // table-like type is cast back to its native full name with "as".
      string result;

      if (type.IsEnum)
      {
        result = "(" + type.FullName + ")(int)" + valueExpression;
        // The nullable form relies on the incoming expression having HasValue, so the caller must
        // only set makeNullable for nullable enum values.
        if (makeNullable)
          result = valueExpression + ".HasValue ? " + result + " : null";
      }
      else
      if (type.IsTableLike)
        result = valueExpression + " as " + type.FullName;
      else
      if (type.IsArray)
        result = valueExpression + " as " + type.ElementType.FullName + "[]";
      else
      if (type.IsList)
        result = valueExpression + ".Cast<" + type.ElementType.FullName + ">().ToArray()";
      else
        result = valueExpression;

      // Lists come back through Cast and ToArray, so the result is an array of native elements,
      // not the list type itself.
      return result;
    }

  }
}
