/*
 * Produces a type's effective state model by applying every stored extension record for that type
 * on top of the built-in model. The result is cached in MemoryCache for an hour under the type Id.
 * A double-checked lock keeps concurrent callers from building the same model twice.
 * ClearExtensionCache drops the entry, so the next Extend rebuilds it.
 */
using Ragtime.Data;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ragtime.StateModel
{
    public static class Metadata
    {
        public static Ragtime.Metadata.StateModel Extend(Guid typeId, Ragtime.Metadata.StateModel builtIn)
        {
            Ragtime.Metadata.StateModel result = null;
            var key = typeId.ToString(); // Ключ в MemoryCache

            // While an entry is cached, the builtIn argument is not used, so a changed built-in
            // model shows only after expiry or ClearExtensionCache.
            if ((result = MemoryCache.Get<Ragtime.Metadata.StateModel>(key)) == null)
                lock (_CacheLock) // Синхронизация доступа с кэшем
                    if ((result = MemoryCache.Get<Ragtime.Metadata.StateModel>(key)) == null)
                    {
                        result = builtIn;
                        using (Database.UseMarsClone())
                        {
                            var self = Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeId, true);
                            // Extensions are applied one after another in the order Records
                            // returns them, each extending the previous result. With no
                            // extensions, builtIn itself is cached.
                            foreach (var extension in Extension.Records().Where(_ => _.TypeId == typeId).ToArray())
                            {
                                var declaration = XElement.Parse(extension.Data);
                                var model = new Ragtime.Metadata.StateModel.Parser().Parse(declaration).Build(self, null, 0);
                                result = result.Extend(self, extension.State, model);
                            }
                        }
                        MemoryCache.Set(key, e =>
                        {
                            e.Value = result;
                            // Absolute expiry: the entry is rebuilt at most an hour after it was
                            // made, however often it is read.
                            e.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(60); // За 1 час (рабочий день) кэш может устареть только 1 раз
                        });
                    }
            return result;
        }

        /// <summary>
        /// Сбрасывает (из кэша) расширение одной модели
        /// </summary>
        public static void ClearExtensionCache(Guid typeId)
        {
            MemoryCache.Remove(typeId.ToString());
        }

        private static object _CacheLock = new object();
    }
}
