using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.BarCodes
{
	/// <summary>
	/// Provides the option for <see cref="BarCodeType">BarCodeType.MicroQRCode</see>.
	/// </summary>
	public class MicroQRCodeOptions : BarCodeOptionsBase
	{
		private MicroQRCodeErrorLevel m_ErrorLevel;
		private MicroQRVersion m_Version;
		private MicroQRCodeMask m_Mask;
		private System.Text.Encoding m_Encoding;

		/// <summary>
		/// Constructs a new <see cref="MicroQRCodeOptions" />.
		/// </summary>
		public MicroQRCodeOptions()
		{
			m_ErrorLevel = MicroQRCodeErrorLevel.L;
			m_Version = MicroQRVersion.Auto;
			m_Mask = MicroQRCodeMask.Auto;
			m_Encoding = DEFAULT_ENCODING;
		}

		/// <summary>
		/// Constructs a new <see cref="MicroQRCodeOptions" />.
		/// </summary>
		/// <param name="str">A optional string that specifies the MicroQRCode options.</param>
		public MicroQRCodeOptions(string? str) : this()
		{
			if (string.IsNullOrEmpty(str))
				return;

			// Keys are matched case-insensitively; unknown or too-short parts are skipped, and a
			// value that fails to parse throws.
			foreach (var part in str!.Split(','))
			{
				if (part.Length > 4 && part.StartsWith("err=", System.StringComparison.OrdinalIgnoreCase))
					m_ErrorLevel = (MicroQRCodeErrorLevel)Enum.Parse(typeof(MicroQRCodeErrorLevel), part.Substring(4), true);
				else if (part.Length > 4 && part.StartsWith("ver=", System.StringComparison.OrdinalIgnoreCase))
					m_Version = (MicroQRVersion)Enum.Parse(typeof(MicroQRVersion), part.Substring(4), true);
				else if (part.Length > 4 && part.StartsWith("mask", System.StringComparison.OrdinalIgnoreCase))
					m_Mask = (MicroQRCodeMask)Enum.Parse(typeof(MicroQRCodeMask), part, true);
				else if (part.Length > 17 && part.StartsWith("encodingcodepage=", System.StringComparison.OrdinalIgnoreCase))
					m_Encoding = System.Text.Encoding.GetEncoding(int.Parse(part.Substring(17), CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// Gets the string that specifies the MicroQRCode options.
		/// </summary>
		public override string ToString()
		{
			// All values at their defaults give an empty string, which the string constructor
			// reads back as defaults.
			if (m_ErrorLevel == MicroQRCodeErrorLevel.L && m_Version == MicroQRVersion.Auto
				&& m_Mask == MicroQRCodeMask.Auto && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage)
				return string.Empty;

			var rets = new StringBuilder();
			if (m_ErrorLevel != MicroQRCodeErrorLevel.L)
			{
				rets.Append(",Err=");
				rets.Append(m_ErrorLevel);
			}

			if (m_Version != MicroQRVersion.Auto)
			{
				rets.Append(",Ver=");
				rets.Append(m_Version);
			}

			if (m_Mask != MicroQRCodeMask.Auto)
			{
				rets.Append(',');
				rets.Append(m_Mask);
			}

			if (m_Encoding.CodePage != DEFAULT_ENCODING.CodePage)
			{
				rets.Append(",EncodingCodePage=");
				rets.Append(m_Encoding.CodePage);
			}

			// Drops the leading comma of the first entry; at least one entry exists here because
			// the all-default case returned earlier.
			rets.Remove(0, 1);
			return rets.ToString();
		}

		/// <summary>
		/// Specifies the error correction level.
		/// </summary>
		[DefaultValue(MicroQRCodeErrorLevel.L)]
		[NotifyParentProperty(true)]
		public MicroQRCodeErrorLevel ErrorLevel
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
		/// Specifies the version.
		/// </summary>
		[DefaultValue(MicroQRVersion.Auto)]
		[NotifyParentProperty(true)]
		public MicroQRVersion Version
		{
			get => m_Version;
			set
			{
				if (m_Version == value)
					return;
				m_Version = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the mask.
		/// </summary>
		[DefaultValue(MicroQRCodeMask.Auto)]
		[NotifyParentProperty(true)]
		public MicroQRCodeMask Mask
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
		/// Specifies the code page of the text encoding scheme. If unspecified, UTF8 (CodePage=65001) is used.
		/// </summary>
		[DefaultValue(65001)]
		[NotifyParentProperty(true)]
		public int EncodingCodePage
		{
			get => m_Encoding.CodePage;
			set
			{
				if (m_Encoding.CodePage == value)
					return;
				m_Encoding = System.Text.Encoding.GetEncoding(value);
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Creates a copy of this <see cref="MicroQRCodeOptions" />.
		/// </summary>
		/// <returns>Returns the clone.</returns>
		public override object Clone()
		{
			// Each property is independent, so the order here does not matter.
			return new MicroQRCodeOptions
			{
				ErrorLevel = ErrorLevel,
				Mask = Mask,
				Version = Version,
				EncodingCodePage = EncodingCodePage
			};
		}
	}
}
