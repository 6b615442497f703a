/*
 * Generates backend C# for a data port. Run writes a preamble and then the port's partial class
 * with its metadata members, parameters, record members, rule set and a nested Instance class.
 * After that it writes table-viewer support and an ExcelApplication data service. The table-viewer
 * builder receives callbacks that write instance open, release, record and totals code into this
 * builder's output.
 */
using System.Linq;
using Ragtime.Metadata;
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataPort
{
    class BackendFileBuilder : BackendBuilder<DevObject>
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
                DataPortClass();
            }

            // These run after the main namespace and class blocks are disposed, so their output
            // lies outside the port class.
            TableViewerSupport();

            ExcelApplicationSupport();
        }

        void DataPortClass()
        {
            BlankLine(2);

            XmlDoc(@_.Metadata.Doc);
            GeneratedCodeAttribute();
            MetadataAttributes(@_.Metadata, true);
            using (WriteBlock($"public partial class {@_.Metadata.Name}", " {", "}"))
            {
                MetadataMembers(@_.Metadata);

                Parameters();
                Record();
                InstanceClass();
            }
        }

        void Parameters()
        {
            this.NewParametersBuilder(@_.Metadata.Parameters).Run();

        }

        void Record()
        {
            this.NewTableLikeBuilder(@_.Metadata.Record).Run();
            this.NewRuleSetBuilder(@_.Metadata.Record).Run();
        }

        void InstanceClass()
        {
            BlankLine(2);
            XmlDoc("summary", "Экземпляр порта данных");
            // The generated Instance derives from the library instance typed by the record.
            // Prepare and Close route through the partial methods DoPrepare and DoClose, which
            // compile to nothing unless another partial declaration implements them. Close calls
            // DoClose before base.Close.
            using (WriteBlock($"public partial class Instance: Ragtime.DataPort.Instance<global::{@_.Metadata.Record.FullName}>", " {", "}"))
            {
                WriteLine($@"
public new Parameters Parameters => base.Parameters as Parameters;

public Instance(Parameters parameters): base(global::{@_.Metadata.FullName}.Metadata, parameters) {{
}}

protected override void Prepare() {{
  DoPrepare();
}}

/// <summary>Подготовка данных</summary>
partial void DoPrepare();

public override void Close() {{
  DoClose();
  base.Close();
}}

/// <summary>Очистка</summary>
partial void DoClose();
");
            }
        }

        /// <summary>
        /// Returns a callback that writes a query over the port's GetQueryableData for the instance
        /// id taken from args in the generated code.
        /// </summary>
        System.Action DoGetRecords(string fullName)
        {
            return () =>
            {
                WriteLine($"var records = global::{fullName}.Instance.GetQueryableData(args.InstanceId);");
            };
        }

        /// <summary>
        /// The totals fields are chosen once by GetTotals. The emitted code opens a temporary
        /// instance, applies the subset filter and then the table filter, and groups every row
        /// under the constant key 1 to get the count and each field's sum in one query.
        /// </summary>
        System.Action DoGetStat()
        {
            var entity = @_.Metadata.Record;
            var port = @_.Metadata;
            var sumFields = entity.Fields.Where(f => @_.GetTotals(f)).ToArray();
            return () =>
            {
                // With no rows there is no group, so sums is null and the result is left
                // unchanged. With totals fields Qty and Amount, it adds two SumItem entries. The
                // finally block releases only an instance whose id was set by Use.
                WriteLine($@"
            var filter = call.TryGetParam < Ragtime.TableViewer.TableFilter <global::{entity.FullName}>> (""filter"");
            var subsetFilter = call.TryGetParam <Ragtime.Data.DynamicFilter<global::{entity.FullName}>> (""subsetFilter"");
            var parameters = call.TryGetParam<global::{port.FullName}.Parameters>(""parameters"");

            Guid instanceId = Guid.Empty;
            try {{
              instanceId = Ragtime.DataPort.Instance.Use(
                Guid.Empty,
                () => new global::{port.FullName}.Instance(parameters)
              ).Id;

              var query = global::{port.FullName}.Instance.GetQueryableData(instanceId);
              query = query.Where(subsetFilter).Where(filter);

              var sums = (from p in query group p by 1 into g select new {{
                __Count = g.Count(),
                {LINES(sumFields, f => $"{f.Name} = g.Sum(f => f.{f.Name})", ",")}
              }}).FirstOrDefault();
              if (sums != null) {{
              result.Count = sums.__Count;
              {LINES(sumFields, f => $"result.Sums.Add(new Ragtime.ViewModel.SumItem {{ Name=`{f.Name}`, Value=(double)sums.{f.Name} }});")}
              }}

            }}
            finally {{
              if(instanceId != Guid.Empty)
                Ragtime.DataPort.Instance.Release(instanceId);
            }}
        ");
            };
        }

        /// <summary>
        /// The release callback uses the instanceId variable declared by the open callback, so both
        /// must be emitted into the same scope.
        /// </summary>
        void TableViewerSupport()
        {
            var builder = this.NewTableViewerBuilder(@_.Metadata.Record);
            builder.Parameters = @_.Metadata.Parameters;
            builder.DoOpenInstance = () => {
                WriteLine($"var instanceId = Ragtime.DataPort.Instance.Use(args.InstanceId, () => new global::{@_.Metadata.FullName}.Instance(args.Parameters)).Id;");
            };
            builder.DoCloseInstance = () => {
                WriteLine($"Ragtime.DataPort.Instance.Release(instanceId);");
            };
            builder.DoGetRecords = DoGetRecords(@_.Metadata.FullName);
            builder.DoGetStat = DoGetStat();

            builder.Run();
        }

        void ExcelApplicationSupport()
        {
            BlankLine(2);
            // The metadata id in "N" format, 32 hex digits without hyphens, names both the service
            // and its class.
            var id = @_.Metadata.Id.ToString("N");
            using (PrivateNamespace("Поддержка ExcelApplication"))
            {
                GeneratedCodeAttribute();
                WriteLine($"[Ragtime.DataService.Service(\"Ragtime.ExcelApplication.{id}\")]");
                using (WriteBlock($"internal static partial class _{id}_ExcelApplication", " {", "}"))
                {
                    WriteLine($"[Ragtime.DataService.Method]");
                    // The emitted GetData runs a GetDataHandler typed by the port's record,
                    // parameters and instance over a new Instance, and returns the resulting blob
                    // id.
                    using (WriteBlock($"private static void GetData(Ragtime.DataService.Call call)", " {", "}"))
                    {
                        WriteLine($"var args = call.GetParam<Ragtime.DataPort.Excel.GetDataArgs<global::{@_.Metadata.FullName}.Parameters>>(\"args\");");
                        WriteLine($"var handler = new Ragtime.DataPort.Excel.GetDataHandler<global::{@_.Metadata.FullName}.Record, global::{@_.Metadata.FullName}.Parameters, global::{@_.Metadata.FullName}.Instance>();");
                        WriteLine($"var blobId = handler.Run(args, new global::{@_.Metadata.FullName}.Instance(args.Parameters));");
                        WriteLine($"call.SetResult(blobId);");
                    }
                }
            }
        }
    }
}
