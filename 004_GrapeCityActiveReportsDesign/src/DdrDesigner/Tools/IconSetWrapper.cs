/*
 * Supplies property-grid support for editing report expressions in the designer. IconSetWrapper
 * holds one icon-set expression and five boolean flag expressions, each exposed with a type
 * converter and an expression editor. Its nested converter offers a fixed list of icon-set names
 * as dropdown values, built once and cached. LayerNameConverter fills a list-only dropdown with
 * the layer names of the report that owns the currently selected component. It returns an empty
 * list when there is no selection service, no report component selected, or no report.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class IconSetWrapper
	{
		private ExpressionInfo _iconSet;
		private ExpressionInfo _value1;
		private ExpressionInfo _value2;
		private ExpressionInfo _value3;
		private ExpressionInfo _value4;
		private ExpressionInfo _value5;

		/// <summary>
		/// Only Value1 starts as the true string; Value2 through Value5 start as the false string.
		/// IconSet starts from an empty-string expression.
		/// </summary>
		internal IconSetWrapper()
		{
			_iconSet = ExpressionInfo.FromString(string.Empty);
			_value1 = ExpressionInfo.FromString(bool.TrueString);
			_value2 = ExpressionInfo.FromString(bool.FalseString);
			_value3 = ExpressionInfo.FromString(bool.FalseString);
			_value4 = ExpressionInfo.FromString(bool.FalseString);
			_value5 = ExpressionInfo.FromString(bool.FalseString);
		}

		/// <summary>
		/// IconSet gets the nested converter with its name list, while the five values get the
		/// boolean converter; all six share the expression editor.
		/// </summary>
		[TypeConverter(typeof(IconSetExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo IconSet { get { return _iconSet; } set { _iconSet = value; } }
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value1 { get { return _value1; } set { _value1 = value; } }
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value2 { get { return _value2; } set { _value2 = value; } }
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value3 { get { return _value3; } set { _value3 = value; } }
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value4 { get { return _value4; } set { _value4 = value; } }
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value5 { get { return _value5; } set { _value5 = value; } }

		internal sealed class IconSetExpressionInfoConverter : ExpressionInfoConverterBase
		{
			/// <summary>
			/// Stays null until the first GetStandardValues call, then holds the converted list for
			/// the life of this converter instance.
			/// </summary>
			private TypeConverter.StandardValuesCollection _standardValues;
			/// <summary>
			/// The dropdown lists these names in this order, because GetStandardValues copies them
			/// by index.
			/// </summary>
			private string[] _standardValuesStrings = new string[]
			{
				"Checkbox",
				"3TrafficLights",
				"Arrows",
				"Blank",
				"Flags",
				"GrayArrows",
				"Quarters",
				"Ratings",
				"RedToBlack",
				"Signs",
				"Symbols1",
				"Symbols2",
				"TrafficLights"
			};

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// The collection is built only once, so later calls return the same cached
				// collection.
				if (_standardValues == null)
				{
					object[] values = new object[_standardValuesStrings.Length];
					int i = 0;
					foreach (string value in _standardValuesStrings)
					{
						// Each name goes through ConvertFromString, so the list holds converted
						// values rather than raw strings.
						values[i++] = ConvertFromString(value);
					}
					_standardValues = new TypeConverter.StandardValuesCollection(values);
				}
				return _standardValues;
			}


		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class LayerNameConverter : System.ComponentModel.StringConverter
	{
		/// <summary>
		/// Returning true makes the grid offer a pick-only list of layer names instead of free
		/// text.
		/// </summary>
		public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(
			System.ComponentModel.ITypeDescriptorContext context)
		{
			var component = GetComponent(context);
			// When no report component can be found, an empty collection is returned rather than
			// null, so the dropdown simply shows nothing.
			if(component != null)
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(LayerNameResolver.GetLayerNames(component));
			else
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(new System.Collections.Specialized.StringCollection());
		}

		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		private static IReportComponent GetComponent(System.ComponentModel.ITypeDescriptorContext context)
		{
			// The as-casts turn a missing service, or a primary selection that is not an
			// IReportComponent, into null.
			var selectionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selectionService == null) return null;
			return selectionService.PrimarySelection as IReportComponent;
		}

		private static class LayerNameResolver
		{
			public static StringCollection GetLayerNames(IReportComponent component)
			{
				StringCollection names = new StringCollection();

				// If either the report definition or its Report is null, the returned collection
				// stays empty.
				var pageReport = DesignerUtilities.GetReportDefinition(component);

				if (pageReport != null)
				{
					var report = pageReport.Report;
					if (report != null)
					{
						// Names are added in the order of the report's Layers, and duplicates are
						// kept because StringCollection does not filter them.
						foreach (var layer in report.Layers)
							names.Add(layer.Name);
					}
				}

				return names;
			}
		}
	}
}
