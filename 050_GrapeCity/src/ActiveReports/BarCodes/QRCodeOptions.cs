/*
 * Holds the QR Code settings (model, error level, version with -1 for automatic, mask, connection
 * flag and number, text code page) and converts them to and from a comma-separated string such as
 * "Ver=5,Con=2". The string constructor fills the fields directly by matching prefixes, and
 * ToString writes only the non-default settings. The Model, Version, Connection and
 * ConnectionNumber setters depend on each other. Model clamps Version, Connection forces an
 * explicit Version, and Version and ConnectionNumber validate against the current Model and
 * Connection. The order of assignments therefore matters, as Clone shows.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.BarCodes
{
	/// <summary>
	/// Provides options for <see cref="BarCodeType">BarCodeType.QRCode</see>.
	/// </summary>
	public class QRCodeOptions : BarCodeOptionsBase
	{
		private QRCodeErrorLevel m_ErrorLevel;
		private QRCodeModel m_Model;
		private int m_Version;
		private QRCodeMask m_Mask;
		private bool m_Connection;
		private int m_ConnectionNo;
		private System.Text.Encoding m_Encoding;

		/// <summary>
		/// Constructs a new <see cref="QRCodeOptions" />.
		/// </summary>
		public QRCodeOptions()
		{
			m_Model = QRCodeModel.Model2;
			m_ErrorLevel = QRCodeErrorLevel.L;
			// -1 is the automatic-version marker that ToString and the Version setter test for.
			m_Version = -1;
			m_Mask = QRCodeMask.Auto;
			m_Connection = false;
			m_ConnectionNo = 0;
			m_Encoding = DEFAULT_ENCODING;
		}

		/// <summary>
		/// Constructs a new <see cref="QRCodeOptions" />.
		/// </summary>
		/// <param name="str">A optional string that specifies the QRCode options.</param>
		public QRCodeOptions(string? str)
			: this()
		{
			if (string.IsNullOrEmpty(str))
				return;

			foreach (var part in str!.Split(','))
			{
				// Prefixes are tried in order with else-if, so each part sets at most one option.
				// Parts are not trimmed, so " Ver=5" with a leading space matches nothing and is
				// ignored. Model is read as its integer value, matching the (int) cast in
				// ToString.
				if (part.Length > 6 && part.StartsWith("model=", System.StringComparison.OrdinalIgnoreCase))
					m_Model = (QRCodeModel)int.Parse(part.Substring(6), CultureInfo.CurrentCulture);
				else if (part.Length > 4 && part.StartsWith("err=", System.StringComparison.OrdinalIgnoreCase))
					m_ErrorLevel = (QRCodeErrorLevel)Enum.Parse(typeof(QRCodeErrorLevel), part.Substring(4), true);
				else if (part.Length > 4 && part.StartsWith("ver=", System.StringComparison.OrdinalIgnoreCase))
					m_Version = int.Parse(part.Substring(4));
				else if (part.Length > 4 && part.StartsWith("mask", System.StringComparison.OrdinalIgnoreCase))
					m_Mask = (QRCodeMask)Enum.Parse(typeof(QRCodeMask), part, true);
				else if (part.Length > 4 && part.StartsWith("con=", System.StringComparison.OrdinalIgnoreCase))
				{
					// Any Con= part turns connection on. The fields are set directly, so neither
					// the Connection setter's change of Version from -1 to 1 nor the 0 to 15 range
					// check happens here.
					m_Connection = true;
					m_ConnectionNo = int.Parse(part.Substring(4));
				}
				else if (part.Length > 17 && part.StartsWith("encodingcodepage=", System.StringComparison.OrdinalIgnoreCase))
					m_Encoding = System.Text.Encoding.GetEncoding(int.Parse(part.Substring(17)));
				else if (part.Length > 4 && part.StartsWith("enc=", System.StringComparison.OrdinalIgnoreCase))
					m_Encoding = System.Text.Encoding.GetEncoding(int.Parse(part.Substring(4)));
			}
		}

		/// <summary>
		/// Gets the string that specifies the QRCode options.
		/// </summary>
		public override string ToString()
		{
			// The connection number is not tested here because ToString writes it only when
			// Connection is on. This all-default guard also keeps Remove(0, 1) from running on an
			// empty builder.
			if (m_Model == QRCodeModel.Model2 && m_ErrorLevel == QRCodeErrorLevel.L && m_Version == -1
				&& m_Mask == QRCodeMask.Auto && m_Connection == false && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage)
				return string.Empty;

			var rets = new StringBuilder();
			if (m_Model != QRCodeModel.Model2)
			{
				rets.Append(",Model=");
				rets.Append((int)m_Model);
			}

			if (m_ErrorLevel != QRCodeErrorLevel.L)
			{
				rets.Append(",Err=");
				rets.Append(m_ErrorLevel);
			}

			if (m_Version != -1)
			{
				rets.Append(",Ver=");
				rets.Append(m_Version);
			}

			if (m_Mask != QRCodeMask.Auto)
			{
				// The mask is written by its enum name alone, with no key. The string constructor
				// finds it by the "mask" prefix and parses the whole part as the enum name.
				rets.Append(',');
				rets.Append(m_Mask);
			}

			if (m_Connection)
			{
				rets.Append(",Con=");
				rets.Append(m_ConnectionNo);
			}

			if (m_Encoding.CodePage != DEFAULT_ENCODING.CodePage)
			{
				rets.Append(",EncodingCodePage=");
				rets.Append(m_Encoding.CodePage);
			}

			// Removes the leading comma. Example: Version 5 with connection number 2 builds
			// ",Ver=5,Con=2" and returns "Ver=5,Con=2".
			rets.Remove(0, 1);
			return rets.ToString();
		}

		/// <summary>
		/// Specifies the error correction level.
		/// </summary>
		[DefaultValue(QRCodeErrorLevel.L)]
		[NotifyParentProperty(true)]
		public QRCodeErrorLevel ErrorLevel
		{
			get => m_ErrorLevel;
			set
			{
				if (m_ErrorLevel == value)
					return;
				m_ErrorLevel = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the QRCode model.
		/// </summary>
		[DefaultValue(QRCodeModel.Model2)]
		[NotifyParentProperty(true)]
		public QRCodeModel Model
		{
			get => m_Model;
			set
			{
				if (m_Model == value)
					return;
				m_Model = value;
				// Model1 allows versions 1 to 14 (see Version), so switching to Model1 clamps a
				// larger version to 14; for example, 20 becomes 14. Values of -1 and up to 14 are
				// kept, and switching to Model2 leaves Version unchanged.
				if (m_Version > 14)
				{
					if (m_Model == QRCodeModel.Model1)
						m_Version = 14;
				}

				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the version. -1 indicates automatic selection.
		/// </summary>
		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Version
		{
			get => m_Version;
			set
			{
				if (m_Version == value)
					return;
				if (value != -1)
				{
					// The allowed range depends on the current Model, so set Model before Version.
					// For example, Version 20 throws under Model1 but is accepted under Model2.
					if (m_Model == QRCodeModel.Model1 && (value < 1 || value > 14))
						throw new BarCodeException(BarCodeException.ErrorCodes.QRCodeModel1Version);
					if (m_Model == QRCodeModel.Model2 && (value < 1 || value > 40))
						throw new BarCodeException(BarCodeException.ErrorCodes.QRCodeModel2Version);
				}
				else if (m_Connection == true)
				{
					// While connection is on, a request for the automatic version is ignored
					// without notification. This keeps the explicit version the Connection setter
					// put in place.
					return;
				}

				m_Version = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the mask.
		/// </summary>
		[DefaultValue(QRCodeMask.Auto)]
		[NotifyParentProperty(true)]
		public QRCodeMask Mask
		{
			get => m_Mask;
			set
			{
				if (m_Mask == value)
					return;
				m_Mask = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the creation of codes linked in multiple.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Connection
		{
			get => m_Connection;
			set
			{
				if (m_Connection == value)
					return;
				m_Connection = value;
				if (m_Connection)
				{
					// Enabling connection replaces the automatic version -1 with 1. Disabling it
					// changes neither Version nor the stored connection number.
					if (m_Version == -1)
						m_Version = 1;
				}

				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the index number of the code to be connected from 0.
		/// </summary>
		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		public int ConnectionNumber
		{
			get => m_ConnectionNo;
			set
			{
				// When connection is off, any assignment resets the number to 0 and the given
				// value is ignored. When it is on, values outside 0 to 15 throw, so set Connection
				// before ConnectionNumber.
				if (m_Connection)
				{
					if (m_ConnectionNo == value)
						return;
					if (value < 0 || value > 15)
						throw new BarCodeException(BarCodeException.ErrorCodes.QRCodeConnectionNo);
					m_ConnectionNo = value;
				}
				else
				{
					if (m_ConnectionNo == 0)
						return;
					m_ConnectionNo = 0;
				}

				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the code page of the text encoding scheme. If unspecified, UTF8 (CodePage=65001) is used.
		/// </summary>
		[DefaultValue(65001)]
		[NotifyParentProperty(true)]
		public int EncodingCodePage
		{
			get => m_Encoding.CodePage;
			set
			{
				// The comparison is by code page number, and GetEncoding throws for an unsupported
				// code page.
				if (m_Encoding.CodePage == value)
					return;
				m_Encoding = System.Text.Encoding.GetEncoding(value);
				NotifyChangeValue();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[NotifyParentProperty(true)]
		internal System.Text.Encoding Encoding
		{
			get => m_Encoding;
			set
			{
				// Null restores DEFAULT_ENCODING unless the default code page is already set. An
				// encoding with the current code page is ignored.
				if (value == null && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage
					|| value != null && m_Encoding.CodePage == value.CodePage)
					return;
				m_Encoding = value ?? DEFAULT_ENCODING;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Creates a copy of this <see cref="QRCodeOptions" />.
		/// </summary>
		/// <returns>Returns the clone.</returns>
		public override object Clone()
		{
			// Order matters here. Connection comes before ConnectionNumber so the number is not
			// reset to 0, and Model comes before Version so the range check uses the copied model.
			// Example: for Model1, Version 10 and connection number 3, Connection sets Version to
			// 1 and ConnectionNumber takes 3. Model1 then keeps Version 1, and Version 10 passes
			// the 1 to 14 check.
			return new QRCodeOptions
			{
				Connection = Connection,
				ErrorLevel = ErrorLevel,
				ConnectionNumber = ConnectionNumber,
				Mask = Mask,
				Model = Model,
				Version = Version,
				EncodingCodePage = EncodingCodePage
			};
		}
	}
}
