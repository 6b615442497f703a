/*
 * Generates the backend C# file for an RmXQuery object. It writes a preamble, then runs a
 * table-like builder and a linkable builder inside the main namespace and class, and finally adds
 * table viewer support. The table-like builder's Methods hook adds a static Records() method to
 * the root class. Records() hands off to a partial DoGetRecords hook, and the table viewer's
 * DoGetRecords callback emits a call back into that Records().
 */
using System;
using Ragtime.Dev.TableLike;
using static System.Environment;

namespace Ragtime.Dev.RmXQuery
{
    internal class BackendFileBuilder: BackendBuilder<DevObject>
    {
        public BackendFileBuilder(DevObject devObject) : base(devObject, null)
        {
        }
        public override void Run()
        {
            Preamble();
            using (MainNamespace())
            using (MainClass())
            {
                // The Methods hook runs for every entity class, so Records is written
                // once, in the root class.
                Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata, _ => {
                    _.Methods = e => {
                        if (ReferenceEquals(e, this._.Metadata))
                            Records();
                    };
                }).Run();
                new Linkable.BackendBuilder<DevObject>(this, (@_.Metadata)).Run();
            }
            // Called after both using scopes have been disposed, so the viewer support is written
            // after the main namespace and class are closed.
            TableViewerSupport();
        }

        private void Records()
        {
            BlankLine(1);
            XmlDoc("Записи");
            using(WriteBlock($"public static IQueryable<{@_.Metadata.Name}> Records()"))
            {
                WriteLine($"IQueryable<{@_.Metadata.Name}> result = null;");
                WriteLine("DoGetRecords(ref result);");
                // A partial void method with no implementation has its call removed by the C#
                // compiler, so result stays null and Table() is returned.
                WriteLine("return result ?? Table();");
            }
            WriteLine($"static partial void DoGetRecords(ref IQueryable<{@_.Metadata.Name}> result);");
        }
        private void TableViewerSupport()
        {
            var builder = Helper.NewTableViewerBuilder<DevObject>(this, @_.Metadata);
            builder.DoGetRecords = DoGetRecords(@_.Metadata.FullName);
            builder.Run();
        }
        private Action DoGetRecords(string fullName) {
            return () => {
                // The global:: prefix lets the call resolve from whatever namespace the viewer
                // code is emitted into.
                WriteLine($"var records = global::{fullName}.Records();");
            };
        }
    }
}
