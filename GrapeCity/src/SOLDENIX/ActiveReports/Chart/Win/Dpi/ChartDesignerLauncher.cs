/*
 * Opens the chart designer and the chart wizard as modal dialogs for one chart, passing the chart,
 * its designer host and the caller's arguments to each form's Init, and preselecting the active
 * element when the stored mouse-enabled object is an Item. The designer path shows its dialog
 * through the host's IUIService or, failing that, a minimal fallback service owned by the chart.
 * The wizard path uses the host's service when present and otherwise shows the form directly over
 * the chart. Exceptions are caught in both paths, and a garbage collection is forced after each
 * dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Wizard;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{

    /// <summary>
    /// Opens the chart designer and the chart wizard for a chart control.
    /// </summary>
    internal sealed class ChartDesignerLauncher
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartDesignerLauncher"/> class.
        /// </summary>
        /// <param name="chart">A <see cref="SharpGraph"/>.</param>
        /// <param name="mouseEnabled">The element to activate in the opened dialogs.</param>
        public ChartDesignerLauncher(SharpGraph chart, IMouseEnabled mouseEnabled) { this.chart = chart; this.mouseEnabled = mouseEnabled; }
        /// <summary>
        /// Read each time a dialog opens, so changing it after construction changes which element
        /// the next dialog activates.
        /// </summary>
        public IMouseEnabled MouseEnabled { get { return mouseEnabled; } set { mouseEnabled = value; } } private IMouseEnabled mouseEnabled;
        private SharpGraph chart;
        /// <summary>
        /// Private, so outside code must use the constructor that supplies a chart.
        /// </summary>
        private ChartDesignerLauncher() { }

        /// <summary>
        /// The returned handler ignores its sender and arguments and opens the designer with no
        /// extra arguments.
        /// </summary>
        public EventHandler CreateDesignerHandler() { return new EventHandler(OnShowDesigner); }

        private void OnShowDesigner(object sender, EventArgs e) { ShowChartDesigner(); }

        /// <summary>
        /// Shows designer form.
        /// </summary>
        public void ShowChartDesigner(params object[] args)
        {
            try
            {
                using (ChartDesignerForm designer = new ChartDesignerForm())
                {
                    designer.Init(chart, chart.GetDesignerHost(), args);
                    // Only an Item becomes the active item; any other IMouseEnabled leaves the
                    // designer's own default.
                    var item = mouseEnabled as Item;
                    if (item != null)
                    {
                        designer.ActiveItem = item;
                    }
                    // UIService is resolved again on each access, so a host without the service
                    // gets a new fallback that shows the form modally over the chart.
                    UIService.ShowDialog(designer);
                    // Skipped when the dialog throws, since control jumps straight to the catch
                    // block.
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                // The UIService is resolved again here; with the fallback, only the exception's
                // message is shown in a message box.
                Trace.TraceError(ex.ToString());
                UIService.ShowError(ex);
            }
        }

        private System.Windows.Forms.Design.IUIService UIService
        {
            // Null when either the designer host or its IUIService is missing, in which case the
            // ?? operator substitutes a fallback owned by the chart.
            get { return (chart.GetDesignerHost() != null ? chart.GetDesignerHost().GetService(typeof(System.Windows.Forms.Design.IUIService)) : null) as System.Windows.Forms.Design.IUIService ?? new FallbackUIService(chart); }
        }

        public DialogResult ShowWizard(params object[] args)
        {
            try
            {
                DialogResult result = DialogResult.None;
                using (WizardForm form = new WizardForm())
                {
                    var designer = chart.GetDesignerHost();

                    form.SetCanvasFactory(chart.CanvasFactory);

                    form.Init(chart, designer, args);

                    if (mouseEnabled is Item)
                        form.ActiveItem = (Item)mouseEnabled;

                    // Unlike the designer path, no fallback service is built here; without a host
                    // or service the form is shown directly with the chart as owner.
                    if (designer != null)
                    {
                        System.Windows.Forms.Design.IUIService uiService = designer.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                        if (uiService != null)
                            result = uiService.ShowDialog(form);
                        else
                            result = form.ShowDialog(chart);
                    }
                    else
                        result = form.ShowDialog(chart);
                }
                // Runs after the using block, so the wizard form is already disposed when
                // collection is forced.
                GC.Collect();
                return result;
            }
            catch (Exception expt)
            {
                // Only the stack trace is shown, and Abort is returned so callers can tell a
                // failure from a normal close.
                MessageBox.Show("\n" + expt.StackTrace, "ActiveReports-DEBUG");
                return System.Windows.Forms.DialogResult.Abort;
            }
        }

        /// <summary>
        /// Minimal designer UI service used when the designer host provides none.
        /// </summary>
        private class FallbackUIService : System.Windows.Forms.Design.IUIService
        {

            /// <summary>
            /// Apart from this property, only ShowDialog, ShowError(string), ShowError(Exception)
            /// and ShowMessage(string) work; every other member throws NotSupportedException.
            /// </summary>
            private readonly System.Collections.IDictionary styles;

            /// <summary>
            /// Initializes a new instance of the <see cref="FallbackUIService"/> class.
            /// </summary>
            /// <param name="owner">The owner window of the shown dialogs.</param>
            public FallbackUIService(IWin32Window owner) { this.owner = owner; }
            /// <summary>
            /// The window passed to every ShowDialog call made through this service.
            /// </summary>
            private IWin32Window owner;

            public bool CanShowComponentEditor(object component)
            {
                throw new NotSupportedException();
            }

            public IWin32Window GetDialogOwnerWindow()
            {
                throw new NotSupportedException();
            }

            public void SetUIDirty()
            {
                throw new NotSupportedException();
            }

            public bool ShowComponentEditor(object component, IWin32Window parent)
            {
                throw new NotSupportedException();
            }

            public DialogResult ShowDialog(Form form)
            {
                return form.ShowDialog(owner);
            }

            public void ShowError(string message)
            {
                MessageBox.Show(message, "ActiveReports.Chart[VS]");
            }

            public void ShowError(Exception ex)
            {
                // The message is prefixed and then shown through the string overload, which
                // supplies the caption.
                ShowError("Exception!\n\n" + ex.Message);
            }

            public void ShowError(Exception ex, string message)
            {
                throw new NotSupportedException();
            }

            public void ShowMessage(string message)
            {
                MessageBox.Show(message);
            }

            public void ShowMessage(string message, string caption)
            {
                throw new NotSupportedException();
            }

            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
            {
                throw new NotSupportedException();
            }

            public bool ShowToolWindow(Guid toolWindow)
            {
                throw new NotSupportedException();
            }

            public System.Collections.IDictionary Styles
            {
                get { return styles; }
            }
        }
    }
}
