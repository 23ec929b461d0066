using System;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
    /// Defines the border for an item.  All sides of the box are drawn using these properties.  DEVIATION: Border is not defined in the specification.
	/// </summary>
    [Serializable]
	public class Border
	{
        /// <summary>
        /// The default value for <see cref="Width"/>.
        /// </summary>
        public static readonly Length WidthDefaultValue = new Length("1pt");

        /// <summary>
        /// The default value for <see cref="Color"/>.
        /// </summary>
        public static readonly ExpressionInfo ColorDefaultValue = ExpressionInfo.Parse("Black");

        /// <summary>
        /// All three parts start as "Inherit" in the parameterless constructor, so the documented
        /// defaults are not applied there.
        /// </summary>
        private ExpressionInfo _style;
		private ExpressionInfo _width;

		/// <summary>
		/// Defines the border.
		/// </summary>
		public Border()
		{
			// Fields are written directly, bypassing the Style and Width setter validation, so
			// "Inherit" and constructor arguments are stored unchecked.
			_style = (ExpressionInfo)"Inherit";
			_width = (ExpressionInfo)"Inherit";
			// Color has no setter validation, so any expression is accepted.
			Color = (ExpressionInfo)"Inherit";
		}

		/// <summary>
		/// Defines the border with specific style, width and color.
		/// </summary>
		public Border(ExpressionInfo style, ExpressionInfo width, ExpressionInfo color)
		{
			_style = style;
			_width = width;
			Color = color;
		}

		/// <summary>
		/// The line style of the border.  Can be <see cref="BorderDrawingStyle.None"/> , <see cref="BorderDrawingStyle.Dotted"/>, <see cref="BorderDrawingStyle.Dashed"/>
		/// , <see cref="BorderDrawingStyle.Solid"/>, <see cref="BorderDrawingStyle.Double"/>, <see cref="BorderDrawingStyle.DashDotLine"/>,
		/// <see cref="BorderDrawingStyle.DashDotDotLine"/>,  or <see cref="BorderDrawingStyle.Default"/>.  Default is <see cref="BorderDrawingStyle.None"/>.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Core.Rdl.DataTypeException">Style does not validate against <see cref="BorderDrawingStyle"/>.</exception>
		public ExpressionInfo Style
		{
			get { return _style; }
			set
			{
				// "Transparent" is accepted in addition to the BorderDrawingStyle names.
				ReportValidator.ValidateEnum(value, typeof(BorderDrawingStyle), new string[] { "Transparent" });
				_style = value;
      }
		}

		/// <summary>
		/// The border color. The default is black.
		/// </summary>
		public ExpressionInfo Color { get; set; }

		/// <summary>
		/// The border width. Default is <see cref="WidthDefaultValue"/>.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Core.Rdl.DataTypeException">Width does not validate against <see cref="Length"/>.</exception>
		public ExpressionInfo Width
		{
			get { return _width; }
			set
			{
				// Width must parse as a Length; a failing value throws and the previous width is
				// kept.
				ReportValidator.ValidateLength(value);
				_width = value;
			}
		}
	}
}
