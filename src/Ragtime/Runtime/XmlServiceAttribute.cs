/*
 * Class attribute, at most one per class, whose path always begins with "/". For example, "x" is
 * stored as "/x".
 */
using System;

namespace Ragtime.Runtime
{

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class XmlServiceAttribute : Attribute
    {
        public readonly String Path;

        public XmlServiceAttribute(String path)
        {
            Path = path;
            if (!Path.StartsWith("/"))
                Path = "/" + Path;
        }
    }
}
