using System;
using System.Drawing;
using GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Base of the two QR code encoders (BarCodeEncoderBase for Model 2, QrModel1Encoder for Model 1),
	/// written from their calls and QrCodeRenderer's: it writes the value as one segment (numeric,
	/// alphanumeric or byte) into DataBuffer, lets the model pad it, splits it into blocks with their
	/// Reed-Solomon codewords, has the model draw its fixed patterns and place the codewords, then
	/// applies the mask (the given one, or the one with the lowest penalty) and the format and
	/// version information. Structured append (Connection) is not written into the symbol.
	/// </summary>
	internal abstract class IQrCodeEncoder : BarcodeBase
	{
		/// <summary>
		/// One row of a model's version table.
		/// </summary>
		internal sealed class VersionInfo
		{
			/// <summary>
			/// The blocks of one error correction level: BlockCount1 blocks of BlockSize1 codewords
			/// (DataCount1 of them data), then BlockCount2 blocks one codeword longer, with one
			/// data codeword more.
			/// </summary>
			internal sealed class ErrorInfo
			{
				public readonly int BlockCount1;
				public readonly int BlockSize1;
				public readonly int DataCount1;
				public readonly int BlockCount2;
				public readonly int DataCount2;

				public ErrorInfo(int blockCount1, int blockSize1, int dataCount1, int blockCount2 = 0)
				{
					BlockCount1 = blockCount1;
					BlockSize1 = blockSize1;
					DataCount1 = dataCount1;
					BlockCount2 = blockCount2;
					DataCount2 = blockCount2 == 0 ? 0 : dataCount1 + 1;
				}

				public int DataCount => BlockCount1 * DataCount1 + BlockCount2 * DataCount2;

				public int AllCount => BlockCount1 * BlockSize1 + BlockCount2 * (BlockSize1 + 1);

				public int EccCount => AllCount - DataCount;
			}

			public readonly int VersionBits;
			public readonly int TotalCodewords;
			public readonly byte[] AlignmentPositions;

			/// <summary>
			/// Indexed by the error level's format bits (QRCodeErrorLevel: M 0, L 1, H 2, Q 3); the
			/// table rows give them in the order L, M, Q, H.
			/// </summary>
			public readonly ErrorInfo[] ErrorInfos;

			public VersionInfo(int versionBits, int totalCodewords, ErrorInfo l, ErrorInfo m, ErrorInfo q, ErrorInfo h, byte[] alignmentPositions)
			{
				VersionBits = versionBits;
				TotalCodewords = totalCodewords;
				ErrorInfos = new[] { m, l, h, q };
				AlignmentPositions = alignmentPositions;
			}
		}

		private const string AlphanumericChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";
		private const double MinModuleSize = 250;

		private byte[,] matrix;

		public QRCodeErrorLevel ErrorLevel = QRCodeErrorLevel.M;

		/// <summary>
		/// 1 to MaxVersion, or -1 for the smallest version that holds the value; after encoding,
		/// the version used.
		/// </summary>
		public int Version = -1;

		public QRCodeMask Mask = QRCodeMask.Auto;

		public bool Connection;

		public int ConnectionNo;

		public bool ForceBinaryMode;

		protected VersionInfo[] VersionInfos;

		/// <summary>
		/// XORed into the 15 format bits.
		/// </summary>
		protected int FormatMask;

		protected VersionInfo CurrentVersion;

		protected byte[] DataBuffer;

		protected int BitCount;

		protected abstract int MaxVersion();

		protected abstract void DrawFunctionPatterns(int size, byte[,] mat1, byte[,] mat2);

		protected abstract void FillCodeWords(int size, byte[] data, int[] blocks, byte[,] funcPattern, byte[,] dest);

		/// <summary>
		/// Called after the data bits are written; the models add the terminator and the filler.
		/// </summary>
		protected virtual void WritePadding()
		{
		}

		/// <summary>
		/// Writes the low count bits of value, most significant first.
		/// </summary>
		protected void AppendBits(int value, int count)
		{
			for (int i = count - 1; i >= 0; i--)
			{
				if (((value >> i) & 1) != 0)
				{
					int index = BitCount / 8;
					if (index >= DataBuffer.Length)
					{
						throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
					}
					DataBuffer[index] |= (byte)(0x80 >> (BitCount % 8));
				}
				BitCount++;
			}
		}

		/// <summary>
		/// A 7x7 position mark with its corner at (x, y).
		/// </summary>
		protected static void SetFixedPattern(byte[,] mat, int x, int y)
		{
			for (int i = 0; i < 7; i++)
			{
				for (int j = 0; j < 7; j++)
				{
					bool ring = i == 0 || i == 6 || j == 0 || j == 6;
					bool center = i >= 2 && i <= 4 && j >= 2 && j <= 4;
					mat[x + i, y + j] = (byte)(ring || center ? 1 : 0);
				}
			}
		}

		/// <summary>
		/// A 5x5 alignment mark with its corner at (x, y).
		/// </summary>
		protected static void SetAlignmentPattern(byte[,] mat, int x, int y)
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					bool ring = i == 0 || i == 4 || j == 0 || j == 4;
					mat[x + i, y + j] = (byte)(ring || (i == 2 && j == 2) ? 1 : 0);
				}
			}
		}

		protected static void FillArea(byte[,] mat, int x, int y, int width, int height, byte value)
		{
			for (int i = x; i < x + width; i++)
			{
				for (int j = y; j < y + height; j++)
				{
					mat[i, j] = value;
				}
			}
		}

		/// <summary>
		/// The symbol's modules, row by row (size x size bytes, 1 for dark).
		/// </summary>
		public byte[] GetBitmapData()
		{
			ConvertCode();
			int size = matrix.GetLength(0);
			byte[] result = new byte[size * size];
			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					result[y * size + x] = matrix[x, y];
				}
			}
			return result;
		}

		protected override void ValidateInput()
		{
			base.ValidateInput();
			byte[] value = binaryData;
			int mode = ForceBinaryMode ? 4 : GetMode(value);
			int first = Version == -1 ? 1 : Version;
			int last = Version == -1 ? MaxVersion() : Version;
			for (int version = first; ; version++)
			{
				VersionInfo info = VersionInfos[version - 1];
				int capacity = info.ErrorInfos[(int)ErrorLevel].DataCount * 8;
				if (version == last || 4 + CountBits(mode, version) + DataBits(mode, value.Length) <= capacity)
				{
					Version = version;
					CurrentVersion = info;
					break;
				}
			}
			DataBuffer = new byte[CurrentVersion.TotalCodewords];
			BitCount = 0;
			WriteSegment(mode, value);
			WritePadding();
			matrix = BuildMatrix();
		}

		private static int GetMode(byte[] value)
		{
			bool numeric = true;
			bool alphanumeric = true;
			foreach (byte b in value)
			{
				numeric &= b >= '0' && b <= '9';
				alphanumeric &= AlphanumericChars.IndexOf((char)b) >= 0;
			}
			return numeric ? 1 : alphanumeric ? 2 : 4;
		}

		private static int CountBits(int mode, int version)
		{
			int range = version < 10 ? 0 : version < 27 ? 1 : 2;
			switch (mode)
			{
				case 1:
					return new[] { 10, 12, 14 }[range];
				case 2:
					return new[] { 9, 11, 13 }[range];
				default:
					return new[] { 8, 16, 16 }[range];
			}
		}

		private static int DataBits(int mode, int length)
		{
			switch (mode)
			{
				case 1:
					return length / 3 * 10 + new[] { 0, 4, 7 }[length % 3];
				case 2:
					return length / 2 * 11 + length % 2 * 6;
				default:
					return length * 8;
			}
		}

		private void WriteSegment(int mode, byte[] value)
		{
			AppendBits(mode, 4);
			AppendBits(value.Length, CountBits(mode, Version));
			int i = 0;
			switch (mode)
			{
				case 1:
					for (; i + 3 <= value.Length; i += 3)
					{
						AppendBits(int.Parse(System.Text.Encoding.ASCII.GetString(value, i, 3)), 10);
					}
					if (value.Length - i > 0)
					{
						AppendBits(int.Parse(System.Text.Encoding.ASCII.GetString(value, i, value.Length - i)), value.Length - i == 1 ? 4 : 7);
					}
					break;
				case 2:
					for (; i + 2 <= value.Length; i += 2)
					{
						AppendBits(AlphanumericChars.IndexOf((char)value[i]) * 45 + AlphanumericChars.IndexOf((char)value[i + 1]), 11);
					}
					if (i < value.Length)
					{
						AppendBits(AlphanumericChars.IndexOf((char)value[i]), 6);
					}
					break;
				default:
					foreach (byte b in value)
					{
						AppendBits(b, 8);
					}
					break;
			}
		}

		/// <summary>
		/// Lays each block's data codewords followed by its error correction codewords into one
		/// array (blocks holds each block's start), draws the symbol and masks it.
		/// </summary>
		private byte[,] BuildMatrix()
		{
			VersionInfo.ErrorInfo info = CurrentVersion.ErrorInfos[(int)ErrorLevel];
			int blockCount = info.BlockCount1 + info.BlockCount2;
			int eccLength = info.BlockSize1 - info.DataCount1;
			byte[] data = new byte[info.AllCount];
			int[] blocks = new int[blockCount];
			var rs = new ReedSolomonEncoder();
			rs.InitGF(0x11D);
			rs.InitCode(eccLength, 0);
			int source = 0;
			int target = 0;
			for (int b = 0; b < blockCount; b++)
			{
				int dataLength = b < info.BlockCount1 ? info.DataCount1 : info.DataCount2;
				blocks[b] = target;
				int[] codewords = new int[dataLength];
				for (int i = 0; i < dataLength; i++)
				{
					codewords[i] = DataBuffer[source + i];
					data[target + i] = DataBuffer[source + i];
				}
				rs.Encode(dataLength, codewords);
				for (int i = 0; i < eccLength; i++)
				{
					data[target + dataLength + i] = (byte)rs.GetResult(eccLength - 1 - i);
				}
				source += dataLength;
				target += dataLength + eccLength;
			}

			int size = 17 + Version * 4;
			byte[,] fixedModules = new byte[size, size];
			byte[,] reserved = new byte[size, size];
			byte[,] modules = new byte[size, size];
			DrawFunctionPatterns(size, fixedModules, reserved);
			FillCodeWords(size, data, blocks, reserved, modules);

			byte[,] best = null;
			int bestPenalty = int.MaxValue;
			for (int mask = 0; mask < 8; mask++)
			{
				if (Mask != QRCodeMask.Auto && (int)Mask != mask)
				{
					continue;
				}
				byte[,] candidate = new byte[size, size];
				for (int x = 0; x < size; x++)
				{
					for (int y = 0; y < size; y++)
					{
						candidate[x, y] = reserved[x, y] == 1 ? fixedModules[x, y] : (byte)(modules[x, y] ^ (IsMasked(mask, y, x) ? 1 : 0));
					}
				}
				PutFormatAndVersion(candidate, size, mask);
				int penalty = Mask == QRCodeMask.Auto ? Penalty(candidate, size) : 0;
				if (penalty < bestPenalty)
				{
					best = candidate;
					bestPenalty = penalty;
				}
			}
			return best;
		}

		private static bool IsMasked(int mask, int row, int column)
		{
			switch (mask)
			{
				case 0: return (row + column) % 2 == 0;
				case 1: return row % 2 == 0;
				case 2: return column % 3 == 0;
				case 3: return (row + column) % 3 == 0;
				case 4: return (row / 2 + column / 3) % 2 == 0;
				case 5: return row * column % 2 + row * column % 3 == 0;
				case 6: return (row * column % 2 + row * column % 3) % 2 == 0;
				default: return ((row + column) % 2 + row * column % 3) % 2 == 0;
			}
		}

		/// <summary>
		/// The 15 format bits (error level and mask with their BCH code, XORed with FormatMask)
		/// beside the top-left mark and split between the other two; from version 7 the 18 version
		/// bits beside the top-right and bottom-left marks.
		/// </summary>
		private void PutFormatAndVersion(byte[,] mat, int size, int mask)
		{
			int bits = ((int)ErrorLevel << 3) | mask;
			int code = bits << 10;
			for (int i = 14; i >= 10; i--)
			{
				if ((code & (1 << i)) != 0)
				{
					code ^= 0x537 << (i - 10);
				}
			}
			int format = ((bits << 10) | code) ^ FormatMask;
			for (int i = 0; i < 15; i++)
			{
				byte bit = (byte)((format >> i) & 1);
				if (i < 6)
				{
					mat[8, i] = bit;
				}
				else if (i < 8)
				{
					mat[8, i + 1] = bit;
				}
				else
				{
					mat[14 - i == 6 ? 7 : 14 - i, 8] = bit;
				}
				if (i < 8)
				{
					mat[size - 1 - i, 8] = bit;
				}
				else
				{
					mat[8, size - 15 + i] = bit;
				}
			}
			if (CurrentVersion.VersionBits != 0)
			{
				int k = 0;
				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < 3; j++, k++)
					{
						byte bit = (byte)((CurrentVersion.VersionBits >> k) & 1);
						mat[i, size - 11 + j] = bit;
						mat[size - 11 + j, i] = bit;
					}
				}
			}
		}

		/// <summary>
		/// The four penalty rules: runs of five or more, 2x2 blocks, finder-like patterns and the
		/// share of dark modules.
		/// </summary>
		private static int Penalty(byte[,] mat, int size)
		{
			int penalty = 0;
			int dark = 0;
			for (int a = 0; a < size; a++)
			{
				int rowRun = 1;
				int columnRun = 1;
				for (int b = 0; b < size; b++)
				{
					dark += mat[b, a];
					if (b > 0)
					{
						rowRun = mat[b, a] == mat[b - 1, a] ? rowRun + 1 : 1;
						columnRun = mat[a, b] == mat[a, b - 1] ? columnRun + 1 : 1;
						penalty += (rowRun == 5 ? 3 : rowRun > 5 ? 1 : 0) + (columnRun == 5 ? 3 : columnRun > 5 ? 1 : 0);
					}
					if (a > 0 && b > 0 && mat[b, a] == mat[b - 1, a] && mat[b, a] == mat[b, a - 1] && mat[b, a] == mat[b - 1, a - 1])
					{
						penalty += 3;
					}
					if (b + 7 <= size)
					{
						penalty += FinderLike(i => mat[b + i, a], b, size) + FinderLike(i => mat[a, b + i], b, size);
					}
				}
			}
			penalty += Math.Abs(dark * 20 / (size * size) - 10) * 10;
			return penalty;
		}

		private static int FinderLike(Func<int, byte> at, int start, int size)
		{
			int[] pattern = { 1, 0, 1, 1, 1, 0, 1 };
			for (int i = 0; i < 7; i++)
			{
				if (at(i) != pattern[i])
				{
					return 0;
				}
			}
			bool lightBefore = true;
			bool lightAfter = true;
			for (int i = 1; i <= 4; i++)
			{
				lightBefore &= start - i < 0 || at(-i) == 0;
				lightAfter &= start + 6 + i >= size || at(6 + i) == 0;
			}
			return lightBefore || lightAfter ? 40 : 0;
		}

		protected override void CalculateAutoModuleSize()
		{
			int size = matrix.GetLength(0);
			InnerModuleSize = Math.Max(InnerModuleSize, MinModuleSize);
			if (DpiX != -1)
			{
				ApplyDpiScaling();
			}
			if (ClipSize.Width > 0)
			{
				InnerModuleSize = Math.Max(ClipSize.Width / size, InnerModuleSize);
			}
		}

		protected override SizeF MeasureContentSize()
		{
			int size = matrix.GetLength(0);
			scaledModuleSize = InnerModuleSize;
			if (DpiX != -1)
			{
				scaledModuleSize = scaledModuleSize * DpiY / DpiX;
			}
			if (scaledModuleSize < 1)
			{
				scaledModuleSize = 1;
			}
			barcodeWidth = Math.Round(size * InnerModuleSize);
			return new SizeF((float)barcodeWidth, (float)Math.Round(size * scaledModuleSize));
		}

		protected override void DrawContent(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice device)
		{
			int size = matrix.GetLength(0);
			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					if (matrix[x, y] == 1)
					{
						DrawBar(device, (int)(x * InnerModuleSize), (int)(y * scaledModuleSize), (int)((x + 1) * InnerModuleSize), (int)((y + 1) * scaledModuleSize));
					}
				}
			}
		}
	}
}
