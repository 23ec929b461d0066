// Stand-in for the AdvanceSoftware VBBarCode barcode control, written from its callers in
// Teltavik.Slp.SlpAdvanceTools (the label designer's barcode preview): it draws Value in the
// chosen symbology with ZXing.Net, BarWidth by BarHeight, turned by Rotate, and sizes itself to
// the turned symbol.
using System;
using System.Drawing;
using System.Windows.Forms;
using ZXing;
using ZXing.Common;

namespace AdvanceSoftware.VBBarCode
{
	public enum BarCodeType
	{
		BarCode128,
		Code_EAN_JAN13,
		Code_UPC_E,
		Code_PDF417,
		DataMatrix,
		Code_RSS,
		BarCodeQR
	}

	public enum Rotate
	{
		Rotate_0,
		Rotate_90,
		Rotate_180,
		Rotate_270
	}

	public enum Unit
	{
		Pixel,
		Size,
		Twip,
		Pica
	}

	public enum QRModel
	{
		Automatic,
		Manual
	}

	public enum ErrorNo
	{
		NoError,
		InvalidValue,
		InvalidLength
	}

	/// <summary>Checks a value against a symbology: set Type, then Value.</summary>
	public class BarCode : IDisposable
	{
		private string m_sValue = "";

		public BarCodeType Type { get; set; }
		public ErrorNo ErrorNo { get; private set; }

		public string Value
		{
			get { return m_sValue; }
			set
			{
				m_sValue = value ?? "";
				ErrorNo = Check(Type, m_sValue);
			}
		}

		internal static ErrorNo Check(BarCodeType type, string sValue)
		{
			switch (type)
			{
				case BarCodeType.Code_EAN_JAN13:
				case BarCodeType.Code_UPC_E:
				case BarCodeType.Code_RSS:
					foreach (char c in sValue)
						if (c < '0' || c > '9') return ErrorNo.InvalidValue;
					if (type == BarCodeType.Code_EAN_JAN13 && sValue.Length != 12 && sValue.Length != 13) return ErrorNo.InvalidLength;
					if (type == BarCodeType.Code_UPC_E && sValue.Length != 7 && sValue.Length != 8) return ErrorNo.InvalidLength;
					return ErrorNo.NoError;
				default:
					return sValue.Length == 0 ? ErrorNo.InvalidLength : ErrorNo.NoError;
			}
		}

		public void Dispose()
		{
		}
	}

	public class BarCodeControl : Control
	{
		private BarCodeType m_Type = BarCodeType.BarCode128;
		private string m_sValue = "";
		private Rotate m_Rotate = Rotate.Rotate_0;
		private float m_fBarWidth = 100;
		private float m_fBarHeight = 50;
		private Bitmap m_Image;

		public BarCodeControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = Color.White;
			BarColor = Color.Black;
			Zoom = 100;
			BarRatio = 2;
			DpiX = DpiY = 96;
			Element = 2;
			ApplySize();
		}

		public BarCodeType Type { get { return m_Type; } set { m_Type = value; Changed(); } }
		public string Value { get { return m_sValue; } set { m_sValue = value ?? ""; Changed(); } }
		public Rotate Rotate { get { return m_Rotate; } set { m_Rotate = value; ApplySize(); Changed(); } }
		public float BarWidth { get { return m_fBarWidth; } set { m_fBarWidth = value; ApplySize(); Changed(); } }
		public float BarHeight { get { return m_fBarHeight; } set { m_fBarHeight = value; ApplySize(); Changed(); } }
		public Unit Unit { get; set; }
		public double DpiX { get; set; }
		public double DpiY { get; set; }
		public bool CheckCharMode { get; set; }
		/// <summary>Width of the narrowest bar, in Unit.</summary>
		public double Element { get; set; }
		public int Zoom { get; set; }
		public bool ShowMessage { get; set; }
		public bool FlatHeight { get; set; }
		public int Quiet { get; set; }
		public int CharGap { get; set; }
		public int BarRatio { get; set; }
		public int CharSize { get; set; }
		public Color BarColor { get; set; }
		public QRModel QRModel { get; set; }

		public ErrorNo ErrorNo => BarCode.Check(m_Type, CodeValue);

		public string ErrorMessage
		{
			get
			{
				switch (ErrorNo)
				{
					case ErrorNo.InvalidValue: return "The value holds characters the barcode type does not allow.";
					case ErrorNo.InvalidLength: return "The value has a length the barcode type does not allow.";
					default: return "";
				}
			}
		}

		/// <summary>The value handed to the encoder: with CheckCharMode the check digit is computed, so a given one is dropped.</summary>
		private string CodeValue
		{
			get
			{
				if (CheckCharMode && m_Type == BarCodeType.Code_EAN_JAN13 && m_sValue.Length == 13) return m_sValue.Substring(0, 12);
				if (CheckCharMode && m_Type == BarCodeType.Code_UPC_E && m_sValue.Length == 8) return m_sValue.Substring(0, 7);
				return m_sValue;
			}
		}

		private bool IsTurned => m_Rotate == Rotate.Rotate_90 || m_Rotate == Rotate.Rotate_270;

		private void ApplySize()
		{
			int w = Math.Max(1, (int)m_fBarWidth);
			int h = Math.Max(1, (int)m_fBarHeight);
			Size = IsTurned ? new Size(h, w) : new Size(w, h);
		}

		private void Changed()
		{
			m_Image?.Dispose();
			m_Image = null;
			Invalidate();
		}

		private static BarcodeFormat Format(BarCodeType type)
		{
			switch (type)
			{
				case BarCodeType.Code_EAN_JAN13: return BarcodeFormat.EAN_13;
				case BarCodeType.Code_UPC_E: return BarcodeFormat.UPC_E;
				case BarCodeType.Code_PDF417: return BarcodeFormat.PDF_417;
				case BarCodeType.DataMatrix: return BarcodeFormat.DATA_MATRIX;
				case BarCodeType.BarCodeQR: return BarcodeFormat.QR_CODE;
				// ZXing draws no GS1 DataBar: RSS is shown as Code 128 of the same digits.
				default: return BarcodeFormat.CODE_128;
			}
		}

		private Bitmap Render()
		{
			if (ErrorNo != ErrorNo.NoError) return null;
			BarcodeWriter writer = new BarcodeWriter();
			writer.Format = Format(m_Type);
			writer.Options = new EncodingOptions
			{
				Width = Math.Max(1, (int)m_fBarWidth),
				Height = Math.Max(1, (int)m_fBarHeight),
				Margin = Quiet,
				PureBarcode = !ShowMessage
			};
			writer.Renderer = new ZXing.Rendering.BitmapRenderer { Foreground = BarColor, Background = BackColor };
			try
			{
				Bitmap bmp = writer.Write(CodeValue);
				switch (m_Rotate)
				{
					case Rotate.Rotate_90: bmp.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
					case Rotate.Rotate_180: bmp.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
					case Rotate.Rotate_270: bmp.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
				}
				return bmp;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (WriterException)
			{
				return null;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_Image == null) m_Image = Render();
			if (m_Image != null)
				e.Graphics.DrawImage(m_Image, ClientRectangle);
			else
				TextRenderer.DrawText(e.Graphics, m_sValue, Font, ClientRectangle, BarColor);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) m_Image?.Dispose();
			base.Dispose(disposing);
		}
	}
}
