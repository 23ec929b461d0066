using System;
using GrapeCity.ActiveReports.Rdl.Validation;
using System.Collections;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a title for a chart.
	/// </summary>
	[Serializable]
	public class Title: IValidateable
	{
		private Style _style;
		private TitlePosition _position;
		private ExpressionInfo _caption = ExpressionInfo.EmptyString;
        /// <summary>
        /// Titles are vertical by default.
        /// </summary>
        private bool _vertical = true;

		public Title()
		{
			_style = new Style();
			// Default font size of 8pt, parsed as an expression; Legend sets the same size with
			// ExpressionInfo.FromString.
			_style.FontSize = ExpressionInfo.Parse("8pt");
		}

		/// <summary>
		/// Gets or sets the caption of the title.
		/// </summary>
		public ExpressionInfo Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// Gets or sets the style of the title.
		/// </summary>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}
        
		/// <summary>
		/// Gets or sets the title position.
		/// </summary>
		public TitlePosition Position
		{
			get { return _position; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(TitlePosition));
				_position = value;
			}
		}

        /// <summary>
        /// Gets or sets the title direction.
        /// </summary>
        public bool Vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        /// <summary>
        /// Validates the title.
        /// </summary>
        /// <returns>Validation entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var entries = new ArrayList();

            // Caption expression validation
            ReportComponentValidation.AddExpressionWarning(Caption, entries, context, "InvalidUnnamedElementExpression",
                new object[] {"Title", "Caption", Caption}, this);

            // Style validation
            if (this.Style != null)
                entries.AddRange(this.Style.Validate(context));
            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
	}
}
