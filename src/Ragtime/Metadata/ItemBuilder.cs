/*
 * Base for metadata builders linked in an owner chain. Parser sets each builder's position, and
 * titles joined along the chain make a path that prefixes every validation message. The Error and
 * Must helpers throw ApplicationError when their check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dev;

namespace Ragtime.Metadata;

public abstract class ItemBuilder
{
    protected readonly ItemBuilder _Owner;
    protected int _Position;

    public ItemBuilder(ItemBuilder owner)
    {
        _Owner = owner;
    }

    public void SetPosition(int value) =>
        _Position = value;

    public virtual string? GetKey() => null;
    protected virtual string? GetTitle() => GetType().Name;
    public virtual ItemBuilder? GetOwner() => _Owner;

    public virtual IEnumerable<ItemBuilder> GetSupplementaryItems() => Enumerable.Empty<ItemBuilder>();

    public OwnerType? GetOwner<OwnerType>()
        where OwnerType : class
    {
        var t = typeof(OwnerType);
        // The search starts at the owner, not at this instance, and walks the _Owner field instead
        // of the virtual GetOwner(). It returns the nearest match, and IsAssignableFrom also
        // accepts subclasses and interfaces.
        for (var i = _Owner; i != null; i = i._Owner)
        {
            var it = i.GetType();
            if (it == t || t.IsAssignableFrom(it))
                return i as OwnerType;
        }
        return null;
    }

    public string GetFullTitle()
    {
        var l = new List<string>();
        // This uses the virtual GetOwner(), so an override can reroute the path. Titles are
        // gathered from this builder upward and then reversed, giving "Root/Table/Field" with the
        // root first.
        for (var i = this; i != null; i = i.GetOwner())
        {
            l.Add(i.GetTitle() ?? GetType().Name);
        }
        l.Reverse();
        return Utils.Join(l, "/");
    }

    protected void Error(string text) =>
        throw new ApplicationError($"{GetFullTitle()}: {text}");

    protected void ErrorIf(bool condition, string text) =>
        ApplicationError.ThrowIf(condition, $"{GetFullTitle()}: {text}");

    protected void MustBeAssigned(string value, Property<string> property) =>
        ErrorIf(value.IsNullOrEmpty(), $"{GetFullTitle()}/{property.Name}: значение не указано");

    protected void MustBeAssigned(Guid value, Property<Guid> property) =>
        ErrorIf(value.IsNullOrEmpty(), $"{GetFullTitle()}/{property.Name}: значение не указано");

    protected void MustBeGt0(int value, Property<int> property) =>
        ErrorIf(value <= 0, $"{GetFullTitle()}/{property.Name}: значение должно быть больше 0");

    protected void MustNotBeTheSame(string value1, string value2, Property<string> property1, Property<string> property2) =>
        ErrorIf(value1 == value2, GetFullTitle() + ": Значение " + property1.Name + " не должно совпадать с " + property2.Name);

    /// <summary>
    /// The message is prefixed with the collection builder's title, not this builder's.
    /// </summary>
    protected void MustHasMembers<I>(ICollection<I> collection, ICollectionBuilder<I> builder)
        where I : Item =>
        ErrorIf(collection.Count == 0, builder.GetFullTitle() + ": значения не указаны");

    /// <summary>
    /// Null or empty input counts as "1", giving {1}. "1,3,3" gives {1,3}, and any part that is not
    /// an integer makes int.Parse throw.
    /// </summary>
    public static HashSet<int> ParseToolset(string value) =>
        (value == null || value == string.Empty ? "1" : value)
        .Split(',')
        .Select(s => int.Parse(s))
        .ToHashSet();
}
