/*
 * Provides the report designer for a sparkline item: it keeps the dataset name, the series value
 * expression, the grouping expressions and the styling as custom properties on the item's
 * CustomData, and draws a preview series from randomly generated sample arrays. Initialize makes
 * sure a CustomData object and at least one data row grouping exist, because every other member
 * indexes grouping zero. A nested UI class adds two adorner strips, one above the item for the
 * series value and one below it for grouping expressions. Dropping data fields on the strips,
 * selecting their labels and the Delete command all lead back to the designer's setter and
 * add/remove methods, which raise component change notifications. Action list commands switch the
 * chart type, or briefly set SmartPanelTarget so the wizard opens on a chosen page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using FillStyle = GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle;
using LineStyle = GrapeCity.ActiveReports.Rendering.Components.Dashboard.LineStyle;
using Range = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Range;
using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	[Guid("CB98665A-1FA1-41f6-B4BC-6805826C4292")]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources), "Resources.SparklineToolboxIcon.bmp")]
	[DesignerIdentity("Sparkline")]
	internal sealed partial class SparklineChartDesigner :
		ReportItemDesignerBase,
		ISparklineChart,
		IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IWizardProvider, IValidateable
	{
		/// <summary>
		/// Set to true by the parameterless constructor, so the sparkline may be placed inside a
		/// report part.
		/// </summary>
		protected internal override bool IsAllowedInsideReportPart { get; }
		private static partial class StubValues
		{
			static StubValues()
			{
				// One shared generator feeds every array below, so each array is random but is
				// fixed once it has been built.
				_rand = new Random();
			}

			public static double[] GetValues()
			{
				// The array is filled lazily on the first call and then cached, so every later
				// call in the process returns the same instance and the preview does not change
				// between repaints.
				if (_values == null)
				{
					_values = new double[N];
					for (int i = 0; i < _values.Length; i++)
					{
						// Each value falls in the range from minValue up to, but not including,
						// minValue + 200; a draw of 0.5 gives minValue + 100.
						_values[i] = _rand.NextDouble() * 200 + minValue;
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
						// Values fall in the range from 0 up to maxValue, so Column and Area
						// previews have no negative bars.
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
					// Takes the first eight positive values rather than drawing new ones. This
					// relies on GetPositiveValues holding at least eight entries, since Array.Copy
					// throws when the source is shorter than the requested length.
					System.Array.Copy(GetPositiveValues(), _stackedBarValues, 8);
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
						// Each draw maps to one of three states: 0.25 gives -1, 0.5 gives 0 and
						// 0.75 gives 1, so about 40% of the values are -1, 40% are 1 and 20% are
						// 0.
						double val = _rand.NextDouble();
						if (val <= 0.4)
							_whiskersValues[i] = -1;
						else if (val >= 0.6)
							_whiskersValues[i] = 1;
						else
							_whiskersValues[i] = 0;
					}
				}
				return _whiskersValues;
			}
		}

		private sealed partial class SparklineChartActionList : DesignerActionList
		{
			/// <summary>
			/// Keeps the designer so the command handlers can reach its chart UI, its selection and
			/// its property helpers.
			/// </summary>
			public SparklineChartActionList(SparklineChartDesigner designer) : base(designer.Component)
			{
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				// The general items shared by all report items come first; InferCommandItems then
				// appends more items to the same collection.
				foreach (DesignerActionItem generalItem in _designer.GetGeneralActionList(this))
					items.Add(generalItem);

				InferCommandItems(this, items);
				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateFormattingCommandStatus")]
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateFormattingCommandStatus")]
			private CommandStatus OnCutOrPaste(ICollection values, out ICollection results)
			{
				// Cut and paste are answered with NoError and no action, so the command counts as
				// handled while the selection is an adorner label.
				results = null;
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateFormattingCommandStatus")]
			private CommandStatus OnDelete(ICollection values, out ICollection results)
			{
				results = null;
				// Delete only applies to labels in the data adorners; while they are hidden the
				// command is reported as unsupported and the normal item delete can handle it.
				if (!_designer._chartUI.AreAdornersVisible)
					return CommandStatus.UnsupportedCommand;

				SparklineUI.SelectedObject selectedObj = _designer._chartUI.SelectedItem as SparklineUI.SelectedObject;
				// If the selection is the component itself rather than a label object, nothing is
				// removed and NoError is still returned.
				if (selectedObj != null)
				{
					if (selectedObj.SelectedType == SparklineUI.SelectedObjectType.SeriesValue)
					{
						// Clearing through the property setter removes the sparkline:Value custom
						// property and raises change notifications.
						_designer.SeriesValue = null;
					}
					else
					{
						// Any selection other than SeriesValue is treated as a grouping label; the
						// index comes from GroupingsGlyph hit testing and must still be in range,
						// otherwise RemoveGroupingExpressionAt throws.
						_designer.RemoveGroupingExpressionAt(selectedObj.SelectedIndex);
					}
				}
				return CommandStatus.NoError;
			}

			private CommandState UpdateFormattingCommandStatus(int id)
			{
				bool hasSelectedItem = _designer._chartUI.SelectedItem is SparklineUI.SelectedObject;
				// Cut, paste and delete are enabled and visible only while the adorners are shown
				// and a label, not the whole component, is selected.
				bool enabled = _designer._chartUI.AreAdornersVisible && hasSelectedItem;
				bool visible = _designer._chartUI.AreAdornersVisible && hasSelectedItem;
				return new CommandState(enabled, visible, false);
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x164, null, "Edit Group...", true, false, "")]
			private CommandStatus OnEditRange(ICollection values, out ICollection results)
			{
				results = null;
				DesignerActionUIService designerActionUI = null;
				// The action UI service is looked up through the component's site; without a site
				// or the service the command does nothing and still returns NoError.
				if (Component != null)
				{
					if (Component.Site != null)
					{
						designerActionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					}
				}
				if (designerActionUI != null)
				{
					try
					{
						// The target page must be set before ShowUI, because the wizard created by
						// IWizardProvider.CreateWizard reads SmartPanelTarget to choose the Edit
						// Group page.
						_designer.SmartPanelTarget = SmartPanelPage.EditGroup;
						designerActionUI.ShowUI(Component);
					}
					finally
					{
						// Reset in finally so that later openings of the smart panel, even after
						// an exception, start from the home page again.
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnEditFilters(ICollection values, out ICollection results)
			{
				results = null;
				DesignerActionUIService designerActionUI = null;
				if (Component != null)
				{
					if (Component.Site != null)
					{
						designerActionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					}
				}
				if (designerActionUI != null)
				{
					try
					{
						// Same pattern as OnEditRange, but the temporary target makes CreateWizard
						// build the filters page.
						_designer.SmartPanelTarget = SmartPanelPage.Filters;
						designerActionUI.ShowUI(Component);
					}
					finally
					{
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}

			private CommandStatus OnCommandSparklineType(ICollection values, out ICollection results)
			{
				// Returns NoError without changing anything.
				results = null;
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x165, null, "Line", true, false, "UpdateLineType")]
			private CommandStatus OnCommandLineType(ICollection values, out ICollection results)
			{
				results = null;
				// The type property is written only when the type differs, so choosing the current
				// type again does not set the property.
				if (_designer.GetSparklineType() != SparklineType.Line)
					_designer.SetSparklineType(SparklineType.Line);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x166, null, "Area", true, false, "UpdateAreaType")]
			private CommandStatus OnCommandAreaType(ICollection values, out ICollection results)
			{
				results = null;
				if (_designer.GetSparklineType() != SparklineType.Area)
					_designer.SetSparklineType(SparklineType.Area);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x167, null, "Stacked Bar", true, false, "UpdateStackedBarType")]
			private CommandStatus OnCommandStackedBarType(ICollection values, out ICollection results)
			{
				results = null;
				if (_designer.GetSparklineType() != SparklineType.StackedBar)
					_designer.SetSparklineType(SparklineType.StackedBar);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x168, null, "Columns", true, false, "UpdateColumnsType")]
			private CommandStatus OnCommandColumnsType(ICollection values, out ICollection results)
			{
				results = null;
				if (_designer.GetSparklineType() != SparklineType.Column)
					_designer.SetSparklineType(SparklineType.Column);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x169, null, "Whiskers", true, false, "UpdateWhiskersType")]
			private CommandStatus OnCommandWhiskersType(ICollection values, out ICollection results)
			{
				results = null;
				if (_designer.GetSparklineType() != SparklineType.Whiskers)
					_designer.SetSparklineType(SparklineType.Whiskers);
				return CommandStatus.NoError;
			}
			private CommandState UpdateLineType(int id)
			{
				// Enabled is true only for the command matching the current type, so exactly one
				// of the five type commands reports true at a time.
				bool enabled = _designer.GetSparklineType() == SparklineType.Line;
				return new CommandState(enabled);
			}

			private CommandState UpdateAreaType(int id)
			{
				bool enabled = _designer.GetSparklineType() == SparklineType.Area;
				return new CommandState(enabled);
			}

			private CommandState UpdateStackedBarType(int id)
			{
				bool enabled = _designer.GetSparklineType() == SparklineType.StackedBar;
				return new CommandState(enabled);
			}

			private CommandState UpdateColumnsType(int id)
			{
				bool enabled = _designer.GetSparklineType() == SparklineType.Column;
				return new CommandState(enabled);
			}

			private CommandState UpdateWhiskersType(int id)
			{
				bool enabled = _designer.GetSparklineType() == SparklineType.Whiskers;
				return new CommandState(enabled);
			}
		}

		[Category("Data")]
		[ShadowProperty("DataSetParameters", "The collection of parameters to pass to the dataset.")]
		[MLDescription("SparklineDataSetParametersPropertyDescription")]
		internal ParameterList Parameters { get; private set; }

		[Category("Data")]
		[ShadowProperty("Filters", "A collection of filters to apply to the data region.")]
		[MLDescription("SparklineFiltersPropertyDescription")]
		internal List<Filter> Filters
		{
			get
			{
				// ToList creates a new list on each read, so adding to or removing from the
				// returned list does not change the item's filters.
				return ReportItem.CustomData.Filters.ToList();
			}
		}

		[Category("Data")]
		[ShadowProperty("DataSetName", "The dataset to use for this data region.")]
		[TypeConverter(typeof(DataSetNameConverter))]
		[MLDescription("SparklineDataSetPropertyDescription")]
		internal string DataSetName
		{
			// Empty or null means no dataset is chosen; Validate reports an error then, and the
			// drop handlers fill it in from the first dropped field.
			get { return ReportItem.CustomData.DataSetName; }
			set { ReportItem.CustomData.DataSetName = value; }
		}

		[Category("Data")]
		[ShadowProperty("SeriesValue", "Gets or sets the expression to use for series values.")]
		[TypeConverter(typeof(VariantExpressionInfoConverter))]
		[MLDescription("SparklineSeriesValuePropertyDescription")]
		internal ExpressionInfo SeriesValue
		{
			get
			{
				// An instance of Sparkline can have only one DataRowGrouping
				if (ReportItem.CustomData.DataRowGroupings.Count > 0)
				{
					// We expect that custom properties collection may have only one property defining the series values.
					CustomPropertyDefinition property = ReportItem.CustomData.DataRowGroupings[0].CustomProperties["sparkline:Value"];
					if (property != null)
						return property.Value;
				}
				// With no value property an empty expression is returned instead of null, so
				// callers can pass the result to IsEmptyExpression and ToString directly.
				return ExpressionInfo.FromString("");
			}
			set
			{
				// The descriptor is looked up on the report item so the changing and changed
				// notifications name the property that undo and the property grid track.
				PropertyDescriptor prop = TypeDescriptor.GetProperties(ReportItem).Find(SeriesValuePropertyName, false);
				if (ComponentChangeService != null) ComponentChangeService.OnComponentChanging(ReportItem, prop);
				// The old value is read before anything is changed, so the changed notification
				// carries the value that was there before.
				Object oldValue = SeriesValue;

				// Relies on Initialize having added grouping zero; without it the indexer would
				// throw.
				DataGrouping dataGrouping = ReportItem.CustomData.DataRowGroupings[0];
				CustomPropertyDefinition seriesValues = dataGrouping.CustomProperties["sparkline:Value"];
				// Null and empty expressions both remove the property, so an empty series value is
				// never stored.
				if (value == null || IsEmptyExpression(value))
				{
					// User clears the expression for Series Values so remove the property.
					if (seriesValues != null)
						ReportItem.CustomData.DataRowGroupings[0].CustomProperties.Remove(seriesValues);
				}
				else
				{
					// If custom properties collection does not have a property defining the series values, a new property is created.
					if (seriesValues == null)
					{
						seriesValues = new CustomPropertyDefinition("sparkline:Value", value);
						dataGrouping.CustomProperties.Add(seriesValues);
					}

					seriesValues.Value = value;
				}
				if (ComponentChangeService != null)
					ComponentChangeService.OnComponentChanged(ReportItem, prop, oldValue, value);
			}
		}
		private ISparklineChart Chart
		{
			get { return this; }
		}
		/// <summary>
		/// The type is stored as an expression. A constant such as "Column" is evaluated to its
		/// enum value with Line as the fallback, while any non-constant expression previews as
		/// Line, because its value is unknown at design time.
		/// </summary>
		SparklineType ISparklineChart.SparklineType
		{
			get
			{
				Object value = DesignerCustomProperties[SparklineTypePropertyName].GetValue(Component);
				ExpressionInfo expInfo = (ExpressionInfo)value;
				if (expInfo.IsConstant)
					return (SparklineType)EvaluateEnumExpression(expInfo, SparklineType.Line);
				return SparklineType.Line;
			}
		}
		/// <summary>
		/// The preview series never reads the dataset; it picks one of the cached random arrays by
		/// chart type. Column and Area get non-negative values, StackedBar gets eight values,
		/// Whiskers gets -1/0/1 values, and Line and any other type get values from minValue
		/// upward.
		/// </summary>
		Series ISparklineChart.Series
		{
			get
			{
				double[] vals;
				switch (this.Chart.SparklineType)
				{
					case SparklineType.Column:
					case SparklineType.Area:
						{
							vals = StubValues.GetPositiveValues();
							break;
						}
					case SparklineType.StackedBar:
						{
							vals = StubValues.GetStackedBarValues();
							break;
						}
					case SparklineType.Whiskers:
						{
							vals = StubValues.GetWiskersValues();
							break;
						}
					default:
						{
							vals = StubValues.GetValues();
							break;
						}
				}

				return Series.Create(vals);
			}
		}
		bool ISparklineChart.MarkerVisibility
		{
			get
			{
				// The descriptor is registered as bool, so the cast assumes GetValue returns a
				// boolean.
				return (bool)DesignerCustomProperties[MarkerVisibilityPropertyName].GetValue(Component);
			}
		}
		Color ISparklineChart.MarkerColor
		{
			get
			{
				Color defaultMarkerColor = Color.Black;
				ExpressionInfo markerColor = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue((this.Component));
				// The expression is evaluated to a string and converted to a color, with Black
				// passed as the default to ToColor.
				return DesignerUtilities.Evaluate<string>(Evaluator, markerColor).ToColor(defaultMarkerColor);
			}
		}
		LineStyle ISparklineChart.LineStyle
		{
			get
			{
				// The cast must match the LineStyleProperties object registered under
				// ChartLineStylePropertyName in AddCustomProperties.
				LineStyleProperties value = (LineStyleProperties)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(value);
			}
		}
		FillStyle ISparklineChart.FillStyle
		{
			get
			{
				// The cast must match the ChartPropertyNames object registered under
				// ChartFillStylePropertyName.
				ChartPropertyNames value = (ChartPropertyNames)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
				return EvaluateDesignFillStyle(value);
			}
		}
		Length ISparklineChart.MaximumColumnWidth
		{
			get
			{
				// Defaults to zero points; only a constant expression that parses to a valid
				// length replaces it. A constant "5pt" gives 5pt, while a field expression or an
				// unparsable text keeps 0pt.
				Length length = "0pt";
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
				if (value != null && value.IsConstant)
				{
					Length parsed = (Length)EvaluateStringExpression(value);
					if (parsed.IsValid)
						length = parsed;
				}
				return length;
			}
		}
		Range ISparklineChart.Range
		{
			get
			{
				// The cast must match the RangePropertyNames object registered under
				// RangePropertyName; EvaluateDesignRange turns it into a Range over the preview
				// data.
				RangePropertyNames value = (RangePropertyNames)DesignerCustomProperties[RangePropertyName].GetValue(Component);
				return EvaluateDesignRange(value);
			}
		}
		bool ISparklineChart.RangeVisibility
		{
			get
			{
				return (bool)DesignerCustomProperties[RangeVisibilityPropertyName].GetValue(Component);
			}
		}

		/// <summary>
		/// Runs once per type: it registers the default size for new sparklines, 5cm by 0.75cm when
		/// the culture service reports metric units and 2in by 0.25in otherwise, then injects the
		/// embedded resources of the Resources class. Without the culture service no default size
		/// is registered.
		/// </summary>
		static SparklineChartDesigner()
		{
			DesignerCultureService fs = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;
			if (fs != null)
			{
				fs.AddPreferableComponentSize(typeof(SparklineChartDesigner), fs.IsMetric ? new DesignSize("5cm", "0.75cm") : new DesignSize("2in", "0.25in"));
			}
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		public override void Initialize(IComponent component)
		{
			// The base call must come first, because ReportItem and the component are only set up
			// by it.
			base.Initialize(component);

			if (ReportItem.CustomData == null)
			{
				// Every property here goes through CustomData, so an item without one gets an
				// empty instance before anything reads it.
				ReportItem.CustomData = new CustomData();
			}

			Parameters = new ParameterList(ReportItem.CustomData.DataSetParameters, component);
			// Guarantees the data row grouping that SeriesValue, the grouping helpers and Validate
			// index as element zero.
			if (ReportItem.CustomData.DataRowGroupings.Count == 0)
			{
				ReportItem.CustomData.DataRowGroupings.Add(new DataGrouping());
			}

			// Allows other objects, such as dragged data fields, to be composed into this item;
			// see CanAccept.
			SupportsComposition = true;

			ActionLists.Add(new SparklineChartActionList(this));
			// The UI is created last, after the action list exists; OnComponentChanged and the
			// command handlers read _chartUI and assume it is set.
			_chartUI = new SparklineUI(this);
		}

		public override CompositionCapabilities CanAccept(Object component)
		{
			IDataFieldValueResolver dataFieldValueResolver = component as IDataFieldValueResolver;
			if (dataFieldValueResolver != null)
			{
				// Data fields are always accepted; anything else is left to the base designer's
				// rules.
				if (dataFieldValueResolver.IsDataField())
					return new CompositionCapabilities(true);
			}
			return base.CanAccept(component);
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Data adorner labels show the current expressions, so they are repainted after any
			// change while visible.
			if (_chartUI.AreAdornersVisible)
				_chartUI.InvalidateChart();
		}

		protected internal override bool CanBeReportPart()
		{
			// The item can become a report part only when it sits directly in the report body and
			// the report designer allows library use.
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}

		public override ReportItem Add(Type reportItemType, DesignPoint designPoint, DesignSize defaultSize)
		{
			// Returning null means no report item can be added inside a sparkline.
			return null;
		}

		protected override void AddCustomProperties()
		{
			// Each descriptor maps a property grid name to a sparkline custom property key, with
			// its category, description, default and editor. The ISparklineChart getters and
			// Validate look the descriptors up by these names and cast the values to the types
			// registered here.
			DesignerCustomProperties.Add(CustomStyleProperty.Create(
				SparklineTypePropertyName,
				"sparkline:Type",
				typeof(ExpressionInfo),
				new Attribute[] {
							Categories.Data,
							new DescriptionAttribute(Resources.SparklineTypePropertyDescription),
							new DefaultValueAttribute("Line"),
							new ExpressionBaseTypeAttribute(typeof(SparklineType)),
							new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))
						}
				)
			);
			DesignerCustomProperties.Add(CustomStyleProperty.Create(
				MarkerVisibilityPropertyName,
				"sparkline:Marker.Visibility",
				typeof(bool),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineMarkerVisibilityPropertyDescription),
							new DefaultValueAttribute("True"),
						}
				)
			);
			DesignerCustomProperties.Add(CustomStyleProperty.Create(
				MarkerColorPropertyName,
				"sparkline:Marker.Color",
				typeof(ExpressionInfo),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineMarkerColorPropertyDescription),
							new DefaultValueAttribute("Black"),
							new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
							new TypeConverterAttribute(typeof(ColorExpressionInfoConverter)),
						}
				)
			);
			// Line style and fill style below are both stored under the same sparkline:ChartStyle
			// key, with the defaults "Black, 1pt" and "None, Black" for their own parts.
			DesignerCustomProperties.Add(DesignerCustomPropertyDescriptor.Create(
				ChartLineStylePropertyName,
				new LineStyleProperties(this.ReportItem, "sparkline:ChartStyle", "Black, 1pt"),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineChartLineStylePropertyDescription),
						}
				)
			);
			DesignerCustomProperties.Add(DesignerCustomPropertyDescriptor.Create(
				ChartFillStylePropertyName,
				new ChartPropertyNames(this.ReportItem, "sparkline:ChartStyle", "None, Black"),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineChartFillStylePropertyDescription),
						}
				)
			);
			// An empty default expression means no maximum width is set; the MaximumColumnWidth
			// getter then returns 0pt.
			DesignerCustomProperties.Add(CustomStyleProperty.Create(
				MaxColumnWidthPropertyName,
				"sparkline:MaximumColumnWidth",
				typeof(ExpressionInfo),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineMaxColumnWidthPropertyDescription),
							new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
							new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
							new TypeConverterAttribute(typeof(PositiveNullableLengthExpressionInfoConverter))
						}
				)
			);
			DesignerCustomProperties.Add(CustomStyleProperty.Create(
				RangeVisibilityPropertyName,
				"sparkline:RangeVisibility",
				typeof(bool),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineRangeVisibilityPropertyDescription),
							new DefaultValueAttribute("False"),
						}
				)
			);
			// The range keeps bounds and a backdrop under sparkline:Range; its default backdrop is
			// "None, Gray" and it shows only when RangeVisibility is true.
			DesignerCustomProperties.Add(DesignerCustomPropertyDescriptor.Create(
				RangePropertyName,
				new RangePropertyNames(this.ReportItem, "sparkline:Range", "None, Gray"),
				new Attribute[] {
							Categories.Appearance,
							new DescriptionAttribute(Resources.SparklineRangePropertyDescription),
						}
				)
			);
		}

		public SparklineChartDesigner()
		{
			IsAllowedInsideReportPart = true;
		}

		internal Range EvaluateDesignRange(RangePropertyNames value)
		{
			// Range bounds default to the minimum and maximum of the preview series, so without
			// constant bounds the range spans all sample values drawn.
			var v = this.Chart.Series.Statistics;
			double min = v.Min;
			// Only constant bound expressions are evaluated; for a lower bound of "10" and a field
			// expression as upper bound, the range runs from 10 to the series maximum.
			if (value.LowerValue != null && value.LowerValue.IsConstant)
			{
				min = EvaluateDoubleExpression(value.LowerValue);
			}

			double max = v.Max;
			if (value.UpperValue != null && value.UpperValue.IsConstant)
			{
				max = EvaluateDoubleExpression(value.UpperValue);
			}

			return new Range(min, max, EvaluateDesignFillStyle(value.Backdrop));
		}

		private SparklineType GetSparklineType()
		{
			return this.Chart.SparklineType;
		}

		private void SetSparklineType(SparklineType type)
		{
			// If the type descriptor has not been registered, the call quietly does nothing.
			CustomStyleProperty descriptor = DesignerCustomProperties[SparklineTypePropertyName];
			if (descriptor == null)
				return;
			descriptor.SetValue(Component, type);
		}

		private string GetSeriesValueLabel(out bool selected)
		{
			// The out flag is true only when the current selection is the series value label,
			// which lets the glyph draw its selection frame.
			selected = false;
			SparklineUI.SelectedObject obj = _chartUI.SelectedItem as SparklineUI.SelectedObject;
			if (obj != null)
				selected = obj.SelectedType == SparklineUI.SelectedObjectType.SeriesValue;

			ExpressionInfo value = SeriesValue;
			// An empty expression yields null, and the glyph then draws no label button, only its
			// caption.
			if (IsEmptyExpression(value))
				return null;
			return value.ToString();
		}

		private string[] GetGroupingLabels(out int selectedIndex)
		{
			// Stays -1 unless a grouping label is selected, so no label is drawn as selected
			// otherwise.
			selectedIndex = -1;
			SparklineUI.SelectedObject obj = _chartUI.SelectedItem as SparklineUI.SelectedObject;
			if (obj != null)
			{
				if (obj.SelectedType == SparklineUI.SelectedObjectType.GroupingExpression)
					selectedIndex = obj.SelectedIndex;
			}
			// An instance of Sparkline can have only one DataRowGrouping
			ExpressionInfoCollection infos = ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions;
			string[] labels = new string[infos.Count];
			// One label per group expression in order; a null expression leaves a null entry in
			// that slot.
			for (int i = 0; i < labels.Length; i++)
			{
				ExpressionInfo info = infos[i];
				if (info != null)
					labels[i] = info.ToString();
			}
			return labels;
		}

		private void SetSeriesValue(ExpressionInfo expression, string dataSetName)
		{
			// The dataset name is taken from the dropped field only while none is set, so the
			// first drop decides the dataset and later drops never replace it.
			if (string.IsNullOrEmpty(DataSetName))
			{
				if (!string.IsNullOrEmpty(dataSetName))
					DataSetName = dataSetName;
			}
			SeriesValue = expression;
		}

		private bool IsAnyGroupExpression()
		{
			// Tells the series value drop whether grouping exists, which decides whether the
			// resolved expression uses group scopes.
			return ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions.Count > 0;
		}

		private void AddGroupingExpression(ExpressionInfo expression, string dataSetName)
		{
			if (string.IsNullOrEmpty(DataSetName))
			{
				if (!string.IsNullOrEmpty(dataSetName))
					DataSetName = dataSetName;
			}
			// An instance of Sparkline can have only one DataRowGrouping which consists of a Grouping object.
			Grouping grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
			// A grouping that has no name gets one from the report item while it holds at most one
			// expression, here before the new one is added.
			if (grouping.GroupExpressions.Count <= 1)
			{
				if (grouping.Name == null || grouping.Name.Length <= 0)
					grouping.Name = LayoutHelper.GetReportItemGroupingName(ReportItem);
			}
			grouping.GroupExpressions.Add(expression);
			// The notification carries no member or values, so listeners only learn that the item
			// changed.
			if (this.ComponentChangeService != null)
				this.ComponentChangeService.OnComponentChanged(this.ReportItem, null, null, null);
		}

		private void RemoveGroupingExpressionAt(int index)
		{
			// An instance of Sparkline can have only one DataRowGrouping which consists of a Grouping object.
			Grouping grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
			// Indices outside the current list throw instead of being ignored.
			if (index < 0 || index >= grouping.GroupExpressions.Count)
				throw new ArgumentOutOfRangeException("index");
			grouping.GroupExpressions.RemoveAt(index);
			// Once the last expression is gone the grouping name is cleared, so a later first drop
			// names the grouping again.
			if (grouping.GroupExpressions.Count <= 0 && !string.IsNullOrEmpty(grouping.Name))
				grouping.Name = null;
			if (this.ComponentChangeService != null)
				this.ComponentChangeService.OnComponentChanged(this.ReportItem, null, null, null);
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			List<ValidationEntry> entries = new List<ValidationEntry>();
			// A missing dataset is an error only when the component is a ReportItem, since its
			// name goes into the message.
			if (string.IsNullOrEmpty(DataSetName))
			{
				ReportItem item = Component as ReportItem;
				if (item != null)
				{
					string desc = string.Format(Resources.SparkLineMustSpecifyDataSet, item.Name);
					entries.Add(new ValidationEntry(Severity.Error, desc, new InvalidOperationException(desc), this));
				}
			}
			else if (context.ContextualInformation.Contains("DataSetNames"))
			{
				StringCollection names = context.ContextualInformation["DataSetNames"] as StringCollection;
				if (names != null && !names.Contains(DataSetName))
				{
					string desc = string.Format(Resources.SparkLineInvalidDataSet, DataSetName);
					entries.Add(new ValidationEntry(Severity.Error, desc, new InvalidOperationException(desc), this));
				}
			}

			// Validating the custom properties
			ChartPropertyNames chartFillStyle = (ChartPropertyNames)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
			ReportItemValidationUtility.CheckIfExpressionIsBad(chartFillStyle.FillColor, entries, context, "FillStyle.FillColor", ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(chartFillStyle.GradientEndColor, entries, context, "FillStyle.GradientEndColor", ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(chartFillStyle.GradientStyle, entries, context, "FillStyle.GradientStyle", ReportItem);

			LineStyleProperties chartLineStyle = (LineStyleProperties)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
			ReportItemValidationUtility.CheckIfExpressionIsBad(chartLineStyle.LineColor, entries, context, "LineStyle.LineColor", ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(chartLineStyle.LineWidth, entries, context, "LineStyle.LineWidth", ReportItem);

			ExpressionInfo markerColor = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
			ReportItemValidationUtility.CheckIfExpressionIsBad(markerColor, entries, context, MarkerColorPropertyName, ReportItem);

			ExpressionInfo maxColumnWidth = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
			ReportItemValidationUtility.CheckIfExpressionIsBad(maxColumnWidth, entries, context, MaxColumnWidthPropertyName, ReportItem);

			RangePropertyNames rangeStyle = (RangePropertyNames)DesignerCustomProperties[RangePropertyName].GetValue(Component);
			ReportItemValidationUtility.CheckIfExpressionIsBad(rangeStyle.Backdrop.GradientStyle, entries, context, "Range.GradientStyle", ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(rangeStyle.Backdrop.FillColor, entries, context, "Range.FillColor", ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(rangeStyle.UpperValue, entries, context, RangePropertyNames.MaxValuePropertyName, ReportItem);
			ReportItemValidationUtility.CheckIfExpressionIsBad(rangeStyle.LowerValue, entries, context, RangePropertyNames.MinValuePropertyName, ReportItem);

			ReportItemValidationUtility.CheckIfExpressionIsBad(SeriesValue, entries, context, SeriesValuePropertyName, ReportItem);

			return entries.ToArray();
		}

		IWizardNavigator IWizardProvider.CreateWizard()
		{
			// SmartPanelTarget is set only for the length of the ShowUI calls in OnEditRange and
			// OnEditFilters; any other time the home page wizard is built.
			if (SmartPanelTarget == SmartPanelPage.EditGroup)
			{
				return WizardBuilder.CreateGroupEditPageWizard(this);
			}
			if (SmartPanelTarget == SmartPanelPage.Filters)
			{
				return WizardBuilder.CreateFiltersPageWizard(this);
			}
			return WizardBuilder.CreateHomePageWizard(this);
		}

		protected override void DrawGlyph(Graphics g, Rectangle r)
		{
			// All transform changes below are undone in finally, so the report surface keeps its
			// own transform after drawing.
			GraphicsState graphicsState = g.Save();
			try
			{
				RectangleF renderRect = r;
				// Switches the graphics and the bounds to twips, the unit the renderer lays out
				// in.
				ScaleToTwipsGraphicsAndBound(g, ref renderRect);
				var matrix = g.Transform;
				// we add translation to fix rounding inaccuracie with floating point values, this part is in twips. Absent of translation
				// leads to reduction of sparkline
				float translateX = matrix.OffsetX / g.DpiX * 1440f;
				float translateY = matrix.OffsetY / g.DpiY * 1440f;
				matrix.Translate(translateX - matrix.OffsetX, translateY - matrix.OffsetY, MatrixOrder.Append);
				g.Transform = matrix;
				// Sparkline will be drawn on the same graphics as a whole report.
				var configurationManager =  GlobalServices.Instance.EnsureConfigurationManager(null);
				var fontsFactory = FontsFactory;
				var renderersFactory = new DocRenderersFactory(FontsFactory);
				// The context draws on the designer's own Graphics for the design-time device,
				// using the configured line breaking and the same font and renderer factories.
				var renderContext = new GraphicsRenderContext(
						DesignTimeTargetDevice.Instance,
						GraphicsCanvasFactory.Create(g, fontsFactory, new GraphicsCanvasFactory.CanvasSettings()
						{
							LineBreaking = configurationManager.GetLineBreaking()
						}), MetricsProvider, renderersFactory, null, null, true, true, true);

				// The designer itself is the component handed to the renderer; it implements
				// ISparklineChart, so the drawing reads the preview series and styles from the
				// getters above.
				var renderer = renderersFactory.GetRenderer<IGraphicsRenderer>(this);
				renderer.Render(renderContext, new LayoutArea(this, renderRect));
			}
			finally
			{
				g.Restore(graphicsState);
			}
		}

		string IReportItem.Name
		{
			get { return base.Name; }
		}

		public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph
		{
			get
			{
				// The glyph is created on first access by the UI class and registered with the
				// default adorner there.
				return _chartUI.ControlGlyph;
			}
		}

		private sealed partial class SparklineUI : ReportItemDesignerBase.ReportItemBaseUI
		{
			public SparklineUI(SparklineChartDesigner designer) : base(designer)
			{
				// The behavior must exist before the glyphs are made, because the AdornerGlyph
				// constructor passes chartUI.Behavior to its base.
				_behavior = new SparklineChartBehavior(this);
				// The adorner holds two glyphs, the series value strip above the item and the
				// groupings strip below; DropChartData looks through both for a drop location.
				Adorner.Glyphs.Add(new SeriesValueGlyph(this));
				Adorner.Glyphs.Add(new GroupingsGlyph(this));
			}

			private new SparklineChartDesigner Designer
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
					// On the first access the glyph is created and registered with the default
					// adorner. Every call returns the glyph.
					if (_controlGlyph == null)
					{
						_controlGlyph = new ChartControlGlyph(this);
						Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}
					return _controlGlyph;
				}
			}

			protected override void OnRemoveDataAdorner()
			{
				// Hiding the data adorners clears the selection so commands such as Delete cannot
				// act on labels that are no longer shown.
				SelectedItem = null;
			}

			public object SelectedItem
			{
				// Holds null, the designer's component or a SelectedObject; the command status
				// handlers and the label painting test for the last case.
				get { return selectedItem; }
				private set
				{
					// Setting the same reference again skips the repaint; SelectedObject instances
					// are new on every click, so label clicks always repaint.
					if (selectedItem == value)
						return;
					selectedItem = value;
					InvalidateChart();
				}
			}

			private sealed partial class SparklineChartBehavior : ControlBehaviorBase
			{
				public SparklineChartBehavior(SparklineUI chartUI)
				{
					if (chartUI == null)
						throw new ArgumentNullException("chartUI");
					this.chartUI = chartUI;
				}

				/// <summary>
				/// These cursors come from hit tests on move or resize handles; OnMouseDown uses
				/// them to tell a move or resize from a click inside the item.
				/// </summary>
				private static bool IsMoveable(Cursor c)
				{
					return (c == Cursors.SizeAll
						|| c == Cursors.SizeNS
						|| c == Cursors.SizeWE
						|| c == Cursors.SizeNESW
						|| c == Cursors.SizeNWSE);
				}

				public override bool CanMoveGlyph(Glyph g)
				{
					if (base.CanMoveGlyph(g))
					{
						// The item body can be moved only while the data adorner is not among the
						// behavior service's adorners.
						if (g == this.chartUI.ControlGlyph)
							return !this.chartUI.Designer.BehaviorService.Adorners.Contains(this.chartUI.Adorner);
					}
					return false;
				}

				public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
				{
					// Glyphs of other designers get the base handling only.
					if (!(glyph.ComponentDesigner is SparklineChartDesigner))
						return base.OnMouseDown(glyph, button, mouseLoc);

					var selector = glyph as IObjectSelector;
					if (selector != null)
					{
						// Selection is updated first, so the clicked label or component is
						// selected before focus and adorners change.
						selector.SelectObjectAtPoint(mouseLoc);
					}

					// A first click only focuses the item; a click on a handle of a focused item
					// hides the adorners so it can be moved or resized, and any other click on a
					// focused item shows them.
					if (!glyph.ComponentDesigner.Focused)
					{
						glyph.ComponentDesigner.Focus();
					}
					else if (IsMoveable(glyph.GetHitTest(mouseLoc)))
					{
						if (this.chartUI.AreAdornersVisible)
							this.chartUI.RemoveDataAdorner();
					}
					else
					{
						if (!this.chartUI.AreAdornersVisible)
							this.chartUI.AddDataAdorner();
					}
					return base.OnMouseDown(glyph, button, mouseLoc);
				}

				public override void OnDragOver(Glyph glyph, DragEventArgs e)
				{
					if (e == null)
						return;
					// Drops are refused while not tracking a move, over the item body glyph, or
					// when there is no data.
					if (!TrackingInfo.TrackMove
						|| glyph is ChartControlGlyph || e.Data == null)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					DefaultControlBehavior.DragDropInfo info = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
					// Only data fields can be dropped; the accepted info is stored so OnDragDrop
					// can see it is still dragging.
					if (info.DataFieldValueResolver == null || !info.DataFieldValueResolver.IsDataField())
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					this.DragDrop = info;
					e.Effect = DragDrop.Effects;
				}

				public override void OnDragDrop(Glyph glyph, DragEventArgs e)
				{
					var dragInfo = DragDrop;
					// Without an active drag, an active move track, or a copy or move effect
					// allowed, the event goes only to the base handler.
					if (!dragInfo.Dragging || !TrackingInfo.TrackMove || (e == null || ((e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)))
					{
						base.OnDragDrop(glyph, e);
						return;
					}

					if (glyph == null || glyph is ChartControlGlyph || e.Data == null)
					{
						base.OnDragDrop(glyph, e);
						return;
					}
					// Built again from the drop event, so DropChartData uses the final drop
					// location.
					DragDrop = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
					DropChartData();
					// Tracking and drag state are reset before the base call, so the next drag
					// starts clean.
					TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
					this.DragDrop = new GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.DragDropInfo();
					base.OnDragDrop(glyph, e);
				}

				private void DropChartData()
				{
					// A drop that does not resolve to a data field is ignored.
					if (DragDrop.DataFieldValueResolver == null || !DragDrop.DataFieldValueResolver.IsDataField())
						return;
					foreach (AdornerGlyph g in chartUI.Adorner.Glyphs)
					{
						// The series value strip lies above the client area and the groupings
						// strip below it, so the drop location picks which expression the field
						// fills.
						Rectangle r = g.Bounds;
						if (r.Contains(DragDrop.Location))
						{
							g.AddDataField(DragDrop.DataFieldValueResolver);
						}
					}
				}
			}

			private sealed partial class ChartControlGlyph : ControlBodyGlyph
			{
				public ChartControlGlyph(SparklineUI chartUI)
					: base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
				{
					_chartUI = chartUI;
				}

				public override Behavior Behavior
				{
					get
					{
						// A glyph without its UI returns no behavior.
						if (_chartUI == null)
							return null;
						return _chartUI.Behavior;
					}
				}

				public override Guid UIContext
				{
					get
					{
						return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab");
					}
				}

				public override void Paint(PaintEventArgs e)
				{
					// The sparkline itself is painted unless the event asks only for the selection
					// frame.
					if (!PaintSelectionOnly(e))
					{
						_chartUI.Designer.OnItemPaint(e);
					}

					// The base frame is drawn only while the data adorners are hidden.
					if (!_chartUI.AreAdornersVisible)
					{
						base.Paint(e);
					}
				}

				public void SelectObjectAtPoint(Point point)
				{
					// Clicks on the item body always select the component, not a label.
					_chartUI.SelectedItem = _chartUI.Designer.Component;
				}
			}

			internal sealed partial class SelectedObject
			{
				public SelectedObject(SelectedObjectType type, int index)
				{
					this.SelectedType = type;
					// Index is -1 for the series value label and the label position for a grouping
					// expression.
					this.SelectedIndex = index;
				}
			}

			private abstract partial class AdornerGlyph : Glyph
			{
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
					get
					{
						return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab");
					}
				}

				public override Control ComponentDesigner
				{
					get { return _chartUI.Designer; }
				}

				public override IComponent Component
				{
					get { return _chartUI.Designer.Component; }
				}

				public override Cursor GetHitTest(Point p)
				{
					// Outside the strip no cursor is returned; inside it the behavior's cursor is
					// used.
					if (!Bounds.Contains(p))
						return null;
					return Behavior.Cursor;
				}
			}

			private sealed partial class SeriesValueGlyph : AdornerGlyph
			{
				public SeriesValueGlyph(SparklineUI chartUI) : base(chartUI)
				{
				}

				public override void Paint(PaintEventArgs e)
				{
					Rectangle rect = Bounds;
					// Border, then a fill inset by 2 pixels on each side; the label and caption
					// are laid out inside the inset rectangle.
					e.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, rect);
					rect.Inflate(-2, -2);
					e.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, rect);

					// The hit area is reset on each paint, so with no series value a click can no
					// longer select an old label.
					this.itemRect = Rectangle.Empty;

					bool selected;
					string str = ChartUI.Designer.GetSeriesValueLabel(out selected);
					Rectangle r = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
					if (!string.IsNullOrEmpty(str))
					{
						// A label button starts 2 pixels inside the fill. For a fill starting at x
						// 10 with width 200 and a label width of 60, the button covers 12 to 71,
						// and the caption then starts at 73 with width 137, minus 2 gives 135.
						int[] widths = ChartUI.GetItemWidths(rect.Width, new string[] { str });
						int left = rect.Left + 2;
						int top = rect.Top + 2;
						int width = widths[0];
						int height = rect.Height - 4;
						// This rectangle is kept in the field for SelectObjectAtPoint, so hit
						// testing uses the layout of the last paint.
						Rectangle itemRect = this.itemRect = new Rectangle(left, top, width, height);
						ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
						if (selected)
							e.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);
						itemRect.Inflate(-ReportItemBaseUI.ItemTextPadding.Width, -ReportItemBaseUI.ItemTextPadding.Height);
						e.Graphics.DrawString(str, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRect, ChartUI.HorizontalTextFormat);
						left = left + (widths[0] + 1);

						r.X = left;
						r.Width = rect.Width - (r.Left - rect.Left);
					}

					r.Width = r.Width - 2;
					r.Y = r.Y + 2;
					r.Height = r.Height - 4;
					e.Graphics.DrawString(Resources.SeriesValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, r, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver dataFieldValueResolver)
				{
					string dataSetName;
					// Once grouping expressions exist, the dropped field is resolved using group
					// expression scopes.
					bool useGroupExpressionScopes = ChartUI.Designer.IsAnyGroupExpression();
					ExpressionInfo expression = dataFieldValueResolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem,
						useGroupExpressionScopes, useGroupExpressionScopes, out dataSetName);
					// A field that cannot be resolved leaves the series value unchanged.
					if (expression != null)
					{
						ChartUI.Designer.SetSeriesValue(expression, dataSetName);
					}
				}

				public override void SelectObjectAtPoint(Point point)
				{
					// A click on the label selects the series value; anywhere else in the strip
					// selects the whole component.
					if (itemRect.Contains(point))
						ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.SeriesValue, -1);
					else
						ChartUI.SelectedItem = ChartUI.Designer.Component;
				}

				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;
						Rectangle clientRect = ReportItemValidationUtility.GetClientRectangle(ChartUI.Designer);
						Rectangle rect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartUI.DataAdornerHeight);
						// The strip has the client width and the data adorner height and sits
						// directly above the client rectangle.
						rect.Y -= rect.Height;
						return rect;
					}
				}
			}

			private sealed partial class GroupingsGlyph : AdornerGlyph
			{
				public GroupingsGlyph(SparklineUI chartUI) : base(chartUI)
				{
					// Starts empty so a click before the first paint finds no label.
					labelWidths = new int[0];
				}

				public override void Paint(PaintEventArgs e)
				{
					Rectangle rect = Bounds;
					e.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, rect);
					rect.Inflate(-2, -2);
					e.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, rect);

					int selectedIdx;
					string[] strs = ChartUI.Designer.GetGroupingLabels(out selectedIdx);
					Rectangle r = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
					if (strs != null && strs.Length > 0)
					{
						// Widths are kept for SelectObjectAtPoint, which must lay out the label
						// rectangles exactly as this loop does.
						labelWidths = ChartUI.GetItemWidths(rect.Width, strs);
						int left = rect.Left + 2;
						int top = rect.Top + 2;
						int height = rect.Height - 4;
						for (int i = 0; i < labelWidths.Length; i++)
						{
							// Labels sit side by side with 1 pixel between them: widths 50 and 40
							// starting at x 14 give buttons from 14 to 63 and from 65 to 104.
							Rectangle itemRect = new Rectangle(left, top, labelWidths[i], height);
							ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
							if (selectedIdx == i)
								e.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);
							itemRect.Inflate(-ReportItemBaseUI.ItemTextPadding.Width, -ReportItemBaseUI.ItemTextPadding.Height);
							e.Graphics.DrawString(strs[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRect, ChartUI.HorizontalTextFormat);
							left = left + (labelWidths[i] + 1);
						}
						r.X = left;
						r.Width = rect.Width - (r.Left - rect.Left);
					}

					r.Height = r.Height - 2;
					r.X = r.X + 2;
					r.Width = r.Width - 4;
					e.Graphics.DrawString(Resources.GroupingGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, r, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver dataFieldValueResolver)
				{
					string dataSetName;
					ExpressionInfo expression = dataFieldValueResolver.ResolveDataFieldValue(
						ChartUI.Designer.ReportItem, false, false, out dataSetName);
					// Both scope flags are false for groupings, and the expression is added
					// whatever the resolver returned.
					ChartUI.Designer.AddGroupingExpression(expression, dataSetName);
				}

				public override void SelectObjectAtPoint(Point point)
				{
					Rectangle rect = Bounds;
					rect.Inflate(-2, -2);

					// Uses the same 2-pixel inset, 2-pixel margin and 1-pixel gap as Paint: with
					// widths 50 and 40 and a strip at x 10, a click at x 70 falls in the second
					// label and gives index 1.
					int index = -1;
					int left = rect.Left + 2;
					int top = rect.Top + 2;
					int height = rect.Height - 4;
					for (int i = 0; i < labelWidths.Length; i++)
					{
						Rectangle r = new Rectangle(left, top, labelWidths[i], height);
						if (r.Contains(point))
						{
							index = i;
							break;
						}
						left += labelWidths[i] + 1;
					}
					// A miss selects the whole component.
					if (index >= 0)
						ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.GroupingExpression, index);
					else
						ChartUI.SelectedItem = ChartUI.Designer.Component;
				}

				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;
						Rectangle clientRect = ReportItemValidationUtility.GetClientRectangle(ChartUI.Designer);
						Rectangle rect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartUI.DataAdornerHeight);
						// The strip has the client width and the data adorner height and sits
						// directly below the client rectangle.
						rect.Y += clientRect.Height;
						return rect;
					}
				}
			}
		}
	}
}
