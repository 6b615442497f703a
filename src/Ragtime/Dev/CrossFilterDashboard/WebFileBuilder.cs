/*
 * Generates the web TypeScript for a cross-filter dashboard. It writes the header, type id, icon
 * and metadata, then the parameters model and the Record item model without a table viewer, list
 * form or lookup form. Last comes a Form class. Form sets typeId, path and title, fetches data
 * through a DataService call to the dashboard's GetData service, and declares the _layout rows and
 * the _charts map.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ragtime.Dev.TableViewer;
using static Ragtime.Dev.Helper;
using static Ragtime.Utils;
using Lib = Ragtime.Dev.Lib;
using L = Ragtime.Dev.Lib;
using Req = System.Runtime.CompilerServices.FormattableStringFactory;

namespace Ragtime.Dev.CrossFilterDashboard {
  internal class WebFileBuilder : WebBuilder<DevObject> {
    public WebFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();
      Header();
      TypeId(_.Metadata);
      Icon(_.Metadata.Ui);

      GetMetadata();
      Helper.NewParametersBuilder(this, _.Metadata.Parameters).Run();
      Helper.NewTableLikeBuilder(this, _.Metadata.Record, b => {
        b.TableViewer = null;
        b.ListForm = null;
        b.LookupForm = null;
      }).Run();
      Form();
    }

    private void Form() {
      using (WriteBlock($"export class Form extends {L.Ragtime.Analysis.CrossFilterDashboard.Form}", " {", "}")) {
        WriteLine($@"
          readonly typeId = `{_.Metadata.Id}`;
          path: string | `{_.Metadata.FullName}` = `{_.Metadata.FullName}`;
          title = ko.observable('{_.Metadata.Ui.Caption}');
        ");

        if (_.Metadata.Ui.Icon != null)
          WriteLine($"icon = ko.observable(`{_.Metadata.Ui.Icon}`);");

        WriteLine($"protected createItemModel() {{ return new Record.ItemModel(null); }}");
        WriteLine($"protected getData(parameters) {{ return {L.Ragtime.DataService.Call}('Ragtime.Analysis.CrossFilterDashboard.{_.Metadata.Id}', 'GetData', {{parameters: parameters || {{}}}}) }}");

        Layout();
        Charts();
      }
    }

    void Layout() {
      var layout = _.Metadata.Layout;

      // With no layout text, each chart gets its own row. For example, charts A and B give "[A]"
      // and "[B]" on separate lines, then rows ['A'] and ['B'].
      if (string.IsNullOrWhiteSpace(layout))
        layout = _.Metadata.Charts.Select(b => "[" + b.Name + "]").Join(Environment.NewLine);

      // Splitting on all three newline forms accepts either line ending. A "\r\n" pair can leave
      // an empty piece between them, which yields no row.
      string[] lines = layout.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);

      using (WriteBlock($"protected readonly _layout = ", "[", "]")) {
        foreach (var row in lines) {
          var cols = new List<string>();
          // Charts are listed in metadata order, not in the order they appear in the row, and each
          // chart is added at most once. For example, row "[B] [A]" with charts A and B emits
          // ['A','B'].
          foreach(var chart in _.Metadata.Charts) {
            if (row.contains("[" + chart.Name + "]"))
              cols.Add(chart.Name);
          }

          // Lines that name no known chart, including blank ones, are dropped, so they never
          // create empty rows.
          if (cols.Count > 0)
            WriteLine($"  [{cols.Select(b => "'" + b + "'").Join(",")}],");
        }
      }
    }

    void Charts() {
      using (WriteBlock($"protected readonly _charts = ", " {", "}")) {
        foreach (var chart in _.Metadata.Charts) {
          var title = OneOf(chart.Title, chart.Name);
          var cols = chart.Fields.GetFieldNames().Select(b => "'" + b + "'").Join(",");
          // Each chart becomes a key in _charts named after the chart, holding its title,
          // chart-type enum member, quoted column names and aggregation function.
          WriteLine($"{chart.Name}: {{ title: `{title}`, chartType: {L.Ragtime.Ui.TableViewer.ChartType}.{chart.Type}, columns: [{cols}], aggFunction: '{chart.AggFunction}' }},");
        }
      }
    }
  }
}
