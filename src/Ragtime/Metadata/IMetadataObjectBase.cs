/*
 * Describes a metadata object by its Guid id, naming parts, type names, file name, group, UI part
 * and documentation.
 */
using System;

namespace Ragtime.Metadata
{
    public interface IMetadataObjectBase
    {
        Guid Id { get; }

        string Namespace { get; }

        string Class { get; }

        string Name { get; }

        string FullName { get; }

        string MetadataTypeName { get; }

        string EntityTypeName { get; }

        /// <summary>
        /// FileName is the only member callers can set.
        /// </summary>
        string FileName { get; set; }

        string Group { get; }

        IMetadataUiBase Ui { get; }

        IDocumentationBase Doc { get; }
    }
}
