/*
 * Base runtime for FastReport reports. It holds the report metadata, the template and the
 * parameters, defines the designer dictionary's parameters and business-object sources, and
 * carries out the preparation steps. Run wraps preparation in a PrepareJob and RunSync in a
 * JobStub, and Job is set only for the duration, which the logging IRuntime steps rely on. The
 * IRuntime steps share _Data and _Cleanup: BeginPrepare clears them, RegisterData(data, name,
 * close) fills them, RegisterData(report) hands them to the report, and EndPrepare runs the
 * cleanup actions. DefineHierarchy turns checkboxes in data bands into expand/collapse toggles,
 * and Hierarchy keeps their state keyed by the evaluated hyperlink value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FastReport;
using FastReport.Data;
using Microsoft.Extensions.Primitives;
using Ragtime.Data;
using Ragtime.Jobs;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.Serialization;

namespace Ragtime.Reports.FastReport
{
    public abstract class Report 
        : IDesignedReport
        , IRuntime
    {
        public Report(Ragtime.Metadata.Report metadata, Ragtime.Runtime.Resource template, Parameters parameters)
        {
            _Metadata = metadata;
            _Template = template;
            _Parameters = parameters;
        }


        public Ragtime.Runtime.Resource GetTemplate() =>
            _Template;


        /// <summary>
        /// Complete and Validate run once, on the first prepared request. SetParameters clears the
        /// flag so that new values are prepared again.
        /// </summary>
        public Parameters GetParameters(Boolean prepared = false)
        {
            if (prepared && !_ParametersPrepared)
            {
                _Parameters.Complete();
                _Parameters.Validate();
                _ParametersPrepared = true;
            }

            return _Parameters;
        }


        /// <summary>
        /// Each RegisterData(data, name, close) call replaces this with the parameters requested so
        /// far.
        /// </summary>
        public Ragtime.Metadata.Parameter[] DataParameters { get; private set; } = new Ragtime.Metadata.Parameter[0];


        internal readonly Hierarchy Hierarchy = new Hierarchy();


        public IJobControl Job { get; private set; }


        /// <summary>
        /// Job is visible while the job runs and is cleared in finally even when the job fails.
        /// </summary>
        public async Task Run(global::FastReport.Report report, String jobId = null)
        {
            var job = new PrepareJob(this, report, jobId);
            Job = job;

            try
            {
                await job.Run(false, false);
            }
            finally
            {
                Job = null;
            }
        }


        public void RunSync(global::FastReport.Report report)
        {
            // A stub keeps Job non-null during the synchronous Prepare, as it is on the
            // asynchronous path.
            Job = new JobStub();

            try
            {
                ((IRuntime) this).Prepare(report);
            }
            finally
            {
                Job = null;
            }
        }

        class PrepareJob 
            : Job<Boolean> 
        {
            public PrepareJob(IRuntime runtime, global::FastReport.Report report, String jobId)
            {
                _Runtime = runtime;
                _Report = report;
                Id = jobId;
            }


            /// <summary>
            /// The job title comes from the report's UI caption.
            /// </summary>
            public override string Title => _Runtime.Metadata.Ui.Caption;


            public override bool Body() =>
                _Runtime.Prepare(_Report);


            private IRuntime _Runtime;
            private global::FastReport.Report _Report;
        }

        #region IDesigned

        void IDesignedReport.Initialize(global::FastReport.Report report)
        {
            report.ScriptLanguage = Language.CSharp;

            // A case-insensitive set keeps existing references without duplicates, adds the two
            // required assemblies, and the list is stored sorted.
            var assemblies = report.ReferencedAssemblies.ToHashSet(StringComparer.InvariantCultureIgnoreCase);
            assemblies.Add("netstandard.dll");
            assemblies.Add("ragtime.dll");
            report.ReferencedAssemblies = assemblies.OrderBy(a => a).ToArray();
        }


        void IDesignedReport.DefineData(global::FastReport.Report report)
        {
            // Set parameters

            report.Dictionary.Parameters.Clear();
            // The parameters are read without preparing, so the dictionary shows current values
            // without Complete or Validate.
            var parameters = GetParameters();

            foreach (var item in _Metadata.AllParameters)
            {
                var refName = item.Name;
                var refParameter = new global::FastReport.Data.Parameter(refName);
                var refParameterValue = parameters.GetValue(refName);
                // The parameter type comes from the current value, so a null value leaves DataType
                // null.
                refParameter.DataType = refParameterValue?.GetType();
                refParameter.Value = refParameterValue;
                report.Dictionary.Parameters.Add(refParameter);

                // A presentable parameter also gets a String ColName + "Presentation" parameter
                // with no value, which PrepareParameters fills at run time.
                if (item.IsPresentable)
                {
                    var refPresentationName = item.ColName + "Presentation";
                    report.Dictionary.Parameters.Add(new global::FastReport.Data.Parameter(refPresentationName) {DataType = typeof(String)});
                }
            }

            // Set datasources

            var known = new List<ITableLike>();
            // Every record and every data-port record is passed as known, so references among them
            // become nested columns rather than plain ones.
            foreach (var table in _Metadata.Records)
                known.Add(table);
            foreach (var item in _Metadata.DataSources)
                known.Add(item.DataPort.Record);

            // needless starts with every existing data component, keyed case-insensitively by
            // reference name. Each AddSource removes its own name, and whatever remains is
            // deleted. Duplicate names under that comparer make ToDictionary throw.
            var needless = report.Dictionary.DataSources
                .OfType<DataComponentBase>()
                .ToDictionary(a => a.ReferenceName, StringComparer.InvariantCultureIgnoreCase);

            foreach (var item in _Metadata.Records)
                AddSource(item.Name, item, report, ref needless, ref known);
            foreach (var item in _Metadata.DataSources)
                AddSource(item.Name, item.DataPort.Record, report, ref needless, ref known);

            foreach (var item in needless.Values)
                report.Dictionary.DataSources.Remove(item);
        }


        private static void AddSource(String name, ITableLike metadata, global::FastReport.Report report, ref Dictionary<String, DataComponentBase> needless, ref List<ITableLike> known)
        {
            // Only a business-object source with the same name is dropped and rebuilt. Any other
            // kind of component under that name is kept, because its name still leaves needless.
            if (needless.TryGetValue(name, out DataComponentBase dataSource) && dataSource is BusinessObjectDataSource)
                report.Dictionary.DataSources.Remove(dataSource);

            // A fresh builder per source starts with an empty recursion path.
            var builder = new DataSourceBuilder(report.Dictionary, known);
            builder.Build(name, metadata);
            needless.Remove(name);
        }


        IDictionary<String, IEnumerable> IDesignedReport.Data => _Data;


        String IDesignedReport.TemplatePath { get; set; }


        Ragtime.Metadata.Report IDesignedReport.Metadata => _Metadata;


        /// <summary>
        /// The text is deserialized as the same runtime type as the current parameters. The reset
        /// flag makes the next prepared read complete and validate the new values.
        /// </summary>
        void IDesignedReport.SetParameters(String value)
        {
            var type = _Parameters.GetType();
            _Parameters = Ragtime.Serialization.Service.Deserialize(type, value) as Parameters;
            _ParametersPrepared = false;
        }

        #endregion

        #region IDesigned Hierarchy

        /// <summary>
        /// A checkbox takes part when its parent is a DataBand with a data source, it has a
        /// DataColumn, and its hyperlink expression is empty or already a hierarchy one. Handlers
        /// are detached before attaching, so repeated calls do not stack them.
        /// </summary>
        public void DefineHierarchy(global::FastReport.Report report)
        {
            var bandHierarchy = new Dictionary<BandBase, BandBase>();

            foreach (var checkbox in report.AllObjects.OfType<CheckBoxObject>())
            {
                checkbox.Click -= Click;

                var dataBand = checkbox.Parent as DataBand;
                if (dataBand?.DataSource != null && !checkbox.DataColumn.IsNullOrEmpty() && (checkbox.Hyperlink.Expression.IsNullOrEmpty() || checkbox.Hyperlink.Expression.StartsWith("\"HIERARCHY-\"")))
                {
                    if (!bandHierarchy.ContainsKey(dataBand))
                        bandHierarchy[dataBand] = null;

                    dataBand.BeforePrint -= HierarchyBeforePrint;
                    dataBand.BeforePrint += HierarchyBeforePrint;

                    // The expression evaluates per row. For checkbox CheckBox1 in band Data1 on
                    // row 5 it yields "HIERARCHY-CheckBox1-5", which serves as the key in
                    // Hierarchy.
                    checkbox.Hyperlink.Expression = "\"HIERARCHY-\" + \"" + checkbox.Name + "-\" + " + dataBand.Name + ".DataSource.CurrentRowNo.ToString()";
                    checkbox.Click += Click;

                    // Each band nested in the data band records that band as its parent and is
                    // hidden or shown by HiddenBeforePrint, as are the headers and footers of
                    // nested data bands.
                    foreach (BandBase it in dataBand.Bands)
                    {
                        bandHierarchy[it] = dataBand;
                        it.BeforePrint -= HiddenBeforePrint;
                        it.BeforePrint += HiddenBeforePrint;

                        if (it is DataBand child)
                        {
                            {
                                var subBand = child.Header;
                                if (subBand != null)
                                {
                                    subBand.BeforePrint -= HiddenBeforePrint;
                                    subBand.BeforePrint += HiddenBeforePrint;
                                }
                            }

                            {
                                var subBand = child.Footer;
                                if (subBand != null)
                                {
                                    subBand.BeforePrint -= HiddenBeforePrint;
                                    subBand.BeforePrint += HiddenBeforePrint;
                                }
                            }
                        }
                    }
                }
            }


            // SetDepth keeps the maximum. For a nested band B under data band A, Depth(B) follows
            // B to A and A to null, giving 2.
            foreach (var band in bandHierarchy.Keys)
                this.Hierarchy.SetDepth(Depth(band));


            // A checked box means collapsed, so toggling it stores the opposite as the expanded
            // state and refreshes the report.
            void Click(object sender, EventArgs e)
            {
                var box = sender as CheckBoxObject;
                box.Checked = !box.Checked;
                Hierarchy.SetExpanded(box.Hyperlink.Value, !box.Checked);
                box.Report.Refresh();
            }


            // The stored state is written back to the checkbox before the band prints, so a new or
            // refreshed row shows the current state.
            void HierarchyBeforePrint(object sender, EventArgs e)
            {
                var band = sender as BandBase;
                var checkbox = Catch(band);
                if (checkbox != null)
                    checkbox.Checked = !Hierarchy.GetExpanded(Value(checkbox));
            }


            void HiddenBeforePrint(object sender, EventArgs e)
            {
                var band = sender as BandBase;
                band.Visible = VisibleRecuresive(band);
            }


            // A band is visible only when every ancestor is and its parent's row is expanded.
            // Along the way it records child-to-parent key links, which SetLevel later uses. A
            // parent without a hierarchy checkbox never hides its children.
            bool VisibleRecuresive(BandBase band)
            {
                if (band == null)
                    return true;

                var parent = band.Parent as BandBase;
                if (parent == null)
                    return true;

                if (!VisibleRecuresive(parent))
                    return false;

                var parentV = Value(Catch(parent));
                if (parentV == null)
                    return true;

                var curV = Value(Catch(band));
                Hierarchy.SetRelation(parentV, curV);
                return Hierarchy.GetExpanded(parentV);
            }


            // Counts the band plus each ancestor found through bandHierarchy, stopping at a band
            // with no recorded parent.
            int Depth(BandBase band)
            {
                int depth = 1;

                while (true)
                {
                    if (band == null)
                        return depth;

                    if (!bandHierarchy.TryGetValue(band, out var parent) || parent == null)
                        return depth;

                    depth++;
                    band = parent;
                }
            }
        }


        /// <summary>
        /// Finds the band's first checkbox whose expression carries the hierarchy prefix. A null
        /// band, or a band with no such checkbox, gives null.
        /// </summary>
        internal static CheckBoxObject Catch(BandBase band) =>
            band?
                .Objects.OfType<CheckBoxObject>()
                .FirstOrDefault(a => a.Hyperlink.Expression.StartsWith("\"HIERARCHY-\""));


        /// <summary>
        /// The expression is evaluated in the report's current context, so the key depends on the
        /// row being printed.
        /// </summary>
        internal static String Value(CheckBoxObject checkbox) =>
            (String) checkbox?.Report.Calc(checkbox.Hyperlink.Expression);

        #endregion

        #region IRuntime

        Ragtime.Metadata.Report IRuntime.Metadata => _Metadata;


        /// <summary>
        /// Preparation itself does no work here and reports success, which PrepareJob's Body
        /// returns.
        /// </summary>
        Boolean IRuntime.Prepare(global::FastReport.Report report) => 
            true;


        /// <summary>
        /// Prepared values, including the presentation companions, are copied into the report.
        /// Clearing Requested means that later RegisterData calls record only the parameters
        /// requested after this point.
        /// </summary>
        Parameters IRuntime.PrepareParameters(global::FastReport.Report report)
        {
            var parameters = GetParameters(true);

            foreach (var item in _Metadata.AllParameters)
            {
                report.SetParameterValue(item.Name, parameters.GetValue(item.Name));

                if (item.IsPresentable)
                {
                    var refNamePresentation = item.ColName + "Presentation";
                    report.SetParameterValue(refNamePresentation, parameters.GetValue(refNamePresentation));
                }
            }

            parameters.Requested.Clear();
            return parameters;
        }


        void IRuntime.BeginPrepare(global::FastReport.Report report)
        {
            Job.AddLog("Подготовка отчета", ErrorSeverity.Info);

            // Leftovers from a previous preparation are discarded before new data is registered.
            _Data.Clear();
            _Cleanup.Clear();
        }


        void IRuntime.EndPrepare(global::FastReport.Report report)
        {
            _Data.Clear();

            // Each cleanup action runs in turn, and an exception from one is swallowed so the
            // others still run.
            foreach (var action in _Cleanup)
            {
                try
                {
                    action();
                }
                catch
                {
                }
            }

            _Cleanup.Clear();

            Job.AddLog("Подготовка отчета завершена", ErrorSeverity.Info);
        }
        

        void IRuntime.RegisterData(global::FastReport.Report report)
        {
            // Each collaction registered through the three-argument RegisterData is handed to the
            // report under its name, and its data source is enabled.
            foreach (var name in _Data.Keys)
            {
                report.RegisterData(_Data[name], name);
                report.GetDataSource(name).Enabled = true;
            }
        }


        void IRuntime.PrepareReport(global::FastReport.Report report)
        {
            // Hierarchy wiring and function preparation come before both report preparation
            // phases.
            DefineHierarchy(report);
            Function.Prepare(report);

            Job.AddLog("Формирование отчета", ErrorSeverity.Info);

            report.PreparePhase1();
            report.PreparePhase2();
        }


        /// <summary>
        /// Registering the same name again replaces the earlier data, but every non-null close
        /// action is kept for EndPrepare.
        /// </summary>
        void IRuntime.RegisterData(IEnumerable data, String name, Action close)
        {
            _Data[name] = data;
            if (close != null)
                _Cleanup.Add(close);

            DataParameters = GetParameters().Requested.ToArray();
        }

        #endregion


        private readonly Ragtime.Metadata.Report _Metadata;
        private readonly Ragtime.Runtime.Resource _Template;
        private readonly Dictionary<String, IEnumerable> _Data = new Dictionary<String, IEnumerable>();
        private readonly List<Action> _Cleanup = new List<Action>();
        private Parameters _Parameters;
        private Boolean _ParametersPrepared;
    }


    internal class Hierarchy
    {
        /// <summary>
        /// Количество видимых уровней
        /// </summary>
        public int Depth => _Depth;

        /// <summary>
        /// Only keys already known to _Expanded are considered. Keys whose level is below value are
        /// expanded, keys exactly at value are collapsed, and deeper keys keep their state. So
        /// SetLevel(1) expands the roots (level 0) and collapses their direct children.
        /// </summary>
        public void SetLevel(int value)
        {
            foreach (var checkbox in this._Expanded.Keys.ToArray())
            {
                int level = GetLevel(checkbox);
                if (level < value)
                    SetExpanded(checkbox, true);
                else if (level == value)
                    SetExpanded(checkbox, false);
            }
        }


        /// <summary>
        /// Depth only grows and keeps the largest value reported.
        /// </summary>
        internal void SetDepth(int value)
        {
            if (value > this._Depth)
                this._Depth = value;
        }


        /// <summary>
        /// A null key counts as expanded. An unknown key is stored as collapsed, so every row
        /// starts collapsed.
        /// </summary>
        public bool GetExpanded(string key)
        {
            if (key == null)
                return true;

            if (!_Expanded.TryGetValue(key, out var expanded))
            {
                expanded = false;
                this._Expanded[key] = expanded;
            }

            return expanded;
        }


        public void SetExpanded(string key, bool value)
        {
            _Expanded[key] = value;
        }


        public void SetRelation(string parentKey, string childKey)
        {
            if (parentKey != null && childKey != null)
                _Relation[childKey] = parentKey;
        }


        /// <summary>
        /// Follows child-to-parent links recursively: a key with no recorded parent is level 0, and
        /// its child is level 1.
        /// </summary>
        private int GetLevel(string key)
        {
            if (!_Relation.TryGetValue(key, out var parent))
                return 0;

            return GetLevel(parent) + 1;
        }


        private int _Depth = 1;
        private Dictionary<String, Boolean> _Expanded = new Dictionary<String, Boolean>();
        private Dictionary<String, String> _Relation = new Dictionary<String, String>();
    }
}
