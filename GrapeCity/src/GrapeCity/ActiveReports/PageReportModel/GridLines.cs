using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Grid-lines provides a definition for the major gridlines and 
    /// their visibility.
    /// </summary>
    [Serializable]
    public sealed class GridLines : IValidateable
    {
        /// <summary>
        /// Specifies whether to show the gridlines.
        /// </summary>
        private bool _showGridLines;

        /// <summary>
        /// Defines the gridlines style.
        /// </summary>
        private Style _style;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLines"/> class.
        /// </summary>
        public GridLines()
        {
            // Gridlines default to a light gray, solid, 0.25pt border, set on this Style instance
            // only.
            _style = new Style();
            _style.BorderColor.Default = ExpressionInfo.Parse("Gainsboro");
            _style.BorderStyle.Default = ExpressionInfo.Parse("Solid");
            _style.BorderWidth.Default = ExpressionInfo.Parse("0.25pt");
        }

        /// <summary>
        /// Gets or sets a value indicating whether gridlines are shown.
        /// </summary>
        public bool ShowGridLines
        {
            get { return _showGridLines; }
            set { _showGridLines = value; }
        }

        /// <summary>
        /// Gets or sets the Style in which gridlines are drawn.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Performs validation of this object model.
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();

            // ShowGridLines needs no check; only the style can produce entries.
            if (Style != null)
                list.AddRange(Style.Validate(context));

            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }
    }
}
