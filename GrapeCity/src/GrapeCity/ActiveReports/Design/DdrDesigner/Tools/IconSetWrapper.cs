/*
 * Holds an icon set name expression and five boolean expressions for editing in the property grid.
 * A new instance starts with GrayArrows, Value1 true and Value2 to Value5 false. The attributes
 * attach an expression editor to every property. IconSet uses a converter that offers a fixed list
 * of icon set names, and the five values use a boolean expression converter. Setters only store
 * the value and raise no change notification.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class IconSetWrapper
	{
		internal IconSetWrapper()
		{
			// Defaults: the GrayArrows set, with only the first value true.
			_iconSet = ExpressionInfo.FromString("GrayArrows");
			_value1 = ExpressionInfo.FromString(bool.TrueString);
			_value2 = ExpressionInfo.FromString(bool.FalseString);
			_value3 = ExpressionInfo.FromString(bool.FalseString);
			_value4 = ExpressionInfo.FromString(bool.FalseString);
			_value5 = ExpressionInfo.FromString(bool.FalseString);
		}

		private ExpressionInfo _iconSet;
		private ExpressionInfo _value1;
		private ExpressionInfo _value2;
		private ExpressionInfo _value3;
		private ExpressionInfo _value4;
		private ExpressionInfo _value5;

		[TypeConverter(typeof(IconSetExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo IconSet
		{
			get { return _iconSet; }
			set { _iconSet = value; }
		}

		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value1
		{
			get { return _value1; }
			set { _value1 = value; }
		}

		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value2
		{
			get { return _value2; }
			set { _value2 = value; }
		}

		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value3
		{
			get { return _value3; }
			set { _value3 = value; }
		}

		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value4
		{
			get { return _value4; }
			set { _value4 = value; }
		}

		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value5
		{
			get { return _value5; }
			set { _value5 = value; }
		}

		internal sealed class IconSetExpressionInfoConverter : ExpressionInfoConverterBase
		{
			private StandardValuesCollection _standardValues;

			/// <summary>
			/// Names offered as standard values for IconSet, in this order; GrayArrows, the
			/// default, is among them.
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
				// Always true, so the names are offered for every context.
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// Built once per converter instance on first request, with each name passed
				// through ConvertFromString, so the collection holds converted values rather than
				// raw strings.
				if (_standardValues == null)
				{
					object[] list = new object[_standardValuesStrings.Length];
					int i = 0;
					foreach (string standardValue in _standardValuesStrings)
						list[i++] = ConvertFromString(standardValue);
					_standardValues = new StandardValuesCollection(list);
				}

				return _standardValues;
			}
		}
	}
}
