using System;
using Ragtime.RefObject;

namespace Ragtime
{
    /// <summary>
    /// Helpers for generated reference properties: a Guid column (and for a reference to objects of
    /// any type, a TypeId column) beside a field that caches the object it points at.
    /// </summary>
    public static class CodeHelper
    {
        /// <summary>
        /// The object the reference points at. The cached object is kept while its Ref matches the
        /// reference, else the object is loaded again; an empty reference, or one to an object that
        /// no longer exists, gives null.
        /// </summary>
        public static T GetCached<T>(Guid @ref, ref T field) where T : class
        {
            if (@ref == Guid.Empty)
                return field = null;
            if (field is IReferencable cached && cached.Ref == @ref)
                return field;
            return field = Ragtime.RefObject.Data.TryGet(typeof(T), @ref) as T;
        }

        public static T GetCached<T>(Guid? @ref, ref T field) where T : class
        {
            if (!@ref.HasValue)
                return field = null;
            return GetCached(@ref.Value, ref field);
        }

        /// <summary>
        /// As GetCached, for a reference that also names the type of its target.
        /// </summary>
        public static T GetCached<T>(Guid @ref, Guid typeId, ref T field) where T : class
        {
            if (@ref == Guid.Empty || typeId == Guid.Empty)
                return field = null;
            if (field is IReferencable cached && cached.Ref == @ref && cached.TypeId == typeId)
                return field;
            return field = Ragtime.RefObject.Data.TryGet(typeId, @ref) as T;
        }

        public static T GetCached<T>(Guid? @ref, Guid? typeId, ref T field) where T : class
        {
            if (!@ref.HasValue || !typeId.HasValue)
                return field = null;
            return GetCached(@ref.Value, typeId.Value, ref field);
        }

        /// <summary>
        /// Caches the object and writes its Ref into the reference column (Guid.Empty for null).
        /// </summary>
        public static void SetCached<T>(ref T field, T value, Action<Guid> setRef) where T : class
        {
            field = value;
            setRef(GetRef(value));
        }

        /// <summary>
        /// As SetCached, also writing the TypeId of the object (Guid.Empty for null).
        /// </summary>
        public static void SetCached<T>(ref T field, T value, Action<Guid> setRef, Action<Guid> setTypeId) where T : class
        {
            field = value;
            setRef(GetRef(value));
            setTypeId(value is IReferencable referencable ? referencable.TypeId : Guid.Empty);
        }

        private static Guid GetRef<T>(T value) where T : class
        {
            if (value == null) return Guid.Empty;
            if (value is IReferencable referencable) return referencable.Ref;
            throw new OperationError("5C0E8E7A31D2", "Объект не является ссылочным: " + value.GetType().FullName);
        }
    }
}
