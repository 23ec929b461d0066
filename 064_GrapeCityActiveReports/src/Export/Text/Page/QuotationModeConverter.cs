using System.ComponentModel;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Written from its caller (the CSV settings' QuotationMode): the quotation mode written and read by its names.
	/// </summary>
	internal sealed class QuotationModeConverter : EnumConverter
	{
		public QuotationModeConverter() : base(typeof(QuotationMode))
		{
		}
	}
}
