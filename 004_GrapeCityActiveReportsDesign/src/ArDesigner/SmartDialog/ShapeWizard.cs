/*
 * Builds the smart-panel pages for a shape control on top of a shared ShapePageBase. The General
 * page holds the name/visibility/tag/enabled editor. The Appearance page holds the shape Style
 * editor, the line settings, a background heading with its editor, and a rectangle-roundings
 * editor. The roundings editor is shown only while Style is RoundRect, and the Style editor's
 * ValueChanged event keeps that visibility in step.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class ShapeWizard
	{
		#region Pages
		private class ShapePageBase : ReportControlPageBase
		{
			/// <summary>
			/// The default keeps the layoutDirection flag set to true.
			/// </summary>
			protected ShapePageBase(ReportControlDesigner designer) : this(designer, true) { }

			/// <summary>
			/// Passes the layout flag on and uses an empty string as the panel key.
			/// </summary>
			protected ShapePageBase(ReportControlDesigner designer, bool layoutDirection)
				: base(designer, layoutDirection, string.Empty)
			{
			}
		} // ShapePageBase
		private partial class GeneralPage : ShapePageBase
		{
			public GeneralPage(ReportControlDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false);
					Controls.Add(_nameVisibleTagEditor);
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRShapeSPGeneralContext; }
			}
			#endregion
		} // GeneralPage
		private partial class AppearancePage : ShapePageBase
		{
			public AppearancePage(ReportControlDesigner designer)
				: base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_styleEditor = new TypedValueEditor(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						ShapeSmartPanel.ShapeType,
						ARControl,
						"Style"
					);
					Controls.Add(_styleEditor);
					// The handler is attached after the Style editor exists; later Style changes
					// toggle the roundings editor.
					_styleEditor.ValueChanged += StyleEditor_ValueChanged;

					_lineSettingEditor = new LineSettingEditor(ServiceProvider, ARControl);
					Controls.Add(_lineSettingEditor);

					_backgroundLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = CommonSmartPanel.BackgroundLabel };
					Controls.Add(_backgroundLabel);

					_backgroundEditor = new BackgroundEditor(ServiceProvider, ARControl);
					Controls.Add(_backgroundEditor);

					// Initial visibility is taken from the current Style value, because
					// ValueChanged only covers later edits.
					_rectanlgeRoundingsEditor = new RectangleRoundingsEditor(ServiceProvider, designer);
					_rectanlgeRoundingsEditor.Visible = IsRoundRect;
					Controls.Add(_rectanlgeRoundingsEditor);
				}

			}

			/// <summary>
			/// Reads Style through the editor's ComponentProperty and unboxes it to ShapeType, so
			/// the stored value must be a boxed ShapeType; null or another type makes the cast
			/// throw.
			/// </summary>
			private bool IsRoundRect
			{
				get { return (ShapeType)_styleEditor.ComponentProperty.GetValue() == ShapeType.RoundRect; }
			}

			/// <summary>
			/// Re-evaluates visibility on each Style change, so moving away from RoundRect hides
			/// the roundings editor and moving back shows it again.
			/// </summary>
			private void StyleEditor_ValueChanged(object sender, EventArgs e)
			{
				_rectanlgeRoundingsEditor.Visible = IsRoundRect;
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRShapeSPAppearanceContext; }
			}
			#endregion
		} // AppearancePage
		#endregion
	} // ShapeWizard
}
