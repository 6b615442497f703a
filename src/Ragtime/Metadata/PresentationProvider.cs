using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Runtime;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Presents type ids (fields marked TypeId hold the metadata id of a type): the text is the
    /// caption of the metadata object, or its full name when it has no caption.
    /// </summary>
    public class PresentationProvider : Ragtime.Presentation.ProviderBase<Guid>
    {
        /// <summary>
        /// The type id under which type ids themselves are presented.
        /// </summary>
        public static readonly Guid TypeId = new("6F0C1B5E-3A44-4D2B-9C1E-7B2D9E5A0F31");

        /// <summary>
        /// The catalogue is in memory, so texts are available at any time.
        /// </summary>
        public override Boolean Ready => true;

        protected override Guid GetValue(Object rawValue) => rawValue is Guid id ? id : Guid.Empty;

        protected override IEnumerable<(Guid, String)> GetPresentations(ISet<Guid> values, Guid typeId)
        {
            foreach (var id in values)
            {
                var item = Cataloque.GetItem<IMetadataObject>(id, false);
                if (item != null)
                    yield return (id, String.IsNullOrEmpty(item.Ui?.Caption) ? item.FullName : item.Ui.Caption);
            }
        }

        [Init]
        private static void Initialize()
        {
            Ragtime.Presentation.Service.RegisterProvider(TypeId, new PresentationProvider());
        }
    }
}
