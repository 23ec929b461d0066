/*
 * Shared base of the barcode renderers. It keeps the input value, the check-digit flag and the
 * layout settings, and builds the actual encoder lazily. Setters, Init and a registered options
 * object only set a changed flag. The next read of Data, CaptionLabel, HasFnc1Support or
 * BinaryData, or a call to Render or CalculateSize, runs EnsureEncoded. EnsureEncoded asks the
 * subclass's CreateEncoder for a new encoder, gives it the stored input and runs ConvertCode.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class BarcodeElementBase : IBarCode, IValueChangeable
	{
		private string m_OriginalValue = string.Empty;
		private bool m_IsCheckDigit = true;
		private byte[] m_OriginalBinaryValue;
		/// <summary>
		/// Set by ChangeValue and cleared by EnsureEncoded; together with a null engine, it decides
		/// whether a rebuild is needed.
		/// </summary>
		private bool m_Changed;
		private BarcodeBase m_ConvertEngine;
		protected BarCodeOptionsBase m_Options;
		private GS1CompositeType m_CompositeType;
		private bool m_IsAutoModuleSize = true;
		private double m_FixedModuleSize;
		private BarEngine.EncodingMode m_EncodingMode;

		protected abstract BarcodeBase CreateEncoder();

		public string Data
		{
			get
			{
				EnsureEncoded();
				return m_ConvertEngine.EncodedValue;
			}
		}

		public string CaptionLabel
		{
			get
			{
				EnsureEncoded();
				return m_ConvertEngine.Label;
			}
		}

		public bool HasFnc1Support
		{
			get
			{
				EnsureEncoded();
				return m_ConvertEngine.HasFnc1Support;
			}
		}

		public BarCodeOptionsBase Options
		{
			get
			{
				return m_Options;
			}
		}

		public GS1CompositeType GS1CompositeType
		{
			get
			{
				return m_CompositeType;
			}
			set
			{
				if (m_CompositeType == value)
				{
					return;
				}
				m_CompositeType = value;
				this.ChangeValue(this);
			}
		}

		public bool IsAutoModuleSize
		{
			get
			{
				return m_IsAutoModuleSize;
			}
			set
			{
				if (m_IsAutoModuleSize == value)
				{
					return;
				}
				m_IsAutoModuleSize = value;
				this.ChangeValue(this);
			}
		}

		public double FixedModuleSize
		{
			get
			{
				return m_FixedModuleSize;
			}
			set
			{
				// Differences smaller than double.Epsilon count as equal, so in practice only an
				// exact change marks the barcode dirty.
				if (System.Math.Abs(m_FixedModuleSize - value) < double.Epsilon)
				{
					return;
				}
				m_FixedModuleSize = value;
				this.ChangeValue(this);
			}
		}

		public BarEngine.EncodingMode Mode
		{
			get
			{
				return m_EncodingMode;
			}
			set
			{
				if (m_EncodingMode == value)
				{
					return;
				}
				m_EncodingMode = value;
				this.ChangeValue(this);
			}
		}

		public byte[] BinaryData
		{
			get
			{
				EnsureEncoded();
				return m_ConvertEngine.BinaryValue;
			}
		}

		/// <summary>
		/// A call with the same text and the same check-digit flag does nothing; a difference in
		/// either one marks the barcode for re-encoding. The binary input is left as it is.
		/// </summary>
		public void Init(string originalData, bool isCheckDigit)
		{
			if (m_OriginalValue == originalData)
			{
				if (m_IsCheckDigit == isCheckDigit)
				{
					return;
				}
			}
			m_OriginalValue = originalData;
			m_IsCheckDigit = isCheckDigit;
			this.ChangeValue(this);
		}

		/// <summary>
		/// Arrays are compared by reference, so passing the same array again after changing its
		/// contents does not mark the barcode dirty.
		/// </summary>
		public void Init(byte[] originalByte, bool isCheckDigit)
		{
			if (m_OriginalBinaryValue == originalByte)
			{
				if (m_IsCheckDigit == isCheckDigit)
				{
					return;
				}
			}
			m_OriginalBinaryValue = originalByte;
			m_IsCheckDigit = isCheckDigit;
			this.ChangeValue(this);
		}

		public void Render(IDrawingDevice graph, System.Drawing.PointF pos)
		{
			EnsureEncoded();
			m_ConvertEngine.Render(graph, new System.Drawing.PointF(pos.X, pos.Y));
		}

		/// <summary>
		/// An empty size asks the encoder for its natural size through a (-1, -1) clip, and a
		/// returned width of -1 is replaced by the requested width. If the result is within 0.005
		/// of the request on both axes, the request itself is returned: a request of 100 x 50 with
		/// a result of 100.003 x 50 returns 100 x 50.
		/// </summary>
		public System.Drawing.SizeF CalculateSize(System.Drawing.SizeF usedSize)
		{
			EnsureEncoded();
			m_ConvertEngine.ClipSize = (usedSize.IsEmpty) ? new System.Drawing.SizeF(-1, -1) : usedSize;
			var result = m_ConvertEngine.CalculateSize();
			if (result.Width == -1)
			{
				result.Width = usedSize.Width;
			}
			// Reason not strictly comparing float number, casing appearance difference among platforms.
			if (usedSize == System.Drawing.SizeF.Empty || System.Math.Abs(usedSize.Width - result.Width) > .005 || System.Math.Abs(usedSize.Height - result.Height) > .005)
			{
				return result;
			}
			return usedSize;
		}

		void IValueChangeable.ChangeValue(object src)
		{
			this.ChangeValue(src);
		}

		/// <summary>バーコードの値が変更されたタイミングを検知する。実際の変換は値が必要になる時。</summary>
		private void ChangeValue(object src)
		{
			m_Changed = true;
		}

		/// <summary>バーコードを変換する。</summary>
		internal void EnsureEncoded()
		{
			// Rebuilds when no encoder exists yet or when something has changed since the last
			// build.
			if (m_ConvertEngine != null)
			{
				if (!m_Changed)
				{
					return;
				}
			}
			m_Changed = false;
			// 変換エンジンの生成
			m_ConvertEngine = CreateEncoder();
			// A new encoder is made on each rebuild, so every setting has to be copied onto it
			// here.
			m_ConvertEngine.IsAutoModuleSize = IsAutoModuleSize;
			m_ConvertEngine.FixedMoudleSize = FixedModuleSize;
			bool isConnected = false;
			// For QR options with connection on, the text is split into the parts of a connected
			// sequence. More than 16 parts throws OverConnection; otherwise the parts are given to
			// the encoder before conversion.
			QRCodeOptions op = Options as QRCodeOptions;
			if (op != null && op.Connection)
			{
				IQrCodeEncoder qr = m_ConvertEngine as IQrCodeEncoder;
				var result = QrCodeGenerator.SplitDataForConnection(m_OriginalValue, (GrapeCity.ActiveReports.BarCodes.GC.QrCodeVersion)op.Version, op.ErrorLevel, op.Encoding, qr.ForceBinaryMode);
				if (result.Count > 16)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.OverConnection);
				}
				qr.m_ConnectionValues = result;
			}
			// バイナリコードかどうか
			if (Mode == BarEngine.EncodingMode.Binary)
			{ // バイナリ・コード
				// Binary mode encodes the bytes from Init(byte[]); other modes use the text from
				// Init(string).
				m_ConvertEngine.BinaryValue = m_OriginalBinaryValue;
			}
			else
			{
				if (isConnected == false)
				{ // 通常のバーコード値を入力
					m_ConvertEngine.Value = m_OriginalValue;
				}
			}
			m_ConvertEngine.CheckDigit = m_IsCheckDigit;
			// 変換
			m_ConvertEngine.ConvertCode();
		}

	}
}
