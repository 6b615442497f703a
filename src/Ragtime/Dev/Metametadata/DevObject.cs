/*
 * Development object for the metadata model itself. It hands backend, web and CLI generation to
 * the three file builders; each builder is given this object and reads its Types set. It also
 * adjusts the manifest that the base class produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Unit;

namespace Ragtime.Dev.Metametadata
{
    public class DevObject : DevObject<Metadata.Metametadata>
    {
        HashSet<Type> _Types;

        /// <summary>
        /// Code analysis preparation yields null for this object.
        /// </summary>
        public override string PrepareCodeAnalisys() => default;

        protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

        protected override string GenerateWeb() => new TsFileBuilder(this).Text;

        public override string GenerateCli() => new CliFileBuilder(this).Text;

        /// <summary>
        /// Computed once: every Item subtype in the assembly of the metadata model (the core) plus TypeInfo.
        /// </summary>
        public HashSet<Type> Types => Utils.Cached(ref _Types, () =>
        {
            var assembly = typeof(Item).Assembly;
            var types = new HashSet<Type>(assembly.GetTypes().Where(type => typeof(Item).IsAssignableFrom(type)));
            // TypeInfo is not required to be an Item subtype, but it is added so that it is
            // generated with them.
            types.Add(typeof(Ragtime.TypeInfo));
            return types;
        });

        public override Manifest GenerateManifest()
        {
            // Clears the entity type name of each metadata object in the base manifest before
            // returning it.
            var m = base.GenerateManifest();
            foreach (var i in m.MetadataObjects)
                i.EntityTypeName = null;
            return m;
        }
    }
}
