/*
 * Turns a GS1 composite component string into a packed bit stream for the base encoder.
 * GenerateBinaryString first writes header bits for a leading AI 10/11/17 date-and-lot prefix or a
 * leading AI 90 prefix; the two are exclusive because both patterns are anchored at the start. It
 * then runs a Generate state machine that switches among numeric, alphanumeric, ISO 646 and alpha
 * compaction, and pads the stream to the capacity that GetCodeLength picks, which also sets Row.
 * Append ORs bits into 16-bit words of valueBytes and advances valueIndex. GenerateBarcodeValue
 * unpacks those words into bytes, so CCB_Value and Column must be set before it runs.
 */
using GrapeCity.ActiveReports.BarCodes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Implementation of the micro pdf417 algorithm.
	/// </summary>
	internal class MicroPdf417Encoder : BarcodeEncoder
	{
		private string ccb_value = default;
		/// <summary>
		/// Holds the encoded bytes that Generate walks. GenerateBinaryString may replace them with
		/// a copy that has an extra U+2000 inserted.
		/// </summary>
		private byte[] byte_value = default;
		private int column = default;
		private enum ENC_MODE { Numeric = 0, Alphanumeric = 1, ISO646 = 2, Alpha = 3 };
		/// <summary>
		/// Holds the current compaction state, which the header code, both Generate loops and
		/// PadValueLength share; each run resets it to Numeric.
		/// </summary>
		private ENC_MODE mode;
		/// <summary>
		/// Overwritten by GetCodeLength as a side effect of choosing a capacity.
		/// </summary>
		private int row = 11;
		protected const byte FNC1 = 240;
		/// <summary>
		/// Gets or sets the Number of columns for current row
		/// </summary>
		public int Column
		{
			get { return column; }
			set { column = value; }
		}

		/// <summary>
		/// Gets the Number of rows
		/// </summary>
		public int Row
		{
			get { return row; }
		}

		/// <summary>
		/// Characters that only ISO 646 mode can encode; finding one in alphanumeric mode forces a
		/// latch.
		/// </summary>
		private const string ONLY_ISO646 = "abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ";
		private enum AIFollowAI90 { None, Other, AI21, AI8004 };
		/// <summary>
		/// valueIndex counts the bits written so far, and valueBytes stores them 16 per element,
		/// most significant bit first.
		/// </summary>
		private int valueIndex = 0;
		private int[] valueBytes;

		/// <summary>
		/// Gets or sets the CCB (Composite Component B of a GS1 composite symbol)
		/// </summary>
		public string CCB_Value
		{
			get { return ccb_value; }
			set
			{
				if (value == null)
					value = string.Empty;
				// Only these characters and U+2000 pass; anything else throws BadValue and keeps
				// the previous value. Null is treated as empty.
				string validation = @"^[A-Za-z0-9!""%&'()+:;<=>?_ *,-./\u2000]*$";
				if (Regex.IsMatch(value, validation))
				{
					byte_value = BarcodeBase.EncodeSpecialCharacters(value, Encoding);
					ccb_value = value;
				}
				else
					throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
			}
		}

		/// <summary>
		/// Gets the ComponentWidth 
		/// </summary>
		public int ComponentWidth
		{
			get
			{
				// Column counts other than 2, 3 or 4 give 0.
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

		/// <summary>
		/// Initializes a new instance of the <see cref="MicroPdf417Encoder"/> class.
		/// </summary>
		public MicroPdf417Encoder() :
			base()
		{
			// Append throws TooBigValue once the write position passes the last element.
			valueBytes = new int[197];//1576 bit - 197 bytes
			valueIndex = 0;
			mode = ENC_MODE.Numeric;
			column = 4;
			SegmentCount = 0;
			SegmentIndex = 0;
			OptionInformation = string.Empty;
			LinkageStatus = Linkage.Linkage920;
			// Defaults are four columns, a numeric start, linkage 920 and byte compaction.
			this.CompactionMode = MicroPDF417SymbolCompactionMode.ByteCompactionMode;
		}

		/// <summary>
		/// Generates the barcode value.
		/// </summary>
		internal override void GenerateBarcodeValue()
		{
			// The order matters: the bits and valueIndex must exist before TransformToByte, and
			// row is final only after the GetCodeLength calls, so GetVersion sees the chosen row
			// count.
			GenerateBinaryString();
			Value = TransformToByte(valueBytes, valueIndex);
			SymbolVersion = GetVersion(column, row);
			base.GenerateBarcodeValue();
		}

		/// <summary>
		/// Unpacks each 16-bit word high byte first and stops once length bits are covered,
		/// rounding up to whole bytes; 20 bits give 3 bytes (word 0 high and low, then word 1
		/// high).
		/// </summary>
		private object TransformToByte(int[] arr, int length)
		{
			var ret = new List<byte>();
			var tmp = length;
			for (int i = 0; i < arr.Length; i++)
			{
				if (tmp > 0)
				{
					ret.Add((byte)((arr[i] & 0xff00) >> 8));
					tmp -= 8;
				}
				if (tmp <= 0)
					break;
				ret.Add((byte)(arr[i] & 0xff));
				tmp -= 8;
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Generate binary string from value
		/// </summary>
		public void GenerateBinaryString()
		{
			var str = ccb_value;
			int index = 0;
			Match match = null;
			// Clears the previous run's bits and state so one encoder can be reused.
			Array.Clear(valueBytes, 0, valueBytes.Length);
			valueIndex = 0;
			mode = ENC_MODE.Numeric;
			if (str != null)
				byte_value = BarcodeBase.EncodeSpecialCharacters(str, Encoding);
			//AI 10 or AI 11 or AI 17
			if ((match = Regex.Match(str, "^(?<DateAI>(((?<ProductDate>11)|(?<ExpireDate>17))[0-9]{6}|(?<NoDate>10)))(?<LotNumber>(10)[^\u2000]+)?")).Success)
			{
				// The pattern matches AI 11 or 17 with six digits of YYMMDD, or AI 10 alone, and
				// optionally an AI 10 lot number that runs up to the first separator.
				var dateAI = match.Groups["DateAI"].Value;//The full date AI
				var productAI = match.Groups["ProductDate"].Value;//if AI="11", then a product's data match  found
				var expireAI = match.Groups["ExpireDate"].Value;//if AI="17", then a expiration date match  found
				var noDateAI = match.Groups["NoDate"].Value;//if AI="10", then no date AI
				var lotNumberAI = match.Groups["LotNumber"].Value;//Lot number data

				//Date and lot number encodation flag
				Append(2, 2);
				// For AI 11 or 17, the 2-bit flag is followed by year*384 + (month-1)*32 + day in
				// 16 bits and then one bit that is 1 for AI 17. For example, 17250315 gives 25*384
				// + 2*32 + 15 = 9679, and index ends past the eight date characters.
				if (!string.IsNullOrEmpty(productAI) || !string.IsNullOrEmpty(expireAI))
				{
					index += 2;
					//Parse to Integer the year, month and day in AI
					int year = int.Parse(dateAI.Substring(index, 2));
					int month = int.Parse(dateAI.Substring(index + 2, 2));
					int day = int.Parse(dateAI.Substring(index + 4, 2));
					//Next 16 bits represent the date
					int binDate = year * 384 + (month - 1) * 32 + day;
					Append(binDate, 16);
					index += 6;

					//0 for AI 11, 1 for AI 17
					Append((string.IsNullOrEmpty(productAI)) ? 1 : 0, 1);
				}
				else if (!string.IsNullOrEmpty(noDateAI))
				{
					// AI 10 without a date adds 3 in 2 bits and skips its two AI digits.
					Append(3, 2);
					index += 2;
				}

				//If lot number specified, shift 2
				if (!string.IsNullOrEmpty(lotNumberAI) && string.IsNullOrEmpty(noDateAI))
					index += 2;
				else if (!string.IsNullOrEmpty(productAI) || !string.IsNullOrEmpty(expireAI))//Else insert a separator after the date
					byte_value = BarcodeBase.EncodeSpecialCharacters(str.Insert(index, '\u2000'.ToString()), Encoding);
			}
			// A leading AI 90 whose data starts with an optional 1-3 digit number (no leading
			// zero) and an upper-case letter gets a header of two 1 bits, a mode hint for the rest
			// of the data, a hint for the following AI, and then the number and letter.
			if ((match = Regex.Match(str, @"^(?<AI90>90)(?<AI90Data>(?<Numeric>[1-9][0-9]?[0-9]?)?(?<UpperCase>[A-Z])[0-9A-Z\*,-./]*)")).Success)//check for AI 90 - keep index position.	
			{
				var ai90 = match.Groups["AI90"].Value;
				var ai90Data = match.Groups["AI90Data"].Value;
				Append(1, 1);
				Append(1, 1);
				index += 2;
				// numExp is 0 when no number is present; exp is the number and letter as written,
				// e.g. "12N".
				int numExp = (match.Groups["Numeric"].Value != string.Empty) ? int.Parse(match.Groups["Numeric"].Value) : 0;
				char charExp = match.Groups["UpperCase"].Value[0];
				string exp = match.Groups["Numeric"].Value + match.Groups["UpperCase"].Value;

				//Go to next string
				var encMode = GetModeOfString(ai90Data.Substring(exp.Length, ai90Data.Length - exp.Length));

				//Sets data type of string
				//Numeric-digits 0-9
				if (encMode == ENC_MODE.Numeric)
					Append(2, 2);
				//Alphanumeric = contains one of *,-./
				else if (encMode == ENC_MODE.Alphanumeric)
					Append(0, 1);
				//Alpha = all upper case
				else if (encMode == ENC_MODE.Alpha)
					Append(3, 2);

				// The follow hint is one 0 bit for None or Other, 2 in 2 bits for AI 21, and 3 in
				// 2 bits for AI 8004.
				var follow = CheckFollow(str, match.Value);
				//Check for AI 21 or AI 8004
				if (follow == AIFollowAI90.None || follow == AIFollowAI90.Other)
					Append(0, 1);
				else if (follow == AIFollowAI90.AI21)
					Append(2, 2);
				else if (follow == AIFollowAI90.AI8004)
					Append(3, 2);

				//Sets type of AI
				int charExpInt = GetAIDataType(charExp);

				//Number or letter outside the short table
				if (numExp >= 31 || charExpInt == -1)
				{
					//Escape value
					Append(31, 5);

					//Append the numeric prefix
					Append(numExp, 10);

					//Append the letter
					Append((charExp - 65), 5);
				}
				else
				{
					// The short form is the number in 5 bits and the letter's code from
					// GetAIDataType in 4 bits, so "12N" gives 12 then 7. Numbers of 31 or more, or
					// letters outside that table, use the escape 31 followed by 10 bits and 5
					// bits.
					Append(numExp, 5);
					Append(charExpInt, 4);
				}

				// index now points past "90", the number and the letter. str2 is the rest of the
				// AI 90 data up to the end of the match.
				index += exp.Length;
				mode = encMode;
				string str2 = str.Substring(index, match.Length - index);

				//If there is a value inside the code
				bool needAdd = false;

				if (!string.IsNullOrEmpty(str2))
				{
					// A U+2000 is appended when another AI follows, or when the data is in alpha
					// mode and nothing follows, in which case index is pulled back one to offset
					// the added character. The AI 90 data is then encoded with the checking
					// Generate, and index moves past str2.
					if (follow == AIFollowAI90.None)
					{
						if (mode == ENC_MODE.Alpha)
						{
							str2 += "\u2000";
							index--;
						}
					}
					else
					{
						str2 += "\u2000";
					}
					var byte_value = BarcodeBase.EncodeSpecialCharacters(str2, Encoding);
					int temp = 0;
					needAdd = Generate(0, byte_value, ref temp, str.Equals(match.Value));//Start generate
					index += str2.Length;//Modify index
				}
				else
				{
					// Empty data counts as needing a separator; when another AI follows, index
					// steps over the existing U+2000.
					needAdd = true;
					if (follow != AIFollowAI90.None)
						index++;
				}

				// The digits of a following AI 21 or 8004 are skipped because the header already
				// flags them. If a separator is still needed, a U+2000 goes into the byte copy
				// after them, and the main pass starts in numeric mode.
				if (follow == AIFollowAI90.AI21)
				{
					index += 2;
					if (needAdd)
						this.byte_value = BarcodeBase.EncodeSpecialCharacters(str.Insert(index, '\u2000'.ToString()), Encoding);
					mode = ENC_MODE.Numeric;
				}
				else if (follow == AIFollowAI90.AI8004)
				{
					index += 4;
					if (needAdd)
						this.byte_value = BarcodeBase.EncodeSpecialCharacters(str.Insert(index, '\u2000'.ToString()), Encoding);
					mode = ENC_MODE.Numeric;
				}
				else if (needAdd && follow != AIFollowAI90.None)
					index -= 1;
			}

			// allSymbols receives a capacity only when Generate looks ahead at a final digit;
			// otherwise it stays 0 and PadValueLength looks the capacity up. A lone 0 bit marks
			// the general method when no prefix header was written.
			int allSymbols = 0;

			//general method flag when nothing has been written yet
			if (valueIndex == 0)
				Append(0, 1);

			//encoding data
			Generate(index, byte_value, ref allSymbols);

			//padding
			PadValueLength(allSymbols);
		}

		/// <summary>
		/// Maps the letter to its 4-bit code in the short table; unlisted letters give -1, which
		/// forces the escape form.
		/// </summary>
		private int GetAIDataType(char charExp)
		{
			int result = -1;

			switch (charExp)
			{
				case 'B':
					result = 0;
					break;
				case 'D':
					result = 1;
					break;
				case 'H':
					result = 2;
					break;
				case 'I':
					result = 3;
					break;
				case 'J':
					result = 4;
					break;
				case 'K':
					result = 5;
					break;
				case 'L':
					result = 6;
					break;
				case 'N':
					result = 7;
					break;
				case 'P':
					result = 8;
					break;
				case 'Q':
					result = 9;
					break;
				case 'R':
					result = 10;
					break;
				case 'S':
					result = 11;
					break;
				case 'T':
					result = 12;
					break;
				case 'V':
					result = 13;
					break;
				case 'W':
					result = 14;
					break;
				case 'Z':
					result = 15;
					break;
			}

			return result;
		}

		/// <summary>
		/// Inspects the character just after the AI 90 match. A match covering the whole string
		/// gives None; a U+2000 (8192) followed by "21" or "8004" gives that AI, and by anything
		/// else gives Other; any other character gives None.
		/// </summary>
		private AIFollowAI90 CheckFollow(string str, string matchValue)
		{
			int length = matchValue.Length;
			if (matchValue.Equals(str))
				return AIFollowAI90.None;

			//Check which AI follows the separator
			if (str[length] == 8192)
			{
				if ((str.Length - (length + 1)) >= 2 && str.Substring(length + 1, 2) == "21")
					return AIFollowAI90.AI21;
				if ((str.Length - (length + 1)) >= 4 && str.Substring(length + 1, 4) == "8004")
					return AIFollowAI90.AI8004;

				return AIFollowAI90.Other;
			}
			return AIFollowAI90.None;
		}

		/// <summary>
		/// Any of * , - . / gives Alphanumeric. Otherwise the result is Alpha when letters
		/// outnumber digits and Numeric in all other cases, including ties and empty input; "AB1"
		/// is Alpha and "A12" is Numeric.
		/// </summary>
		private ENC_MODE GetModeOfString(string str)
		{
			//If there are one special mark in the string - encoding mode is Alphanumeric
			//If there are no mark and only letters and numbers - encoding mode is Alpha or Numeric
			//depends on what more
			int countOfLetters = 0, countOfNumbers = 0;
			var specialList = new List<char>(new[] { '*', ',', '-', '.', '/' });
			foreach (var s in str)
			{
				if (specialList.Contains(s))
					return ENC_MODE.Alphanumeric;
				if (s >= 'A' && s <= 'Z')
					countOfLetters++;
				if (s >= '0' && s <= '9')
					countOfNumbers++;
			}
			return (countOfLetters > countOfNumbers) ? ENC_MODE.Alpha : ENC_MODE.Numeric;
		}

		/// <summary>
		/// Each loop pass writes bits for one or two bytes, or only a latch, in the current mode
		/// and then recomputes rem. After a latch, the same byte is re-read in the new mode.
		/// </summary>
		private void Generate(int index, byte[] value, ref int temp)
		{
			int rem = value.Length - index;
			while (rem > 0)
			{
				byte b = value[index];
				switch (mode)
				{
					case ENC_MODE.Numeric:
						// A lone final digit is sized against the room left in the capacity
						// GetCodeLength picks. With 4 to 6 bits left it takes digit+1 in 4 bits,
						// padded with zeros; otherwise it takes 11*d+10+8 in 7 bits, as if paired
						// with 0xF0. A final 7 with 5 bits left gives 8 and then one 0 bit.
						if (rem == 1)
						{
							if (IsNumeric(b) && b != 0xF0)
							{
								temp = GetCodeLength(column, valueIndex);
								int temp1 = temp - valueIndex;
								if (temp1 >= 4 && temp1 <= 6)
								{
									int n = b - 48 + 1;
									Append(n, 4);
									Append(0, temp1 - 4);
								}
								else if (temp1 >= 7)
								{
									int m = 11 * (b - 48) + 10 + 8;
									Append(m, 7);
								}
								else
								{
									temp = GetCodeLength(column, valueIndex + 4);
									int m = 11 * (b - 48) + 10 + 8;
									Append(m, 7);
								}
								index++;
							}
							else
							{
								Append(0, 4);
								mode = ENC_MODE.Alphanumeric;
							}
						}
						else if (IsNumeric(b) && IsNumeric(value[index + 1]))
						{
							// A numeric pair packs into 7 bits as 11*c1 + c2 + 8, with 0xF0
							// counting as 10; "42" gives 54. Two 0xF0 bytes, a non-numeric byte,
							// or a non-digit last byte emit four 0 bits and latch to alphanumeric.
							if (!(b == 0xF0 && value[index + 1] == 0xF0))
							{
								int c1 = (b == 0xF0 ? 10 : b - 48);
								index++;
								b = value[index];
								int c2 = (b == 0xF0 ? 10 : b - 48);
								index++;

								int total = 11 * c1 + c2 + 8;
								Append(total, 7);
							}
							else
							{
								Append(0, 4);
								mode = ENC_MODE.Alphanumeric;
							}
						}
						else
						{
							Append(0, 4);
							mode = ENC_MODE.Alphanumeric;
						}

						break;
					case ENC_MODE.Alphanumeric:
						// In alphanumeric mode, 0xF0 writes 15 in 5 bits and returns to numeric. A
						// numeric run of six or more, or of four or more that reaches the end,
						// latches to numeric with three 0 bits; shorter runs encode each digit as
						// digit+5 in 5 bits.
						if (b == 0xF0)
						{
							Append(15, 5);
							mode = ENC_MODE.Numeric;
							index++;
						}
						else if (b >= 48 && b <= 57)
						{
							int i = index + 1;
							while (i < value.Length && IsNumeric(value[i]))
							{
								i++;
							}
							if (i - index >= 6 || i - index >= 4 && i == value.Length)
							{
								Append(0, 3);
								mode = ENC_MODE.Numeric;
							}
							else
							{
								Append(b - 48 + 5, 5);
								index++;
							}
						}
						else if (b >= 65 && b <= 90)
						{
							// A-Z take 6 bits as the letter index + 32. An ISO-only character
							// latches with 4 in 5 bits, and * , - . / take 6 bits starting at 58.
							Append(b - 65 + 32, 6);
							index++;
						}
						else if (ONLY_ISO646.IndexOf((char)b) != -1)
						{
							Append(4, 5);
							mode = ENC_MODE.ISO646;
						}
						else
						{
							int idx = "*,-./".IndexOf((char)b);
							if (idx != -1)
								Append(idx + 58, 6);
							index++;
						}
						break;
					case ENC_MODE.ISO646:
						// ISO 646 mode looks ahead first. A run of four or more numeric bytes
						// returns to numeric (three 0 bits) when no ISO-only character follows
						// before the end, or when the run plus the following bytes that are not
						// ISO-only exceeds 10. A non-digit returns to alphanumeric (4 in 5 bits)
						// when more than 10 bytes precede the next ISO-only character.
						if (IsNumeric(b))
						{
							int i = index + 1;
							while (i < value.Length && IsNumeric(value[i]))
							{
								i++;
							}
							if (i - index >= 4)
							{
								while (i < value.Length && ONLY_ISO646.IndexOf((char)value[i]) == -1)
								{
									i++;
								}
								if (i == value.Length || i - index > 10)
								{
									Append(0, 3);
									mode = ENC_MODE.Numeric;
									break;
								}
							}
						}
						else
						{
							int i = index;
							while (i < value.Length && ONLY_ISO646.IndexOf((char)value[i]) == -1)
							{
								i++;
							}
							if (i - index > 10)
							{
								Append(4, 5);
								mode = ENC_MODE.Alphanumeric;
								break;
							}
						}
						// Otherwise the byte is encoded: 0xF0 as 15 in 5 bits with a return to
						// numeric, digits as digit+5 in 5 bits, A-Z from 64 in 7 bits, a-z from 90
						// in 7 bits, and the listed punctuation and space from 232 in 8 bits; 'b'
						// gives 91.
						if (b == 0xF0)
						{
							Append(15, 5);
							mode = ENC_MODE.Numeric;
							index++;
						}
						else if (b >= 48 && b <= 57)
						{
							Append(b - 48 + 5, 5);
							index++;
						}
						else if (b >= 65 && b <= 90)
						{
							Append(b - 65 + 64, 7);
							index++;
						}
						else if (b >= 97 && b <= 122)
						{
							Append(b - 97 + 90, 7);
							index++;
						}
						else
						{
							int idx = "!\"%&'()*+,-./:;<=>?_ ".IndexOf((char)b);
							if (idx != -1)
								Append(idx + 232, 8);
							index++;
						}
						break;
				}
				rem = value.Length - index;
			}
		}

		/// <summary>
		/// Encodes the AI 90 data. It follows the main loop but also handles Alpha mode, and it
		/// returns true when a final 0xF0 in numeric mode is skipped rather than encoded.
		/// checkNextLength is true when the AI 90 match spans the whole string.
		/// </summary>
		private bool Generate(int index, byte[] value, ref int temp, bool checkNextLength)
		{
			bool needAdd = false;
			int rem = value.Length - index;
			while (rem > 0)
			{
				byte b = value[index];
				switch (mode)
				{
					case ENC_MODE.Numeric:
						if (rem == 1)
						{
							if (IsNumeric(b) && b != 0xF0)
							{
								temp = this.GetCodeLength(column, valueIndex);
								int temp1 = temp - valueIndex;
								if (temp1 >= 4 && temp1 <= 6)
								{
									int n = b - 48 + 1;
									Append(n, 4);
									Append(0, temp1 - 4);
								}
								else if (temp1 >= 7)
								{
									int m = 11 * (b - 48) + 10 + 8;
									Append(m, 7);
								}
								else
								{
									temp = GetCodeLength(column, valueIndex + 4);
									int m = 11 * (b - 48) + 10 + 8;
									Append(m, 7);
								}
								index++;
							}
							else if (b == 0xF0)
							{
								needAdd = true;
								index++;
							}
							else
							{
								Append(0, 4);
								mode = ENC_MODE.Alphanumeric;
							}
						}
						else
						{
							// Unlike the main loop, a pair that cannot be packed falls through to
							// the alphanumeric latch.
							if (IsNumeric(b) && IsNumeric(value[index + 1]))
							{
								if (!(b == 0xF0 && value[index + 1] == 0xF0))
								{
									int c1 = (b == 0xF0 ? 10 : b - 48);
									index++;
									b = value[index];
									int c2 = (b == 0xF0 ? 10 : b - 48);
									index++;

									int total = 11 * c1 + c2 + 8;
									Append(total, 7);
									break;
								}
							}
							Append(0, 4);
							mode = ENC_MODE.Alphanumeric;
						}

						break;
					case ENC_MODE.Alphanumeric:
						if (b == 0xF0)
						{
							Append(15, 5);
							mode = ENC_MODE.Numeric;
							index++;
						}
						else if (b >= 48 && b <= 57)
						{
							int i = index + 1;
							while (i < value.Length && IsNumeric(value[i]))
							{
								i++;
							}
							if (i - index >= 6 || i - index >= 4 && i == value.Length)
							{
								Append(0, 3);
								mode = ENC_MODE.Numeric;
							}
							else
							{
								Append(b - 48 + 5, 5);
								index++;
							}
						}
						else if (b >= 65 && b <= 90)
						{
							Append(b - 65 + 32, 6);
							index++;
						}
						else if (ONLY_ISO646.IndexOf((char)b) != -1)
						{
							Append(4, 5);
							mode = ENC_MODE.ISO646;
						}
						else
						{
							int idx = "*,-./".IndexOf((char)b);
							if (idx != -1)
								Append(idx + 58, 6);
							index++;
						}
						break;
					case ENC_MODE.Alpha:
						// In alpha mode, digits take 6 bits as byte+4 ('0' gives 52) and A-Z take
						// 5 bits as the letter index. 0xF0 writes 31 in 5 bits and switches to
						// numeric, except that with checkNextLength set and fewer than 5 bits of
						// capacity left it is skipped.
						if (b >= 48 && b <= 57) /* digit */
						{
							Append(b + 4, 6);
						}
						if (b >= 65 && b <= 90) /* A - Z */
						{
							Append(b - 65, 5);
						}
						if (b == 0xF0)
						{
							if (checkNextLength)
							{
								temp = GetCodeLength(column, valueIndex);
								if (temp - valueIndex < 5)
								{
									index++;
									break;
								}
							}
							Append(31, 5);
							mode = ENC_MODE.Numeric;
						}
						index++;
						break;
				}
				rem = value.Length - index;
			}

			return needAdd;
		}

		/// <summary>
		/// Fills from valueIndex up to the capacity, taking it from Generate or looking it up when
		/// temp is 0. From numeric it first writes up to four 0 bits and moves to alphanumeric,
		/// then repeats 4 in 5 bits and ends with 2 in 4, 1 in 3 or zeros. With 11 bits left in
		/// numeric mode the result is 0000, 00100, 00.
		/// </summary>
		private void PadValueLength(int temp)
		{
			int length = 0;

			//Pad out any unused length
			if (temp == 0)
			{
				temp = GetCodeLength(column, valueIndex);
			}

			length = temp - valueIndex;
			if (length > 0)
			{
				while (length > 0)
				{
					if (mode == ENC_MODE.Numeric)
					{
						mode = ENC_MODE.Alphanumeric;
						if (length >= 4)
						{
							Append(0, 4);
							length -= 4;
						}
						else
						{
							Append(0, length);
							length = 0;
						}
					}
					else
					{
						if (length >= 5)
						{
							Append(4, 5);
							length -= 5;
						}
						else if (length == 4)
						{
							Append(2, 4);
							length -= 4;
						}
						else if (length == 3)
						{
							Append(1, 3);
							length -= 3;
						}
						else
						{
							Append(0, length);
							length = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the smallest capacity, in bits, that holds valueLength for the column count and
		/// sets row to match; 3 columns with 100 bits give 112 bits and 10 rows. Exceeding the
		/// largest capacity throws TooBigValue, and other column counts return 0 and leave row
		/// unchanged.
		/// </summary>
		private int GetCodeLength(int columns, int valueLength)
		{
			int temp = 0;
			switch (columns)
			{
				case 2:
					if (valueLength > 336)
						throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
					if (valueLength <= 336)
					{
						temp = 336;
						row = 26;
					}
					if (valueLength <= 296)
					{
						temp = 296;
						row = 23;
					}
					if (valueLength <= 256)
					{
						temp = 256;
						row = 20;
					}
					if (valueLength <= 208)
					{
						temp = 208;
						row = 17;
					}
					if (valueLength <= 160)
					{
						temp = 160;
						row = 14;
					}
					if (valueLength <= 104)
					{
						temp = 104;
						row = 11;
					}
					if (valueLength <= 56)
					{
						temp = 56;
						row = 8;
					}
					break;
				case 3:
					if (valueLength > 768)
						throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
					if (valueLength <= 768)
					{
						temp = 768;
						row = 44;
					}
					if (valueLength <= 648)
					{
						temp = 648;
						row = 38;
					}
					if (valueLength <= 536)
					{
						temp = 536;
						row = 32;
					}
					if (valueLength <= 416)
					{
						temp = 416;
						row = 26;
					}
					if (valueLength <= 304)
					{
						temp = 304;
						row = 20;
					}
					if (valueLength <= 208)
					{
						temp = 208;
						row = 15;
					}
					if (valueLength <= 152)
					{
						temp = 152;
						row = 12;
					}
					if (valueLength <= 112)
					{
						temp = 112;
						row = 10;
					}
					if (valueLength <= 72)
					{
						temp = 72;
						row = 8;
					}
					if (valueLength <= 32)
					{
						temp = 32;
						row = 6;
					}
					break;
				case 4:
					if (valueLength > 1184)
						throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
					if (valueLength <= 1184)
					{
						temp = 1184;
						row = 44;
					}
					if (valueLength <= 1016)
					{
						temp = 1016;
						row = 38;
					}
					if (valueLength <= 840)
					{
						temp = 840;
						row = 32;
					}
					if (valueLength <= 672)
					{
						temp = 672;
						row = 26;
					}
					if (valueLength <= 496)
					{
						temp = 496;
						row = 20;
					}
					if (valueLength <= 352)
					{
						temp = 352;
						row = 15;
					}
					if (valueLength <= 264)
					{
						temp = 264;
						row = 12;
					}
					if (valueLength <= 208)
					{
						temp = 208;
						row = 10;
					}
					if (valueLength <= 152)
					{
						temp = 152;
						row = 8;
					}
					if (valueLength <= 96)
					{
						temp = 96;
						row = 6;
					}
					if (valueLength <= 56)
					{
						temp = 56;
						row = 4;
					}
					break;
			}
			return temp;
		}

		/// <summary>
		/// The 0xF0 byte counts as numeric because numeric pairs encode it as the value 10.
		/// </summary>
		private bool IsNumeric(byte b)
		{
			return (b >= 48 && b <= 57) || b == 0xF0;
		}

		/// <summary>
		/// Writes the low length bits of value, most significant first, starting at bit valueIndex
		/// and splitting across a word boundary. Bits are ORed in, so the buffer must be cleared
		/// first. With valueIndex 14, Append(5, 3) puts 10 in the low two bits of word 0 and the
		/// final 1 at the top of word 1.
		/// </summary>
		private void Append(int value, int length)
		{
			int index = valueIndex / 16;
			int bitRemaining = 16 - valueIndex % 16;

			valueIndex += length;
			while (length > 0)
			{
				var length1 = length - bitRemaining;
				if (index >= valueBytes.Length)
					throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
				valueBytes[index] |= ((length1 < 0) ? value << -length1 : value >> length1) & 0xffff;

				length -= bitRemaining;
				bitRemaining = 16;
				index++;
			}
		}
	}
}
