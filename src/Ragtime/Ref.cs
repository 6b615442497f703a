/*
 * Typed Guid references for the data layer. Ref<T> wraps a Guid tagged with an entity type so that
 * references to different types don't mix at compile time, and maps to plain Guids in LinqToDB
 * through converters and expression methods. TypedRef pairs a reference Guid with a type Guid for
 * references whose target type is known only at run time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json;

namespace Ragtime
{
    public static class Ref
    {
        public static Guid _TypeId = new("050199E2-1FEF-42C9-AC9B-56AC1827EFF5");
    }

    public struct Ref<T> : RefLike, IEquatable<Ref<T>>
        where T: class
    {
        private readonly Guid _Value;

        public Ref(Guid value) { _Value = value; }
        /// <summary>
        /// Null or empty text gives the empty reference; any other text must parse as a Guid, or
        /// Guid.Parse throws.
        /// </summary>
        public Ref(string? value)
        {
            _Value = value.IsNotNullOrEmpty() ? Guid.Parse(value!) : Guid.Empty;
        }

        /// <summary>
        /// LinqToDB swaps the marked members for the returned lambdas when translating queries, so
        /// Value and the emptiness checks become comparisons on the underlying Guid.
        /// </summary>
        [ExpressionMethod(nameof(ValueExpression))]
        public Guid Value => _Value;

        // ReSharper disable once UnusedMember.Local
        private static Expression<Func<Ref<T>, Guid>> ValueExpression() =>
            _ => (Guid)_;

        // ---

        public static implicit operator Guid(Ref<T> value) => value.Value;

        // ---

        public static Ref<T> New()
        {
            return new Ref<T>(DbId.New());
        }

        public static Ref<T> Empty => _Empty;

        /// <summary>
        /// default(Ref&lt;T&gt;) wraps Guid.Empty, which is what IsEmpty tests for.
        /// </summary>
        private static Ref<T> _Empty = default;

        [ExpressionMethod(nameof(IsEmptyExpression))]
        public bool IsEmpty()
            => Value == Guid.Empty;

        private static Expression<Func<Ref<T>, bool>> IsEmptyExpression() =>
            a => (Guid) a == Guid.Empty;

        [ExpressionMethod(nameof(IsNotEmptyExpression))]
        public bool IsNotEmpty() => Value != Guid.Empty;

        private static Expression<Func<Ref<T>, bool>> IsNotEmptyExpression() =>
            a => (Guid) a != Guid.Empty;

        /// <summary>
        /// Same test as IsNotEmpty under another name.
        /// </summary>
        [ExpressionMethod(nameof(AssignedExpression))]
        public bool Assigned() => Value != Guid.Empty;

        private static Expression<Func<Ref<T>, bool>> AssignedExpression() =>
            a => (Guid) a != Guid.Empty;

        // ---

        public bool Equals(Ref<T> that) { return Value == that.Value; }
        public override bool Equals(object? obj)
        {
            return obj is Ref<T> that && Value == that.Value;
        }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public static bool operator ==(Ref<T> a, Ref<T> b)
        { return a.Value == b.Value; }
        public static bool operator !=(Ref<T> a, Ref<T> b)
        { return a.Value != b.Value; }
        /// <summary>
        /// Registers conversions to and from Guid, string and DataParameter in LinqToDB's default
        /// mapping schema; they exist only for the T this is called with, so each referenced type
        /// needs its own call.
        /// </summary>
        public static void Initialize()
        {
            var m = MappingSchema.Default;

            m.SetConverter<Ref<T>, Guid>(r => r.Value);
            m.SetConverter<Ref<T>, string>(r => r.Value.ToString()!);
            m.SetConverter<Guid, Ref<T>>(g => new(g));
            m.SetConverter<string, Ref<T>>(s => new(s));
            m.SetConverter<Ref<T>, DataParameter>(r => DataParameter.Guid(null, r.Value)!);
        }
    }

    public static class RefExtensions
    {
        /// <summary>
        /// A null sequence yields an empty array instead of null.
        /// </summary>
        [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
        public static Guid[] ToValues<T>(this IEnumerable<Ref<T>>? refs)
            where T: class =>
            refs?.Select(a => a.Value).ToArray() ?? new Guid[0];
    }

    // ---------- Typed Ref

    public class TypedRef
    {
        public static Guid _TypeId = new("4E0F262D-6282-4D92-9AC9-7BF4CC6B068E");

        public Guid Ref;
        public Guid TypeId;

        public TypedRef() { }
        public TypedRef(Guid @ref, Guid typeId) { Ref = @ref; TypeId = typeId; }
        /// <summary>
        /// Empty only when both Guids are empty.
        /// </summary>
        public bool IsEmpty => Ref.IsNullOrEmpty() && TypeId.IsNullOrEmpty();

        /// <summary>
        /// Formats as "&lt;ref&gt;/&lt;typeId&gt;".
        /// </summary>
        public override string ToString() { return $"{Ref}/{TypeId}"; }
        /// <summary>
        /// XOR of both field hashes, consistent with Equals comparing both fields.
        /// </summary>
        public override int GetHashCode() { return Ref.GetHashCode() ^ TypeId.GetHashCode(); }

        public override bool Equals(object _that)
        {
            if (object.ReferenceEquals(this, _that)) return true;
            // Null and objects of other types fail the pattern and give false.
            if (!(_that is TypedRef that)) return false;

            return that.Ref == Ref && that.TypeId == TypeId;
        }
    }
}
