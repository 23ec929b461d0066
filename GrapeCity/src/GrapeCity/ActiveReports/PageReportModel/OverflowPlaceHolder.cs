using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Specifies a placeholder for Matrix overflow on a page.
	/// </summary>
	[ToolboxItem(false)]
	[LocalizedDisplayName("OverflowPlaceHolderDisplayName")]
	public sealed  class OverflowPlaceHolder : ReportItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OverflowPlaceHolder" /> class.
		/// </summary>
		public OverflowPlaceHolder()
		{
		}

		/// <summary>
		/// Gets or sets the name of the TablixOverflow. This a non-standard Report Definition element.
		/// </summary>
		/// <value>The name of the overflow.</value>
		public string OverflowName { get; set; }


		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>). This is not null.</returns>
		public override ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			var validationErrors = new List<ValidationEntry>();

			// The overflow size check applies only to a placeholder placed directly on a Page.
			// Elsewhere only base validation runs.
			var page = this.Parent as Page;

			if (page != null && !String.IsNullOrEmpty(OverflowName))
			{
				// If the named item is not an OverflowPlaceHolder, the cast yields null and both
				// size checks are skipped.
				var overflowPlaceHolder = ReportComponentValidation.FindReportItemInScope(OverflowName, page.ReportItems) as OverflowPlaceHolder;

				if (overflowPlaceHolder!= null)
				{
					// An undefined width on either side skips the check. A 2in target for a 3in
					// placeholder is an error; equal widths pass.
					if (!overflowPlaceHolder.Width.IsUndefined && !Width.IsUndefined && (overflowPlaceHolder.Width < Width))
					{
						string errMsg = String.Format(Resources.ValidationPageOverflowPlaceholderWidthLessMatrixWidth, OverflowName);
						validationErrors.Add(new ValidationEntry(Severity.Error, errMsg, this));
					}

					// Same rule for height. An undefined height on either side skips the
					// comparison.
					if (!overflowPlaceHolder.Height.IsUndefined && !Height.IsUndefined && (overflowPlaceHolder.Height < Height))
					{
						string errMsg = String.Format(Resources.ValidationPageOverflowPlaceholderHeightLessMatrixHeight, OverflowName);
						validationErrors.Add(new ValidationEntry(Severity.Error, errMsg, this));
					}
				}
			}

			// Base validation entries are appended after this placeholder's own entries.
			validationErrors.AddRange(base.Validate(context));
			return validationErrors.ToArray();
		}
	}
}
