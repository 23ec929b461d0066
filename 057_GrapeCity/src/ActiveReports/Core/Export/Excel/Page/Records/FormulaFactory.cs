/*
 * Builds the two kinds of CellFormula: parsed from a token list, or unparsed from stored bytes.
 * The unparsed kind is accepted only for BIFF version 8, and any other version throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class FormulaFactory
	{
		public static CellFormula GetUnparsed(FormulaData data, ExternalReferenceManager externalData)
		{
			if (data.BiffVersion == 8)
			{
				return new UnparsedFormula(data, externalData);
			}

			throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "Formula Factory"));
		}

		public static CellFormula GetParsed(IList tokens, ExternalReferenceManager externalData)
		{
			return new ParsedFormula(tokens, externalData);
		}
	}
}
