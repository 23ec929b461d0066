using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Holds custom XML content of a report definition element.
	/// </summary>
	[Serializable]
	public sealed class Custom
	{
		private string _innerxml = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="Custom" /> class.
		/// </summary>
		public Custom()
		{
		}

		/// <summary>
		/// Gets or sets the inner XML of the custom element.
		/// </summary>
		/// <value>The inner XML; never null.</value>
		public string InnerXML
		{
			get { return _innerxml; }
			set
			{
				// Null is stored as an empty string, so InnerXML never returns null.
				if (value == null)
					value = "";
				_innerxml = value;
			}
		}
	}
}
