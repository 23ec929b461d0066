using System;
using GrapeCity.ActiveReports.Rdl.Validation;
using System.Collections;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a legend inside a chart.
	/// </summary>
	[Serializable]
    public sealed class Legend: IValidateable
	{
		private bool _visible;
		private Style _style;
		private LegendPosition _position;
		private LegendLayout _layout;
		private bool _insidePlotArea;
		/// <summary>
		/// Smart settings are on by default, while Visible defaults to false, so a new legend is
		/// hidden.
		/// </summary>
		private bool _useSmartSettings = true;

		public Legend()
		{
			_style = new Style();
			// Default font size of 8pt, built with FromString; Title builds the same value with
			// Parse.
			_style.FontSize = ExpressionInfo.FromString("8pt");
		}

		/// <summary>
		/// Gets or sets whether the legend is displayed or not.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

        /// <summary>
        /// Gets or sets whether smart settings are used for the legend. The default is true.
        /// </summary>
        public bool UseSmartSettings
        {
            get { return _useSmartSettings; }
            set { _useSmartSettings = value; }
        }

		/// <summary>
		/// Gets or sets the style of the legend.
		/// </summary>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Gets or sets the position of the legend.
		/// </summary>
		public LegendPosition Position
		{
			get { return _position; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(LegendPosition));
				_position = value;
			}
		}

		/// <summary>
		/// Gets or sets the layout of the legend.
		/// </summary>
		public LegendLayout Layout
		{
			get { return _layout; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(LegendLayout));
				_layout = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the legend is placed inside the plot area.
		/// </summary>
		public bool InsidePlotArea
		{
			get { return _insidePlotArea; }
			set { _insidePlotArea = value; }
		}

        /// <summary>
        /// Validates the legend.
        /// </summary>
        /// <returns>Validation entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var entries = new ArrayList();

            // Style validation
            if (this.Style != null)
                entries.AddRange(this.Style.Validate(context));
            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
	}
}
