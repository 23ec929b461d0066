/*
 * Turns a GS1 composite component text into the packed bit stream that the MicroPDF417 base
 * encoder then lays out. The CCB_Value setter checks the text and caches its encoded bytes.
 * __n131650c50f7f051204527ec2 runs GenerateBinaryString, which writes header bits for a leading
 * date/lot or AI 90 prefix, compacts the remaining bytes through EncodeData, and pads the result
 * to a capacity step. It then packs bitBuffer into Value. AppendBits, encodingMode and rowCount
 * are shared state across these stages, and GetDataCapacity changes rowCount each time it is
 * called.
 */
using GrapeCity.ActiveReports.BarCodes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1CompositeComponentEncoder : MicroPdf417Encoder
	{
		private string ccbValue;

		/// <summary>
		/// Encoded form of ccbValue that the compaction steps index with their position counter;
		/// GenerateBinaryString may replace it with a copy that has a U+2000 separator inserted.
		/// </summary>
		private byte[] encodedBytes;

		private int column;

		/// <summary>
		/// Starts at 11, and every GetDataCapacity call overwrites it with the row count of the
		/// capacity step it chose.
		/// </summary>
		private int rowCount = 11;

		/// <summary>
		/// Compaction mode carried from the AI 90 stage into EncodeData and then into
		/// PadToCapacity, so each stage continues in the mode the previous one ended in.
		/// </summary>
		private ENC_MODE encodingMode;

		/// <summary>
		/// 197 words of 16 bits give room for 3152 bits, filled most-significant bit first by
		/// AppendBits; writing past the end throws TooBigValue.
		/// </summary>
		private int[] bitBuffer;

		/// <summary>
		/// Characters that have no Alphanumeric code and so need ISO646 mode; EncodeData repeats
		/// this same set as string literals.
		/// </summary>
		private const string ONLY_ISO646 = "abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ";

		private int bitCount;

		protected const byte FNC1 = 240;

		public int Column
		{
			get
			{
				return column;
			}
			set
			{
				column = value;
			}
		}

		/// <summary>
		/// Only meaningful after generation, because GetDataCapacity sets it while the data is
		/// being sized.
		/// </summary>
		public int Row => rowCount;

		public string CCB_Value
		{
			get
			{
				return ccbValue;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				// Allows letters, digits, the listed punctuation, space and the U+2000 separator.
				// A null value becomes empty, and any other character throws BadValue before any
				// state changes.
				string pattern = "^[A-Za-z0-9!\"%&'()+:;<=>?_ *,-./\u2000]*$";
				if (Regex.IsMatch(value, pattern))
				{
					encodedBytes = BarcodeBase.EncodeWithSpecialChars(value, Encoding);
					ccbValue = value;
				}
				else
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
				}
			}
		}

		/// <summary>
		/// Returns 0 for any column count other than 2, 3 or 4.
		/// </summary>
		public int ComponentWidth
		{
			get
			{
				switch (column)
				{
				case 2:
					return 57;
				case 3:
					return 84;
				case 4:
					return 101;
				default:
					return 0;
				}
			}
		}

		public Gs1CompositeComponentEncoder()
		{
			bitBuffer = new int[197];
			bitCount = 0;
			encodingMode = ENC_MODE.Numeric;
			column = 4;
			SegmentCount = 0;
			SegmentIndex = 0;
			OptionInformation = string.Empty;
			LinkageStatus = Linkage.L920;
			CompactionMode = MicroPDF417SymbolCompactionMode.ByteCompactionMode;
		}

		/// <summary>
		/// The bits must be generated first, because packing them sets Value and the row count they
		/// fix selects SymbolVersion, all before the base step runs.
		/// </summary>
		internal override void __n131650c50f7f051204527ec2()
		{
			GenerateBinaryString();
			Value = PackBytes(bitBuffer, bitCount);
			SymbolVersion = aonf(column, rowCount);
			base.__n131650c50f7f051204527ec2();
		}

		/// <summary>
		/// Emits the high byte and then the low byte of each word and stops once bitLength bits are
		/// covered. For example, 21 bits give the high and low bytes of word 0 and the high byte of
		/// word 1, so 3 bytes.
		/// </summary>
		private object PackBytes(int[] words, int bitLength)
		{
			List<byte> bytes = new List<byte>();
			int remainingBits = bitLength;
			for (int index = 0; index < words.Length; index++)
			{
				if (remainingBits > 0)
				{
					bytes.Add((byte)((65280 & words[index]) >> 8));
					remainingBits -= 8;
				}
				if (remainingBits <= 0)
				{
					break;
				}
				bytes.Add((byte)(255 & words[index]));
				remainingBits -= 8;
			}
			return bytes.ToArray();
		}

		public void GenerateBinaryString()
		{
			string source = ccbValue;
			int position = 0;
			Match match = null;
			// Matches a leading AI 11 or 17 with six date digits, or a bare AI 10, optionally
			// followed by an AI 10 lot number that runs up to the next U+2000.
			if ((match = Regex.Match(source, "^(?<DateAI>(((?<ProductDate>11)|(?<ExpireDate>17))[0-9]{6}|(?<NoDate>10)))(?<LotNumber>(10)[^\\u2000]+)?")).Success)
			{
				string dateAI = match.Groups["DateAI"].Value;
				string productDate = match.Groups["ProductDate"].Value;
				string expireDate = match.Groups["ExpireDate"].Value;
				string noDate = match.Groups["NoDate"].Value;
				string lotNumber = match.Groups["LotNumber"].Value;
				// Writes the two bits 10 before the date fields.
				AppendBits(2, 2);
				if (!string.IsNullOrEmpty(productDate) || !string.IsNullOrEmpty(expireDate))
				{
					position += 2;
					int year = int.Parse(dateAI.Substring(position, 2));
					int month = int.Parse(dateAI.Substring(position + 2, 2));
					int day = int.Parse(dateAI.Substring(position + 4, 2));
					// Packs YYMMDD into 16 bits. For example, 251231 gives 25*384 + 11*32 + 31 =
					// 9983.
					int dateValue = year * 384 + (month - 1) * 32 + day;
					AppendBits(dateValue, 16);
					position += 6;
					// Flag bit: 0 for AI 11 and 1 for AI 17.
					AppendBits(string.IsNullOrEmpty(productDate) ? 1 : 0, 1);
				}
				else if (!string.IsNullOrEmpty(noDate))
				{
					// Without a date, the code writes the bits 11 and steps past the two digits
					// 10.
					AppendBits(3, 2);
					position += 2;
				}
				// When a lot number follows a date, its 10 prefix is skipped so that the lot
				// characters are compacted directly. A date with no lot instead gets a separator
				// inserted right after the date digits.
				if (!string.IsNullOrEmpty(lotNumber) && string.IsNullOrEmpty(noDate))
				{
					position += 2;
				}
				else if (!string.IsNullOrEmpty(productDate) || !string.IsNullOrEmpty(expireDate))
				{
					encodedBytes = BarcodeBase.EncodeWithSpecialChars(source.Insert(position, '\u2000'.ToString()), Encoding);
				}
			}
			// Matches AI 90 followed by an optional 1 to 3 digit number, one uppercase letter, and
			// then uppercase letters, digits or *,-./ only.
			if ((match = Regex.Match(source, "^(?<AI90>90)(?<AI90Data>(?<Numeric>[1-9][0-9]?[0-9]?)?(?<UpperCase>[A-Z])[0-9A-Z\\*,-./]*)")).Success)
			{
				string ai90Data = match.Groups["AI90Data"].Value;
				AppendBits(3, 2);
				position += 2;
				int numericValue = ((match.Groups["Numeric"].Value != string.Empty) ? int.Parse(match.Groups["Numeric"].Value) : 0);
				char upperCase = match.Groups["UpperCase"].Value[0];
				string prefix = match.Groups["Numeric"].Value + match.Groups["UpperCase"].Value;
				// The mode is chosen from the AI 90 data that comes after the number-and-letter
				// prefix.
				ENC_MODE dataMode = DetectEncodingMode(ai90Data.Substring(prefix.Length, ai90Data.Length - prefix.Length));
				switch (dataMode)
				{
				case ENC_MODE.Numeric:
					AppendBits(2, 2);
					break;
				case ENC_MODE.Alphanumeric:
					AppendBits(0, 1);
					break;
				case ENC_MODE.Alpha:
					AppendBits(3, 2);
					break;
				}
				// Header bits tell whether AI 21 or AI 8004 comes right after the AI 90 data: 10
				// for AI 21, 11 for AI 8004, and a single 0 otherwise.
				AIFollowAI90 followingAI = GetFollowingAI(source, match.Value);
				switch (followingAI)
				{
				case AIFollowAI90.None:
				case AIFollowAI90.Other:
					AppendBits(0, 1);
					break;
				case AIFollowAI90.AI21:
					AppendBits(2, 2);
					break;
				case AIFollowAI90.AI8004:
					AppendBits(3, 2);
					break;
				}
				int upperCaseCode = GetUpperCaseCode(upperCase);
				// Letters in the 16-entry table with a number below 31 use 5+4 bits, so 5B writes
				// 5 and 0. Any other case writes the escape 31, then the number in 10 bits, then
				// the letter offset, so 12A writes 31, 12 and 0.
				if (numericValue >= 31 || upperCaseCode == -1)
				{
					AppendBits(31, 5);
					AppendBits(numericValue, 10);
					AppendBits(upperCase - 65, 5);
				}
				else
				{
					AppendBits(numericValue, 5);
					AppendBits(upperCaseCode, 4);
				}
				position += prefix.Length;
				encodingMode = dataMode;
				// Takes the rest of the AI 90 data after the prefix, up to the end of the match.
				string remainder = source.Substring(position, match.Length - position);
				bool endsWithFnc1 = false;
				if (!string.IsNullOrEmpty(remainder))
				{
					// A separator is added when another AI follows, or in Alpha mode. In the Alpha
					// case position is stepped back one, because that separator is not in source.
					if (followingAI != AIFollowAI90.None)
					{
						remainder += '\u2000'.ToString();
					}
					else if (encodingMode == ENC_MODE.Alpha)
					{
						remainder += '\u2000'.ToString();
						position--;
					}
					byte[] remainderBytes = BarcodeBase.EncodeWithSpecialChars(remainder, Encoding);
					int temporarily = 0;
					// Compacts the AI 90 data on its own byte array. The result reports whether it
					// ended on a separator in Numeric mode.
					endsWithFnc1 = EncodeAI90Data(0, remainderBytes, ref temporarily, source.Equals(match.Value));
					position += remainder.Length;
				}
				else
				{
					endsWithFnc1 = true;
					if (followingAI != AIFollowAI90.None)
					{
						position++;
					}
				}
				// The AI 21 or 8004 digits are already signalled by the header bits, so they are
				// skipped. Numeric mode resumes, with a separator reinserted when the AI 90 data
				// ended on one.
				if (followingAI == AIFollowAI90.AI21 || followingAI == AIFollowAI90.AI8004)
				{
					position += ((followingAI == AIFollowAI90.AI21) ? 2 : 4);
					if (endsWithFnc1)
					{
						encodedBytes = BarcodeBase.EncodeWithSpecialChars(source.Insert(position, '\u2000'.ToString()), Encoding);
					}
					encodingMode = ENC_MODE.Numeric;
				}
				else if (endsWithFnc1 && followingAI != AIFollowAI90.None)
				{
					position--;
				}
			}
			int capacity = 0;
			// When neither prefix matched, a single 0 bit is written before the general data.
			if (bitCount == 0)
			{
				AppendBits(0, 1);
			}
			// Compacts everything from position to the end and then fills the rest of the capacity
			// step; capacity stays 0 unless a lone last digit fixed it.
			EncodeData(position, encodedBytes, ref capacity);
			PadToCapacity(capacity);
		}

		private int GetUpperCaseCode(char letter)
		{
			int code = -1;
			switch (letter)
			{
			case 'B':
				code = 0;
				break;
			case 'D':
				code = 1;
				break;
			case 'H':
				code = 2;
				break;
			case 'I':
				code = 3;
				break;
			case 'J':
				code = 4;
				break;
			case 'K':
				code = 5;
				break;
			case 'L':
				code = 6;
				break;
			case 'N':
				code = 7;
				break;
			case 'P':
				code = 8;
				break;
			case 'Q':
				code = 9;
				break;
			case 'R':
				code = 10;
				break;
			case 'S':
				code = 11;
				break;
			case 'T':
				code = 12;
				break;
			case 'V':
				code = 13;
				break;
			case 'W':
				code = 14;
				break;
			case 'Z':
				code = 15;
				break;
			}
			return code;
		}

		/// <summary>
		/// Returns None when nothing follows the AI 90 match, or when the next character is not the
		/// U+2000 separator. Otherwise it looks for 21 or 8004 right after that separator.
		/// </summary>
		private AIFollowAI90 GetFollowingAI(string source, string ai90Match)
		{
			int length = ai90Match.Length;
			if (ai90Match.Equals(source))
			{
				return AIFollowAI90.None;
			}
			if (source[length] == '\u2000')
			{
				if (source.Length - length - 1 >= 2 && source.Substring(length + 1, 2) == "21")
				{
					return AIFollowAI90.AI21;
				}
				if (source.Length - length - 1 >= 4 && source.Substring(length + 1, 4) == "8004")
				{
					return AIFollowAI90.AI8004;
				}
				return AIFollowAI90.Other;
			}
			return AIFollowAI90.None;
		}

		/// <summary>
		/// Any of *,-./ forces Alphanumeric. Otherwise more letters than digits gives Alpha, and
		/// ties or empty text give Numeric; for example, AB12C gives Alpha.
		/// </summary>
		private ENC_MODE DetectEncodingMode(string text)
		{
			int alphaCount = 0;
			int digitCount = 0;
			List<char> alphanumericOnly = new List<char>(new char[5] { '*', ',', '-', '.', '/' });
			for (int index = 0; index < text.Length; index++)
			{
				char character = text[index];
				if (alphanumericOnly.Contains(character))
				{
					return ENC_MODE.Alphanumeric;
				}
				if (character >= 'A' && character <= 'Z')
				{
					alphaCount++;
				}
				if (character >= '0' && character <= '9')
				{
					digitCount++;
				}
			}
			if (alphaCount > digitCount)
			{
				return ENC_MODE.Alpha;
			}
			return ENC_MODE.Numeric;
		}

		/// <summary>
		/// A byte-by-byte state machine over data starting at position. Each pass either emits a
		/// code and advances, or only switches encodingMode, and the loop runs until every byte is
		/// consumed.
		/// </summary>
		private void EncodeData(int position, byte[] data, ref int capacity)
		{
			for (int remaining = data.Length - position; remaining > 0; remaining = data.Length - position)
			{
				byte current = data[position];
				switch (encodingMode)
				{
				case ENC_MODE.Numeric:
				{
					// A lone last digit takes a 4-bit value of digit+1 padded with zeros when 4 to
					// 6 bits remain. Otherwise it is paired with a separator value of 10, so 5
					// gives 11*5+10+8 = 73 in 7 bits.
					if (remaining == 1)
					{
						if (IsNumericOrFnc1(current) && current != 240)
						{
							capacity = GetDataCapacity(column, bitCount);
							int freeBits = capacity - bitCount;
							if (freeBits >= 4 && freeBits <= 6)
							{
								int digitValue = current - 48 + 1;
								AppendBits(digitValue, 4);
								AppendBits(0, freeBits - 4);
							}
							else if (freeBits >= 7)
							{
								int pairValue = 11 * (current - 48) + 8 + 10;
								AppendBits(pairValue, 7);
							}
							else
							{
								// With fewer than 4 bits free, capacity is recomputed as if 4 more
								// bits were used, which moves it to the next step and row count.
								capacity = GetDataCapacity(column, bitCount + 4);
								int pairValue = 11 * (current - 48) + 8 + 10;
								AppendBits(pairValue, 7);
							}
							position++;
						}
						else
						{
							AppendBits(0, 4);
							encodingMode = ENC_MODE.Alphanumeric;
						}
						break;
					}
					// Two digits or separators pack as 11*a+b+8 in 7 bits, with the separator
					// counting as 10; for example, 4 and 7 give 59. Two separators in a row, or
					// any non-digit, latch to Alphanumeric with 0000.
					if (IsNumericOrFnc1(current) && IsNumericOrFnc1(data[position + 1]))
					{
						if (current != 240 || data[position + 1] != 240)
						{
							int first = ((current == 240) ? 10 : (current - 48));
							position++;
							current = data[position];
							int second = ((current == 240) ? 10 : (current - 48));
							position++;
							int combined = 11 * first + second + 8;
							AppendBits(combined, 7);
							break;
						}
					}
					AppendBits(0, 4);
					encodingMode = ENC_MODE.Alphanumeric;
					break;
				}
				case ENC_MODE.Alphanumeric:
				{
					if (current == 240)
					{
						AppendBits(15, 5);
						encodingMode = ENC_MODE.Numeric;
						position++;
						break;
					}
					// A run of at least 6 digits or separators, or at least 4 reaching the end,
					// latches back to Numeric with 000. Otherwise a digit d is written as d+5 in 5
					// bits.
					if (current >= 48 && current <= 57)
					{
						int digitEnd;
						for (digitEnd = position + 1; digitEnd < data.Length && IsNumericOrFnc1(data[digitEnd]); digitEnd++)
						{
						}
						if (digitEnd - position >= 6 || (digitEnd - position >= 4 && digitEnd == data.Length))
						{
							AppendBits(0, 3);
							encodingMode = ENC_MODE.Numeric;
							break;
						}
						AppendBits(current - 48 + 5, 5);
						position++;
						break;
					}
					if (current >= 65 && current <= 90)
					{
						AppendBits(current - 65 + 32, 6);
						position++;
						break;
					}
					// Lowercase letters and the listed punctuation latch to ISO646 with 00100 and
					// are then re-read in that mode. Uppercase letters take 32 to 57, and *,-./
					// take 58 to 62, in 6 bits.
					if ("abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ".IndexOf((char)current) != -1)
					{
						AppendBits(4, 5);
						encodingMode = ENC_MODE.ISO646;
						break;
					}
					int symbolIndex = "*,-./".IndexOf((char)current);
					if (symbolIndex != -1)
					{
						AppendBits(symbolIndex + 58, 6);
					}
					position++;
					break;
				}
				case ENC_MODE.ISO646:
				{
					if (IsNumericOrFnc1(current))
					{
						int runEnd;
						for (runEnd = position + 1; runEnd < data.Length && IsNumericOrFnc1(data[runEnd]); runEnd++)
						{
						}
						// At least 4 digits or separators, followed by more than 10 characters
						// with no ISO646-only character, or reaching the end, latch to Numeric
						// with 000.
						if (runEnd - position >= 4)
						{
							while (runEnd < data.Length && "abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ".IndexOf((char)data[runEnd]) == -1)
							{
								runEnd++;
							}
							if (runEnd == data.Length || runEnd - position > 10)
							{
								AppendBits(0, 3);
								encodingMode = ENC_MODE.Numeric;
								break;
							}
						}
					}
					else
					{
						int iso646Start;
						for (iso646Start = position; iso646Start < data.Length && "abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ".IndexOf((char)data[iso646Start]) == -1; iso646Start++)
						{
						}
						// More than 10 characters before the next ISO646-only one latch back to
						// Alphanumeric with 00100.
						if (iso646Start - position > 10)
						{
							AppendBits(4, 5);
							encodingMode = ENC_MODE.Alphanumeric;
							break;
						}
					}
					if (current == 240)
					{
						AppendBits(15, 5);
						encodingMode = ENC_MODE.Numeric;
						position++;
					}
					else if (current >= 48 && current <= 57)
					{
						AppendBits(current - 48 + 5, 5);
						position++;
					}
					else if (current >= 65 && current <= 90)
					{
						// In ISO646, uppercase letters take 64 to 89 and lowercase letters take 90
						// to 115, both in 7 bits. Punctuation takes 232 plus its index in 8 bits.
						AppendBits(current - 65 + 64, 7);
						position++;
					}
					else if (current >= 97 && current <= 122)
					{
						AppendBits(current - 97 + 90, 7);
						position++;
					}
					else
					{
						int punctuationIndex = "!\"%&'()*+,-./:;<=>?_ ".IndexOf((char)current);
						if (punctuationIndex != -1)
						{
							AppendBits(punctuationIndex + 232, 8);
						}
						position++;
					}
					break;
				}
				}
			}
		}

		/// <summary>
		/// Same state machine as EncodeData, with an Alpha mode added. It returns true when a lone
		/// separator is the last byte while in Numeric mode.
		/// </summary>
		private bool EncodeAI90Data(int position, byte[] data, ref int capacity, bool isWholeValue)
		{
			bool result = false;
			for (int remaining = data.Length - position; remaining > 0; remaining = data.Length - position)
			{
				byte current = data[position];
				switch (encodingMode)
				{
				case ENC_MODE.Numeric:
				{
					if (remaining == 1)
					{
						if (IsNumericOrFnc1(current) && current != 240)
						{
							capacity = GetDataCapacity(column, bitCount);
							int freeBits = capacity - bitCount;
							if (freeBits >= 4 && freeBits <= 6)
							{
								int digitValue = current - 48 + 1;
								AppendBits(digitValue, 4);
								AppendBits(0, freeBits - 4);
							}
							else if (freeBits >= 7)
							{
								int pairValue = 11 * (current - 48) + 8 + 10;
								AppendBits(pairValue, 7);
							}
							else
							{
								capacity = GetDataCapacity(column, bitCount + 4);
								int pairValue = 11 * (current - 48) + 8 + 10;
								AppendBits(pairValue, 7);
							}
							position++;
						}
						else if (current == 240)
						{
							result = true;
							position++;
						}
						else
						{
							AppendBits(0, 4);
							encodingMode = ENC_MODE.Alphanumeric;
						}
						break;
					}
					if (IsNumericOrFnc1(current) && IsNumericOrFnc1(data[position + 1]))
					{
						if (current != 240 || data[position + 1] != 240)
						{
							int first = ((current == 240) ? 10 : (current - 48));
							position++;
							current = data[position];
							int second = ((current == 240) ? 10 : (current - 48));
							position++;
							int combined = 11 * first + second + 8;
							AppendBits(combined, 7);
							break;
						}
					}
					AppendBits(0, 4);
					encodingMode = ENC_MODE.Alphanumeric;
					break;
				}
				case ENC_MODE.Alphanumeric:
				{
					if (current == 240)
					{
						AppendBits(15, 5);
						encodingMode = ENC_MODE.Numeric;
						position++;
						break;
					}
					if (current >= 48 && current <= 57)
					{
						int digitEnd;
						for (digitEnd = position + 1; digitEnd < data.Length && IsNumericOrFnc1(data[digitEnd]); digitEnd++)
						{
						}
						if (digitEnd - position >= 6 || (digitEnd - position >= 4 && digitEnd == data.Length))
						{
							AppendBits(0, 3);
							encodingMode = ENC_MODE.Numeric;
							break;
						}
						AppendBits(current - 48 + 5, 5);
						position++;
						break;
					}
					if (current >= 65 && current <= 90)
					{
						AppendBits(current - 65 + 32, 6);
						position++;
						break;
					}
					if ("abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ".IndexOf((char)current) != -1)
					{
						AppendBits(4, 5);
						encodingMode = ENC_MODE.ISO646;
						break;
					}
					int symbolIndex = "*,-./".IndexOf((char)current);
					if (symbolIndex != -1)
					{
						AppendBits(symbolIndex + 58, 6);
					}
					position++;
					break;
				}
				case ENC_MODE.Alpha:
				{
					// In Alpha mode a digit is written as its byte value plus 4 in 6 bits, so 0
					// gives 52. A letter is written as its offset in 5 bits.
					if (current >= 48 && current <= 57)
					{
						AppendBits(current + 4, 6);
					}
					if (current >= 65 && current <= 90)
					{
						AppendBits(current - 65, 5);
					}
					if (current == 240)
					{
						// For a value made only of the AI 90 element, a separator is dropped when
						// fewer than 5 bits remain in the capacity step. Otherwise 31 is written
						// and the mode switches to Numeric.
						if (isWholeValue)
						{
							capacity = GetDataCapacity(column, bitCount);
							if (capacity - bitCount < 5)
							{
								position++;
								break;
							}
						}
						AppendBits(31, 5);
						encodingMode = ENC_MODE.Numeric;
					}
					position++;
					break;
				}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills up to the capacity step. From Numeric it first writes 0000 and switches to
		/// Alphanumeric, then adds 00100 blocks and finishes with a shorter tail; for example, 13
		/// free bits from Numeric give 4+5 bits plus 0010.
		/// </summary>
		private void PadToCapacity(int capacity)
		{
			int remaining = 0;
			if (capacity == 0)
			{
				capacity = GetDataCapacity(column, bitCount);
			}
			remaining = capacity - bitCount;
			if (remaining > 0)
			{
				while (remaining > 0)
				{
					if (encodingMode == ENC_MODE.Numeric)
					{
						encodingMode = ENC_MODE.Alphanumeric;
						if (remaining >= 4)
						{
							AppendBits(0, 4);
							remaining -= 4;
						}
						else
						{
							AppendBits(0, remaining);
							remaining = 0;
						}
					}
					else if (remaining >= 5)
					{
						AppendBits(4, 5);
						remaining -= 5;
					}
					else if (remaining == 4)
					{
						AppendBits(2, 4);
						remaining -= 4;
					}
					else if (remaining == 3)
					{
						AppendBits(1, 3);
						remaining -= 3;
					}
					else
					{
						AppendBits(0, remaining);
						remaining = 0;
					}
				}
			}
		}

		/// <summary>
		/// Picks the smallest capacity step that holds bits and sets rowCount to match as a side
		/// effect. For example, 4 columns and 100 bits give 152 bits and 8 rows. Past the largest
		/// step it throws TooBigValue, and other column counts give 0.
		/// </summary>
		private int GetDataCapacity(int symbolColumns, int bits)
		{
			int result = 0;
			switch (symbolColumns)
			{
			case 2:
				if (bits > 336)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
				}
				if (bits <= 336)
				{
					result = 336;
					rowCount = 26;
				}
				if (bits <= 296)
				{
					result = 296;
					rowCount = 23;
				}
				if (bits <= 256)
				{
					result = 256;
					rowCount = 20;
				}
				if (bits <= 208)
				{
					result = 208;
					rowCount = 17;
				}
				if (bits <= 160)
				{
					result = 160;
					rowCount = 14;
				}
				if (bits <= 104)
				{
					result = 104;
					rowCount = 11;
				}
				if (bits <= 56)
				{
					result = 56;
					rowCount = 8;
				}
				break;
			case 3:
				if (bitCount > 768)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
				}
				if (bits <= 768)
				{
					result = 768;
					rowCount = 44;
				}
				if (bits <= 648)
				{
					result = 648;
					rowCount = 38;
				}
				if (bits <= 536)
				{
					result = 536;
					rowCount = 32;
				}
				if (bits <= 416)
				{
					result = 416;
					rowCount = 26;
				}
				if (bits <= 304)
				{
					result = 304;
					rowCount = 20;
				}
				if (bits <= 208)
				{
					result = 208;
					rowCount = 15;
				}
				if (bits <= 152)
				{
					result = 152;
					rowCount = 12;
				}
				if (bits <= 112)
				{
					result = 112;
					rowCount = 10;
				}
				if (bits <= 72)
				{
					result = 72;
					rowCount = 8;
				}
				if (bits <= 32)
				{
					result = 32;
					rowCount = 6;
				}
				break;
			case 4:
				if (bits > 1184)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
				}
				if (bits <= 1184)
				{
					result = 1184;
					rowCount = 44;
				}
				if (bits <= 1016)
				{
					result = 1016;
					rowCount = 38;
				}
				if (bits <= 840)
				{
					result = 840;
					rowCount = 32;
				}
				if (bits <= 672)
				{
					result = 672;
					rowCount = 26;
				}
				if (bits <= 496)
				{
					result = 496;
					rowCount = 20;
				}
				if (bits <= 352)
				{
					result = 352;
					rowCount = 15;
				}
				if (bits <= 264)
				{
					result = 264;
					rowCount = 12;
				}
				if (bits <= 208)
				{
					result = 208;
					rowCount = 10;
				}
				if (bits <= 152)
				{
					result = 152;
					rowCount = 8;
				}
				if (bits <= 96)
				{
					result = 96;
					rowCount = 6;
				}
				if (bits <= 56)
				{
					result = 56;
					rowCount = 4;
				}
				break;
			default:
				break;
			}
			return result;
		}

		private bool IsNumericOrFnc1(byte value)
		{
			if (value >= 48 && value <= 57)
			{
				return true;
			}
			if (value != 240)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// ORs value MSB-first across word boundaries. For example, with 13 bits used, appending
		/// 101 puts 1 in the low bit of word 0 and 01 in the top two bits of word 1.
		/// </summary>
		private void AppendBits(int value, int length)
		{
			int wordIndex = bitCount / 16;
			int freeBits = 16 - bitCount % 16;
			bitCount += length;
			while (length > 0)
			{
				int shift = length - freeBits;
				if (wordIndex >= bitBuffer.Length)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
				}
				bitBuffer[wordIndex] |= (((shift < 0) ? (value << -shift) : (value >> shift)) & 0xFFFF);
				length -= freeBits;
				freeBits = 16;
				wordIndex++;
			}
		}

		/// <summary>
		/// Which AI, if any, comes right after the AI 90 data in the value.
		/// </summary>
		private enum AIFollowAI90
		{
			None,
			Other,
			AI21,
			AI8004
		}

		/// <summary>
		/// Compaction modes; only the AI 90 stage handles Alpha.
		/// </summary>
		private enum ENC_MODE
		{
			Numeric,
			Alphanumeric,
			ISO646,
			Alpha
		}
	}
}
