using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Disposabl class to suspend and resume control layout
    /// </summary>
    internal sealed class LayoutSuspender : IDisposable
    {
        private readonly Control _controlToSuspend;
        private readonly bool _performLayout;

        /// <summary>
        /// Creates an instance of LayoutSuspender class
        /// </summary>
        /// <param name="controlToSuspend"></param>
        public LayoutSuspender(Control controlToSuspend) : this(controlToSuspend, false)
        {
        }

        /// <summary>
        /// Creates an instance of LayoutSuspender class
        /// </summary>
        /// <param name="controlToSuspend"></param>
        /// <param name="performLayout">Indicates whether layout is required on resume</param>
        public LayoutSuspender(Control controlToSuspend, bool performLayout)
        {
            _controlToSuspend = controlToSuspend;
            // A null control is allowed; suspend and resume are then skipped.
            if (_controlToSuspend != null)
            {
                _controlToSuspend.SuspendLayout();
            }
            _performLayout = performLayout;
        }

        #region IDisposable Members

        /// <summary>
		/// <seealso cref="IDisposable.Dispose" />
		/// </summary>
        public void Dispose()
        {
            // Resume is called once per Dispose; calling Dispose twice resumes twice, which
            // unbalances the control's suspend count.
            if (_controlToSuspend != null) _controlToSuspend.ResumeLayout(_performLayout);
        }
        #endregion
    }

    /// <summary>
    /// Helper container used to replace "local" methods
    /// </summary>
    internal static class LayoutHelpers
	{
		public static Padding UpdateMarginByIndent(Padding margin, ControlInfo controlInfo, int level)
		{
			int indention = controlInfo.ControlSpacingInfo.Indention;
			// Only the left margin is set, replacing any previous value; level 2 with an indention
			// of 10 gives 20.
			margin.Left = level * indention;
			return margin;
		}

		[Obsolete("Don't use this method instead use another one with ControlInfo")]
		public static Padding UpdateMarginByIndent(Padding margin, IServiceProvider serviceProvider, int level)
		{
			// A temporary label supplies the ControlInfo and is disposed after its indention is
			// read.
			using (LabelEx control = new LabelEx(serviceProvider, null))
			{
				int indention = control.ControlInfo.ControlSpacingInfo.Indention;
				margin.Left = level * indention;
			}
			return margin;
		}

		public static string GetReportItemGroupingName(GrapeCity.ActiveReports.PageReportModel.ReportItem ri)
		{
			// A report item named "Table1" gives "Table1_Detail_Group".
			return ri.Name + "_Detail_Group";
		}
	}
}
