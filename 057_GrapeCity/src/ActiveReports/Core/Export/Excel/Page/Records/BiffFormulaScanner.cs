using System;
using GrapeCity.SharpCells.Implementation.Formulas;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller FormulaScanner.GetFormulaScanner: steps through the tokens of BIFF8
	/// formula bytes. Next moves CurrentPosition to the next token's id byte and returns that id; at
	/// the end of the token bytes (FormulaLength) it returns id 0, which no token has. Sizes are the
	/// BIFF8 token sizes, id byte included; class variants (0x40-0x7F) size as their base token.
	/// </summary>
	internal sealed class BiffFormulaScanner : FormulaScanner
	{
		private int next;

		public BiffFormulaScanner(FormulaData d)
			: base(d)
		{
		}

		public override FormulaTokenId Next()
		{
			if (CurrentPosition >= 0 && CurrentPosition < Data.FormulaLength)
			{
				next = CurrentPosition + TokenSize(Data.Data, CurrentPosition);
			}
			CurrentPosition = next;
			if (CurrentPosition >= Data.FormulaLength)
			{
				CurrentPosition = Data.FormulaLength;
				return (FormulaTokenId)0;
			}
			return (FormulaTokenId)Data.Data[CurrentPosition];
		}

		/// <summary>The id with its class bits folded away (0x44 and 0x64 give 0x24).</summary>
		public static int BaseId(byte id)
		{
			return id >= 0x20 ? (id & 0x1F) | 0x20 : id;
		}

		private static int TokenSize(byte[] data, int position)
		{
			byte id = data[position];
			switch (BaseId(id))
			{
				case 0x01: // ptgExp
				case 0x02: // ptgTbl
					return 5;
				case 0x17: // ptgStr: length, option byte, then 1 or 2 bytes a character
					{
						int length = data[position + 1];
						bool wide = (data[position + 2] & 0x01) != 0;
						return 3 + (wide ? 2 * length : length);
					}
				case 0x19: // ptgAttr; tAttrChoose carries a jump table of (w + 1) words
					{
						int grbit = data[position + 1];
						int w = BitConverter.ToUInt16(data, position + 2);
						return (grbit & 0x04) != 0 ? 4 + 2 * (w + 1) : 4;
					}
				case 0x1C: // ptgErr
				case 0x1D: // ptgBool
					return 2;
				case 0x1E: // ptgInt
					return 3;
				case 0x1F: // ptgNum
					return 9;
				case 0x20: // ptgArray
					return 8;
				case 0x21: // ptgFunc
					return 3;
				case 0x22: // ptgFuncVar
					return 4;
				case 0x23: // ptgName
					return 5;
				case 0x24: // ptgRef
				case 0x2A: // ptgRefErr
				case 0x2C: // ptgRefN
					return 5;
				case 0x25: // ptgArea
				case 0x2B: // ptgAreaErr
				case 0x2D: // ptgAreaN
					return 9;
				case 0x26: // ptgMemArea
				case 0x27: // ptgMemErr
				case 0x28: // ptgMemNoMem
					return 7;
				case 0x29: // ptgMemFunc
					return 3;
				case 0x39: // ptgNameX
				case 0x3A: // ptgRef3d
				case 0x3C: // ptgRefErr3d
					return 7;
				case 0x3B: // ptgArea3d
				case 0x3D: // ptgAreaErr3d
					return 11;
				default: // operators, parenthesis, missing argument
					return 1;
			}
		}
	}
}
