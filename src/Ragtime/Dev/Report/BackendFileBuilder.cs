/*
 * Generates the backend C# for a report: a partial class deriving from the FastReport report base
 * and implementing IRuntime, inside the main namespace and class, followed by a separate
 * DataService namespace with Start and Reload methods. ReportClass writes metadata members,
 * parameters, record types, data source stubs, the template resource, a constructor and the
 * IRuntime.Prepare body. Every method writes through the inherited writer, so the order of calls
 * fixes the order of the output text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ragtime.Dev.Report
{
  using Ragtime.Dev.Parameters;
  using Ragtime.Dev.Templating;
  using Ragtime.Metadata;
  using Ragtime.Unit;

  internal class BackendFileBuilder: BackendBuilder<DevObject>
  {
    #region Overrides
    // ****
    public BackendFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      // The preamble comes before any namespace, so it sits at the top of the generated file.
      Preamble();
      using(MainNamespace())
      using(MainClass())
        ReportClass();
      // Called after the using blocks have closed, so the DataService namespace is emitted outside
      // the main class and namespace.
      DataService();
    }

    // ****
    void ReportClass()
    {
      BlankLine(2);
      XmlDoc(@_.Metadata.Doc);
      GeneratedCodeAttribute();
      MetadataAttributes(@_.Metadata);
      using(WriteBlock($"public partial class {@_.Metadata.Name}: global::Ragtime.Reports.FastReport.Report, global::Ragtime.Reports.FastReport.IRuntime", " {", "}"))
      {
        MetadataMembers(@_.Metadata);
        this.Parameters();
        Records();
        DataSources();

        BlankLine(1);
        // Doubled braces in these interpolated strings become literal braces in the output; the
        // generated constructor falls back to a new Parameters when it is given null.
        WriteLine($@"
          public static Ragtime.Runtime.Resource Template = new Ragtime.Runtime.Resource(@""{@_.TemplateFilePath}"");
          public {@_.Metadata.Name}(Parameters parameters): base(Metadata, Template, parameters ?? new Parameters()) {{ }}
          public Parameters GetParameters() => base.GetParameters(true) as Parameters;
        ");

        // FOREACH expands to one block per data source, and each block clones the parameters into
        // that data port's Parameters type, creates an instance under a fresh Guid and registers
        // its queryable data with a close callback. The generated finally runs EndPrepare even
        // when preparation throws, and true is returned only if every step completes.
        WriteLine($@"
          bool Ragtime.Reports.FastReport.IRuntime.Prepare(global::FastReport.Report report) {{
            var _this = this as Ragtime.Reports.FastReport.IRuntime;
            _this.BeginPrepare(report);
            try {{
              var parameters = _this.PrepareParameters(report);
              DoPrepare(report);
              _this.PrepareParameters(report);
              {FOREACH(@_.Metadata.DataSources, ds =>
                WriteLine($@"{{
            Job.AddLog(""Запрос данных: {ds.DataPort.Ui.Caption}"");
            var pp = parameters.Clone<global::{ds.DataPort.FullName}.Parameters>();
            var instance = global::Ragtime.DataPort.Instance.Use(Guid.NewGuid(), () => new global::{ds.DataPort.FullName}.Instance(pp)) as global::{ds.DataPort.FullName}.Instance;
            _this.RegisterData(instance.GetQueryableData(), `{ds.Name}`, () => instance.Close());
          }}"))}
              _this.RegisterData(report);
              _this.PrepareReport(report);
              return true;
            }}
            finally {{
              _this.EndPrepare(report);
            }}
          }}
          partial void DoPrepare(global::FastReport.Report report);
        ");
      }
    }

    // ****
    void Parameters()
    {
      var b = Helper.NewParametersBuilder(this, @_.Metadata.AllParameters);
      // TraceRequested and MetadataPath have to be set before Run; the path points the generated
      // code at the static AllParameters, for example "global::A.B.Metadata.AllParameters".
      b.TraceRequested = true;
      b.MetadataPath = "global::" + @_.Metadata.FullName + ".Metadata.AllParameters";
      b.Run();
    }

    // ****
    void Records()
    {
      // Two separate loops keep all the record types ahead of the SetData helpers in the output.
      foreach(var entity in @_.Metadata.Records)
        Helper.NewTableLikeBuilder(this, entity).Run();

      foreach(var entity in @_.Metadata.Records)
      {
        // Each helper passes the entity name as the string key to RegisterData.
        WriteLine($"private void SetData_{entity.Name}(IEnumerable<{entity.Name}> data, Action close) => (this as Ragtime.Reports.FastReport.IRuntime).RegisterData(data, \"{entity.Name}\", close);");
      }
    }

    // ****
    void DataSources()
    {
      BlankLine(1);
      MetadataAttribute(@_.Metadata.DataSources);
      // The nested class has one property per data source, returning null, so it carries only each
      // source's type and name, with the metadata attribute placed above it.
      using(WriteBlock($"private class DataSources", " {", "}"))
        foreach(var ds in @_.Metadata.DataSources)
          WriteLine($"private {ds.Type} {ds.Name} => null;");
    }

    // ****
    void DataService()
    {
      BlankLine(2);
      using(PrivateNamespace("DataService"))
      {
        WriteLine($"[Ragtime.DataService.Service(\"Ragtime.Reports.FastReport.{@_.Metadata.Id}\")]");
        // The "N" format gives 32 hex digits without hyphens, which after the underscore prefix
        // makes a valid identifier.
        using(WriteBlock($"internal static partial class _{@_.Metadata.Id.ToString("N")}_DataService", " {", "}"))
        {
          WriteLine($"[Ragtime.DataService.Method]");
          using(WriteBlock($"private static void Start(Ragtime.DataService.Call call)", " {", "}"))
          {
            WriteLine($"var args = call.GetParam<Ragtime.Reports.FastReport.DataService.StartArgs<global::{@_.Metadata.FullName}.Parameters>>(\"args\");");
            WriteLine($"var report = new global::{@_.Metadata.FullName}(args.Parameters);");
            WriteLine($"var jobId = Ragtime.Reports.FastReport.DataService.Instance.Start(args.InstanceId, report);");
            WriteLine($"call.SetResult(jobId);");
          }
          WriteLine($"[Ragtime.DataService.Method]");
          using(WriteBlock($"private static void Reload(Ragtime.DataService.Call call)", " {", "}"))
          {
            WriteLine($"var args = call.GetParam<Ragtime.Reports.FastReport.DataService.ReloadArgs<global::{@_.Metadata.FullName}.Parameters>>(\"args\");");
            WriteLine($"var instance = Ragtime.Reports.FastReport.DataService.Instance.Get(args.Start.InstanceId);");
            WriteLine($"var report = new global::{@_.Metadata.FullName}(args.Start.Parameters);");
            WriteLine($"var result = new Ragtime.Reports.FastReport.DataService.ReloadResponse();");
            // The response carries Get data only when instance.Reload returns false; otherwise it
            // is left empty.
            WriteLine($"if(!instance.Reload(report)) result.Get = instance.Get(args.Get);");
            WriteLine($"call.SetResult(result);");
          }
        }
      }
    }
    #endregion
  }
}
