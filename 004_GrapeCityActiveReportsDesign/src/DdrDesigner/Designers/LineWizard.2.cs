/*
 * Defines the pages of the line wizard: a shared base, a general page, a visibility page and a
 * navigation page. Each page builds one editor in its constructor from the ServiceProvider and
 * ReportItem that the base class supplies, then adds it to Controls inside a
 * SuspendLayoutTransaction using block. Each page also reports its own smart-panel Guid through
 * UserContext. The navigation page bypasses the line-specific base and accepts any
 * ReportItemDesigner.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.BindingHandlers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.ObjectModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

// ReSharper disable InconsistentNaming -typical pattern of Wizards

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class LineWizard
	{
		#region Classes: Pages of Wizard

		// base class for all pages
		private partial class LinePageBase : ReportItemPageBase
		{
			/// <summary>
			/// The short constructor passes lockLayout as true, so pages using it always get the
			/// locked layout.
			/// </summary>
			protected LinePageBase(LineDesigner designer, string layoutFileName)
				: this(designer, true, layoutFileName)
			{ }

			protected LinePageBase(LineDesigner designer, bool lockLayout, string layoutFileName)
				: base(designer, lockLayout, layoutFileName)
			{ }
		}

		// general page
		private sealed partial class GeneralPage : LinePageBase
		{
			#region ctor

			public GeneralPage(LineDesigner designer)
				: base(designer, "General_Panel")
			{
				// ServiceProvider and ReportItem are read here, after the base constructor has run
				// with the designer.
				_reportItemNameRepeatWithEditor = new ReportItemNameEditor(ServiceProvider, ReportItem);

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_reportItemNameRepeatWithEditor);
				}
			}

			#endregion ctor

			#region Properties: IContextProvider

			public override System.Guid UserContext
			{
				get
				{
					return SmartPanelContexts.LineSPGeneralContext;
				}
			}

			#endregion Properties: IContextProvider
		}

		// visibillity page
		private partial class VisibilityPage : LinePageBase
		{
			#region ctor

			public VisibilityPage(LineDesigner designer)
				: base(designer, "Visibility_Panel")
			{
				// The editor receives the item's Visibility wrapped together with the item itself.
				_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_visibilityEditor);
				}
			}

			#endregion ctor

			#region Properties: IContextProvider

			public override System.Guid UserContext
			{
				get
				{
					return SmartPanelContexts.LineSPVisibilityContext;
				}
			}

			#endregion Properties: IContextProvider
		}

		// navigation page
		private partial class NavigationPage : ReportItemPageBase
		{
			#region ctor

			/// <summary>
			/// This page passes lockLayout as true directly to ReportItemPageBase rather than going
			/// through LinePageBase.
			/// </summary>
			public NavigationPage(ReportItemDesigner designer)
				: base(designer, true, "Navigation_Panel")
			{
				_documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_documentMapLabelAndBookmarkId);
				}
			}

			#endregion ctor

			#region Properties: IContextProvider

			public override System.Guid UserContext
			{
				get
				{
					// This page reports the line navigation context even though it accepts any
					// ReportItemDesigner.
					return SmartPanelContexts.LineSPNavigationContext;
				}
			}

			#endregion Properties: IContextProvider
		}

		#endregion Classes: Pages of Wizard
	}
}
