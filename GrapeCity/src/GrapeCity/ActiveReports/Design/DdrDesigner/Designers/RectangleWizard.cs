/*
 * Builds the smart-panel wizards for rectangle and shape report items. Each factory fills a
 * WizardGroup with five steps: general, appearance, visibility, navigation and data output. Each
 * step is backed by a page panel whose constructor adds its editors inside a
 * SuspendLayoutTransaction. The two wizards share the visibility, navigation and data output pages
 * but use different general and appearance pages. The shape's general page pairs rounding controls
 * with a ShapeStyleEditor, whose ShapeStyleChanged event both stores the chosen style on the
 * report item and shows or hides those rounding controls.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class RectangleWizard
	{
		static RectangleWizard()
		{
			// Runs once, before either factory reads the RectangleSmartPanel titles and icons.
			EmbeddedResourceManager.InjectTo(typeof(RectangleSmartPanel));
		}

		public static IWizardNavigator CreateHomePageRectangleWizard(ReportItemDesigner instance)
		{
			var serviceProvider = instance.ReportItem.Site;

			var group = new WizardGroup(null, null, serviceProvider);
			// Steps appear in the order they are added; the appearance step reuses the General_16
			// icon.
			group.Steps.Add(new WizardStep(group, new GeneralPage(instance),
				RectangleSmartPanel.RectangleSmartPanelGeneralPageTitle,
				RectangleSmartPanel.RectangleSmartPanelGeneralTitle,
				RectangleSmartPanel.General_16));

			group.Steps.Add(new WizardStep(group, new AppearancePage(instance),
				RectangleSmartPanel.RectangleSmartPanelAppearancePageTitle,
				RectangleSmartPanel.RectangleSmartPanelAppearanceTitle,
				RectangleSmartPanel.General_16));

			group.Steps.Add(new WizardStep(group, new VisibilityPage(instance),
				RectangleSmartPanel.RectangleSmartPanelVisibilityPageTitle,
				RectangleSmartPanel.RectangleSmartPanelVisibilityTitle,
				RectangleSmartPanel.Visibility_16));

			group.Steps.Add(new WizardStep(group, new NavigationPage(instance),
				RectangleSmartPanel.RectangleSmartPanelNavigationPageTitle,
				RectangleSmartPanel.RectangleSmartPanelNavigationTitle,
				RectangleSmartPanel.Navigation_16));

			group.Steps.Add(new WizardStep(group, new DataOutputPage(instance),
				RectangleSmartPanel.RectangleSmartPanelDataOutputPageTitle,
				RectangleSmartPanel.RectangleSmartPanelDataOutputTitle,
				RectangleSmartPanel.DataOutput_16));

			return group;
		}

		public static IWizardNavigator CreateHomePageShapeWizard(ReportItemDesigner instance)
		{
			var serviceProvider = instance.ReportItem.Site;

			var group = new WizardGroup(null, null, serviceProvider);
			// Same five-step layout as the rectangle wizard, but with shape-specific general and
			// appearance pages and the Shape page titles.
			group.Steps.Add(new WizardStep(group, new GeneralShapePage(instance),
				RectangleSmartPanel.ShapeSmartPanelGeneralPageTitle,
				RectangleSmartPanel.RectangleSmartPanelGeneralTitle,
				RectangleSmartPanel.General_16));

			group.Steps.Add(new WizardStep(group, new AppearanceShapePage(instance),
				RectangleSmartPanel.ShapeSmartPanelAppearancePageTitle,
				RectangleSmartPanel.RectangleSmartPanelAppearanceTitle,
				RectangleSmartPanel.General_16));

			group.Steps.Add(new WizardStep(group, new VisibilityPage(instance),
				RectangleSmartPanel.ShapeSmartPanelVisibilityPageTitle,
				RectangleSmartPanel.RectangleSmartPanelVisibilityTitle,
				RectangleSmartPanel.Visibility_16));

			group.Steps.Add(new WizardStep(group, new NavigationPage(instance),
				RectangleSmartPanel.ShapeSmartPanelNavigationPageTitle,
				RectangleSmartPanel.RectangleSmartPanelNavigationTitle,
				RectangleSmartPanel.Navigation_16));

			group.Steps.Add(new WizardStep(group, new DataOutputPage(instance),
				RectangleSmartPanel.ShapeSmartPanelDataOutputPageTitle,
				RectangleSmartPanel.RectangleSmartPanelDataOutputTitle,
				RectangleSmartPanel.DataOutput_16));

			return group;
		}

		private class RectanglePageBase : ReportItemPageBase
		{
			/// <summary>
			/// Defaults autoScroll to true; AppearancePage calls the other overload instead.
			/// </summary>
			protected RectanglePageBase(ReportItemDesigner instance, string helpKeyword)
			: this(instance, true, helpKeyword)
			{ }

			protected RectanglePageBase(ReportItemDesigner instance, bool autoScroll, string helpKeyword)
			: base(instance, autoScroll, helpKeyword)
			{ }

		}

		private sealed class GeneralPage : RectanglePageBase
		{
			public GeneralPage(ReportItemDesigner instance)
				: base(instance, "General_Panel")
			{

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new RectangleGeneralGroup(ServiceProvider, ReportItem));
				}
			}

			public override Guid UserContext => SmartPanelContexts.RectangleSPGeneralContext;
		}

		private sealed class GeneralShapePage : RectanglePageBase
		{
			/// <summary>
			/// Kept in a field so that ShapeStyleChangedHandler can show or hide it after
			/// construction.
			/// </summary>
			readonly RectangleRoundingGroup _rectangleRoundingGroup;
			public GeneralShapePage(ReportItemDesigner instance) : base(instance, "GeneralShape_Panel")
			{
				var shapeStyleEditor = new ShapeStyleEditor(ServiceProvider, instance);
				// This subscription comes after ShapeStyleEditor's own OnShapeStyleChanged
				// handler, so on each change the style is written to the report item before the
				// rounding group's visibility is recomputed.
				shapeStyleEditor.ShapeStyleChanged += ShapeStyleChangedHandler;
				_rectangleRoundingGroup = new RectangleRoundingGroup(ServiceProvider, instance);

				using (new SuspendLayoutTransaction(this, true))
				{
					// Passing false skips the page-break and whitespace editors, leaving only the
					// name editor.
					Controls.Add(new RectangleGeneralGroup(ServiceProvider, ReportItem, false));
					_rectangleRoundingGroup.Visible = ShowRoundingEditor;
					Controls.Add(shapeStyleEditor);
					Controls.Add(_rectangleRoundingGroup);
				}
			}

			public override Guid UserContext => SmartPanelContexts.RectangleSPGeneralContext;

			/// <summary>
			/// The rounding controls are hidden when the designer's ShapeStyle equals the
			/// expression for Ellipse or Rectangle, and shown for any other style. The cast throws
			/// if Designer is not a ShapeDesigner.
			/// </summary>
			private bool ShowRoundingEditor => 
				((ShapeDesigner)Designer).ShapeStyle != ExpressionInfo.FromString(ShapeStyle.Ellipse.ToString()) &&
				((ShapeDesigner)Designer).ShapeStyle != ExpressionInfo.FromString(ShapeStyle.Rectangle.ToString());

			private void ShapeStyleChangedHandler(object sender, EventArgs e)
			{
				_rectangleRoundingGroup.Visible = ShowRoundingEditor;
			}
		}

		private sealed class VisibilityPage : RectanglePageBase
		{
			public VisibilityPage(ReportItemDesigner instance)
				: base(instance, "Visibility_Panel")
			{
				// The editor works on a VisibilityWrapper around the item's Visibility object, not
				// on that object directly.
				VisibilityEditor visibilityEditor = new VisibilityEditor(ServiceProvider, new Tools.VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(visibilityEditor);
				}
			}

			/// <summary>
			/// Uses the same RectangleSPGeneralContext as both general pages.
			/// </summary>
			public override Guid UserContext => SmartPanelContexts.RectangleSPGeneralContext;
		}

		private sealed class NavigationPage : ReportItemPageBase
		{
			public NavigationPage(ReportItemDesigner instance)
				: base(instance, true, "Navigation_Panel")
			{
				DocumentMapLabelAndBookmarkId navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(navigationEditor);
				}
			}

			public override Guid UserContext => SmartPanelContexts.RectangleSPNavigationContext;
		}

		private sealed class DataOutputPage : ReportItemPageBase
		{
			public DataOutputPage(ReportItemDesigner instance)
			: base(instance, true, "DataOutput_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
				}
			}

			public override Guid UserContext => SmartPanelContexts.RectangleSPDataOutputContext;
		}

		private sealed class AppearancePage : RectanglePageBase
		{
			public AppearancePage(ReportItemDesigner instance)
			: base(instance, false, "Appearance_Panel")
			{
				AutoScroll = true;
				using (new SuspendLayoutTransaction(this, true))
				{
					var styleBackgroundEditor = new StyleBackgroundEditor(ServiceProvider, instance.StyleDesigner, instance.ReportItem);
					var styleBorderEditor = new StyleBorderEditor(ServiceProvider, instance.StyleDesigner, instance.ReportItem);
					// Unlike AppearanceShapePage, this page stacks the rounding editor under the
					// background and border editors; shapes get theirs on the general page
					// instead.
					var rectangleRoundingGroup = new RectangleRoundingGroup(ServiceProvider, instance);
					Controls.Add(Stack(styleBackgroundEditor, styleBorderEditor, rectangleRoundingGroup));
				}
			}

			/// <summary>
			/// Returns Guid.Empty, the default value of Guid.
			/// </summary>
			public override Guid UserContext => default;
		}


		private sealed class AppearanceShapePage : RectanglePageBase
		{
			public AppearanceShapePage(ReportItemDesigner instance)
				: base(instance, "AppearanceShape_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var styleBackgroundEditor = new StyleBackgroundEditor(ServiceProvider, instance.StyleDesigner, instance.ReportItem);
					var styleBorderEditor = new StyleBorderEditor(ServiceProvider, instance.StyleDesigner, instance.ReportItem);
					Controls.Add(Stack(styleBackgroundEditor, styleBorderEditor));
				}
			}

			public override Guid UserContext => default;
		}

		private sealed class RectangleGeneralGroup : DesignerActionContainer
		{
			/// <summary>
			/// Shows the page-break group only when both IsFplReport and IsDashboardReport are
			/// false for the item.
			/// </summary>
			public RectangleGeneralGroup(IServiceProvider serviceProvider, ReportItem reportItem) :
				this(serviceProvider, reportItem,
					!reportItem.IsFplReport() && !reportItem.IsDashboardReport())
			{ }

			public RectangleGeneralGroup(IServiceProvider serviceProvider, ReportItem reportItem, bool renderPagingGroup)
				: base(serviceProvider)
			{
				// The name editor is always added; everything after the early return depends on
				// renderPagingGroup.
				var rectangleNameEditor = new ReportItemNameEditor(ServiceProvider, reportItem);
				Controls.Add(rectangleNameEditor);

				if (!renderPagingGroup)
					return;

				var labelEx = new LabelEx(ServiceProvider, null)
				{ Text = RectangleSmartPanel.RectangleSmartPanelPageBreaksLabel };

				var pageBreakAtStartEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.InsertPageBreakBeforeRectangle, reportItem, "PageBreakAtStart")
				{ Indentions = 1 };

				var typedValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.InsertPageBreakAfterRectangle, reportItem, "PageBreakAtEnd")
				{ Indentions = 1 };
				// The whitespace editor is added ahead of the page-breaks heading and its two
				// editors. It is skipped when the PageReport from the service provider reports
				// IsFplReport.
				if (!(ServiceProvider.GetService(typeof(PageReport)) as PageReport).IsFplReport())
				{
					var whiteSpaceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.ConsumeWhiteSpace, reportItem, "ConsumeWhiteSpace");
					Controls.Add(whiteSpaceEditor);
				}

				Controls.Add(labelEx);
				Controls.Add(pageBreakAtStartEditor);
				Controls.Add(typedValueEditor);
			}

		}

		private sealed class RectangleRoundingGroup : DesignerActionContainer
		{
			readonly ReportItemDesigner _rectangleDesigner;

			/// <summary>
			/// Passes false for the same base parameter that ShapeStyleEditor fills from
			/// addVisibilityBorder.
			/// </summary>
			public RectangleRoundingGroup(IServiceProvider sp, ReportItemDesigner rectangleDesigner) : base(sp, false)
			{
				_rectangleDesigner = rectangleDesigner;
				InitializeComponent();
			}

			/// <summary>
			/// Hosts a single RectangleRoundingsEditor bound to the designer, auto-sized and docked
			/// to the top.
			/// </summary>
			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var roundingsEditor = new RectangleRoundingsEditor(ServiceProvider, _rectangleDesigner)
					{ AutoSize = true, Dock = DockStyle.Top };

					Controls.Add(roundingsEditor);
				}
			}
		}
		/// <summary>
		/// Edits the item's ShapeStyle property through a TypedValueEditor placed under a heading
		/// label. It raises ShapeStyleChanged so that a hosting page can react after each edit.
		/// </summary>
		internal sealed class ShapeStyleEditor : DesignerActionContainer
		{
			/// <summary>
			/// Stays false while InitializeComponent builds the controls, so ValueChanged events
			/// raised during setup send no component-change notification.
			/// </summary>
			private bool _isInitialized;
			private ComponentProperty _shapeStyle;
			private ControlGroupHeadingLabel _label;
			readonly ReportItemDesigner _reportItemDesigner;
			private TypedValueEditor _shapeStyleEditor;

			public event EventHandler ShapeStyleChanged;
			public ShapeStyleEditor(IServiceProvider sp, ReportItemDesigner instance) : this(sp, instance,true)
			{
				
			}
			public ShapeStyleEditor(IServiceProvider sp, ReportItemDesigner instance, bool addVisibilityBorder) : base(sp, addVisibilityBorder)
			{
				_reportItemDesigner = instance;
				InitializeComponent();
			}
			private void InitializeComponent()
			{
				_isInitialized = false;
				_label = new ControlGroupHeadingLabel(ServiceProvider);
				_shapeStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty,
					_reportItemDesigner, "ShapeStyle");
				_shapeStyle = ComponentProperty.Create(_reportItemDesigner.ReportItem, "ShapeStyle");
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();

					_label.Dock = DockStyle.Top;
					_label.Text = ShapeSmartPanel.ShapeStyle;
					_shapeStyleEditor.ValueChanged += OnShapeEditorChangedHandler;

					_shapeStyleEditor.Indentions = 1;

					Controls.Add(_label);
					Controls.Add(_shapeStyleEditor);
					_isInitialized = true;
				}

				ShapeStyleChanged += OnShapeStyleChanged;
			}

			/// <summary>
			/// On each edit, the component-change notification is sent first, but only once the
			/// editor is initialized. ShapeStyleChanged is raised next, and its first subscriber
			/// copies the editor value onto the report item.
			/// </summary>
			private void OnShapeEditorChangedHandler(object sender, EventArgs e)
			{
				if (_isInitialized)
					RaiseComponentChanged();
				ShapeStyleChanged?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// Subscribed inside InitializeComponent, so it runs before any handler a hosting page
			/// adds later.
			/// </summary>
			private void OnShapeStyleChanged(object sender, EventArgs e)
			{
				_shapeStyle.SetValue(_shapeStyleEditor.Value);
			}

			private void RaiseComponentChanged()
			{
				// Without a site there is no IComponentChangeService to reach, so nothing is
				// raised.
				if (_reportItemDesigner?.ReportItem?.Site == null)
					return;

				(_reportItemDesigner.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService)
					?.OnComponentChanged(_reportItemDesigner.ReportItem, null, null, null);
			}
		}
	}

	



}
