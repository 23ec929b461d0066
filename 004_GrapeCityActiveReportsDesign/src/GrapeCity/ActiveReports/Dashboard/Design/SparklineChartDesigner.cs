/*
 * Provides the design-time designer for a sparkline report item: it stores the chart's settings as
 * custom properties on the item, paints the item by running the normal renderer against itself
 * with random values, and validates the settings. Initialize must run first, because it creates
 * the custom data, ensures that the first data row grouping exists and builds the UI helper that
 * the other members use. That helper shows one data adorner above the item for the series value
 * and one below it for grouping expressions. Dropping a data field on either adorner writes an
 * expression into the item, and clicks on it choose the selection that the delete command and the
 * painting code read. Action-list commands change the sparkline type and open smart-panel pages
 * through SmartPanelTarget, which CreateWizard reads.
 */
namespace GrapeCity.ActiveReports.Dashboard.Design
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Linq;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Design;
	using GrapeCity.ActiveReports.Design.Adapters;
	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Resources;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Design.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Drawing.Gdi;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
	using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
	using GrapeCity.ActiveReports.Rendering.RDL;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.Enterprise.Data.Expressions;
	using Microsoft.Win32;
	using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	using Range = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Range;

	// This comment is here to prevent deleting of the empty line above after formatting. Do not remove.
	[Guid("CB98665A-1FA1-41f6-B4BC-6805826C4292")]
	[LocalizedDisplayNameAttribute2("Sparkline")]
	internal sealed partial class SparklineChartDesigner : ReportItemDesignerBase, ISparklineChart, IReportItem, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, IValidateable
	{
		/// <summary>
		/// Keeps the random value arrays the designer uses as its series when it draws itself. Each
		/// array is generated once on first request and then reused, so the preview keeps the same
		/// shape between repaints.
		/// </summary>
		private static class StubValues
		{
			/// <summary>
			/// Length of each generated array; the stacked-bar array is shorter and uses a fixed 8
			/// instead.
			/// </summary>
			private const int N = 10;
			private const double maxValue = 100;
			private const double minValue = -100;

			private static readonly Random _rand;
			private static double[] _values;
			private static double[] _positiveValues;
			private static double[] _stackedBarValues;
			private static double[] _whiskersValues;

			static StubValues()
			{
				_rand = new Random();
			}

			public static double[] GetValues()
			{
				if (_values == null)
				{
					_values = new double[N];
					for (int i = 0; i < _values.Length; i++)
					{
						// NextDouble lies in [0, 1), so 0 * 200 - 100 gives -100 and 0.999 * 200 -
						// 100 gives about 99.8; the series therefore mixes negative and positive
						// values.
						_values[i] = (_rand.NextDouble() * 200) + minValue;
					}
				}

				return _values;
			}

			public static double[] GetPositiveValues()
			{
				if (_positiveValues == null)
				{
					_positiveValues = new double[N];
					for (int i = 0; i < _positiveValues.Length; i++)
					{
						// Values fall in [0, 100), which suits the chart types that take only
						// non-negative data.
						_positiveValues[i] = _rand.NextDouble() * maxValue;
					}
				}

				return _positiveValues;
			}

			public static double[] GetStackedBarValues()
			{
				if (_stackedBarValues == null)
				{
					_stackedBarValues = new double[8];
					// Copies the first 8 positive values, so the stacked-bar series matches the
					// start of the positive series; calling GetPositiveValues here also creates
					// that array if it does not exist yet.
					Array.Copy(GetPositiveValues(), _stackedBarValues, 8);
				}

				return _stackedBarValues;
			}

			public static double[] GetWiskersValues()
			{
				if (_whiskersValues == null)
				{
					_whiskersValues = new double[N];
					for (int i = 0; i < _whiskersValues.Length; i++)
					{
						// Turns one uniform draw into three outcomes: 0.4 or below gives -1, 0.6
						// or above gives 1, and anything between gives 0. That is about 40%
						// losses, 40% wins and 20% ties.
						var dNextVal = _rand.NextDouble();
						if (dNextVal <= 0.4)
						{
							_whiskersValues[i] = -1;
						}
						else if (dNextVal >= 0.6)
						{
							_whiskersValues[i] = 1;
						}
						else
						{
							_whiskersValues[i] = 0;
						}
					}
				}

				return _whiskersValues;
			}
		}

		/// <summary>
		/// Supplies the designer's action-list items and the command handlers behind them; the
		/// handlers bind to commands through UICommand attributes, and each one is paired with a
		/// status method where one is named.
		/// </summary>
		private sealed class SparklineChartActionList : DesignerActionList
		{
			private readonly SparklineChartDesigner _designer;

			public SparklineChartActionList(SparklineChartDesigner designer) : base(designer.Component)
			{
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				// Starts with the general items the designer shares with other report items, then
				// adds the items inferred from this class's command attributes.
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}

				InferCommandItems(this, items);

				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, nameof(UpdateFormattingCommandStatus))]
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, nameof(UpdateFormattingCommandStatus))]
			private CommandStatus OnCutOrPaste(ICollection paramsIn, out ICollection paramsOut)
			{
				// Reports success without changing anything. Whether the command is visible or
				// enabled comes from UpdateFormattingCommandStatus.
				paramsOut = null;
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, nameof(UpdateFormattingCommandStatus))]
			private CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Deletion here works on adorner items only, so when the data adorners are hidden
				// the command reports UnsupportedCommand.
				if (!_designer._chartUI.AreAdornersVisible)
				{
					return CommandStatus.UnsupportedCommand;
				}

				SparklineUI.SelectedObject so = _designer._chartUI.SelectedItem as SparklineUI.SelectedObject;
				if (so != null)
				{
					// Wraps the change in one ComponentUpdate so the removal is applied as a
					// single update of the component.
					using (ComponentUpdate trans = new ComponentUpdate(Component))
					{
						if (so.SelectedType == SparklineUI.SelectedObjectType.SeriesValue)
						{
							// Setting null makes the SeriesValue setter remove the stored value
							// property rather than store an empty one.
							_designer.SeriesValue = null;
						}
						else
						{
							// SelectedIndex comes from the grouping adorner's hit test and indexes
							// the grouping's expression list; RemoveGroupingExpressionAt throws
							// when the index is out of range.
							_designer.RemoveGroupingExpressionAt(so.SelectedIndex);
						}
					}
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateFormattingCommandStatus(int cookie)
			{
				// Only a SelectedObject counts here: when the whole component is selected,
				// SelectedItem holds the component, and the command is then hidden and disabled.
				bool isSelected = _designer._chartUI.SelectedItem is SparklineUI.SelectedObject;
				var visible = _designer._chartUI.AreAdornersVisible & isSelected;
				var enabled = _designer._chartUI.AreAdornersVisible & isSelected;
				return new CommandState(visible, enabled, false);
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 356, null, "Edit Group...", true, false, "")]
			private CommandStatus OnEditRange(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				DesignerActionUIService derUdInterface = null;
				// The action UI service is reached through the component's site; without a site or
				// service, the command does nothing and still reports success.
				if (Component != null)
				{
					if (Component.Site != null)
					{
						derUdInterface = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					}
				}

				if (derUdInterface != null)
				{
					try
					{
						// The target page is set only while ShowUI runs, and the finally block
						// resets it to HomePage even if ShowUI throws. Later opens of the panel
						// therefore start at the home page.
						_designer.SmartPanelTarget = SmartPanelPage.EditGroup;
						derUdInterface.ShowUI(Component);
					}
					finally
					{
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61463, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnEditFilters(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				DesignerActionUIService derUdInterface = null;
				if (Component != null)
				{
					if (Component.Site != null)
					{
						derUdInterface = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					}
				}

				if (derUdInterface != null)
				{
					try
					{
						// Same pattern as OnEditRange, but it sets the Filters page for the length
						// of the ShowUI call.
						_designer.SmartPanelTarget = SmartPanelPage.Filters;
						derUdInterface.ShowUI(Component);
					}
					finally
					{
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61478, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnEditInteractiveFilters(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				DesignerActionUIService derUdInterface = null;
				if (Component != null)
				{
					if (Component.Site != null)
					{
						derUdInterface = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					}
				}

				if (derUdInterface != null)
				{
					try
					{
						// Same pattern, with the interactive-filters page as the temporary target.
						_designer.SmartPanelTarget = SmartPanelPage.InteractiveFilters;
						derUdInterface.ShowUI(Component);
					}
					finally
					{
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			private CommandStatus OnCommandSparklineType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 357, null, "Line", true, false, nameof(UpdateLineType))]
			private CommandStatus OnCommandLineType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Writes the type only when it differs from the current one, so choosing the
				// active type again changes nothing.
				if (_designer.GetSparklineType() != SparklineType.Line)
				{
					_designer.SetSparklineType(SparklineType.Line);
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 358, null, "Area", true, false, nameof(UpdateAreaType))]
			private CommandStatus OnCommandAreaType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (_designer.GetSparklineType() != SparklineType.Area)
				{
					_designer.SetSparklineType(SparklineType.Area);
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 359, null, "Stacked Bar", true, false, nameof(UpdateStackedBarType))]
			private CommandStatus OnCommandStackedBarType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (_designer.GetSparklineType() != SparklineType.StackedBar)
				{
					_designer.SetSparklineType(SparklineType.StackedBar);
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 360, null, "Columns", true, false, nameof(UpdateColumnsType))]
			private CommandStatus OnCommandColumnsType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (_designer.GetSparklineType() != SparklineType.Column)
				{
					_designer.SetSparklineType(SparklineType.Column);
				}

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 361, null, "Whiskers", true, false, nameof(UpdateWhiskersType))]
			private CommandStatus OnCommandWhiskersType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (_designer.GetSparklineType() != SparklineType.Whiskers)
				{
					_designer.SetSparklineType(SparklineType.Whiskers);
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateLineType(int cookie)
			{
				// Builds the command state from whether Line is the current type; the other
				// Update*Type methods do the same for their own types.
				return new CommandState(_designer.GetSparklineType() == SparklineType.Line);
			}

			private CommandState UpdateAreaType(int cookie)
			{
				return new CommandState(_designer.GetSparklineType() == SparklineType.Area);
			}

			private CommandState UpdateStackedBarType(int cookie)
			{
				return new CommandState(_designer.GetSparklineType() == SparklineType.StackedBar);
			}

			private CommandState UpdateColumnsType(int cookie)
			{
				return new CommandState(_designer.GetSparklineType() == SparklineType.Column);
			}

			private CommandState UpdateWhiskersType(int cookie)
			{
				return new CommandState(_designer.GetSparklineType() == SparklineType.Whiskers);
			}
		}

		/// <summary>
		/// Holds the sparkline's adorner UI: the selection state, the behavior that handles mouse
		/// and drag-drop, the lazily created body glyph, and the two data adorner glyphs.
		/// </summary>
		private sealed class SparklineUI : ReportItemBaseUI
		{
			private readonly Behavior _behavior;
			private ChartControlGlyph _controlGlyph;

			public enum SelectedObjectType
			{
				SeriesValue,
				GroupingExpression,
			}

			public SparklineUI(SparklineChartDesigner designer) : base(designer)
			{
				_behavior = new SparklineChartBehavior(this);

				// The series-value and grouping glyphs are added to the adorner here, so drops and
				// clicks on the adorner reach one of these two.
				Adorner.Glyphs.Add(new SeriesValueGlyph(this));
				Adorner.Glyphs.Add(new GroupingsGlyph(this));
			}

			private SparklineChartDesigner Designer
			{
				get { return (SparklineChartDesigner)base.Designer; }
			}

			private Behavior Behavior
			{
				get { return _behavior; }
			}

			public override Glyph ControlGlyph
			{
				get
				{
					// On first access the glyph is created and added to the default adorner; every
					// read returns the glyph.
					if (_controlGlyph == null)
					{
						// The glyph is created on first access and added to the default adorner,
						// so every later read returns that same glyph.
						_controlGlyph = new ChartControlGlyph(this);
						Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}

					return _controlGlyph;
				}
			}

			protected override void OnRemoveDataAdorner()
			{
				// Clears the selection when the data adorner goes away, so no stale SelectedObject
				// stays in place for the delete command or for painting.
				SelectedItem = null;
			}

			/// <summary>
			/// Routes mouse and drag-drop input on the sparkline's glyphs: clicks choose the
			/// selection and show or hide the data adorners, and dropped report data is passed to
			/// the adorner glyph under the pointer.
			/// </summary>
			private sealed class SparklineChartBehavior : NonSurfaceDragDropBehavior
			{
				private readonly SparklineUI chartUI;

				public SparklineChartBehavior(SparklineUI chartUI)
				{
					if (chartUI == null)
						throw new ArgumentNullException("chartUI");
					this.chartUI = chartUI;
				}

				/// <summary>
				/// These are the cursors a glyph returns over a move or resize area; the test
				/// decides whether a click starts a move or opens the data adorners.
				/// </summary>
				private static bool IsMoveable(Cursor cursor)
				{
					return cursor == Cursors.SizeAll || cursor == Cursors.SizeNS ||
							cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW ||
							cursor == Cursors.SizeNWSE;
				}

				public override bool CanMoveGlyph(Glyph glyph)
				{
					if (base.CanMoveGlyph(glyph))
					{
						// The item body can be moved only while this UI's data adorner is not
						// among the behavior service's adorners, so no move happens while the
						// adorners are shown.
						if (glyph == chartUI.ControlGlyph)
							return !chartUI.Designer.BehaviorService.Adorners.Contains(chartUI.Adorner);
					}
					return false;
				}

				public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
				{
					if (!(glyph.ComponentDesigner is SparklineChartDesigner))
					{
						return base.OnMouseDown(glyph, button, mouseLoc);
					}

					// Lets the clicked glyph update the selection before the adorner state
					// changes, so the repaint shows the new selection.
					var selector = glyph as IObjectSelector;
					if (selector != null)
					{
						selector.SelectObjectAtPoint(mouseLoc);
					}

					// A first click only focuses the item. Once it is focused, a click on a move
					// or resize area hides the adorners, and any other click shows them.
					if (!glyph.ComponentDesigner.Focused)
					{
						glyph.ComponentDesigner.Focus();
					}
					else if (IsMoveable(glyph.GetHitTest(mouseLoc)))
					{
						if (chartUI.AreAdornersVisible)
						{
							chartUI.RemoveDataAdorner();
						}
					}
					else if (!chartUI.AreAdornersVisible)
					{
						chartUI.AddDataAdorner();
					}

					return base.OnMouseDown(glyph, button, mouseLoc);
				}

				public override void OnDragOver(Glyph glyph, DragEventArgs e)
				{
					if (e == null)
						return;

					// Drags are refused while move tracking is off, over the body glyph, or when
					// the event carries no data.
					if (!TrackingInfo.TrackMove || glyph is ChartControlGlyph || e.Data == null)
					{
						e.Effect = DragDropEffects.None;
						return;
					}

					var dragInfo = new DragDropInfo(this, glyph, e);
					// Only report-data objects are accepted; the drag info is kept in DragDrop so
					// that the drop handler and the effect shown during the drag use the same
					// information.
					if (dragInfo.DataObjectNavigator == null ||
						dragInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					DragDrop = dragInfo;
					e.Effect = DragDrop.Effects;
				}

				public override void OnDragDrop(Glyph glyph, DragEventArgs e)
				{
					var dragInfo = DragDrop;
					// Anything other than an active move or copy drag is handed to the base
					// behavior unchanged.
					if (!dragInfo.Dragging || !TrackingInfo.TrackMove || e == null || (e.AllowedEffect & (DragDropEffects.Move | DragDropEffects.Copy)) == 0)
					{
						base.OnDragDrop(glyph, e);
						return;
					}

					if (glyph == null || glyph is ChartControlGlyph || e.Data == null)
					{
						base.OnDragDrop(glyph, e);
						return;
					}

					// Rebuilds the drag info from the drop event so the drop location is the one
					// where the mouse was released.
					DragDrop = new DragDropInfo(this, glyph, e);
					DropChartData();

					// Resets tracking and drag state after the drop, so the next drag starts clean
					// before the base handler runs.
					TrackingInfo = new MouseTrackingInfo();
					DragDrop = new DragDropInfo();
					base.OnDragDrop(glyph, e);
				}

				private void DropChartData()
				{
					if (DragDrop.DataObjectNavigator == null ||
						DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
						return;

					// When a whole dataset is dragged, it is accepted only if the resolver treats
					// it as a data field; other report data goes straight to the glyphs.
					if (DragDrop.DataObjectNavigator.GetObject() is IDataSet)
					{
						if (!DragDrop.DataFieldValueResolver.IsDataField())
							return;
					}

					foreach (AdornerGlyph glyph in chartUI.Adorner.Glyphs)
					{
						var bounds = glyph.Bounds;
						// Every adorner glyph whose bounds contain the drop point gets the field.
						// The adorners sit above and below the item, so one point normally hits at
						// most one of them.
						if (bounds.Contains(DragDrop.Location))
						{
							glyph.AddDataField(DragDrop.DataObjectNavigator);
						}
					}
				}
			}

			/// <summary>
			/// Draws the sparkline body and takes part in selection; choosing it selects the whole
			/// component rather than an adorner item.
			/// </summary>
			private sealed class ChartControlGlyph : ControlBodyGlyph, IObjectSelector
			{
				private readonly SparklineUI _chartUI;

				public ChartControlGlyph(SparklineUI chartUI) : base(chartUI.Designer.BehaviorService, chartUI.Designer)
				{
					_chartUI = chartUI;
				}

				public override Behavior Behavior
				{
					get { return _chartUI == null ? null : _chartUI.Behavior; }
				}

				public override Guid UIContext
				{
					get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab"); }
				}

				public override void Paint(PaintEventArgs pe)
				{
					// Skips drawing the chart during a paint pass that only redraws selection.
					if (!PaintSelectionOnly(pe))
					{
						_chartUI.Designer.OnItemPaint(pe);
					}

					// The base glyph paint runs only while the data adorners are hidden.
					if (!_chartUI.AreAdornersVisible)
					{
						base.Paint(pe);
					}
				}

				public void SelectObjectAtPoint(Point point)
				{
					_chartUI.SelectedItem = _chartUI.Designer.Component;
				}
			}

			/// <summary>
			/// Describes an adorner item chosen by a click: its kind, plus its position in the
			/// grouping expressions; the series value uses -1 because there is only one.
			/// </summary>
			internal sealed class SelectedObject
			{
				public readonly SelectedObjectType SelectedType;
				public readonly int SelectedIndex;

				public SelectedObject(SelectedObjectType type, int selectedIndex)
				{
					SelectedType = type;
					SelectedIndex = selectedIndex;
				}
			}

			private object selectedItem;
			public object SelectedItem
			{
				get { return selectedItem; }
				private set
				{
					// Setting the same reference again does nothing, which avoids needless
					// repaints; a real change invalidates the chart so the adorners redraw with
					// the new highlight.
					if (selectedItem == value)
						return;

					selectedItem = value;
					InvalidateChart();
				}
			}

			/// <summary>
			/// Base for the two data adorner glyphs: they report the designer and component as
			/// their owners, and each one accepts dropped fields and does its own hit-test
			/// selection.
			/// </summary>
			private abstract class AdornerGlyph : Glyph, IObjectSelector
			{
				private readonly SparklineUI _chartUI;

				protected AdornerGlyph(SparklineUI chartUI) : base(chartUI.Behavior)
				{
					_chartUI = chartUI;
				}

				protected SparklineUI ChartUI
				{
					get { return _chartUI; }
				}

				public override Guid UIContext
				{
					get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab"); }
				}

				public override Control ComponentDesigner
				{
					get { return _chartUI.Designer; }
				}

				public override IComponent Component
				{
					get { return _chartUI.Designer.Component; }
				}

				public override Cursor GetHitTest(Point point)
				{
					// Outside its bounds the glyph returns no cursor, so the behavior service does
					// not treat the point as a hit on this glyph.
					if (!Bounds.Contains(point))
					{
						return null;
					}

					return Behavior.Cursor;
				}

				public abstract void AddDataField(IDataFieldValueResolver resolver);
				public abstract void SelectObjectAtPoint(Point point);
			}

			/// <summary>
			/// Draws the series-value adorner above the item: a button for the current value
			/// expression followed by a prompt text, and it accepts a dropped field as the new
			/// value.
			/// </summary>
			private sealed class SeriesValueGlyph : AdornerGlyph
			{
				/// <summary>
				/// Area of the value button from the last paint, used for click hit-testing; it is
				/// Rectangle.Empty when no value was drawn.
				/// </summary>
				private Rectangle itemRect;

				public SeriesValueGlyph(SparklineUI chartUI) : base(chartUI)
				{
				}

				public override void Paint(PaintEventArgs pe)
				{
					var rect = Bounds;
					pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, rect);
					// Shrinks the rectangle by 2 pixels on each side so the fill stays inside the
					// border just drawn.
					rect.Inflate(-2, -2);
					pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, rect);

					// Cleared on every paint, so a value that has been removed no longer answers
					// clicks.
					itemRect = Rectangle.Empty;

					bool isSelected;
					var label = ChartUI.Designer.GetSeriesValueLabel(out isSelected);
					var restRect = rect;

					if (!string.IsNullOrEmpty(label))
					{
						// Only the first width is used, because there is a single label; the
						// remaining space goes to the prompt text.
						var itemSizes = ChartUI.GetItemWidths(rect.Width, label);
						var left = rect.Left + 2;
						var top = rect.Top + 2;
						var width = itemSizes[0];
						var height = rect.Height - 4;
						// Stores the button rectangle in the field for hit-testing. The local copy
						// is a struct, so shrinking it for the text below leaves the stored area
						// unchanged.
						var itemRect = this.itemRect = new Rectangle(left, top, width, height);
						ControlPaint.DrawButton(pe.Graphics, itemRect, ButtonState.Flat);
						if (isSelected)
							pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);

						itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
						pe.Graphics.DrawString(label, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRect, ChartUI.HorizontalTextFormat);

						// Moves the prompt area past the button plus a 1-pixel gap. For example,
						// with rect.Left = 10 and a button 60 wide, left = 12 + 60 + 1 = 73 and
						// the prompt width is rect.Width - 63.
						left += itemSizes[0] + 1;
						restRect.X = left;
						restRect.Width = rect.Width - (restRect.Left - rect.Left);
					}

					restRect.Width -= 2;
					restRect.Y += 2;
					restRect.Height -= 4;

					pe.Graphics.DrawString(DashboardResources.SeriesValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, restRect, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver resolver)
				{
					string dataSetName;
					// When grouping expressions already exist, both inherit flags are passed as
					// true to the resolver, which shapes the value expression it builds.
					var groupInherited = ChartUI.Designer.IsAnyGroupExpression();
					var seriesValueExpr = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, groupInherited, groupInherited, out dataSetName);
					// A null result from the resolver leaves the current value in place.
					if (seriesValueExpr != null)
					{
						ChartUI.Designer.SetSeriesValue(seriesValueExpr, dataSetName);
					}
				}

				public override void SelectObjectAtPoint(Point point)
				{
					// A click on the value button selects the series value; any other point
					// selects the whole component.
					if (itemRect.Contains(point))
					{
						ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.SeriesValue, -1);
					}
					else
					{
						ChartUI.SelectedItem = ChartUI.Designer.Component;
					}
				}

				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;

						// Places the adorner directly above the item: it is as wide as the client
						// area, DataAdornerHeight tall, and shifted up by its own height. For a
						// client top of 100 and a height of 20, it spans from 80 to 100.
						var clientRect = PropertyNameBuilder.GetClientRectangle(ChartUI.Designer);
						var bounds = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartUI.DataAdornerHeight);
						bounds.Y -= bounds.Height;
						return bounds;
					}
				}
			}

			/// <summary>
			/// Draws the grouping adorner below the item: one button per group expression followed
			/// by a prompt text, and it adds a dropped field as a new group expression.
			/// </summary>
			private sealed class GroupingsGlyph : AdornerGlyph
			{
				/// <summary>
				/// Button widths from the last paint, reused by SelectObjectAtPoint to rebuild the
				/// same layout; it starts empty, so clicks before the first paint select the
				/// component.
				/// </summary>
				private int[] labelWidths;

				public GroupingsGlyph(SparklineUI chartUI) : base(chartUI)
				{
					labelWidths = new int[0];
				}

				public override void Paint(PaintEventArgs pe)
				{
					var rect = Bounds;
					pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, rect);
					rect.Inflate(-2, -2);
					pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, rect);

					// now paint the labels						
					int selectedIndex;
					// selectedIndex is -1 unless a grouping expression is selected, so no button
					// gets the highlight in that case.
					var groupingLabels = ChartUI.Designer.GetGroupingLabels(out selectedIndex);
					var restRect = rect;

					if (groupingLabels != null && groupingLabels.Length != 0)
					{
						labelWidths = ChartUI.GetItemWidths(rect.Width, groupingLabels);
						var left = rect.Left + 2;
						var top = rect.Top + 2;
						var height = rect.Height - 4;
						for (int i = 0; i < labelWidths.Length; i++)
						{
							var itemRect = new Rectangle(left, top, labelWidths[i], height);
							ControlPaint.DrawButton(pe.Graphics, itemRect, ButtonState.Flat);
							if (selectedIndex == i)
								pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);

							itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
							pe.Graphics.DrawString(groupingLabels[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRect, ChartUI.HorizontalTextFormat);

							// Each button is followed by a 1-pixel gap; SelectObjectAtPoint steps
							// through the buttons in the same way.
							left += labelWidths[i] + 1;
						}

						restRect.X = left;
						restRect.Width = rect.Width - (restRect.Left - rect.Left);
					}

					// paint the rest
					restRect.Height -= 2;
					restRect.X += 2;
					restRect.Width -= 4;
					pe.Graphics.DrawString(DashboardResources.GroupingGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, restRect, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver resolver)
				{
					string dataSetName;
					// Grouping fields are resolved with both inherit flags set to false, unlike
					// the series value.
					var item = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, false, false, out dataSetName);
					ChartUI.Designer.AddGroupingExpression(item, dataSetName);
				}

				public override void SelectObjectAtPoint(Point point)
				{
					// Rebuilds Paint's layout: the same 2-pixel inset, a left start 2 pixels
					// further in, and a height 4 pixels smaller. Hits therefore match the buttons
					// that were drawn, as long as labelWidths is current.
					var clientRect = Bounds;
					clientRect.Inflate(-2, -2);
					int selectedIndex = -1;
					var left = clientRect.Left + 2;
					var top = clientRect.Top + 2;
					var height = clientRect.Height - 4;
					for (int i = 0; i < labelWidths.Length; i++)
					{
						var itemRect = new Rectangle(left, top, labelWidths[i], height);
						// The first button containing the point wins; if none contains it, the
						// whole component is selected.
						if (itemRect.Contains(point))
						{
							selectedIndex = i;
							break;
						}

						left += labelWidths[i] + 1;
					}

					if (selectedIndex >= 0)
					{
						ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.GroupingExpression, selectedIndex);
					}
					else
					{
						ChartUI.SelectedItem = ChartUI.Designer.Component;
					}
				}

				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;

						// Places the adorner directly under the item. For a client top of 100 and
						// a height of 50, it starts at 150 and is DataAdornerHeight tall.
						var clientRect = PropertyNameBuilder.GetClientRectangle(ChartUI.Designer);
						var bounds = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartUI.DataAdornerHeight);
						bounds.Y += clientRect.Height;
						return bounds;
					}
				}
			}
		}

		/// <summary>
		/// Smart-panel page the next wizard should open on; CreateWizard reads it.
		/// </summary>
		private enum SmartPanelPage
		{
			HomePage,
			EditGroup,
			Filters,
			InteractiveFilters
		}

		private InteractiveFiltersCollectionDesigner _interactiveFilters;
		/// <summary>
		/// Set only for the length of a ShowUI call by the action-list commands; at other times it
		/// holds HomePage.
		/// </summary>
		private SmartPanelPage SmartPanelTarget;
		private SparklineUI _chartUI;

		#region Properies

		// This comment is here to prevent deleting of the empty line above after formatting. Do not remove.
		internal const string SparklineTypePropertyName = "SparklineType";
		internal const string MarkerVisibilityPropertyName = "MarkerVisibility";
		internal const string MarkerColorPropertyName = "MarkerColor";
		internal const string ChartLineStylePropertyName = "LineStyle";
		internal const string ChartFillStylePropertyName = "FillStyle";
		internal const string RangePropertyName = "Range";
		internal const string RangeVisibilityPropertyName = "RangeVisibility";
		internal const string SeriesValuePropertyName = "SeriesValue";
		internal const string MaxColumnWidthPropertyName = "MaximumColumnWidth";

		protected internal override bool IsAllowedInsideReportPart { get; } = true;

		[Category("Data")]
		[ShadowProperty("DataSetParameters", "The collection of parameters to pass to the dataset.")]
		[Editor(typeof(DatasetParameterCollectionEditor), typeof(UITypeEditor))]
		[LocalizedDescription(nameof(DashboardResources.SparklineDataSetParametersPropertyDescription))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal DatasetParameterDesignerList Parameters { get; private set; }

		[Category("Data")]
		[ShadowProperty("Filters", "A collection of filters to apply to the data region.")]
		[Editor(typeof(FilterCollectionEditor<CustomReportItem>), typeof(UITypeEditor))]
		[LocalizedDescription(nameof(DashboardResources.SparklineFiltersPropertyDescription))]
		internal List<Filter> Filters
		{
			// ToList builds a new list on each read, so changes to the returned list do not reach
			// the item's filter collection.
			get { return ReportItem.CustomData.Filters.ToList(); }
		}

		public InteractiveFiltersCollectionDesigner InteractiveFilters
		{
			// Created on first read and then reused, so every read returns the same collection
			// designer.
			get { return _interactiveFilters ?? (_interactiveFilters = new InteractiveFiltersCollectionDesigner(ReportItem)); }
		}


		[Category("Data")]
		[ShadowProperty("DataSetName", "The dataset to use for this data region.")]
		[TypeConverter(typeof(DataSetNameConverter))]
		[LocalizedDescription(nameof(DashboardResources.SparklineDataSetPropertyDescription))]
		internal string DataSetName
		{
			get { return ReportItem.CustomData.DataSetName; }
			set { ReportItem.CustomData.DataSetName = value; }
		}

		[Category("Data")]
		[ShadowProperty("SeriesValue", "Gets or sets the expression to use for series values.")]
		[TypeConverter(typeof(VariantExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[LocalizedDescription(nameof(DashboardResources.SparklineSeriesValuePropertyDescription))]
		internal ExpressionInfo SeriesValue
		{
			get
			{
				// The value lives as the "sparkline:Value" custom property on the first data row
				// grouping; with no grouping or no such property, an empty expression is returned.
				if (ReportItem.CustomData.DataRowGroupings.Count > 0)
				{
					var prop = ReportItem.CustomData.DataRowGroupings[0].CustomProperties["sparkline:Value"];
					if (prop != null)
					{
						return prop.Value;
					}
				}

				return ExpressionInfo.FromString("");
			}

			set
			{
				// The property descriptor is looked up by name so the change service can report
				// which property changed.
				var desc = TypeDescriptor.GetProperties(ReportItem).Find(SeriesValuePropertyName, false);
				if (ComponentChangeService != null)
				{
					ComponentChangeService.OnComponentChanging(ReportItem, desc);
				}

				// Read before any change, so the change notification carries the true previous
				// value.
				object oldValue = SeriesValue;

				// Indexes the first grouping directly; Initialize guarantees it exists.
				var gr = ReportItem.CustomData.DataRowGroupings[0];
				var prop = gr.CustomProperties["sparkline:Value"];
				// Null or empty input removes the property, so an empty value is never stored.
				if (value == null || IsEmptyExpression(value))
				{
					if (prop != null)
					{
						ReportItem.CustomData.DataRowGroupings[0].CustomProperties.Remove(prop);
					}
				}
				else
				{
					if (prop == null)
					{
						// The property is created with the value and added once; later sets update
						// it in place.
						prop = new CustomPropertyDefinition("sparkline:Value", value);
						gr.CustomProperties.Add(prop);
					}

					prop.Value = value;
				}

				if (ComponentChangeService != null)
				{
					ComponentChangeService.OnComponentChanged(ReportItem, desc, oldValue, value);
				}
			}
		}

		#endregion

		static SparklineChartDesigner()
		{
			// Registers the default size for new items: 5cm by 0.75cm when the culture service
			// reports metric units, otherwise 2in by 0.25in. No size is registered if the service
			// is missing.
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
				cultureService.AddPreferableComponentSize(typeof(SparklineChartDesigner),
					cultureService.IsMetric ? new DesignSize("5cm", "0.75cm") : new DesignSize("2in", "0.25in"));
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(DashboardResources));
		}

		#region Initialization

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Creates the custom data if it is absent and makes sure at least one data row
			// grouping exists. SeriesValue, the grouping helpers and the adorners all index
			// DataRowGroupings[0].
			if (ReportItem.CustomData == null)
			{
				ReportItem.CustomData = new CustomData();
			}

			Parameters = new DatasetParameterDesignerList(ReportItem.CustomData.DataSetParameters, component);
			if (ReportItem.CustomData.DataRowGroupings.Count == 0)
			{
				ReportItem.CustomData.DataRowGroupings.Add(new DataGrouping());
			}

			SupportsComposition = true;
			// Adds the action list before the UI helper is created; _chartUI must be set before
			// any painting, selection or command code runs.
			ActionLists.Add(new SparklineChartActionList(this));
			_chartUI = new SparklineUI(this);
		}
		#endregion

		#region IDesigner
		public override CompositionCapabilities CanAccept(object data)
		{
			var resolver = data as IDataFieldValueResolver;
			if (resolver != null)
			{
				// Accepts anything the resolver treats as a data field; every other object is left
				// to the base designer.
				if (resolver.IsDataField())
				{
					return new CompositionCapabilities(true);
				}
			}

			return base.CanAccept(data);
		}
		#endregion

		#region Runtime events
		protected override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Repaints the adorners after any component change while they are visible, so their
			// labels follow edits made elsewhere.
			if (_chartUI.AreAdornersVisible)
			{
				_chartUI.InvalidateChart();
			}
		}
		#endregion

		// This comment is here to prevent deleting of the empty line above after formatting. Do not remove.

		#region Design Rendering

		protected internal override bool CanBeReportPart()
		{
			// The item can become a report part only when it sits directly in the report body and
			// the report itself can be a library.
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}

		#endregion

		public override ReportItem Add(Type designerType, DesignPoint location, DesignSize size)
		{
			// Returns null for every request, so no child item is created through this designer.
			return null;
		}

		#region Non public Methods

		protected override void AddCustomProperties()
		{
			// Each property added here maps a designer property name to a "sparkline:" custom
			// property on the item, with its category, description and default.
			DesignerCustomProperties.Add(
				Properties.CustomProperty.Create(SparklineTypePropertyName, "sparkline:Type", typeof(ExpressionInfo),
					Categories.Data,
					new DescriptionAttribute(DashboardResources.SparklineTypePropertyDescription),
					new DefaultValueAttribute("Line"),
					new GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute(typeof(SparklineType)),
					new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))
				));
			DesignerCustomProperties.Add(
				Properties.CustomProperty.Create(MarkerVisibilityPropertyName, "sparkline:Marker.Visibility", typeof(bool),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineMarkerVisibilityPropertyDescription),
					new DefaultValueAttribute("True")
				));
			DesignerCustomProperties.Add(
				Properties.CustomProperty.Create(MarkerColorPropertyName, "sparkline:Marker.Color", typeof(ExpressionInfo),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineMarkerColorPropertyDescription),
					new DefaultValueAttribute("Black"),
					new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(UITypeEditor)),
					new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))
				));
			// The line style and the fill style are both compound properties stored under the same
			// "sparkline:ChartStyle" prefix.
			DesignerCustomProperties.Add(
				Properties.CompoundProperty.Create(ChartLineStylePropertyName,
					new Properties.DesignLineStyle(ReportItem, "sparkline:ChartStyle", "Black, 1pt"),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineChartLineStylePropertyDescription)
				));
			DesignerCustomProperties.Add(
				Properties.CompoundProperty.Create(ChartFillStylePropertyName,
					new Properties.DesignFillStyle(ReportItem, "sparkline:ChartStyle", "None, Black"),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineChartFillStylePropertyDescription)
				));
			// The default is an empty expression, which the MaximumColumnWidth getter turns into
			// "0pt".
			DesignerCustomProperties.Add(
				Properties.CustomProperty.Create(MaxColumnWidthPropertyName, "sparkline:MaximumColumnWidth", typeof(ExpressionInfo),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineMaxColumnWidthPropertyDescription),
					new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
					new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
					new TypeConverterAttribute(typeof(PositiveNullableLengthExpressionInfoConverter))
				));
			DesignerCustomProperties.Add(
				Properties.CustomProperty.Create(RangeVisibilityPropertyName, "sparkline:RangeVisibility", typeof(bool),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineRangeVisibilityPropertyDescription),
					new DefaultValueAttribute("False")
				));
			DesignerCustomProperties.Add(
				Properties.CompoundProperty.Create(RangePropertyName, new SparklineRange(ReportItem, "sparkline:Range", "None, Gray"),
					Categories.Appearance,
					new DescriptionAttribute(DashboardResources.SparklineRangePropertyDescription)
				));
		}

		#region ISparklineChart Members

		/// <summary>
		/// Gives typed access to this designer's explicit ISparklineChart members, which the
		/// renderer reads when the designer draws itself.
		/// </summary>
		private ISparklineChart Chart
		{
			get { return this; }
		}

		SparklineType ISparklineChart.SparklineType
		{
			get
			{
				var skl = (ExpressionInfo)DesignerCustomProperties[SparklineTypePropertyName].GetValue(Component);
				// Only a constant expression is evaluated, with Line as the fallback; an
				// expression that must be computed at run time also draws as Line.
				if (skl.IsConstant)
				{
					return (SparklineType)EvaluateEnumExpression(skl, SparklineType.Line);
				}

				return SparklineType.Line;
			}
		}

		Series ISparklineChart.Series
		{
			get
			{
				// Picks a series by type: Column and Area use the non-negative values, StackedBar
				// uses its 8 values, Whiskers uses -1, 0 and 1, and Line or any other type uses
				// the signed values.
				switch (Chart.SparklineType)
				{
					case SparklineType.Column:
					case SparklineType.Area:
						return Series.Create(StubValues.GetPositiveValues());
					case SparklineType.StackedBar:
						return Series.Create(StubValues.GetStackedBarValues());
					case SparklineType.Whiskers:
						return Series.Create(StubValues.GetWiskersValues());
				}

				return Series.Create(StubValues.GetValues());
			}
		}

		bool ISparklineChart.MarkerVisibility
		{
			get { return (bool)DesignerCustomProperties[MarkerVisibilityPropertyName].GetValue(Component); }
		}

		Color ISparklineChart.MarkerColor
		{
			get
			{
				// Black is the fallback color when the evaluated string cannot be turned into a
				// color.
				Color result = Color.Black;
				var markerColor = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
				return DesignerUtilities.Evaluate<string>(Evaluator, markerColor).ToColor(result);
			}
		}

		LineStyle ISparklineChart.LineStyle
		{
			get
			{
				var desLine = (Properties.DesignLineStyle)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(desLine);
			}
		}

		FillStyle ISparklineChart.FillStyle
		{
			get
			{
				var desFill = (Properties.DesignFillStyle)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
				return EvaluateDesignFillStyle(desFill);
			}
		}

		Length ISparklineChart.MaximumColumnWidth
		{
			get
			{
				// Stays at "0pt" unless the expression is constant and evaluates to a valid
				// length.
				Length maximumColumnWidth = "0pt";
				var expr = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
				if (expr != null)
				{
					if (expr.IsConstant)
					{
						var lengthColumnWidth = (Length)EvaluateStringExpression(expr);
						if (lengthColumnWidth.IsValid)
						{
							maximumColumnWidth = lengthColumnWidth;
						}
					}
				}

				return maximumColumnWidth;
			}
		}

		Range ISparklineChart.Range
		{
			get
			{
				var desRange = (SparklineRange)DesignerCustomProperties[RangePropertyName].GetValue(Component);
				return EvaluateDesignRange(desRange);
			}
		}

		bool ISparklineChart.RangeVisibility
		{
			get { return (bool)DesignerCustomProperties[RangeVisibilityPropertyName].GetValue(Component); }
		}

		internal Range EvaluateDesignRange(SparklineRange designRange)
		{
			// Each bound starts from the minimum or maximum of the current series and is replaced
			// only by a constant expression. An empty range therefore covers the whole series, for
			// example from -100 up to 100 at most for Line.
			double lower = Chart.Series.Statistics.Min;
			if (designRange.LowerValue != null && designRange.LowerValue.IsConstant)
			{
				lower = EvaluateDoubleExpression(designRange.LowerValue);
			}

			double upper = Chart.Series.Statistics.Max;
			if (designRange.UpperValue != null && designRange.UpperValue.IsConstant)
			{
				upper = EvaluateDoubleExpression(designRange.UpperValue);
			}

			return new Range(lower, upper, EvaluateDesignFillStyle(designRange.Backdrop));
		}

		private SparklineType GetSparklineType()
		{
			return Chart.SparklineType;
		}

		private void SetSparklineType(SparklineType sparklineType)
		{
			// If the property is not registered, the call does nothing.
			var prop = DesignerCustomProperties[SparklineTypePropertyName];
			if (prop == null)
				return;

			prop.SetValue(Component, sparklineType);
		}

		private string GetSeriesValueLabel(out bool isSelected)
		{
			isSelected = false;
			// Reports whether the series value is the selected adorner item, so the glyph can draw
			// its highlight.
			var selObj = _chartUI.SelectedItem as SparklineUI.SelectedObject;
			if (selObj != null)
			{
				isSelected = selObj.SelectedType == SparklineUI.SelectedObjectType.SeriesValue;
			}

			var seriesValue = SeriesValue;
			// Returns null for an empty value, so the glyph draws only the prompt text.
			if (IsEmptyExpression(seriesValue))
				return null;
			return seriesValue.ToString();
		}

		private string[] GetGroupingLabels(out int selectedIndex)
		{
			selectedIndex = -1;
			var selObj = _chartUI.SelectedItem as SparklineUI.SelectedObject;
			if (selObj != null)
			{
				if (selObj.SelectedType == SparklineUI.SelectedObjectType.GroupingExpression)
				{
					// A selected series value leaves selectedIndex at -1, so no grouping button is
					// highlighted.
					selectedIndex = selObj.SelectedIndex;
				}
			}

			var exprs = ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions;
			// The result has one entry per group expression; a null expression leaves a null entry
			// in its slot.
			var result = new string[exprs.Count];
			for (int i = 0; i < result.Length; i++)
			{
				var item = exprs[i];
				if (item != null)
				{
					result[i] = item.ToString();
				}
			}

			return result;
		}

		private void SetSeriesValue(ExpressionInfo seriesValueExpr, string dataSetName)
		{
			// The dataset of the dropped field is adopted only when the item has no dataset yet;
			// an existing one is never replaced.
			if (string.IsNullOrEmpty(DataSetName))
			{
				if (!string.IsNullOrEmpty(dataSetName))
				{
					DataSetName = dataSetName;
				}
			}

			SeriesValue = seriesValueExpr;
		}

		private bool IsAnyGroupExpression()
		{
			return ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions.Count > 0;
		}

		private void AddGroupingExpression(ExpressionInfo valueExpr, string dataSetName)
		{
			if (string.IsNullOrEmpty(DataSetName) && !string.IsNullOrEmpty(dataSetName))
			{
				DataSetName = dataSetName;
			}

			var grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
			// When the grouping has at most one expression and no name, it gets a generated name
			// before the new expression is added.
			if (grouping.GroupExpressions.Count <= 1)
			{
				if (string.IsNullOrEmpty(grouping.Name))
					grouping.Name = LayoutHelpers.GetReportItemGroupingName(ReportItem);
			}

			grouping.GroupExpressions.Add(valueExpr);
			if (ComponentChangeService != null)
			{
				// The change is reported with no member or values, as a general change of the
				// item; this repaints the adorners through OnComponentChanged.
				ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
			}
		}

		private void RemoveGroupingExpressionAt(int index)
		{
			var gr = ReportItem.CustomData.DataRowGroupings[0].Grouping;
			// Rejects an index outside the expression list instead of relying on RemoveAt to fail.
			if (index < 0 || index >= gr.GroupExpressions.Count)
				throw new ArgumentOutOfRangeException("index");

			gr.GroupExpressions.RemoveAt(index);

			// When the last expression is removed, the grouping's name is cleared as well.
			if (gr.GroupExpressions.Count <= 0 && !string.IsNullOrEmpty(gr.Name))
			{
				gr.Name = null;
			}

			if (ComponentChangeService != null)
			{
				ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
			}
		}
		#endregion

		public ValidationEntry[] Validate(ValidationContext context)
		{
			List<ValidationEntry> list = new List<ValidationEntry>();

			// data source
			if (string.IsNullOrEmpty(this.DataSetName))
			{
				// A missing dataset is reported only when the component is a ReportItem, since its
				// name is needed for the message.
				var reportItem = this.Component as ReportItem;
				if (reportItem != null)
				{
					string txt = string.Format (DashboardResources.SparkLineMustSpecifyDataSet, reportItem.Name);
					list.Add (new ValidationEntry (GrapeCity.ActiveReports.PageReportModel.Severity.Error, txt, new InvalidOperationException (txt), this));
				}
			}
			else
			{
				// A dataset name is checked against the known names only when the context supplies
				// them as a StringCollection; otherwise any name passes.
				if (context.ContextualInformation.Contains("DataSetNames"))
				{
					StringCollection sc = context.ContextualInformation["DataSetNames"] as StringCollection;
					if (sc != null && !sc.Contains(this.DataSetName))
					{
						string txt = string.Format (DashboardResources.SparkLineInvalidDataSet, this.DataSetName);
						list.Add (new ValidationEntry (GrapeCity.ActiveReports.PageReportModel.Severity.Error, txt, new InvalidOperationException (txt), this));
					}
				}
			}

			// chart fill style
			var cfs = (Properties.DesignFillStyle)DesignerCustomProperties[ChartFillStylePropertyName].GetValue (this.Component);
			// Each expression-based setting is checked in turn, and each check adds its own
			// entries to the same list.
			PropertyNameBuilder.CheckIfExpressionIsBad (cfs.FillColor, list, context, "FillStyle.FillColor", this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (cfs.GradientEndColor, list, context, "FillStyle.GradientEndColor", this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (cfs.GradientStyle, list, context, "FillStyle.GradientStyle", this.ReportItem);

			// chart line style
			var lst = (Properties.DesignLineStyle)DesignerCustomProperties[ChartLineStylePropertyName].GetValue (this.Component);
			PropertyNameBuilder.CheckIfExpressionIsBad (lst.LineColor, list, context, "LineStyle.LineColor", this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (lst.LineWidth, list, context, "LineStyle.LineWidth", this.ReportItem);

			// marker color
			var mk = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue (this.Component);
			PropertyNameBuilder.CheckIfExpressionIsBad (mk, list, context, MarkerColorPropertyName, this.ReportItem);

			// max column width
			var mc = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue (this.Component);
			PropertyNameBuilder.CheckIfExpressionIsBad (mc, list, context, MaxColumnWidthPropertyName, this.ReportItem);

			// range
			var rng = (SparklineRange)DesignerCustomProperties[RangePropertyName].GetValue (this.Component);
			PropertyNameBuilder.CheckIfExpressionIsBad (rng.Backdrop.GradientStyle, list, context, "Range.GradientStyle", this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (rng.Backdrop.FillColor, list, context, "Range.FillColor", this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (rng.UpperValue, list, context, SparklineRange.MaxValuePropertyName, this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (rng.LowerValue, list, context, SparklineRange.MinValuePropertyName, this.ReportItem);
			PropertyNameBuilder.CheckIfExpressionIsBad (this.SeriesValue, list, context, SeriesValuePropertyName, this.ReportItem);

			return list.ToArray ();
		}

		GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider.CreateWizard()
		{
			// The default branch also covers HomePage, which is the value whenever no edit command
			// is running.
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.EditGroup:
					return SparklineWizards.CreateGroupEditPageWizard(this);
				case SmartPanelPage.Filters:
					return SparklineWizards.CreateFiltersPageWizard(this);
				case SmartPanelPage.InteractiveFilters:
					return SparklineWizards.CreateInteractiveFiltersPageWizard(this);
				default:
					return SparklineWizards.CreateHomePageWizard(this);
			}
		}

		string IReportItem.Name => base.Name;

		public override Glyph ControlGlyph
		{
			get { return _chartUI.ControlGlyph; }
		}

		protected override void DrawGlyph(Graphics graphics, Rectangle bounds)
		{
			var state = graphics.Save();
			try
			{
				RectangleF fBounds = bounds;
				// Scales the graphics and the bounds to twips, the unit the renderer works in.
				ScaleToTwipsGraphicsAndBound(graphics, ref fBounds);

				var matrix = graphics.Transform;
				// Converts the pixel offset of the transform into twips at the device DPI: 96 px
				// at 96 DPI gives 96 / 96 * 1440 = 1440. Translating by the difference in Append
				// order moves the offset to that value.
				float newX = matrix.OffsetX / graphics.DpiX * 1440;
				float newY = matrix.OffsetY / graphics.DpiY * 1440;
				matrix.Translate(newX - matrix.OffsetX, newY - matrix.OffsetY, MatrixOrder.Append);
				graphics.Transform = matrix;

				var cfgManager = GlobalServices.Instance.EnsureConfigurationManager();
				var recFactory = new GrapeCity.ActiveReports.Rendering.DocRenderersFactory(FontsFactory);
				// Builds a render context with the configured line breaking and font hinting, then
				// renders this designer through ISparklineChart into the scaled bounds.
				var context = new GraphicsRenderContext(NullTargetDevice.Instance,
					GraphicsCanvasFactory.Create(graphics, FontsFactory, new GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = cfgManager.GetLineBreaking(),
						FontHinting = cfgManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Off
					}),
					MetricsProvider, recFactory, null, null, true, true, true);
				var renderer = recFactory.GetRenderer<IGraphicsRenderer>(this);
				renderer.Render(context, new LayoutArea(this, fBounds));
			}
			finally
			{
				// Restores the saved graphics state in every case, so the caller's transform is
				// unchanged even if rendering throws.
				graphics.Restore(state);
			}
		}

		#endregion
	}
}
