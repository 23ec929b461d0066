/*
 * Base for scanners that step through the tokens of a FormulaData; the static factory chooses the
 * concrete scanner by BIFF version.
 */
using System;
using System.Globalization;
using GrapeCity.SharpCells.Implementation.Formulas;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for FormulaScanner.
	/// </summary>
	internal abstract class FormulaScanner
	{
		/// <summary>
		/// Starts at -1, a position before any token.
		/// </summary>
		public int CurrentPosition = -1;
		public FormulaData Data;

		public abstract FormulaTokenId Next();
		
		public FormulaScanner(FormulaData d)
		{
			Data = d;
		}

		public static FormulaScanner GetFormulaScanner(FormulaData d)
		{
			// Only version 8 is handled; any other version throws ArgumentOutOfRangeException.
			switch(d.BiffVersion)
			{
				case 8:
					return new BiffFormulaScanner(d);
				default:
					throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "formula scanner"));
			}
		}
	}
}
