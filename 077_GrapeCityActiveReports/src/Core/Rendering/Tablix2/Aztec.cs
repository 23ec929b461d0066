/*
 * Holds two BarcodeBase subclasses that each turn a value into drawn bars or cells. The first maps
 * each character of arnm to one or two code values from 0 to 18, pads to twenty, and adds a
 * modulo-19 check value plus start and stop codes. It then draws each code as three slots whose
 * bars cover the full height or two thirds or one third of it. The second passes Value to
 * AztecWriter and paints the set cells of the square BitMatrix it returns. In both classes
 * EncodeData must run first, because the sizing and drawing methods read the array or matrix it
 * fills; CalculateModuleSize then sets InnerModuleSize, and GetSize works out the extent before
 * Draw.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
#pragma warning disable 1591
    internal class Code93Barcode : BarcodeBase
    {
        /// <summary>
        /// Marks a CharEntry whose character needs only one code value; EncodeData skips writing
        /// Val2 when it equals this.
        /// </summary>
        const byte ND = 255; // byte value for ND(Not Defined) object

        struct BarPattern
        {
            /// <summary>
            /// Indexed by code value. Entries 0 to 18 are the values EncodeData writes for
            /// characters, padding and check, 19 is the start pattern and 20 the stop pattern. Each
            /// of the three numbers sets how one slot is drawn in Draw, and 0 leaves the slot
            /// blank.
            /// </summary>
            public static BarPattern[] Datas = new BarPattern[]
            {
				new BarPattern(//0
						1, 4, 4
						), 

				new BarPattern (//1
						1, 1, 4
						),

				new BarPattern (//2
						1, 3, 2
						),

				new BarPattern (//3
						3, 1, 2
						),

				new BarPattern(//4
						1, 2, 3
						),


				new BarPattern (//5
						1, 4, 1 
						),

				new BarPattern(//6
						3, 2, 1
						),

				new BarPattern(//7
						2, 1, 3 
						),
 			

				new BarPattern (//8
						2, 3, 1
						),
 				 

				new BarPattern(//9
						4, 1, 1
						),
 
			
				new BarPattern(
						4, 1, 4
						),

				new BarPattern (
						3, 2, 4
						),

				new BarPattern (
						3, 4, 2
						),

				new BarPattern(
						2, 3, 4
						),

				new BarPattern(
						4, 3, 2
						),


				new BarPattern(
						2, 4, 3
						),

				new BarPattern(
						4, 2, 3
						),

				new BarPattern(
						4, 4, 1
						),
 				 
				//(all octets are '1')
				new BarPattern(
						1, 1, 1
						),

				new BarPattern(//Start
						0, 1, 3
						),
 
			
				new BarPattern(//Stop
						3, 1, 0
						)
            };

			/// <summary>
			/// Always three entries, one per drawing slot, read in order by Draw.
			/// </summary>
			public byte[] Maps;

			public BarPattern(byte b1, byte b2, byte b3)
            {
				Maps = new byte[3];
				Maps[0] = b1;
				Maps[1] = b2;
				Maps[2] = b3;
            }
        }

		// Structure for character,ASCII code mapping.
		struct CharEntry
		{
			/// <summary>
			/// EncodeData searches this linearly until it finds a match or reaches the closing '\0'
			/// entry. Digits, '-' and the accented letters give a single value. Each ASCII letter
			/// gives a shift value of 11, 12 or 13 followed by a digit value, and lower case shares
			/// the upper case codes, so 'k' and 'K' both yield 12, 0.
			/// </summary>
			public static CharEntry[] Datas = new CharEntry[]
			{
				new CharEntry (
						'0', 0, ND
						),

				new CharEntry (
						'1', 1, ND
						),

				new CharEntry (
						'2', 2, ND
						),

				new CharEntry (
						'3', 3, ND
						),

				new CharEntry (
						'4', 4, ND
						),

				new CharEntry (
						'5', 5, ND
						),

				new CharEntry (
						'6', 6, ND
						),

				new CharEntry (
						'7', 7, ND
						),

				new CharEntry (
						'8', 8, ND
						),

				new CharEntry (
						'9', 9, ND
						),

				new CharEntry (
						'-', 10, ND
						),

				new CharEntry (
						'Á', 11, ND
						),

				new CharEntry (
						'Â', 12, ND
						),

				new CharEntry (
						'Ã', 13, ND
						),

				new CharEntry (
						'Ä', 14, ND
						),

				new CharEntry (
						'Å', 15, ND
						),

			    new CharEntry (
						'Æ', 16, ND
						),

				new CharEntry (
						'Ç', 17, ND
						),

				new CharEntry (
						'È', 18, ND
						),

				new CharEntry (
						'A', 11, 0
						),

				new CharEntry (
						'B', 11, 1
						),

				new CharEntry (
						'C', 11, 2
						),

				new CharEntry (
						'D', 11, 3
						),

				new CharEntry (
						'E', 11, 4
						),

				new CharEntry (
						'F', 11, 5
						),

				new CharEntry (
						'G', 11, 6
						),

				new CharEntry (
						'H', 11, 7
						),

				new CharEntry (
						'I', 11, 8
						),

				new CharEntry (
						'J', 11, 9
						),

				new CharEntry (
						'K', 12, 0
						),

				new CharEntry (
						'L', 12, 1
						),

				new CharEntry (
						'M', 12, 2
						),

				new CharEntry (
						'N', 12, 3
						),

				new CharEntry (
						'O', 12, 4
						),

				new CharEntry (
						'P', 12, 5
						),

				new CharEntry (
						'Q', 12, 6
						),

				new CharEntry (
						'R', 12, 7
						),

				new CharEntry (
						'S', 12, 8
						),

				new CharEntry (
						'T', 12, 9
						),

				new CharEntry (
						'U', 13, 0
						),

				new CharEntry (
						'V', 13, 1
						),

				new CharEntry (
						'W', 13, 2
						),

				new CharEntry (
						'X', 13, 3
						),

				new CharEntry (
						'Y', 13, 4
						),

				new CharEntry (
						'Z', 13, 5
						),


				new CharEntry (
						'a', 11, 0
						),

				new CharEntry (
						'b', 11, 1
						),

				new CharEntry (
						'c', 11, 2
						),

				new CharEntry (
						'd', 11, 3
						),

				new CharEntry (
						'e', 11, 4
						),

				new CharEntry (
						'f', 11, 5
						),

				new CharEntry (
						'g', 11, 6
						),

				new CharEntry (
						'h', 11, 7
						),

				new CharEntry (
						'i', 11, 8
						),

				new CharEntry (
						'j', 11, 9
						),

				new CharEntry (
						'k', 12, 0
						),

				new CharEntry (
						'l', 12, 1
						),

				new CharEntry (
						'm', 12, 2
						),

				new CharEntry (
						'n', 12, 3
						),

				new CharEntry (
						'o', 12, 4
						),

				new CharEntry (
						'p', 12, 5
						),

				new CharEntry (
						'q', 12, 6
						),

				new CharEntry (
						'r', 12, 7
						),

				new CharEntry (
						's', 12, 8
						),

				new CharEntry (
						't', 12, 9
						),

				new CharEntry (
						'u', 13, 0
						),

				new CharEntry (
						'v', 13, 1
						),

				new CharEntry (
						'w', 13, 2
						),

				new CharEntry (
						'x', 13, 3
						),

				new CharEntry (
						'y', 13, 4
						),

				new CharEntry (
						'z', 13, 5
						),

				new CharEntry (
						'\0', 0, 0
						)
		};

			public char Char;
			public byte Val1;
			public byte Val2;

			public CharEntry(char ch, byte val1, byte val2)
			{ Char = ch; Val1 = val1; Val2 = val2; }
		}

		/// <summary>
		/// Filler code value written after the data until twenty values are present.
		/// </summary>
		const byte CODE_CC4 = 14;



		protected override void EncodeData()
		{
			base.EncodeData();

            // Input longer than twenty characters is rejected here. Shorter input can still yield
            // more than twenty values, because letters take two, and the extra values are cut off
            // below.
            if (arnm.Length > 20)
            {
                throw new GrapeCity.ActiveReports.BarCodes.BarCodeException(BarCodes.BarCodeException.ErrorCodes.TooBigValue);
            }
            // Sized so the loop can pass index 21 by up to two values before the break and still
            // leave room for the check and stop codes.
            byte[] buf = new byte[24];

            int j, k;
			// Start code
			int i = 0;
			// Code 19 selects the start pattern in BarPattern.Datas.
			buf[i++] = 19;

			for (j = 0; j < arnm.Length; j++)
			{
				// milt-octet decoder of character
				for (k = 0; CharEntry.Datas[k].Char != '\0' && CharEntry.Datas[k].Char != arnm[j]; k++) ;
				// Reaching the sentinel means no entry matched. A '\0' in the input also ends up
				// here, because the scan stops at the sentinel.
				if (CharEntry.Datas[k].Char == '\0')
				{ // Irregular character error
                    throw new GrapeCity.ActiveReports.BarCodes.BarCodeException(BarCodes.BarCodeException.ErrorCodes.BadValue);
				}

				buf[i++] = CharEntry.Datas[k].Val1;
				if (CharEntry.Datas[k].Val2 != ND) buf[i++] = CharEntry.Datas[k].Val2;
				// Stops once past index 21; values beyond that are dropped when i is reset to 21.
				if (i > 21) break;
			}

			// Pad up to the fixed length.
			while (i < 21)
			{
				buf[i] = CODE_CC4;
				i++;
			}

			// Whether the data fell short, filled exactly or overran, exactly twenty values now
			// sit at indices 1 to 20.
			i = 21;
			// Packing end

			// Calculate check code
			const int mod = 19;
			// The check value makes the sum of the data and check a multiple of 19. Example: 'A'
			// gives 11, 0 and eighteen padding 14s, which sum to 263; 263 % 19 is 16, so the check
			// is 3.
			int sum = 0;
			for (j = 1; j < i; j++) sum += buf[j];
			int remain = sum % mod;
			if (remain != 0) remain = mod - remain;
			buf[i++] = (byte)remain;
			// Calculate end

			// Insert stopper
			buf[i++] = 20;

			// Copy to member, data resize to finally array size.
			arnn = new byte[i];
			// arnn always ends up 23 values long: start, twenty data values, check and stop.
			System.Array.Copy(buf, arnn, i);
			// Copy end
		}


		protected override void CalculateModuleSize()
		{
			double DemandRealWidth, InnerModuleWidth;

			int codecount = arnn.Length;
			// Measures the symbol in tenths of a module: five modules per code plus one between
			// neighbours, times ten. For 23 codes that is 1150 + 220 = 1370.
			DemandRealWidth = codecount * 50 + (codecount - 1) * 10;

			DemandRealWidth += 0;

			// Starting module size. The clip branch below never goes below the value held at that
			// point.
			InnerModuleSize = 470.0;

			if (DpiX != -1) __n258cf5fc0db750e348b7ab62();


			if (ClipSize.Width == -1)
			{
				InnerModuleWidth = InnerModuleSize;
			}
			else
			{
				double cipzide = ClipSize.Width;
				if (cipzide < 0.0) cipzide = 0.0;

				// Dividing out the factor of ten gives the module size at which GetSize's width
				// equals the clip width. For example, a width of 137000 over 137 modules gives
				// 1000.
				InnerModuleWidth = cipzide * 10 / DemandRealWidth;
				InnerModuleSize = InnerModuleWidth < InnerModuleSize ? InnerModuleSize : InnerModuleWidth;
			}
		}

		protected override System.Drawing.SizeF GetSize()
		{
			double RealHeight;

			int codecount = arnn.Length;
			// Five modules per code plus one between codes, so 23 codes span 137 modules; at 470
			// that is 64390.
			arno = (codecount * 5 * InnerModuleSize + (codecount - 1) * InnerModuleSize);

			double RealWidth = arno;

			// The height is six modules, scaled by DpiY/DpiX to match the vertical resolution.
			if (DpiX != -1)
				RealHeight = InnerModuleSize * DpiY * 6.0 / DpiX;
			else
				RealHeight = InnerModuleSize * 6.0;

			// Both sides are truncated to whole units.
			return new System.Drawing.SizeF((float)(int)RealWidth, (float)(int)RealHeight);
		}

		protected override void Draw(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice IGraphics)
		{
			// Thirds of the height define the four bar shapes drawn below.
			double AssemblyHeight = m_RealSize.Height / 3.0;
			int codecount = arnn.Length;
			double AssemblyWidth = 0.0;

			for (int CodeCount = 0; CodeCount < codecount; CodeCount++)
			{
				// Bar pattern of the current code.
				int decodeindex = arnn[CodeCount];

				byte[] work = BarPattern.Datas[decodeindex].Maps;

				for (int i = 0; i < 3; i++)
				{
					switch (work[i])
					{
						case 1: // full height
                            arof(IGraphics, AssemblyWidth, 0, AssemblyWidth + arod(InnerModuleSize), AssemblyHeight * 3);
							break;

						case 2: // top and middle
                            arof(IGraphics, AssemblyWidth, 0, AssemblyWidth + arod(InnerModuleSize), AssemblyHeight * 2);
							break;

						case 3: // middle and bottom
                            arof(IGraphics, AssemblyWidth, AssemblyHeight, AssemblyWidth + arod(InnerModuleSize), AssemblyHeight * 3);
							break;

						case 4: // middle only
                            arof(IGraphics, AssemblyWidth, AssemblyHeight, AssemblyWidth + arod(InnerModuleSize), AssemblyHeight * 2);
							break;

						default: // Blank
							break;
					}
					// Each slot moves on two modules whether or not a bar was drawn, so every code
					// takes up six modules.
					AssemblyWidth += (InnerModuleSize * 2);
				}
			}
		}
	}

	internal class AztecBarcode : BarcodeBase
	{
		/// <summary>
		/// Lower bound for InnerModuleSize before any scaling.
		/// </summary>
		const double MinModuleSize = 250.0;
		/// <summary>
		/// Set only by EncodeData; the other methods read its Dimension and cells.
		/// </summary>
		BitMatrix bitMatrix;

		/// <summary>
		/// Passed as they stand as the ERROR_CORRECTION and AZTEC_LAYERS hints. They are read only
		/// in EncodeData, so a later change has no effect until it runs again.
		/// </summary>
		public int? ErrorCorrection = 25;
		public int? Layers = 0;

		protected override void CalculateModuleSize()
		{
			double dimension = bitMatrix.Dimension;
			InnerModuleSize = System.Math.Max(InnerModuleSize, MinModuleSize);

			if (DpiX != -1) __n258cf5fc0db750e348b7ab62();

			// widen modules to fill given width
			if (ClipSize.Width > 0f)
			{
				// Example: a clip width of 10000 over a 19-cell symbol gives about 526, which
				// replaces any smaller size.
				InnerModuleSize = System.Math.Max(ClipSize.Width / dimension, InnerModuleSize);
			}
		}

		protected override System.Drawing.SizeF GetSize()
		{
			double dimension = bitMatrix.Dimension;

			// arnp is the vertical module size, scaled by DpiY/DpiX and held at 1 or more. Draw
			// reads it, so GetSize has to run before Draw.
			arnp = InnerModuleSize;
			if (DpiX != -1)
				arnp = arnp * DpiY / DpiX;

			if (arnp < 1) arnp = 1.0;
			// These rounded totals are reused in Draw, which stretches the last column and row out
			// to the same edges.
			arno = System.Math.Round(dimension * InnerModuleSize);

			return new System.Drawing.SizeF((float)arno, (float)System.Math.Round(dimension * arnp));
		}

		protected override void EncodeData()
		{
			base.EncodeData();

			var aztec_encoder = new AztecWriter();
			bitMatrix = aztec_encoder.encode(Value, new System.Collections.Generic.Dictionary<ZXing.EncodeHintType, object> {
				{ ZXing.EncodeHintType.AZTEC_LAYERS, Layers },
				{ ZXing.EncodeHintType.ERROR_CORRECTION, ErrorCorrection },
				{ ZXing.EncodeHintType.CHARACTER_SET, Encoding.BodyName }
				});
		}

		protected override void Draw(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice g)
		{
			int dimension = bitMatrix.Dimension;

			double currentY = 0.0;

			for (int y = 0; y < dimension; y++)
			{
				double currentX = 0.0;

				for (int x = 0; x < dimension; x++)
				{
					if (bitMatrix[x, y])
					{
						// Each cell's corners are truncated separately from running sums, so
						// neighbouring cells share edges without gaps.
						int X = (int)currentX;
						int Y = (int)currentY;
						int X0 = (int)(currentX + InnerModuleSize);
						int Y0 = (int)(currentY + arnp);
						// The last column and row reach the rounded total from GetSize, so
						// truncation does not leave the outer edge short.
						if (x == dimension - 1)
						{
							X0 = (int)System.Math.Round(dimension * InnerModuleSize);
						}
						if (y == dimension - 1)
						{
							Y0 = (int)System.Math.Round(dimension * arnp);
						}
						arof(g, X, Y, X0, Y0);
					}
					currentX += InnerModuleSize;
				}
				currentY += arnp;
			}
		}
	}

#pragma warning restore 1591
}
