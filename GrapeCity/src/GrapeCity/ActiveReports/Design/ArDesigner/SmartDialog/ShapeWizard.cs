/*
 * Builds the two-step smart-panel wizard for a shape report control: CreateWizard adds a General
 * page and an Appearance page to a WizardGroup served by the component's site. The General page
 * holds the name, visibility, tag and enabled editor. The Appearance page holds the shape style,
 * line settings, background and corner rounding editors. It shows the rounding editor only while
 * the style property reads RoundRect, and it checks again each time the style editor reports a
 * change.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using Drawing = System.Drawing;
using ReportControlDesigner = GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	using Controls;
	using DdrDesigner.Services.UI.DesignerActionUI.Controls;

	using Design.Controls;

	using Win = GrapeCity.ActiveReports.Design.Win;

	using IServiceProvider = System.IServiceProvider;

	using SectionReportModel;

	using Editor;
	using Rectangle;
	using Resources;

	using Tools;

	using WinForms = System.Windows.Forms;

	internal static class ShapeWizard
	{
		/// <summary>
		/// Runs once before first use, doing the EmbeddedResourceManager injection between
		/// ShapeSmartPanel and CommonSmartPanel before CreateWizard looks up any titles or icons.
		/// </summary>
		static ShapeWizard()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(ShapeSmartPanel), typeof(CommonSmartPanel));
		}

		public static IWizardNavigator CreateWizard(ReportControlDesigner designer)
		{
			// Unlike the other wizards here, the site is read directly from the designer's
			// Component rather than by casting Control.
			var serviceProvider = designer.Component.Site;
			var wizardGroup = new WizardGroup(null, null, serviceProvider);

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new GeneralPage(designer), ShapeSmartPanel.ShapeSmartPanelGeneralPageTitle, ShapeSmartPanel.ShapeSmartPanelGeneralTitle, ShapeSmartPanel.General_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new AppearancePage(designer), ShapeSmartPanel.ShapeSmartPanelAppearancePageTitle,
				ShapeSmartPanel.ShapeSmartPanelAppearanceTitle, ShapeSmartPanel.General_16));

			return wizardGroup;
		}

		/// <summary>
		/// Shared base for both shape pages. The one-argument constructor passes true for
		/// useDesignSurfaceBackgroundColor, and both constructors hand the base an empty panel name
		/// where the other pages pass names such as General_Panel.
		/// </summary>
		private class ShapePageBase : ReportControlPageBase
		{
			protected ShapePageBase(ReportControlDesigner designer) : this(designer, true) { }

			protected ShapePageBase(ReportControlDesigner designer, bool useDesignSurfaceBackgroundColor) : base(designer, useDesignSurfaceBackgroundColor, "")
			{
			}
		}

		private class GeneralPage : ShapePageBase
		{
			private readonly NameVisibilityTagEnabledEditor _nameVisibleTagEditor;

			public GeneralPage(ReportControlDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false);
					Controls.Add(_nameVisibleTagEditor);
				}
			}

			public override Guid UserContext => Win.Internal.SmartPanelContexts.SRShapeSPGeneralContext;
		}

		private class AppearancePage : ShapePageBase
		{
			private readonly LineSettingEditor _lineSettingEditor;
			private readonly BackgroundEditor _backgroundEditor;
			private readonly TypedValueEditor _styleEditor;
			private readonly RectangleRoundingsEditor _rectanlgeRoundingsEditor;
			private readonly ControlGroupHeadingLabel _backgroundLabel;


			public AppearancePage(ReportControlDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_styleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ShapeSmartPanel.ShapeType, ARControl, "Style");
					Controls.Add(_styleEditor);
					// This subscription lets the rounding editor's visibility follow later style
					// changes; the starting state is set below, when that editor is created.
					_styleEditor.ValueChanged += StyleEditor_ValueChanged;

					_lineSettingEditor = new LineSettingEditor(ServiceProvider, ARControl);
					Controls.Add(_lineSettingEditor);
					_backgroundLabel = new ControlGroupHeadingLabel(ServiceProvider);
					_backgroundLabel.Text = CommonSmartPanel.BackgroundLabel;
					Controls.Add(_backgroundLabel);
					_backgroundEditor = new BackgroundEditor(ServiceProvider, ARControl);
					Controls.Add(_backgroundEditor);
					_rectanlgeRoundingsEditor = new RectangleRoundingsEditor(ServiceProvider, designer);
					// Visibility at construction matches the style the control already has,
					// because ValueChanged only covers changes made afterwards.
					_rectanlgeRoundingsEditor.Visible = IsRoundRect;
					Controls.Add(_rectanlgeRoundingsEditor);
				}
			}

			/// <summary>
			/// Reads the style through the editor's component property and casts it to ShapeType on
			/// every access, so each check sees the property's value at that moment.
			/// </summary>
			private bool IsRoundRect => (ShapeType)_styleEditor.ComponentProperty.GetValue() == ShapeType.RoundRect;

			private void StyleEditor_ValueChanged(object sender, EventArgs e)
			{
				_rectanlgeRoundingsEditor.Visible = IsRoundRect;
			}

			public override Guid UserContext => Win.Internal.SmartPanelContexts.SRShapeSPAppearanceContext;
		}
	}
}
