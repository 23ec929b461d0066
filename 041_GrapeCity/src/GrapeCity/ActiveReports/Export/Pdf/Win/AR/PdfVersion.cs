using System;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
	/// <summary>
	/// PDF Version :
	/// Adobe Acrobat Reader Compatibity
	///        Reader 1.0
	///        Reader 2.0
	///        Reader 3.0
	///        Reader 4.0
	///        Reader 5.0
	///        Reader 6.0
	///        Reader 7.0
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
	internal enum PdfVersion
	{
		/// <summary>
		/// PDF Version 1.1
		/// </summary>
		Pdf11,
		/// <summary>
		/// PDF Version 1.2
		/// </summary>
		Pdf12,
		/// <summary>
		/// PDF Version 1.3
		/// </summary>
		Pdf13,
		/// <summary>
		/// PDF Version 1.4
		/// </summary>
		Pdf14,
		/// <summary>
		/// PDF Version 1.5 
		/// </summary>
		Pdf15,
		/// <summary>
		///  PDF Version 1.6
		/// </summary>
		Pdf16,
		/// <summary>
		/// PDF Version 1.7
		/// </summary>
		Pdf17,
		/// <summary>
		/// PDF Version 2.0
		/// </summary>
		Pdf20,
	}
}
