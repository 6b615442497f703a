/*
 * Design-time node for a list of cloud parts, with an optional caption and its own embedded icon.
 * The icon pairs a fixed identifier with a callback that turns base64 text into image bytes, so
 * the bytes are produced only when that callback runs. The identifier is a static field, parsed
 * once for the type.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;

#nullable enable
#pragma warning disable 0169,0219,1591

using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class CollectionDesigner : Ragtime.Metadata.Design.CollectionDesignerBase<CloudPart.Designer>
        {
            /// <summary>
            /// Without a caption argument, the caption is null.
            /// </summary>
            public CollectionDesigner() : this(null)
            {
            }

            public CollectionDesigner(string caption) : base()
            {
                _Caption = caption;
            }

            /// <summary>
            /// A new Icon object is made on every call. The conversion sits inside the lambda, so
            /// it happens only when the icon asks for its data.
            /// </summary>
            protected override Design.Icon GetIcon() => new Design.Icon(
                ΞIconId,
                () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABi0lEQVR4XrXTvUtbURjH8W80seFESYaAIpS8UGgnjUMHFykZnNKmCMZJMPcvyOYi5MWUIH0hkHZoFkUFp6ibg5dEJ+9mFgeHJr5AoaHDNSGhRdqYHAgEm1wQ6Qfudnme8zvneUzNZpPHMDUajVPAhzEd8AghdLq0m5v//Lrx/dAyGHG8eOMQYxMRIMY95kGrHQDn9DK93FavqH07oFUg2jptlA4oAlNmJPh5soaR70dJuo2/WpGxB3iE/1PAMjzavjScvkX5ibFJjJiRwOp8zhOHC+28Rvb9O+r1OgDBYJC3fj+31/n+ESxP/eROdJJf9shmsyQSq+zm9tja3KZarbGfP5Mn6Vvg605e/hiaD/Hxwyc8bg8ANpsNJaygqirH53+xP5vtHUHTNNmxB1kkEHiNeqhSqUww99LFb/3yYa+wEFpAURRKpRJDDtc/ES68Xi+FQh4j5XIZgBH3THuIAIqdCPFIJLKeTqfJfM4A9I2SSqUAwkKIjc4ymQBaM74ERAE3xuJCiFj3Nt4BsA9/5ZqpCJgAAAAASUVORK5CYII=")
            );

            /// <summary>
            /// Parsed once when the type is initialised and shared by every instance.
            /// </summary>
            private static System.Guid ΞIconId = System.Guid.Parse("8dba0332-1cc7-4082-97ae-3fd1ba70873c");
        }
    }
}
#nullable restore
