using System;
using System.Collections;
using System.Globalization;
using System.IO;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Formulas;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (FormulaFactory.GetParsed, Formula2): a formula as a list of
	/// FormulaToken. Reference tokens move themselves (ICellReferenceUpdater for the formula's own
	/// sheet, IReferenceUpdatable for 3-D references); the token lists inside IF and array tokens are
	/// walked too.
	/// </summary>
	internal sealed class ParsedFormula : CellFormula
	{
		private readonly IList tokens;

		public ParsedFormula(IList tokens, ExternalReferenceManager externalData)
			: base(externalData)
		{
			this.tokens = tokens;
		}

		public override bool IsParsed => true;

		public override IList Tokens => tokens;

		/// <summary>
		/// The tokens encoded as BIFF8 formula bytes (a new encoding on each call, as the tokens may
		/// have moved since).
		/// </summary>
		public override FormulaData Data
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				RecordManager manager = RecordManager.GetManager(8, stream);
				new FormulaSerializer().Write(manager, tokens);
				manager.BinaryWriter.Flush();
				byte[] bytes = stream.ToArray();
				return new FormulaData(8, bytes.Length, bytes);
			}
		}

		public override string ToString(ReferenceStyle rs, CultureInfo culture)
		{
			return FormulaFormatter.Format(tokens, rs, culture, externalData);
		}

		public override void Insert(CellRange4 inserted, ShiftDirection shift, bool grow)
		{
			foreach (FormulaToken token in AllTokens(tokens))
			{
				(token as ICellReferenceUpdater)?.Update(inserted, shift, grow);
			}
		}

		public override void Insert3d(CellRange4 inserted, ShiftDirection shift, bool grow, ExternalSheet updated)
		{
			foreach (FormulaToken token in AllTokens(tokens))
			{
				(token as IReferenceUpdatable)?.Update(inserted, shift, grow, updated);
			}
		}

		public override void ChangeSheet3d(ExternalSheet oldSheet, ExternalSheet newSheet)
		{
			foreach (FormulaToken token in AllTokens(tokens))
			{
				IReferenceUpdatable reference = token as IReferenceUpdatable;
				if (reference != null && reference.ExternalSheet == oldSheet)
				{
					reference.ExternalSheet = newSheet;
				}
			}
		}

		public override bool ContainsSheet3d(ExternalSheet sheet)
		{
			foreach (FormulaToken token in AllTokens(tokens))
			{
				IReferenceUpdatable reference = token as IReferenceUpdatable;
				if (reference != null && reference.ExternalSheet == sheet)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The tokens of the list and of the lists inside its IF and array tokens.</summary>
		private static IEnumerable AllTokens(IList list)
		{
			if (list == null)
			{
				yield break;
			}
			foreach (FormulaToken token in list)
			{
				yield return token;
				IfToken ifToken = token as IfToken;
				if (ifToken != null)
				{
					foreach (FormulaToken inner in AllTokens(ifToken.TrueTokens))
					{
						yield return inner;
					}
					foreach (FormulaToken inner in AllTokens(ifToken.FalseTokens))
					{
						yield return inner;
					}
				}
				ArrayToken arrayToken = token as ArrayToken;
				if (arrayToken != null && arrayToken.TokensArrays != null)
				{
					foreach (IList array in arrayToken.TokensArrays)
					{
						foreach (FormulaToken inner in AllTokens(array))
						{
							yield return inner;
						}
					}
				}
			}
		}
	}
}
