using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Page Collection Event args
	/// </summary>
	public sealed  class PageCollectionEventArgs: EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageCollectionEventArgs" /> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public PageCollectionEventArgs(Page value)
		{
			// Value is set only here. The private setter keeps handlers from swapping the page.
			Value = value;
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public Page Value { get; private set; }

		
	}

}
