/*
 * Serves entity data through data-service calls: registered handler types are keyed by metadata
 * id, and each call creates a new handler for the requested type, initializes it with the seed
 * reference, then returns a head or one part's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.DataService;
using Ragtime.Metadata;

namespace Ragtime.EntityCloud
{
    [Service("Ragtime.EntityCloud")]
    public static class EntityCloud
    {
        public static void RegisterHandler<T>() where T : IHandler, new()
        {
            // An instance is created only to read its metadata id; a repeated id replaces the
            // earlier type.
            var m = ((IHandler)System.Activator.CreateInstance(typeof(T))).GetMetadata();
            _Types[m.Id] = typeof(T);
        }

        public static IHandler GetHandler(Guid typeId, Guid seedRef)
        {
            // Throws if typeId was never registered.
            var instance = System.Activator.CreateInstance(_Types[typeId]) as IHandler;
            instance.Initialize(seedRef);
            return instance;
        }

        private static IHandler GetHandler(Call call)
        {
            var typeId = call.GetParam<Guid>("typeId");
            var seedRef = call.GetParam<Guid>("seedRef");
            return GetHandler(typeId, seedRef);
        }

        [Method("GetHead")]
        static void _GetHead(Call call)
        {
            var h = GetHandler(call);

            var head = new HeadDto();
            head.Seed = h.GetSeed();
            // Counts are keyed by part name, so duplicate part names make ToDictionary throw.
            head.Counts = h.GetMetadata().Parts.Select(a => new { a.Name, Count = h.GetCount(a.Name) }).ToDictionary(a => a.Name, a => a.Count);
            call.SetResult(head, false);
        }

        [Method("Get")]
        static void _Get(Call call) => call.SetResult(GetHandler(call).GetData(call.GetParam<string>("partName")), false);

        static Dictionary<Guid, Type> _Types = new Dictionary<Guid, Type>();
    }
}
