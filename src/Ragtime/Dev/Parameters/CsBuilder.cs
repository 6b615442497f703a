/*
 * Builds the dotted class name for a parameter collection by walking its owner chain up to the
 * root metadata object; a null collection gives object.
 */
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.Dev.Parameters
{
    public static class CsBuilder
    {
        public static string GetClassName(Parameter.Collection parameters)
        {
            if (parameters == null)
                return "object";

            var names = new List<string>();
            names.Add(parameters.Name);

            Item item = parameters.Owner;
            while (item != null)
            {
                if (item is ITableLike ti)
                    names.Add(ti.Name);

                // At the root, the owner is null and the item must be a metadata object. Its name
                // is added unless it was already added as table-like, followed by its class if it
                // has one and then its namespace.
                var owner = item.GetOwner();
                if (owner == null)
                {
                    var mo = item as IMetadataObject;
                    OperationError.ThrowIf(mo == null, "9D5B7180248E", () => $"metadataObject == null");
                    if (!(mo is ITableLike))
                        names.Add(mo.Name);

                    if (Utils.IsNotNullOrEmpty(mo.Class))
                        names.Add(mo.Class);
                    names.Add(mo.Namespace);
                }

                item = owner;
            }

            // Names were collected innermost first. For example, [Filter, Lines, Order, Docs,
            // Sales] becomes Sales.Docs.Order.Lines.Filter.
            names.Reverse();

            return Utils.Join(names, ".");
        }
    }
}
