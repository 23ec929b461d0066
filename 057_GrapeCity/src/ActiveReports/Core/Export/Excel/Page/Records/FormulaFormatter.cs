using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Formulas;
using NPOI.SS.Formula.Function;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller ParsedFormula.ToString: turns the tokens of a parsed BIFF8 formula
	/// (reverse Polish order) back into formula text. Explicit parentheses are tokens of their own,
	/// so operators are written as they stand. Built-in function names come from NPOI's BIFF8
	/// function table (the NPOI package the project already references). References are written
	/// in A1 or R1C1 style with the formula's top-left cell as base; 3-D references and external
	/// names take their sheet from the external reference data. Defined names of the workbook
	/// (ptgName) and shared-formula pointers (ptgExp) have no text without the workbook, and throw.
	/// </summary>
	internal static class FormulaFormatter
	{
		private static readonly string[] BinaryOperators =
		{
			"+", "-", "*", "/", "^", "&", "<", "<=", "=", ">=", ">", "<>", " ", ",", ":"
		};

		public static string Format(IList tokens, ReferenceStyle rs, CultureInfo culture, ExternalReferenceManager externalData)
		{
			Stack<string> stack = new Stack<string>();
			Append(stack, tokens, rs, culture ?? CultureInfo.InvariantCulture, externalData);
			return stack.Count > 0 ? stack.Pop() : string.Empty;
		}

		private static void Append(Stack<string> stack, IList tokens, ReferenceStyle rs, CultureInfo culture, ExternalReferenceManager externalData)
		{
			if (tokens == null)
			{
				return;
			}
			foreach (FormulaToken token in tokens)
			{
				IfToken ifToken = token as IfToken;
				if (ifToken != null)
				{
					// The branches of IF are stored inside the token; the IF function follows.
					Append(stack, ifToken.TrueTokens, rs, culture, externalData);
					Append(stack, ifToken.FalseTokens, rs, culture, externalData);
					continue;
				}
				int id = BiffFormulaScanner.BaseId((byte)token.Id);
				if (id >= 0x03 && id <= 0x11)
				{
					string right = stack.Pop();
					string left = stack.Pop();
					string op = BinaryOperators[id - 0x03];
					if (id == 0x10)
					{
						op = culture.TextInfo.ListSeparator;
					}
					stack.Push(left + op + right);
					continue;
				}
				switch (id)
				{
					case 0x12: stack.Push("+" + stack.Pop()); break;
					case 0x13: stack.Push("-" + stack.Pop()); break;
					case 0x14: stack.Push(stack.Pop() + "%"); break;
					case 0x15: stack.Push("(" + stack.Pop() + ")"); break;
					case 0x16: stack.Push(string.Empty); break;
					case 0x17: stack.Push(Quote(((StringToken)token).Value)); break;
					case 0x19: FormatAttribute(stack, token as AttributeToken); break;
					case 0x1C: stack.Push(ErrorText(((ErrorToken)token).Code)); break;
					case 0x1D: stack.Push(((BooleanToken)token).Value ? "TRUE" : "FALSE"); break;
					case 0x1E: stack.Push(((IntegerToken)token).Value.ToString(culture)); break;
					case 0x1F: stack.Push(((NumberToken)token).Value.ToString("R", culture)); break;
					case 0x20: stack.Push(ArrayText(token as ArrayConstantToken, culture)); break;
					case 0x21: FormatFunction(stack, (FunctionToken)token, -1, culture); break;
					case 0x22: FormatFunction(stack, (FunctionToken)token, ((VariableFunctionToken)token).ArgumentCount, culture); break;
					case 0x24:
					case 0x2C:
						stack.Push(CellText((CellReferenceToken)token, rs)); break;
					case 0x25:
					case 0x2D:
						stack.Push(AreaText((AreaReferenceToken)token, rs)); break;
					case 0x26:
					case 0x27:
					case 0x28:
					case 0x29:
						// Memory tokens only tell the size of the subexpression that follows.
						break;
					case 0x2A:
					case 0x2B:
						stack.Push(ErrorText(0x17)); break;
					case 0x39:
						{
							ExternalNameToken name = (ExternalNameToken)token;
							ExternalName external = externalData?.GetExternalName(name.SheetIndex, name.NameIndex);
							if (external == null)
							{
								throw Unsupported("external name");
							}
							stack.Push(external.Sheet.ExternalPart.ToString() + "!" + external.Name);
							break;
						}
					case 0x3A:
						{
							Reference3dToken reference = (Reference3dToken)token;
							stack.Push(SheetText(reference.ExternalSheet, reference.SheetIndex, externalData) + CellText(reference, rs));
							break;
						}
					case 0x3B:
						{
							Area3dToken area = (Area3dToken)token;
							stack.Push(SheetText(area.ExternalSheet, area.SheetIndex, externalData) + AreaText(area, rs));
							break;
						}
					case 0x3C:
					case 0x3D:
						stack.Push(ErrorText(0x17)); break;
					case 0x23:
						throw Unsupported("defined name");
					default:
						throw Unsupported("token 0x" + id.ToString("X2", CultureInfo.InvariantCulture));
				}
			}
		}

		private static void FormatAttribute(Stack<string> stack, AttributeToken attribute)
		{
			// tAttrSum is SUM with one argument; IF, CHOOSE, GOTO, volatile and space attributes
			// leave the stack alone.
			if (attribute != null && (attribute.Attribute & 0x10) != 0)
			{
				stack.Push("SUM(" + stack.Pop() + ")");
			}
		}

		private static void FormatFunction(Stack<string> stack, FunctionToken function, int argumentCount, CultureInfo culture)
		{
			int index = function.FunctionIndex & 0x7FFF;
			FunctionMetadata metadata = FunctionMetadataRegistry.GetFunctionByIndex(index);
			if (argumentCount < 0)
			{
				if (metadata == null)
				{
					throw Unsupported("function " + index.ToString(CultureInfo.InvariantCulture));
				}
				argumentCount = metadata.MinParams;
			}
			string[] arguments = new string[argumentCount];
			for (int i = argumentCount - 1; i >= 0; i--)
			{
				arguments[i] = stack.Pop();
			}
			string name;
			int first = 0;
			if (index == 255 && argumentCount > 0)
			{
				// An add-in or user function: its name is the first argument.
				name = arguments[0];
				first = 1;
			}
			else if (metadata != null)
			{
				name = metadata.Name;
			}
			else
			{
				throw Unsupported("function " + index.ToString(CultureInfo.InvariantCulture));
			}
			StringBuilder text = new StringBuilder(name).Append('(');
			for (int i = first; i < arguments.Length; i++)
			{
				if (i > first)
				{
					text.Append(culture.TextInfo.ListSeparator);
				}
				text.Append(arguments[i]);
			}
			stack.Push(text.Append(')').ToString());
		}

		private static string CellText(CellReferenceToken token, ReferenceStyle rs)
		{
			return new CellRange4.Cell(token.Column, token.ColumnRelative, token.Row, token.RowRelative).ToString(rs);
		}

		private static string AreaText(AreaReferenceToken token, ReferenceStyle rs)
		{
			CellRange4.Cell first = new CellRange4.Cell(token.FirstColumn, token.FirstColumnRelative, token.FirstRow, token.FirstRowRelative);
			CellRange4.Cell last = new CellRange4.Cell(token.LastColumn, token.LastColumnRelative, token.LastRow, token.LastRowRelative);
			return first.ToString(rs) + ":" + last.ToString(rs);
		}

		private static string SheetText(ExternalSheet sheet, int sheetIndex, ExternalReferenceManager externalData)
		{
			if (sheet == null && externalData != null)
			{
				sheet = externalData.GetExternalSheet(sheetIndex);
			}
			if (sheet == null)
			{
				throw Unsupported("3-D reference to an unknown sheet");
			}
			return sheet.ExternalPart.ToString() + "!";
		}

		private static string ArrayText(ArrayConstantToken array, CultureInfo culture)
		{
			if (array == null || array.Values == null)
			{
				throw Unsupported("array");
			}
			StringBuilder text = new StringBuilder("{");
			for (int row = 0; row < array.Values.GetLength(0); row++)
			{
				if (row > 0)
				{
					text.Append(';');
				}
				for (int column = 0; column < array.Values.GetLength(1); column++)
				{
					if (column > 0)
					{
						text.Append(culture.TextInfo.ListSeparator);
					}
					object value = array.Values[row, column];
					if (value is string s)
					{
						text.Append(Quote(s));
					}
					else if (value is bool b)
					{
						text.Append(b ? "TRUE" : "FALSE");
					}
					else if (value is double d)
					{
						text.Append(d.ToString("R", culture));
					}
					else if (value is ArrayConstantToken.ErrorValue e)
					{
						text.Append(ErrorText(e.Code));
					}
				}
			}
			return text.Append('}').ToString();
		}

		private static string Quote(string value)
		{
			return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
		}

		internal static string ErrorText(byte code)
		{
			switch (code)
			{
				case 0x00: return "#NULL!";
				case 0x07: return "#DIV/0!";
				case 0x0F: return "#VALUE!";
				case 0x17: return "#REF!";
				case 0x1D: return "#NAME?";
				case 0x24: return "#NUM!";
				default: return "#N/A";
			}
		}

		private static NotSupportedException Unsupported(string what)
		{
			return new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 132, "A formula with a " + what + " cannot be shown as text"));
		}
	}
}
