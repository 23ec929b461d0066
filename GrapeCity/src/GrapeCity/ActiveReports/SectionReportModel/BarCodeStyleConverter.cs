using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The property grid's converter for a barcode control's Style (written from its caller,
	/// Barcode's attribute): the style is chosen from the symbologies' names.
	/// </summary>
	internal class BarCodeStyleConverter : EnumConverter
	{
		public BarCodeStyleConverter(Type type) : base(type)
		{
		}
	}
}
