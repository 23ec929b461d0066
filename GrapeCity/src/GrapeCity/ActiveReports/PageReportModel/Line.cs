/*
 * A line report item whose Height and Width setters both pass the incoming Length to
 * ReportValidator.ValidateLength with one shared pair of bounds before storing it, while
 * AccessibleDescription starts as an empty expression instead of null.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Line from left to right side of report.
    /// </summary>
    [LocalizedDisplayName("LineDisplayName")]
    [ToolboxItem(false)]
    public sealed class Line : ReportItem
    {
        private Length _height;
        private Length _width;

        public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Height of the Line.
        /// </summary>
        public override Length Height
        {
            get { return _height; }
            set
            {
                // The check runs before the assignment, so if the validator throws, the previous
                // height stays in the field.
                ReportValidator.ValidateLength(value, _min, _max);
                _height = value;
            }
        }

        /// <summary>
        /// Width of the Line.
        /// </summary>
        public override Length Width
        {
            get { return _width; }
            set
            {
                ReportValidator.ValidateLength(value, _min, _max);
                _width = value;
            }
        }

        /// <summary>
        /// These bounds are shared by both setters; the range runs from -160in (-230400 twips) to
        /// 160in (230400 twips), so it includes negative lengths.
        /// </summary>
        private static readonly Length _min = new Length("-160in");
        private static readonly Length _max = new Length("160in");
    }
}
