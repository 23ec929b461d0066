using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Formulas;
using NPOI.SS.Formula.Function;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller Formula2.Parse: reads formula text (after the leading '=') into BIFF8
	/// formula tokens in reverse Polish order, the list ParsedFormula holds. It knows Excel's operator
	/// precedence (comparison, &amp;, + -, * /, ^, sign, %), parentheses, numbers, strings, TRUE/FALSE,
	/// error literals, cell and area references in the context's reference style (with a sheet part
	/// they become 3-D references through the workbook's external reference data), defined names of
	/// the workbook, and calls of built-in functions, whose numbers and argument counts come from
	/// NPOI's BIFF8 function table. References are written in the reference class, functions in the
	/// value class. Array constants and the union/intersection operators are not read.
	/// </summary>
	internal sealed class FormulaParser
	{
		private const byte TokenAdd = 0x03;
		private const byte TokenConcat = 0x08;
		private const byte TokenLess = 0x09;
		private const byte TokenUnaryPlus = 0x12;
		private const byte TokenUnaryMinus = 0x13;
		private const byte TokenPercent = 0x14;
		private const byte TokenParen = 0x15;
		private const byte TokenMissingArgument = 0x16;
		private const byte TokenString = 0x17;
		private const byte TokenError = 0x1C;
		private const byte TokenBool = 0x1D;
		private const byte TokenInteger = 0x1E;
		private const byte TokenNumber = 0x1F;
		private const byte TokenFunction = 0x41;
		private const byte TokenVariableFunction = 0x42;
		private const byte TokenName = 0x23;
		private const byte TokenRef = 0x24;
		private const byte TokenArea = 0x25;
		private const byte TokenRef3d = 0x3A;
		private const byte TokenArea3d = 0x3B;

		private readonly FormulaParserContext context;
		private readonly ArrayList tokens = new ArrayList();
		private string text;
		private int position;

		public FormulaParser(FormulaParserContext context)
		{
			this.context = context;
		}

		public IList Parse(TextReader reader)
		{
			text = reader.ReadToEnd();
			position = 0;
			tokens.Clear();
			ParseComparison();
			SkipSpaces();
			if (position < text.Length)
			{
				throw Error("unexpected '" + text[position] + "'");
			}
			return new ArrayList(tokens);
		}

		private void ParseComparison()
		{
			ParseConcatenation();
			while (true)
			{
				SkipSpaces();
				byte id;
				if (Take("<>")) id = TokenLess + 5;
				else if (Take("<=")) id = TokenLess + 1;
				else if (Take(">=")) id = TokenLess + 3;
				else if (Take("<")) id = TokenLess;
				else if (Take(">")) id = TokenLess + 4;
				else if (Take("=")) id = TokenLess + 2;
				else return;
				ParseConcatenation();
				Add(new FormulaToken((FormulaTokenId)id));
			}
		}

		private void ParseConcatenation()
		{
			ParseAdditive();
			while (SkipSpaces() && Take("&"))
			{
				ParseAdditive();
				Add(new FormulaToken((FormulaTokenId)TokenConcat));
			}
		}

		private void ParseAdditive()
		{
			ParseMultiplicative();
			while (true)
			{
				SkipSpaces();
				byte id;
				if (Take("+")) id = TokenAdd;
				else if (Take("-")) id = TokenAdd + 1;
				else return;
				ParseMultiplicative();
				Add(new FormulaToken((FormulaTokenId)id));
			}
		}

		private void ParseMultiplicative()
		{
			ParsePower();
			while (true)
			{
				SkipSpaces();
				byte id;
				if (Take("*")) id = TokenAdd + 2;
				else if (Take("/")) id = TokenAdd + 3;
				else return;
				ParsePower();
				Add(new FormulaToken((FormulaTokenId)id));
			}
		}

		private void ParsePower()
		{
			ParseSign();
			while (SkipSpaces() && Take("^"))
			{
				ParseSign();
				Add(new FormulaToken((FormulaTokenId)(TokenAdd + 4)));
			}
		}

		/// <summary>In Excel the sign binds tighter than ^: -2^2 is 4.</summary>
		private void ParseSign()
		{
			SkipSpaces();
			if (Take("-"))
			{
				ParseSign();
				Add(new FormulaToken((FormulaTokenId)TokenUnaryMinus));
			}
			else if (Take("+"))
			{
				ParseSign();
				Add(new FormulaToken((FormulaTokenId)TokenUnaryPlus));
			}
			else
			{
				ParsePrimary();
				while (SkipSpaces() && Take("%"))
				{
					Add(new FormulaToken((FormulaTokenId)TokenPercent));
				}
			}
		}

		private void ParsePrimary()
		{
			SkipSpaces();
			if (position >= text.Length)
			{
				throw Error("missing operand");
			}
			char c = text[position];
			if (c == '(')
			{
				position++;
				ParseComparison();
				Expect(')');
				Add(new FormulaToken((FormulaTokenId)TokenParen));
			}
			else if (c == '"')
			{
				Add(new StringToken((FormulaTokenId)TokenString, ReadString()));
			}
			else if (c == '#')
			{
				Add(new ErrorToken((FormulaTokenId)TokenError, ReadError()));
			}
			else if (char.IsDigit(c) || (c == '.' && position + 1 < text.Length && char.IsDigit(text[position + 1])))
			{
				ParseNumber();
			}
			else if (c == '\'')
			{
				string sheet = ReadQuoted();
				Expect('!');
				ParseSheetReference(sheet);
			}
			else
			{
				ParseWord();
			}
		}

		private void ParseNumber()
		{
			int start = position;
			while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
			{
				position++;
			}
			if (position < text.Length && (text[position] == 'E' || text[position] == 'e'))
			{
				position++;
				if (position < text.Length && (text[position] == '+' || text[position] == '-'))
				{
					position++;
				}
				while (position < text.Length && char.IsDigit(text[position]))
				{
					position++;
				}
			}
			double value;
			if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				throw Error("bad number");
			}
			if (value >= 0 && value <= ushort.MaxValue && Math.Floor(value) == value)
			{
				Add(new IntegerToken((FormulaTokenId)TokenInteger, (ushort)value));
			}
			else
			{
				Add(new NumberToken((FormulaTokenId)TokenNumber, value));
			}
		}

		/// <summary>A function call, TRUE/FALSE, a sheet-qualified reference, a reference or a defined name.</summary>
		private void ParseWord()
		{
			int start = position;
			while (position < text.Length && IsWordChar(text[position]))
			{
				position++;
			}
			string word = text.Substring(start, position - start);
			if (word.Length == 0)
			{
				throw Error("unexpected '" + text[position] + "'");
			}
			if (position < text.Length && text[position] == '!')
			{
				position++;
				ParseSheetReference(word);
				return;
			}
			int afterWord = position;
			if (SkipSpaces() && position < text.Length && text[position] == '(')
			{
				ParseFunction(word);
				return;
			}
			position = afterWord;
			string upper = word.ToUpperInvariant();
			if (upper == "TRUE" || upper == "FALSE")
			{
				Add(new BooleanToken((FormulaTokenId)TokenBool, upper == "TRUE"));
				return;
			}
			CellRange4 range;
			if (TryParseRange(word, out range))
			{
				Add(ReferenceToken(range, null));
				return;
			}
			int nameIndex = context.Workbook?.Names.IndexOfKey(word) ?? -1;
			if (nameIndex >= 0)
			{
				Add(new NameToken((FormulaTokenId)TokenName, (ushort)(nameIndex + 1)));
				return;
			}
			throw Error("unknown name '" + word + "'");
		}

		private void ParseSheetReference(string sheetName)
		{
			int start = position;
			while (position < text.Length && IsWordChar(text[position]))
			{
				position++;
			}
			string reference = text.Substring(start, position - start);
			CellRange4 range;
			if (!TryParseRange(reference, out range))
			{
				throw Error("bad reference '" + reference + "'");
			}
			ExternalReferenceManager external = context.Workbook?.Context;
			if (external == null)
			{
				throw Error("a 3-D reference needs the workbook's external reference data");
			}
			ExternalSheet sheet = external.GetExternalSheet(sheetName) ?? external.CreateExternalSheet(sheetName);
			if (sheet == null)
			{
				throw Error("unknown sheet '" + sheetName + "'");
			}
			Add(ReferenceToken(range, sheet));
		}

		private void ParseFunction(string name)
		{
			Expect('(');
			FunctionMetadata metadata = FunctionMetadataRegistry.GetFunctionByName(name.ToUpperInvariant());
			if (metadata == null)
			{
				throw Error("unknown function '" + name + "'");
			}
			int count = 0;
			SkipSpaces();
			if (!Take(")"))
			{
				while (true)
				{
					SkipSpaces();
					if (position < text.Length && (text[position] == ',' || text[position] == ')'))
					{
						Add(new FormulaToken((FormulaTokenId)TokenMissingArgument));
					}
					else
					{
						ParseComparison();
					}
					count++;
					SkipSpaces();
					if (Take(","))
					{
						continue;
					}
					Expect(')');
					break;
				}
			}
			if (count < metadata.MinParams || count > metadata.MaxParams)
			{
				throw Error(name + " takes " + metadata.MinParams + " to " + metadata.MaxParams + " arguments");
			}
			if (metadata.HasFixedArgsLength)
			{
				Add(new FunctionToken((FormulaTokenId)TokenFunction, (ushort)metadata.Index));
			}
			else
			{
				Add(new VariableFunctionToken((FormulaTokenId)TokenVariableFunction, (byte)count, (ushort)metadata.Index));
			}
		}

		/// <summary>
		/// A cell or area in the context's style. CellRange4 keeps relative parts as offsets from the
		/// base cell; tokens keep the cell itself with the relative flags.
		/// </summary>
		private bool TryParseRange(string reference, out CellRange4 range)
		{
			range = CellRange4.Empty;
			if (reference.Length == 0 || reference.IndexOf('.') >= 0)
			{
				return false;
			}
			try
			{
				range = CellRange4.Parse(reference.ToUpperInvariant(), context.ReferenceStyle, context.BaseCell);
			}
			catch (FormatException)
			{
				return false;
			}
			return !range.IsEmpty() && !range.Cell1.IsEmpty();
		}

		private FormulaToken ReferenceToken(CellRange4 range, ExternalSheet sheet)
		{
			CellRange4.Cell baseCell = context.BaseCell;
			CellRange4.Cell first = range.Cell1;
			CellRange4.Cell last = range.Cell2.IsEmpty() ? range.Cell1 : range.Cell2;
			int firstRow = Absolute(first.Row, baseCell.Row.Index);
			int firstColumn = Absolute(first.Col, baseCell.Col.Index);
			if (range.Cell2.IsEmpty())
			{
				CellReferenceToken cell;
				if (sheet == null)
				{
					cell = new ReferenceToken((FormulaTokenId)TokenRef);
				}
				else
				{
					cell = new Reference3dToken((FormulaTokenId)TokenRef3d) { SheetIndex = (ushort)sheet.BiffIndex, ExternalSheet = sheet };
				}
				cell.Row = firstRow;
				cell.Column = firstColumn;
				cell.RowRelative = first.Row.IsRelative;
				cell.ColumnRelative = first.Col.IsRelative;
				return cell;
			}
			AreaReferenceToken area;
			if (sheet == null)
			{
				area = new AreaToken((FormulaTokenId)TokenArea);
			}
			else
			{
				area = new Area3dToken((FormulaTokenId)TokenArea3d) { SheetIndex = (ushort)sheet.BiffIndex, ExternalSheet = sheet };
			}
			area.FirstRow = firstRow;
			area.FirstColumn = firstColumn;
			area.FirstRowRelative = first.Row.IsRelative;
			area.FirstColumnRelative = first.Col.IsRelative;
			area.LastRow = Absolute(last.Row, baseCell.Row.Index);
			area.LastColumn = Absolute(last.Col, baseCell.Col.Index);
			area.LastRowRelative = last.Row.IsRelative;
			area.LastColumnRelative = last.Col.IsRelative;
			return area;
		}

		private static int Absolute(CellRange4.Cell.Element element, int baseIndex)
		{
			return element.IsRelative ? element.Index + baseIndex : element.Index;
		}

		private string ReadString()
		{
			StringBuilder value = new StringBuilder();
			position++;
			while (true)
			{
				if (position >= text.Length)
				{
					throw Error("unterminated string");
				}
				char c = text[position++];
				if (c == '"')
				{
					if (position < text.Length && text[position] == '"')
					{
						value.Append('"');
						position++;
						continue;
					}
					return value.ToString();
				}
				value.Append(c);
			}
		}

		private string ReadQuoted()
		{
			StringBuilder value = new StringBuilder();
			position++;
			while (true)
			{
				if (position >= text.Length)
				{
					throw Error("unterminated sheet name");
				}
				char c = text[position++];
				if (c == '\'')
				{
					if (position < text.Length && text[position] == '\'')
					{
						value.Append('\'');
						position++;
						continue;
					}
					return value.ToString();
				}
				value.Append(c);
			}
		}

		private byte ReadError()
		{
			string[] names = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
			byte[] codes = { 0x00, 0x07, 0x0F, 0x17, 0x1D, 0x24, 0x2A };
			for (int i = 0; i < names.Length; i++)
			{
				if (string.Compare(text, position, names[i], 0, names[i].Length, StringComparison.OrdinalIgnoreCase) == 0)
				{
					position += names[i].Length;
					return codes[i];
				}
			}
			throw Error("unknown error value");
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '$' || c == ':' || c == '[' || c == ']' || c == '\\';
		}

		private bool SkipSpaces()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
			{
				position++;
			}
			return true;
		}

		private bool Take(string s)
		{
			if (string.CompareOrdinal(text, position, s, 0, s.Length) == 0 && position + s.Length <= text.Length)
			{
				position += s.Length;
				return true;
			}
			return false;
		}

		private void Expect(char c)
		{
			SkipSpaces();
			if (position >= text.Length || text[position] != c)
			{
				throw Error("'" + c + "' expected");
			}
			position++;
		}

		private void Add(FormulaToken token)
		{
			tokens.Add(token);
		}

		private FormatException Error(string message)
		{
			return new FormatException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("IsNot"), "\"" + text + "\" (" + message + ")", "formula"));
		}
	}
}
