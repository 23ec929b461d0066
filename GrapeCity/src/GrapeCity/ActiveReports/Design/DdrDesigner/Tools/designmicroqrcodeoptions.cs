using System;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define MicroQRCodeOptions.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignMicroQRCodeOptions
	{
		/// <summary>
		/// The fields are readonly and are set only in the constructor declared below the getters.
		/// </summary>
		private readonly MicroQRVersion version;
		private readonly MicroQRErrorLevel errorLevel;
		private readonly MicroQRMask mask;
		private readonly int encoding;
		/// <summary>
		/// Gets the symbol size value or the form and size of the symbol's matrix.
		/// </summary>
		[DescriptionAttribute("Desc_microQRCodeOptions_Version")]
		public MicroQRVersion Version
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// Gets the error correct level.
		/// </summary>
		[DescriptionAttribute("Desc_microQRCodeOptions_ErrorLevel")]
		public MicroQRErrorLevel ErrorLevel
		{
			get
			{
				return this.errorLevel;
			}
		}

		/// <summary>
		/// Gets masking patterns.
		/// </summary>
		[DescriptionAttribute("Desc_microQRCodeOptions_Mask")]
		public MicroQRMask Mask
		{
			get
			{
				return this.mask;
			}
		}

		/// <summary>
		/// Gets a value representing encoding property.
		/// </summary>
		[DescriptionAttribute("Desc_microQRCodeOptions_Encoding")]
		public int Encoding
		{
			get
			{
				return this.encoding;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DesignMicroQRCodeOptions class.
		/// </summary>
		/// <param name="version">The symbol size or the form and size of the symbol's matrix.</param>
		/// <param name="errorLevel">The error correct level.</param>
		/// <param name="mask">Define three of the masking patterns.</param>
		/// <param name="encoding">The character encoding.</param>
		public DesignMicroQRCodeOptions(MicroQRVersion version, MicroQRErrorLevel errorLevel, MicroQRMask mask, int encoding)
		{
			// The four values are stored unchecked, so any enum value, including an undefined one,
			// is kept as given.
			this.version = version;
			this.errorLevel = errorLevel;
			this.mask = mask;
			this.encoding = encoding;
		}
}
} 
