namespace GrapeCity.ActiveReports.Web
{
	using System;

	/// <summary>Determines which export format buttons are available in the <see cref="T:GrapeCity.ActiveReports.Web.WebViewer" /> Export button menu.</summary>
	[Flags]
	public enum Exports
	{
		/// <summary>No export menu items are available.</summary>
		None = 0,
		/// <summary>The PDF menu item is available.</summary>
		Pdf = 1,
		/// <summary>The XLS menu item is available.</summary>
		Xls = 2,
		/// <summary>The XLSX (without formatting) menu item is available.</summary>
		XlsxData = 4,
		/// <summary>The XLSX menu item is available.</summary>
		Xlsx = 8,
		/// <summary>The RTF menu item is available.</summary>
		Rtf = 0x10,
		/// <summary>The TIFF menu item is available.</summary>
		Tiff = 0x20,
		/// <summary>The TXT menu item is available.</summary>
		Txt = 0x40,
		/// <summary>The MHT menu item is available.</summary>
		Mht = 0x80,
		/// <summary>The CSV (formatted) menu item is available.</summary>
		Csv = 0x100,
		/// <summary>The JSON menu item is available.</summary>
		Json = 0x200,
		/// <summary>The DOCX menu item is available.</summary>
		Docx = 0x400,
		/// <summary>The DOC menu item is available.</summary>
		Doc = 0x800,
		/// <summary>The XML menu item is available.</summary>
		Xml = 0x1000,
		/// <summary>The CSV (without formatting) menu item is available.</summary>
		CsvData = 0x2000,
		/// <summary>The TextPrint menu item is available.</summary>
		TextPrint = 0x4000,
		/// <summary>All menu items are available.</summary>
		All = 0x7FFF
	}
}
