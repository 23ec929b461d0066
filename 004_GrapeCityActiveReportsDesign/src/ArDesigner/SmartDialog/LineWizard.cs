using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class LineWizard
	{
		/// <summary>
		/// Represents the base class for line and cross section line control pages.
		/// </summary>
		private partial class LinePageBase : ReportControlPageBase
		{
			/// <summary>
			/// The constructor of LinePageBase.
			/// </summary>
			protected LinePageBase(ReportControlDesigner designer)
			: this(designer, true)
			{
			}
			/// <summary>
			/// Constructor of LinePageBase with a specific flag passed.
			/// </summary>
			/// <param name="useStackLayoutManager">
			/// Flag to decide whether to use stack layout manager. If passed false, 
			/// the tablayout panel will be used.
			/// </param>
			protected LinePageBase(ReportControlDesigner designer, bool useStackLayoutManager)
				// call the protected constructor of ReportControlPageBase
				: base(designer, useStackLayoutManager, "")
			{
				// Check that the component is a line
				_isForLineControl = designer is GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportLineDesigner;
			}

			/// <summary>
			/// Gets if this control is for line or cross section line
			/// </summary>
			protected bool IsForLineControl
			{
				get
				{
					// This is true only when the designer is a ReportLineDesigner; any other
					// designer is treated as a cross section line.
					return _isForLineControl;
				}
			}
		}

		/// <summary>
		/// Represents the General page of the line smart panel.
		/// </summary>
		private partial class GeneralPage : LinePageBase
		{
			/// <summary>
			/// Initializes an instance of the GeneralPage class.
			/// </summary>
			/// <param name="lineDesigner">An instance of the <see cref="ReportControlDesigner"/> 
			/// that establishes context, and provides metadata about the report line component.</param>
			public GeneralPage(ReportControlDesigner lineDesigner)
				: base(lineDesigner)
			{
				using (new SuspendLayoutTransaction(this))
				{
					_nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(
						ServiceProvider, ARControl, false);
					Controls.Add(_nameVisibleTagEditor);
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					// A line and a cross section line share this page but report different
					// contexts, chosen by the designer type.
					return IsForLineControl ?
					SmartPanelContexts.SRLineSPGeneralContext :
				SmartPanelContexts.SRCrossSectionLineSPGeneralContext;
				}
			}
		}

		/// <summary>
		/// Represents the Appearance page of the line smart panel.
		/// </summary>
		private partial class AppearancePage : LinePageBase
		{
			/// <summary>
			/// Initializes an instance of the AppearancePage class.
			/// </summary>
			/// <param name="lineDesigner">An instance of the <see cref="ReportControlDesigner"/> 
			/// that establishes context, and provides metadata about the report line component.</param>
			public AppearancePage(ReportControlDesigner lineDesigner)
				: base(lineDesigner)
			{
				using (new SuspendLayoutTransaction(this))
				{
					_lineSettingEditor = new LineSettingEditor(ServiceProvider, ARControl);
					// The AnchorBottom editor is added only for a plain line; a cross section line
					// page never shows it.
					if (IsForLineControl)
					{
						TypedValueEditor anchorBottomEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, LineSmartPanel.AnchorBottom, ARControl, "AnchorBottom");
						// The editor is added inside the line setting editor rather than the page,
						// so it is laid out as part of that group.
						_lineSettingEditor.Controls.Add(anchorBottomEditor);
					}
					Controls.Add(_lineSettingEditor);
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return IsForLineControl ?
					SmartPanelContexts.SRLineSPAppearanceContext :
				SmartPanelContexts.SRCrossSectionLineSPAppearanceContext;
				}
			}
		}
	}
}
