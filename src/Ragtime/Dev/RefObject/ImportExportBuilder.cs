/*
 * Emits a partial class that explicitly implements IExportable and IImportable, with no metadata
 * condition. Each member is a one-line expression body that forwards to the entity's own Metadata,
 * Ref, Presentation, Slaves and Write, or to the shared CodeHelper.
 */
namespace Ragtime.Dev.RefObject  {
  class ImportExportBuilder : BackendBuilder<DevObject>{
    
    public ImportExportBuilder(CsBuilder<DevObject> owner) : base(owner) {
    }
    
    public override void Run() {
      BlankLine();
      using(Region("Технология 'Импорт-экспорт'")) {
        using(WriteBlock($"partial class {_.Metadata.Name}: global::Ragtime.ImportExport.IExportable, global::Ragtime.ImportExport.IImportable", " {", "}")) {
          WriteLine($@"global::Ragtime.Metadata.IMetadataObject global::Ragtime.ImportExport.IExportable.Metadata => Metadata;");
          // The key has the form "FullName[Ref]". The import key at 59 uses the same expression,
          // so an exported record and its import resolve to the same key.
          WriteLine($@"string global::Ragtime.ImportExport.IExportable.GetKey() => $""{{Metadata.FullName}}[{{Ref}}]"";");
          WriteLine($@"string global::Ragtime.ImportExport.IExportable.Title => $""{{Metadata.Ui.Caption}} - {{Presentation}}"";");
          WriteLine($@"void global::Ragtime.ImportExport.IExportable.Validate() => global::Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);");
          // Cast throws InvalidCastException during enumeration if any slave does not implement
          // IExportable.
          WriteLine($@"IEnumerable<global::Ragtime.ImportExport.IExportable> global::Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<global::Ragtime.ImportExport.IExportable>();");
          WriteLine($@"string global::Ragtime.ImportExport.IImportable.GetKey() => $""{{Metadata.FullName}}[{{Ref}}]"";");
          WriteLine($@"string global::Ragtime.ImportExport.IImportable.Title => $""{{Metadata.Ui.Caption}} - {{Presentation}}"";");
          WriteLine($@"bool global::Ragtime.ImportExport.IImportable.Prepare(global::Newtonsoft.Json.Linq.JObject data) => global::Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);");
          // Forwards to the class's own Write method, so importing saves through the normal write
          // path and its events.
          WriteLine($@"void global::Ragtime.ImportExport.IImportable.Write() => Write();");
          WriteLine($@"void global::Ragtime.ImportExport.IImportable.Delete(global::Newtonsoft.Json.Linq.JObject data) => global::Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);");
        }
      }
    }
  }
}
