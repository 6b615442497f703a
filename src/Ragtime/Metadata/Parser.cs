/*
 * Fills a target builder from an XElement. It records the element's place among its siblings,
 * passes each attribute by local name to ParseAttribute and then each child element to
 * ParseElement, and returns the same target. The static helpers convert attribute text into typed
 * values.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ragtime.Metadata;

public abstract class Parser<TargetBuilder>
    where TargetBuilder : ItemBuilder
{
    protected readonly TargetBuilder _Target;

    public abstract bool ParseAttribute(string? name, string value);
    public abstract bool ParseElement(XElement value, XElement element);

    protected Parser(TargetBuilder target)
    {
        _Target = target;
    }

    public TargetBuilder Parse(XElement value)
    {
        // The position is the number of preceding sibling elements, so the first child gets 0.
        _Target.SetPosition(value.ElementsBeforeSelf().Count());

        foreach (var x in value.Attributes())
        {
            var localName = x.Name.LocalName;
            if (localName == string.Empty)
                localName = null;

            ParseAttribute(localName, x.Value);
        }

        foreach (var x in value.Elements())
            ParseElement(value, x);

        return _Target;
    }

    /// <summary>
    /// "max" gives int.MaxValue. Any other text goes to int.Parse, which throws on null or
    /// non-numeric input.
    /// </summary>
    public static int ParseInt(string? value) =>
        Utils.Eq(value, "max")
        ? int.MaxValue
        : int.Parse(value);

    public static bool ParseBool(string value) =>
        bool.Parse(value);

    public static EnumType ParseEnum<EnumType>(string value)
        where EnumType : struct
    {
        // Matching ignores case. Like any Enum.TryParse call, it also accepts numeric strings.
        if (!System.Enum.TryParse(value, true, out EnumType x)) throw new Exception("Bad enum value: " + value);
        return x;
    }

    public static Guid ParseGuid(string value) =>
        Guid.Parse(value);
}
