/*
 * Generates TypeScript for a report: a preamble and header, then, unless the report is internal,
 * the type id, icon, metadata getter, parameters, and SettingsManager and Report classes that
 * create each other.
 */
using System.Runtime.CompilerServices;

namespace Ragtime.Dev.Report
{

  internal class WebFileBuilder: WebBuilder<DevObject>
  {
    #region Overrides
    // ****
    public WebFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      Preamble();
      Header();
      // Internal reports stop after the header, so no classes are emitted for them.
      if(@_.Metadata.Internal) return;
      TypeId(@_.Metadata);
      Icon(@_.Metadata.Ui);
      GetMetadata();
      Helper.NewParametersBuilder(this, @_.Metadata.AllParameters).Run();
      SettingsManager();
      Report();
    }
    #endregion

    // ****
    void SettingsManager()
    {
      // With ?. a null Parameters compares as false, so getParametersModel is emitted only when
      // there is at least one parameter.
      var parameters = @_.Metadata.Parameters?.Count > 0;
      BlankLine(1);
      WriteLine($@"
        export class SettingsManager extends {Lib.Ragtime.Reports.SettingsManager} {{
          readonly id = `{@_.Metadata.Id}`;
          readonly category = `{@_.Metadata.Ui.Caption}`;
          readonly icon = 'far fa-print';
          {IF(parameters, () => $"getParametersModel() {{ return new Parameters.ItemModel(null) }}")}
          open(settings: any) {{ new Report().show(settings?.parameters) }}
        }}
      ");
    }

    // ****
    void Report()
    {
      BlankLine(1);
      // getSettingsManager returns the SettingsManager, whose open in turn builds a Report and
      // shows it with the settings' parameters.
      WriteLine($@"
        export class Report extends {Lib.Ragtime.Reports.Report} {{
          readonly typeId = `{@_.Metadata.Id}`;
          readonly caption = `{@_.Metadata.Ui.Caption}`;
          readonly paged = `{@_.Metadata.Ui.Multipage}`;
          readonly priority = '-1000';
          getSettingsManager() {{ return new SettingsManager() }};
        }}
      ");
    }
  }
}
