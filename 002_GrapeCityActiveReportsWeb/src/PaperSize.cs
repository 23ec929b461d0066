namespace GrapeCity.ActiveReports.Web
{
	/// <summary>Specifies the size of the paper that is preselected in the Print dialog box when a report is printed from the viewer.</summary>
	public enum PaperSize
	{
		/// <summary>Specifies custom paper size, as defined in the report settings.</summary>
		Default,
		/// <summary>Specifies the 8 1/2 by 11-inch letter size.</summary>
		Letter,
		/// <summary>Specifies the 8 1/2 by 11-inch letter small paper size.</summary>
		LetterSmall,
		/// <summary>Specifies the 11 by 17-inch tabloid size.</summary>
		Tabloid,
		/// <summary>Specifies the 17 by 11-inch ledger paper size.</summary>
		Ledger,
		/// <summary>Specifies the 8 1/2 by 14-inch legal size.</summary>
		Legal,
		/// <summary>Specifies the 5 1/2 by 8 1/2-inch statement paper size.</summary>
		Statement,
		/// <summary>Specifies the 7 1/2 by 10-inch executive paper size.</summary>
		Executive,
		/// <summary>Specifies the 297 by 420-millimeter A3 sheet size.</summary>
		A3,
		/// <summary>Specifies the 210 by 297-millimeter A4 sheet size.</summary>
		A4,
		/// <summary>Specifies the 210 by 297-millimeter A4 small sheet size.</summary>
		A4Small,
		/// <summary>Specifies the 148 by 210-millimeter A5 sheet size.</summary>
		A5,
		/// <summary>Specifies the 250 by 354-millimeter B4 sheet size.</summary>
		B4,
		/// <summary>Specifies the 182 by 257-millimeter B5 sheet size.</summary>
		B5
	}
}
