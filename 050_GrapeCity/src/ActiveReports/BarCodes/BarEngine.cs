using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using TextAlignment = GrapeCity.ActiveReports.Drawing.TextAlignment;

namespace GrapeCity.ActiveReports.BarCodes
{
	/// <summary>
	/// The barcode engine that the page report's barcode item (BarcodeUtils) and the section report's
	/// Barcode control configure and draw through: it encodes the value of its Style into modules and
	/// draws the dark ones, with the caption, on an <see cref="IDrawingDevice"/>, in the device's units
	/// (twips). Written from its callers; the symbols are encoded by ZXing.Net. Styles that ZXing.Net
	/// does not encode (postal codes, Code 49, GS1 DataBar and composites, MicroPDF417, MicroQR,
	/// MaxiCode, ...) end in a <see cref="BarCodeException"/> (ParameterError).
	/// </summary>
	internal sealed class BarEngine
	{
		/// <summary>The symbologies; values are those of <see cref="BarCodeStyle"/>, which callers cast.</summary>
		public enum BarStyle : short
		{
			None = 0, Ansi39 = 1, Ansi39x = 2, Code_2_of_5 = 3, Code25intlv = 4, Matrix_2_of_5 = 5, Code39 = 6,
			Code39x = 7, Code_128_A = 8, Code_128_B = 9, Code_128_C = 10, Code_128auto = 11, Code_93 = 12,
			Code93x = 13, MSI = 14, PostNet = 15, Codabar = 16, EAN_8 = 17, EAN_13 = 18, UPC_A = 19, UPC_E0 = 20,
			UPC_E1 = 21, RM4SCC = 22, UCCEAN128 = 23, QRCode = 24, Code49 = 25, JapanesePostal = 26, Pdf417 = 27,
			EAN128FNC1 = 28, RSS14 = 29, RSS14Truncated = 30, RSS14Stacked = 31, RSS14StackedOmnidirectional = 32,
			RSSExpanded = 33, RSSExpandedStacked = 34, RSSLimited = 35, DataMatrix = 36, MicroPDF417 = 37,
			MicroQRCode = 38, MaxiCode = 39, GS1QRCode = 40, GS1DataMatrix = 41, Aztec = 42,
			IntelligentMail = 64, ITF14 = 65, Code_11 = 66, SSCC_18 = 67,
			// The UPC/EAN supplements and the GS1 composite components, set by the callers only.
			bsUPCSup2 = 100, bsUPCSup5 = 101, cbsCCA = 102, cbsCCB = 103,
			cbs2D_Positional = bsUPCSup2, cbs2D_NonPos = bsUPCSup5, cbsSupplement2 = bsUPCSup2,
			cbsSupplement5 = bsUPCSup5, CompositeCCA = cbsCCA, CompositeCCB = cbsCCB
		}

		/// <summary>Whether the value is taken as text or as bytes.</summary>
		public enum EncodingMode { Auto, Char, Binary }

		private readonly bool _forceEan13ChecksumCaption;

		public BarEngine(bool forceEan13ChecksumCaption)
		{
			_forceEan13ChecksumCaption = forceEan13ChecksumCaption;
			Style = BarStyle.Code39;
			CaptionPos = BarCodeCaptionPosition.None;
			CaptionAlign = TextAlignment.Center;
			IsAutoModuleSize = true;
			NWRatio = 2;
		}

		public BarStyle Style { get; set; }
		public EncodingMode Mode { get; set; }
		public bool CheckSum { get; set; }
		public float NWRatio { get; set; }
		/// <summary>The narrow bar's width in twips; 0 or less fits the symbol to the bounds.</summary>
		public float BarWidth { get; set; }
		public bool CaptionGrouping { get; set; }
		public BarCodeCaptionPosition CaptionPos { get; set; }
		public TextAlignment CaptionAlign { get; set; }
		/// <summary>A caption drawn instead of this symbol's own (the composite pair's shared caption).</summary>
		public string CompositeCaptionLabel { get; set; }
		public bool IsAutoModuleSize { get; set; }
		/// <summary>The module size in twips when <see cref="IsAutoModuleSize"/> is off.</summary>
		public double FixedModuleSize { get; set; }
		public GS1CompositeType GS1CompositeType { get; set; }
		public int GS1CompositeColumn { get; set; }

		public int PDF417Type { get; set; }
		public int PDF417Col { get; set; }
		public int PDF417Row { get; set; }
		public int PDF417ErrorLevel { get; set; }
		public Encoding PDF417Encoding { get; set; }
		public int Code128Dpi { get; set; }
		public int Code128BarAdjust { get; set; }
		public int Code128ModuleSize { get; set; }
		public bool QRConnection { get; set; }
		public int QRConnectionNo { get; set; }
		public int QRErrorLevel { get; set; }
		public int QRCodeMask { get; set; }
		public int QRCodeModel { get; set; }
		public int QRVersion { get; set; }
		public Encoding QRCodeEncoding { get; set; }
		public bool Code49Grouping { get; set; }
		public int Code49Group { get; set; }
		public int RSSRowCount { get; set; }
		public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize { get; set; }
		public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode { get; set; }
		public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize { get; set; }
		public DataMatrixEccMode DataMatrixEccMode { get; set; }
		public byte DataMatrixFileIdentifier { get; set; }
		public int DataMatrixStructureNumber { get; set; }
		public bool DataMatrixStructuredAppend { get; set; }
		public Encoding DataMatrixEncoding { get; set; }
		public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode { get; set; }
		public int MicroPDF417FileID { get; set; }
		public int MicroPDF417SegmentCount { get; set; }
		public int MicroPDF417SegmentIndex { get; set; }
		public MicroPDF417SymbolVersion MicroPDF417Version { get; set; }
		public Encoding MicroPDF417Encoding { get; set; }
		public int microQRMask { get; set; }
		public int microQREncoding { get; set; }
		public int microQRErrorLevel { get; set; }
		public int microQRVersion { get; set; }
		public MaxiCodeMode MaxiCodeMode { get; set; }
		public int AztecErrorCorrection { get; set; }
		public int AztecLayers { get; set; }
		public Encoding AztecEncoding { get; set; }

		/// <summary>Linear symbols: drawn as bars of a narrow-bar width, so they can be too wide for their area.</summary>
		public static bool IsRegularBarcode(BarStyle style)
		{
			return Linear(style) != null;
		}

		/// <summary>The human-readable text drawn with the symbol: the value with its computed check digit where the symbology has one.</summary>
		public string GetCaption(string text)
		{
			text = text ?? string.Empty;
			switch (Style)
			{
				case BarStyle.EAN_13:
				case BarStyle.UPC_A:
				case BarStyle.EAN_8:
					var length = Style == BarStyle.EAN_13 ? 12 : Style == BarStyle.UPC_A ? 11 : 7;
					if (text.Length == length && text.All(char.IsDigit) && (Style != BarStyle.EAN_13 || CheckSum || _forceEan13ChecksumCaption))
						return text + CheckDigitModulo10(text);
					return text;
				case BarStyle.Code39:
				case BarStyle.Code39x:
				case BarStyle.Ansi39:
				case BarStyle.Ansi39x:
					return CheckSum ? text + Code39CheckChar(text) : text;
				default:
					return text;
			}
		}

		/// <summary>Draws the symbol of <paramref name="text"/> and its caption inside <paramref name="bounds"/>.</summary>
		public void DrawEx(IDrawingDevice device, RectangleF bounds, string text)
		{
			var caption = CompositeCaptionLabel ?? GetCaption(text);
			var bars = Layout(device, bounds, text, caption, out var captionBounds);
			foreach (var bar in bars)
				device.FillRectangle(bar);
			if (!captionBounds.IsEmpty)
				device.DrawString(caption, captionBounds);
		}

		/// <summary>The width the bars of a linear symbol need at the set narrow-bar width.</summary>
		public float MeasureBarWidth(IDrawingDevice device, RectangleF bounds, string text)
		{
			var modules = EncodeLinear(text);
			return modules == null ? 0 : modules.Length * ModuleWidth(modules.Length, bounds.Width);
		}

		/// <summary>The size the symbol of <paramref name="text"/> takes, within <paramref name="size"/> for what the engine does not fix.</summary>
		public SizeF CalculateSize(string text, SizeF size)
		{
			var modules = EncodeLinear(text);
			if (modules != null)
				return new SizeF(modules.Length * ModuleWidth(modules.Length, size.Width), size.Height);
			var matrix = EncodeMatrix(text);
			var module = MatrixModule(matrix, size);
			return new SizeF(matrix.Width * module, matrix.Height * module);
		}

		public SizeF CalculateSize(byte[] value, SizeF size)
		{
			return CalculateSize(Encoding.GetEncoding(28591).GetString(value ?? new byte[0]), size);
		}

		/// <summary>
		/// Lays out a GS1 composite pair (the component in engines[0], the linear symbol in engines[1])
		/// stacked in <paramref name="bounds"/>, each getting a share of the height after its module
		/// rows, with one module size for both.
		/// </summary>
		public static SizeF CalculateCompositeBarcodeSize(RectangleF bounds, BarCodeCaptionPosition captionPosition, float lineHeight, Direction direction,
			BarEngine[] engines, string[] values, bool measureOnly, out RectangleF[] symbols, out double moduleSize)
		{
			var sizes = new SizeF[engines.Length];
			moduleSize = double.MaxValue;
			for (var i = 0; i < engines.Length; i++)
			{
				var modules = engines[i].EncodeLinear(values[i]);
				var columns = modules?.Length ?? engines[i].EncodeMatrix(values[i]).Width;
				moduleSize = Math.Min(moduleSize, bounds.Width / columns);
				sizes[i] = new SizeF(columns, modules == null ? engines[i].EncodeMatrix(values[i]).Height : 0);
			}
			var captionHeight = captionPosition == BarCodeCaptionPosition.None ? 0 : lineHeight;
			var matrixHeight = (float)(sizes.Sum(s => s.Height) * moduleSize);
			var linearHeight = Math.Max(0, bounds.Height - captionHeight - matrixHeight);
			symbols = new RectangleF[engines.Length];
			var top = bounds.Top;
			for (var i = 0; i < engines.Length; i++)
			{
				var height = sizes[i].Height > 0 ? (float)(sizes[i].Height * moduleSize) : linearHeight;
				if (i == 0 && captionPosition == BarCodeCaptionPosition.Above || i == engines.Length - 1 && captionPosition == BarCodeCaptionPosition.Below)
					height += captionHeight;
				symbols[i] = new RectangleF(bounds.Left, top, (float)(sizes[i].Width * moduleSize), height);
				top += height;
			}
			return new SizeF(symbols.Max(s => s.Width), top - bounds.Top);
		}

		private List<RectangleF> Layout(IDrawingDevice device, RectangleF bounds, string text, string caption, out RectangleF captionBounds)
		{
			captionBounds = RectangleF.Empty;
			var area = bounds;
			if (CaptionPos != BarCodeCaptionPosition.None && !string.IsNullOrEmpty(caption))
			{
				var height = device.MeasureString(caption).Height;
				captionBounds = new RectangleF(bounds.Left, CaptionPos == BarCodeCaptionPosition.Above ? bounds.Top : bounds.Bottom - height, bounds.Width, height);
				area.Height -= height;
				if (CaptionPos == BarCodeCaptionPosition.Above)
					area.Y += height;
			}
			var bars = new List<RectangleF>();
			var modules = EncodeLinear(text);
			if (modules != null)
			{
				var width = ModuleWidth(modules.Length, area.Width);
				var left = area.Left + Offset(area.Width - modules.Length * width);
				for (var i = 0; i < modules.Length; i++)
				{
					if (!modules[i])
						continue;
					var start = i;
					while (i + 1 < modules.Length && modules[i + 1])
						i++;
					bars.Add(new RectangleF(left + start * width, area.Top, (i - start + 1) * width, area.Height));
				}
				return bars;
			}
			var matrix = EncodeMatrix(text);
			var module = MatrixModule(matrix, area.Size);
			var x0 = area.Left + Offset(area.Width - matrix.Width * module);
			var y0 = area.Top + (area.Height - matrix.Height * module) / 2;
			for (var y = 0; y < matrix.Height; y++)
				for (var x = 0; x < matrix.Width; x++)
					if (matrix[x, y])
						bars.Add(new RectangleF(x0 + x * module, y0 + y * module, module, module));
			return bars;
		}

		private float Offset(float free)
		{
			if (free <= 0)
				return 0;
			return CaptionAlign == TextAlignment.Left ? 0 : CaptionAlign == TextAlignment.Right ? free : free / 2;
		}

		private float ModuleWidth(int modules, float available)
		{
			if (!IsAutoModuleSize && FixedModuleSize > 0 && FixedModuleSize < available)
				return (float)FixedModuleSize;
			return BarWidth > 0 ? BarWidth : available / modules;
		}

		private float MatrixModule(BitMatrix matrix, SizeF available)
		{
			if (!IsAutoModuleSize && FixedModuleSize > 0)
				return (float)FixedModuleSize;
			return Math.Min(available.Width / matrix.Width, available.Height / matrix.Height);
		}

		private static OneDimensionalCodeWriter Linear(BarStyle style)
		{
			switch (style)
			{
				case BarStyle.Ansi39:
				case BarStyle.Ansi39x:
				case BarStyle.Code39:
				case BarStyle.Code39x:
					return new Code39Writer();
				case BarStyle.Code_93:
				case BarStyle.Code93x:
					return new Code93Writer();
				case BarStyle.Code_128_A:
				case BarStyle.Code_128_B:
				case BarStyle.Code_128_C:
				case BarStyle.Code_128auto:
				case BarStyle.UCCEAN128:
				case BarStyle.EAN128FNC1:
				case BarStyle.SSCC_18:
					return new Code128Writer();
				case BarStyle.Code25intlv:
				case BarStyle.ITF14:
					return new ITFWriter();
				case BarStyle.Codabar:
					return new CodaBarWriter();
				case BarStyle.MSI:
					return new MSIWriter();
				case BarStyle.EAN_8:
					return new EAN8Writer();
				case BarStyle.EAN_13:
				case BarStyle.UPC_A:
					return new EAN13Writer();
				case BarStyle.UPC_E0:
				case BarStyle.UPC_E1:
					return new UPCEWriter();
				default:
					return null;
			}
		}

		private bool[] EncodeLinear(string text)
		{
			var writer = Linear(Style);
			if (writer == null)
				return null;
			if (string.IsNullOrEmpty(text))
				throw new BarCodeException(BarCodeException.ErrorCodes.HaveNoValue);
			var contents = text;
			switch (Style)
			{
				case BarStyle.Code39:
				case BarStyle.Ansi39:
					contents = CheckSum ? text + Code39CheckChar(text) : text;
					break;
				case BarStyle.UCCEAN128:
				case BarStyle.EAN128FNC1:
				case BarStyle.SSCC_18:
					contents = "\u00f1" + text;
					break;
				case BarStyle.UPC_A:
					// A UPC-A symbol is the EAN-13 symbol of the value with a leading 0.
					contents = "0" + text;
					break;
			}
			try
			{
				return writer.encode(contents);
			}
			catch (ArgumentException)
			{
				throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
			}
		}

		private BitMatrix EncodeMatrix(string text)
		{
			BarcodeFormat format;
			var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 } };
			switch (Style)
			{
				case BarStyle.QRCode:
				case BarStyle.GS1QRCode:
					format = BarcodeFormat.QR_CODE;
					// QRErrorLevel holds a QRCodeErrorLevel, whose values are the level's format bits (L = 1, M = 0, Q = 3, H = 2).
					hints[EncodeHintType.ERROR_CORRECTION] = ZXing.QrCode.Internal.ErrorCorrectionLevel.forBits(QRErrorLevel & 3);
					if (QRVersion > 0)
						hints[EncodeHintType.QR_VERSION] = QRVersion;
					if (QRCodeEncoding != null)
						hints[EncodeHintType.CHARACTER_SET] = QRCodeEncoding.WebName;
					break;
				case BarStyle.Pdf417:
					format = BarcodeFormat.PDF_417;
					// -1 (the section report's PDF417Options default) leaves the level to the encoder.
					if (PDF417ErrorLevel >= 0)
						hints[EncodeHintType.ERROR_CORRECTION] = PDF417ErrorLevel;
					if (PDF417Encoding != null)
						hints[EncodeHintType.CHARACTER_SET] = PDF417Encoding.WebName;
					break;
				case BarStyle.DataMatrix:
				case BarStyle.GS1DataMatrix:
					format = BarcodeFormat.DATA_MATRIX;
					break;
				case BarStyle.Aztec:
					format = BarcodeFormat.AZTEC;
					if (AztecLayers != 0)
						hints[EncodeHintType.AZTEC_LAYERS] = AztecLayers;
					if (AztecErrorCorrection > 0)
						hints[EncodeHintType.ERROR_CORRECTION] = AztecErrorCorrection;
					if (AztecEncoding != null)
						hints[EncodeHintType.CHARACTER_SET] = AztecEncoding.WebName;
					break;
				default:
					throw new BarCodeException(BarCodeException.ErrorCodes.ParameterError);
			}
			if (string.IsNullOrEmpty(text))
				throw new BarCodeException(BarCodeException.ErrorCodes.HaveNoValue);
			if (Style == BarStyle.GS1QRCode || Style == BarStyle.GS1DataMatrix)
				hints[EncodeHintType.GS1_FORMAT] = true;
			try
			{
				return new MultiFormatWriter().encode(text, format, 0, 0, hints);
			}
			catch (ArgumentException)
			{
				throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
			}
			catch (WriterException)
			{
				throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
			}
		}

		private static char CheckDigitModulo10(string digits)
		{
			var sum = 0;
			for (int i = digits.Length - 1, weight = 3; i >= 0; i--, weight = 4 - weight)
				sum += (digits[i] - '0') * weight;
			return (char)('0' + (10 - sum % 10) % 10);
		}

		private static char Code39CheckChar(string text)
		{
			const string table = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			var sum = text.Sum(ch => Math.Max(0, table.IndexOf(ch)));
			return table[sum % 43];
		}
	}
}
