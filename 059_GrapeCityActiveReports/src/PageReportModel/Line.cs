using System.ComponentModel;
using System.Xml.Serialization;
using System;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// This class represents a Line Report Item in the Report Object Model.
	/// </summary>
    [LocalizedDisplayName("LineDisplayName")]
	[ToolboxItem(false)]
    public sealed class Line : ReportItem
	{
        /// <summary>
        /// Specifies alternate text for the line
        /// </summary>
        public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

        private Length _height;
        private Length _width;
		/// <summary>
		/// Width and height may be negative so the line can run in either direction, within 160
		/// inches each way.
		/// </summary>
		private static readonly Length _min = new Length( "-160in" );
		private static readonly Length _max = new Length( "160in" );

		/// <summary>
		/// Default Line constructor
		/// </summary>
		public Line()
		{
		}

		/// <summary>
		/// Sets and gets the height of the Line
		/// </summary>
		public override Length Height
		{
			get { return _height; }
			set
			{
				// Validation runs before the assignment, so a rejected value leaves the old length
				// in place.
				ValidationUtils.ValidateLength( value, _min, _max );
				_height = value;
			}
		}
		/// <summary>
		/// Sets and gets the width of the Line
		/// </summary>
		public override Length Width
		{
			get { return _width; }
			set
			{
				ValidationUtils.ValidateLength( value, _min, _max );
				_width = value;
			}
		}
	}
}
