/*
 * Builds the smart-panel pages for rectangle and shape report items, each page a container of
 * editor controls bound to the designer's report item. Pages derive from RectanglePageBase or
 * directly from ReportItemPageBase, report a UserContext guid, and add their controls inside a
 * SuspendLayoutTransaction. The general shape page links a ShapeStyleEditor to a
 * RectangleRoundingGroup: a style change raises ShapeStyleChanged, which writes the chosen style
 * to the item and then shows or hides the rounding group. RectangleGeneralGroup shows the name
 * editor and, where allowed, whitespace and page-break options.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static partial class RectangleWizard
	{
		private class RectanglePageBase : ReportItemPageBase
		{
			/// <summary>
			/// Shortcut constructor that always turns auto-scroll on and forwards the help topic.
			/// </summary>
			protected RectanglePageBase(ReportItemDesigner designer, string helpTopic)
				: this(designer, true, helpTopic)
			{
			}

			protected RectanglePageBase(ReportItemDesigner designer, bool autoScroll, string helpTopic)
				: base(designer, autoScroll, helpTopic)
			{
			}
		}

		private sealed class GeneralPage : RectanglePageBase
		{
			/// <summary>
			/// The general, general shape and visibility pages all return the same
			/// RectangleSPGeneralContext guid.
			/// </summary>
			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.RectangleSPGeneralContext; }
			}

			public GeneralPage(ReportItemDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					// Uses the two-argument RectangleGeneralGroup constructor, so page-break
					// options depend on the report kind.
					Controls.Add(new RectangleGeneralGroup(ServiceProvider, ReportItem));
				}
			}
		}

		private sealed partial class GeneralShapePage : RectanglePageBase
		{
			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.RectangleSPGeneralContext; }
			}

			/// <summary>
			/// True unless the designer's ShapeStyle expression equals one built from the Simple or
			/// Rectangle enum name, so those two styles hide the rounding editor; the cast throws
			/// if the designer is not a ShapeDesigner.
			/// </summary>
			private bool ShowRoundingEditor
			{
				get
				{
					var shapeDesigner = (ShapeDesigner)this.Designer;
					return shapeDesigner.ShapeStyle != ExpressionInfo.FromString(ShapeStyle.Simple.ToString())
						&& shapeDesigner.ShapeStyle != ExpressionInfo.FromString(ShapeStyle.Rectangle.ToString());
				}
			}

			/// <summary>
			/// The editor's own ShapeStyleChanged handler is attached inside its constructor,
			/// before this page subscribes, so the new style is written to the item before
			/// ShowRoundingEditor is read again.
			/// </summary>
			public GeneralShapePage(ReportItemDesigner designer)
				: base(designer, "GeneralShape_Panel")
			{
				var shapeStyleEditor = new ShapeStyleEditor(ServiceProvider, designer);
				shapeStyleEditor.ShapeStyleChanged += ShapeStyleChangedHandler;
				_rectangleRoundingGroup = new RectangleRoundingGroup(ServiceProvider, designer);
				using (new SuspendLayoutTransaction(this))
				{
					// Passes false, so shape pages never show consume-whitespace or page-break
					// options.
					Controls.Add(new RectangleGeneralGroup(ServiceProvider, ReportItem, false));
					// Sets the initial visibility from the current style before the group is
					// added.
					_rectangleRoundingGroup.Visible = ShowRoundingEditor;
					Controls.Add(shapeStyleEditor);
					Controls.Add(_rectangleRoundingGroup);
				}
			}

			/// <summary>
			/// Re-evaluates ShowRoundingEditor on every style change, e.g. switching to Rectangle
			/// hides the group.
			/// </summary>
			private void ShapeStyleChangedHandler(object sender, EventArgs e)
			{
				_rectangleRoundingGroup.Visible = ShowRoundingEditor;
			}
		}

		private sealed class VisibilityPage : RectanglePageBase
		{
			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.RectangleSPGeneralContext; }
			}

			public VisibilityPage(ReportItemDesigner designer)
				: base(designer, "Visibility_Panel")
			{
				// The visibility editor edits a wrapper around the item's Visibility together with
				// the item itself.
				var visibilityEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.VisibilityEditor(ServiceProvider, new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Add(visibilityEditor);
				}
			}
		}

		/// <summary>
		/// Derives directly from ReportItemPageBase with auto-scroll enabled.
		/// </summary>
		private sealed class NavigationPage : ReportItemPageBase
		{
			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.RectangleSPNavigationContext; }
			}

			public NavigationPage(ReportItemDesigner designer)
				: base(designer, true, "Navigation_Panel")
			{
				var documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Add(documentMapLabelAndBookmarkId);
				}
			}
		}

		private sealed class DataOutputPage : ReportItemPageBase
		{
			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.RectangleSPDataOutputContext; }
			}

			public DataOutputPage(ReportItemDesigner designer)
				: base(designer, true, "DataOutput_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Add(new Services.UI.DesignerActionUI.Controls.ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
				}
			}
		}

		private sealed class AppearancePage : RectanglePageBase
		{
			public override Guid UserContext
			{
				// Appearance pages report an empty guid as their context.
				get { return default(Guid); }
			}

			/// <summary>
			/// Passes false for auto-scroll to the base, then sets AutoScroll directly on the page.
			/// </summary>
			public AppearancePage(ReportItemDesigner designer)
				: base(designer, false, "Appearance_Panel")
			{
				AutoScroll = true;
				using (new SuspendLayoutTransaction(this))
				{
					var backgroundEditor = new Services.UI.DesignerActionUI.Controls.StyleBackgroundEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem);
					var borderEditor = new Services.UI.DesignerActionUI.Controls.StyleBorderEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem);
					var rectangleRoundingGroup = new RectangleRoundingGroup(ServiceProvider, designer);
					// Stacks background, border and rounding editors; the shape appearance page
					// below omits the rounding group.
					Controls.Add(Stack(backgroundEditor, borderEditor, rectangleRoundingGroup));
				}
			}
		}

		private sealed class AppearanceShapePage : RectanglePageBase
		{
			public override Guid UserContext
			{
				get { return default(Guid); }
			}

			public AppearanceShapePage(ReportItemDesigner designer)
				: base(designer, "AppearanceShape_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					var backgroundEditor = new Services.UI.DesignerActionUI.Controls.StyleBackgroundEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem);
					var borderEditor = new Services.UI.DesignerActionUI.Controls.StyleBorderEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem);
					Controls.Add(Stack(backgroundEditor, borderEditor));
				}
			}
		}

		private sealed class RectangleGeneralGroup : DesignerActionContainer
		{
			/// <summary>
			/// Page breaks are allowed only when the item is neither in an FPL report nor in a
			/// dashboard report.
			/// </summary>
			public RectangleGeneralGroup(IServiceProvider serviceProvider, ReportItem rectangle)
				: this(serviceProvider, rectangle, !Win.Internal.DesignerHelper.IsFplReport(rectangle) && !Win.Internal.DesignerHelper.IsDashboardReport(rectangle))
			{
			}

			public RectangleGeneralGroup(IServiceProvider serviceProvider, ReportItem rectangle, bool allowPageBreaks)
				: base(serviceProvider)
			{
				var reportItemNameEditor = new ReportItemNameEditor(ServiceProvider, rectangle);
				Controls.Add(reportItemNameEditor);

				// Without page breaks the group holds only the name editor.
				if (!allowPageBreaks)
				{
					return;
				}

				var pageBreaksLabel = new LabelEx(ServiceProvider)
				{
					Text = RectangleSmartPanel.RectangleSmartPanelPageBreaksLabel
				};

				var pageBreakBeforeCheckBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.InsertPageBreakBeforeRectangle, rectangle, "PageBreakAtStart") { Indentions = 1 };
				var pageBreakAfterCheckBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.InsertPageBreakAfterRectangle, rectangle, "PageBreakAtEnd") { Indentions = 1 };

				// This check uses the PageReport from the service provider, not the item passed
				// in; as yields null if the service returns something else.
				var pageReport = ServiceProvider.GetService(typeof(PageReport)) as PageReport;

				if (!Win.Internal.DesignerHelper.IsFplReport(pageReport))
				{
					var consumeWhiteSpaceCheckBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RectangleSmartPanel.ConsumeWhiteSpace, rectangle, "ConsumeWhiteSpace");
					Controls.Add(consumeWhiteSpaceCheckBox);
				}

				// Add order sets the display order: name, consume whitespace, page-breaks label,
				// then the before and after check boxes.
				Controls.Add(pageBreaksLabel);

				Controls.Add(pageBreakBeforeCheckBox);
				Controls.Add(pageBreakAfterCheckBox);
			}
		}

		private sealed partial class RectangleRoundingGroup : DesignerActionContainer
		{
			/// <summary>
			/// Passes false as the base's second flag, unlike ShapeStyleEditor's default of true.
			/// </summary>
			public RectangleRoundingGroup(IServiceProvider serviceProvider, ReportItemDesigner rectangleDesigner)
				: base(serviceProvider, false)
			{
				_rectangleDesigner = rectangleDesigner;
				InitializeComponent();
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					var editor = new RectangleRoundingsEditor(ServiceProvider, _rectangleDesigner) { AutoSize = true, Dock = DockStyle.Top };

					Controls.Add(editor);
				}
			}
		}

		internal sealed partial class ShapeStyleEditor : DesignerActionContainer
		{
			/// <summary>
			/// Raised after each value change of the inner style editor, whether or not
			/// initialization has finished.
			/// </summary>
			public event EventHandler ShapeStyleChanged;

			public ShapeStyleEditor(IServiceProvider serviceProvider, ReportItemDesigner reportItemDesigner)
				: this(serviceProvider, reportItemDesigner, true)
			{
			}

			/// <summary>
			/// inLayout is forwarded unchanged to the base container.
			/// </summary>
			public ShapeStyleEditor(IServiceProvider serviceProvider, ReportItemDesigner reportItemDesigner, bool inLayout)
				: base(serviceProvider, inLayout)
			{
				_reportItemDesigner = reportItemDesigner;
				InitializeComponent();
			}

			private void InitializeComponent()
			{
				_isInitialized = false;
				_label = new ControlGroupHeadingLabel(ServiceProvider);
				_shapeStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty, _reportItemDesigner, "ShapeStyle");
				_shapeStyle = ComponentProperty.Create(_reportItemDesigner.ReportItem, "ShapeStyle");
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();

					_label.Dock = DockStyle.Top;
					_label.Text = ShapeSmartPanel.ShapeStyle;
					_shapeStyleEditor.ValueChanged += OnShapeEditorChangedHandler;
					_shapeStyleEditor.Indentions = 1;
					// Note that the order of items in Controls collection affects the visual representation
					Controls.Add(_label);
					Controls.Add(_shapeStyleEditor);
					_isInitialized = true;
				}
				ShapeStyleChanged += OnShapeStyleChanged;
			}

			/// <summary>
			/// Component-change notification is sent only once initialization has completed;
			/// ShapeStyleChanged is raised either way, which also triggers OnShapeStyleChanged.
			/// </summary>
			private void OnShapeEditorChangedHandler(object sender, EventArgs e)
			{
				if (_isInitialized)
				{
					RaiseComponentChanged();
				}
				ShapeStyleChanged?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// Copies the editor's current value into the item's ShapeStyle property.
			/// </summary>
			private void OnShapeStyleChanged(object sender, EventArgs e)
			{
				_shapeStyle.SetValue(_shapeStyleEditor.Value);
			}

			/// <summary>
			/// Notifies the designer's change service that the item changed, without naming a
			/// member or old and new values; it does nothing if the designer, item or site is null.
			/// </summary>
			private void RaiseComponentChanged()
			{
				if (_reportItemDesigner != null)
					if (_reportItemDesigner.ReportItem != null)
						if (_reportItemDesigner.ReportItem.Site != null)
						{
							var cc = _reportItemDesigner.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
							// Skipped when the site offers no IComponentChangeService.
							cc?.OnComponentChanged(_reportItemDesigner.ReportItem, null, null, null);
						}
			}
		}
	}
}
