/*
 * Design-time designer for the SharpGraph chart. It attaches itself to the chart and adds verbs
 * whose handlers each forward a UICommand to the chart. It gives a newly dropped chart a default
 * size and template. It watches the host's component change service so the chart drops stale
 * bindings when the component used as its DataSource changes or is removed. The chart calls back
 * through RaiseChanging and RaiseChanged so its own edits reach the host's change tracking.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Serialization;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Designer.Wrappers;


namespace GrapeCity.ActiveReports.Chart.Win.Internal
{
    /// <summary>
    /// Design-time support for the chart control.
    /// </summary>
    internal sealed class ChartDesigner : ControlDesigner, SharpGraph.IChartDesigner
    {
        public ChartDesigner()
        {
            // Verbs appear in this order in the designer's verb list; each handler just forwards
            // one UICommand to the chart.
            DesignerVerb[] verbs = new DesignerVerb[]{
                new DesignerVerb(ResourceText.GetString( Res.Designer_Verb_Load), new EventHandler(OnLoadXML)),
                new DesignerVerb(ResourceText.GetString(Res.Designer_Verb_SaveAs ), new EventHandler(OnSaveXML)),
                new DesignerVerb(ResourceText.GetString( Res.Designer_Verb_ChartDesigner ), new EventHandler(OnCustomize)),
                new DesignerVerb(ResourceText.GetString(Res.Designer_Verb_Wizard ), new EventHandler(OnWizard)),
                new DesignerVerb(ResourceText.GetString(Res.Designer_Verb_Clear ), new EventHandler(OnClear))
            };

            Verbs.AddRange(verbs);
        }

        public override void Initialize(IComponent component)
        {
            // The cast throws if the designer is attached to anything other than a SharpGraph; sg
            // must be set first because every handler below goes through it.
            sg = (SharpGraph)component;

            // Sets the back reference
            sg.CurrentDesigner = this;

            // Performs base class initialization
            base.Initialize(component);

            // Listen for component changed events...
            IComponentChangeService svc = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            // Both handlers check sg for null, so events that arrive after Dispose are ignored.
            svc.ComponentChanged += new ComponentChangedEventHandler(iccs_ComponentChanged);
            svc.ComponentRemoved += new ComponentEventHandler(iccs_ComponentRemoved);
        }

        public override void OnSetComponentDefaults()
        {
            // Runs for a chart newly created on the design surface: it is sized 250 by 150, then
            // the New command fills in the default template.
            sg.Size = new Size(250, 150);

            InitializeFromDefaultTemplate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sg = null;
            }

            base.Dispose(disposing);
        }

        #region Common functions
        private void OnLoadXML(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.OpenXml);
        }

        private void OnSaveXML(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.SaveXml);
        }

        private void OnCustomize(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.Designer);
        }

        private void OnWizard(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.Wizard);
        }

        private void OnClear(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.Clear);
        }

        private void OnRefreshData(object sender, EventArgs e)
        {
            sg.DoCommand(UICommand.RefreshData);
        }

        protected override void OnContextMenu(int x, int y)
        {
            // The chart handles the click at this point first; the base call then shows the
            // standard designer context menu.
            sg.OnContextMenu(new Point(x, y));
            base.OnContextMenu(x, y);
        }

        private void InitializeFromDefaultTemplate()
        {
            sg.DoCommand(UICommand.New);
        }
        #endregion

        #region IChartDesigner
        public void RaiseChanging()
        {
            // Callers bracket an edit by calling this before the chart mutates and RaiseChanged
            // afterwards; a null member reports the whole component as changing.
            RaiseComponentChanging(null);
        }

        public void RaiseChanged()
        {
            RaiseComponentChanged(null, 1, null);
        }
        #endregion

        #region Events
        private void iccs_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Compared by reference against the current DataSource, so changes to unrelated
            // components are ignored.
            if (sg != null && e.Component == sg.DataSource)
            {
                ClearInvalidBindings();
            }
        }

        private void iccs_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (sg != null && e.Component == sg.DataSource)
            {
                // The data source is detached while invalid bindings are cleared, and the chart
                // ends with no data source once that component is removed.
                object oldDataSource = sg.DataSourceDirect;
                sg.DataSourceDirect = null;
                ClearInvalidBindings();
                sg.DataSourceDirect = oldDataSource;
                sg.DataSourceDirect = null;
            }
        }

        private void ClearInvalidBindings()
        {
            sg.ClearInvalidBindings();
        }
        #endregion

        #region private
        /// <summary>
        /// Set in Initialize and cleared in Dispose.
        /// </summary>
        private SharpGraph sg;

        #endregion

        #region Strings
        private static class ResourceText
        {
            /// <summary>
            /// Returns its key unchanged, so the verb captions are the literal strings in Res.
            /// </summary>
            public static string GetString(string s) => s;
        }

        private static class Res
        {
            public const string Designer_Verb_Load = "Load";
            public const string Designer_Verb_SaveAs = "Save As";
            public const string Designer_Verb_ChartDesigner = "Chart designer";
            public const string Designer_Verb_Wizard = "Wizard";
            public const string Designer_Verb_Clear = "Clear";
        }

        #endregion
    }
}
