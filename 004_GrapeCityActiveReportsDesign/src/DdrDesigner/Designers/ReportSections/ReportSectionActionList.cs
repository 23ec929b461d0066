/*
 * Provides the smart-tag commands of a report section designer: toggling the page header or
 * footer, and deleting, inserting or duplicating sections. Each handler names its status method in
 * its UICommand attribute, and GetSortedActionItems lets the base class infer the items from this
 * list. Header and footer commands act on the section's own designer, while commands that change
 * the section list go through the root designer's ReportDesigner. The section designer's
 * Initialize creates this list only after it has found the root designer. Every handler sets
 * changed to null.
 */
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
	public sealed partial class ReportSectionDesigner
	{
		private sealed partial class ReportSectionActionList : DesignerActionList
		{
			public ReportSectionActionList(ReportSectionDesigner reportSectionDesigner, ReportDefinitionDesigner reportDesigner)
				: base(reportSectionDesigner)
			{
				// The section designer supplies the component and the master content service. The
				// root designer owns the report's collection of sections.
				_designer = reportSectionDesigner;
				_rootDesigner = reportDesigner;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var coll = new DesignerActionItemCollection();
				base.InferCommandItems(this, coll);
				return coll;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4610, nameof(PageHeaderFooterStatusCheck))]
			private CommandStatus OnPageHeader(ICollection selection, out ICollection changed)
			{
				changed = null;
				if (_designer?.Component == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				// FlipHeader creates a header when none exists and removes it otherwise, so the
				// same command both adds and removes.
				_designer.FlipHeader();
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4611, nameof(PageHeaderFooterStatusCheck))]
			private CommandStatus OnPageFooter(ICollection selection, out ICollection changed)
			{
				changed = null;
				if (_designer?.Component == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				_designer.FlipFooter();
				return CommandStatus.NoError;
			}

			private CommandState PageHeaderFooterStatusCheck(int cmdId)
			{
				bool visible, enabled;
				// Header and footer share this check. Id 4610 means header, and any other id is
				// treated as the footer. Both are enabled only outside FPL and master reports, and
				// only when the current header or footer is not protected.
				if (4610 == cmdId)
				{
					visible = _designer.Component.Page.PageHeader != null;
					enabled = !DesignerUtilities.IsFplReport(_designer?.Component) && !DesignerUtilities.IsItemProtected(_designer._masterContentService, _designer.Component.Page.PageHeader) && !DesignerUtilities.IsInMasterReport(_designer._masterContentService);
				}
				else
				{
					visible = _designer.Component.Page.PageFooter != null;
					enabled = !DesignerUtilities.IsFplReport(_designer?.Component) && !DesignerUtilities.IsItemProtected(_designer._masterContentService, _designer.Component.Page.PageFooter) && !DesignerUtilities.IsInMasterReport(_designer._masterContentService);
				}
				return new CommandState(true, enabled, visible);
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4609, nameof(UpdateDeleteReportSectionStatus))]
			private CommandStatus OnDeleteReportSection(ICollection selection, out ICollection changed)
			{
				changed = null;
				var ok = true;
				// Confirmation is asked only when the body holds items, so an empty section is
				// deleted without a prompt.
				if (_designer.Component.Body.ReportItems.Count > 0)
				{
					ok = MessageBox.Show(Resources.CommonResources.RdlDeleteSectionPage,
					Resources.CommonResources.RdlDeleteSectionPageTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
				}

				// Answering No returns NoError, so cancelling is silent rather than an error.
				if (!ok)
				{
					return CommandStatus.NoError;
				}

				_rootDesigner.ReportDesigner.DeleteReportSection(_designer.Component);
				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteReportSectionStatus(int cmdId)
			{
				// Requiring more than one section keeps the last section from being deleted. With
				// a Count of 1 the command is disabled.
				bool enabled = _rootDesigner.ReportDesigner.Report.ReportSections.Count > 1 && !DesignerUtilities.IsInMasterReport(_designer._masterContentService);
				return new CommandState(true, enabled, false);
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4612, nameof(UpdateInsertReportSectionStatus))]
			private CommandStatus OnInsertReportSection(ICollection selection, out ICollection changed)
			{
				changed = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				var rc = _designer.Component;
				if (rc != null)
				{
					// A section missing from the report's list gives -1. Nothing is inserted in
					// that case, but NoError is still returned.
					var i = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(rc);
					if (i >= 0)
					{
						_rootDesigner.ReportDesigner.AddReportSection(null, i);
					}

					return CommandStatus.NoError;
				}

				// With no component, a section is added through the parameterless overload instead
				// of at an index.
				_rootDesigner.ReportDesigner.AddReportSection();
				return CommandStatus.NoError;
			}

			private CommandState UpdateInsertReportSectionStatus(int cmdId)
			{
				var enabled = !DesignerUtilities.IsInMasterReport(_designer._masterContentService);
				return new CommandState(true, enabled, false);
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4613, nameof(UpdateDuplicateReportSectionStatus))]
			private CommandStatus OnDuplicateReportSection(ICollection selection, out ICollection changed)
			{
				changed = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				var rc = _designer.Component;
				if (rc != null)
				{
					var i = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(rc);
					if (i >= 0)
					{
						// As with insert, an index of -1 skips the duplication silently.
						_rootDesigner.ReportDesigner.DuplicateSection(i);
					}

					return CommandStatus.NoError;
				}
				else
				{
					// Unlike insert, duplicate has nothing to copy without a component, so it
					// reports an error.
					return CommandStatus.CreateExecutionError("Unknown error");
				}
			}

			private CommandState UpdateDuplicateReportSectionStatus(int cmdId)
			{
				var enabled = !DesignerUtilities.IsInMasterReport(_designer._masterContentService);
				return new CommandState(true, enabled, false);
			}

		}
	}
}
