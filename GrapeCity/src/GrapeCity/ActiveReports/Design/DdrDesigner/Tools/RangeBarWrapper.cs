/*
 * Holds seven range bar settings as expressions, each a plain field behind a get and set property.
 * The attributes tie each property to a property grid converter and editor: the integer settings
 * share one converter and editor pair, and the two colour settings share a colour converter and
 * colour editor.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System.ComponentModel;
	using System.Drawing.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
	using GrapeCity.Enterprise.Data.Expressions;

	internal sealed class RangeBarWrapper
	{
		private ExpressionInfo _minimum;

		private ExpressionInfo _maximum;

		private ExpressionInfo _startingValue;

		private ExpressionInfo _length;

		private ExpressionInfo _color;

		private ExpressionInfo _progressLength;

		private ExpressionInfo _progressColor;

		internal RangeBarWrapper()
		{
			// The defaults are built from literal strings, so a new wrapper shows these values
			// before any edit.
			_minimum = ExpressionInfo.FromString("0");
			_maximum = ExpressionInfo.FromString("100");
			_startingValue = ExpressionInfo.FromString("25");
			_length = ExpressionInfo.FromString("50");
			_color = ExpressionInfo.FromString("Green");
			_progressLength = ExpressionInfo.FromString("30");
			_progressColor = ExpressionInfo.FromString("Red");
		}

		/// <summary>
		/// Every integer setting in this class uses this same converter and editor pair, and no
		/// setter checks one setting against another, such as Minimum against Maximum.
		/// </summary>
		[TypeConverter(typeof(IntegerExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Minimum
		{
			get
			{
				return _minimum;
			}
			set
			{
				_minimum = value;
			}
		}

		[TypeConverter(typeof(IntegerExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Maximum
		{
			get
			{
				return _maximum;
			}
			set
			{
				_maximum = value;
			}
		}

		[TypeConverter(typeof(IntegerExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo StartingValue
		{
			get
			{
				return _startingValue;
			}
			set
			{
				_startingValue = value;
			}
		}

		[TypeConverter(typeof(IntegerExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}

		/// <summary>
		/// The colour settings use a colour expression converter and a colour editor instead of the
		/// integer pair.
		/// </summary>
		[TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
		[Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
		public ExpressionInfo Color
		{
			get
			{
				return _color;
			}
			// The setters store whatever expression they are given, including null.
			set
			{
				_color = value;
			}
		}

		[TypeConverter(typeof(IntegerExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo ProgressLength
		{
			get
			{
				return _progressLength;
			}
			set
			{
				_progressLength = value;
			}
		}

		[TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
		[Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
		public ExpressionInfo ProgressColor
		{
			get
			{
				return _progressColor;
			}
			set
			{
				_progressColor = value;
			}
		}
	}
}
