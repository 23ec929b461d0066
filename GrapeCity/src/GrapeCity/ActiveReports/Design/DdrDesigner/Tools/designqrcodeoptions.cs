using System;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define QRCodeProperties.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignQRCodeOptions
	{
		/// <summary>
		/// All fields are readonly; the property grid shows them through getters only, and an edit
		/// means building a new instance.
		/// </summary>
		private readonly bool connection;
		private readonly int connectionNumber;
		private readonly int version;
		private readonly ErrorLevel errorLevel;
		private readonly Mask mask;
		private readonly Model model;
		private readonly int encoding;
		/// <summary>
		/// Initializes a new instance of the DesignQRCodeOptions class.
		/// </summary>
		/// <param name="connection">Specifies whether the symbol is a Normal or a Structured Append symbol.</param>
		/// <param name="connectionNumber">The sequence number for an appended symbol.</param>
		/// <param name="version">The symbol size or the form and size of the symbol's matrix.</param>
		/// <param name="errorLevel">The error correct level.</param>
		/// <param name="mask">Define three of the masking patterns.</param>
		/// <param name="model">The model of QR code.</param>
		/// <param name="encoding">The character encoding.</param>
		public DesignQRCodeOptions(bool connection, int connectionNumber, int version, ErrorLevel errorLevel, Mask mask, Model model, int encoding)
		{
			// The connection number is stored even when connection is false; nothing here ties the
			// two together.
			this.connection = connection;
			this.connectionNumber = connectionNumber;
			this.version = version;
			this.errorLevel = errorLevel;
			this.mask = mask;
			this.model = model;
			// The encoding is held as an int, not an Encoding object, and is passed through
			// unchecked.
			this.encoding = encoding;
		}

		/// <summary>
		/// Gets the symbol is a Normal or a Structured Append symbol.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_Connection")]
		public bool Connection
		{
			get
			{
				return this.connection;
			}
		}

		/// <summary>
		/// Gets a sequence number for an appended symbol.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_ConnectionNumber")]
		public int ConnectionNumber
		{
			get
			{
				return this.connectionNumber;
			}
		}

		/// <summary>
		/// Gets the symbol size value or the form and size of the symbol's matrix.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_Version")]
		public int Version
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// Gets the error correct level.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_ErrorLevel")]
		public ErrorLevel ErrorLevel
		{
			get
			{
				return this.errorLevel;
			}
		}

		/// <summary>
		/// Gets masking patterns.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_Mask")]
		public Mask Mask
		{
			get
			{
				return this.mask;
			}
		}

		/// <summary>
		/// Gets the model of the QRCode.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_Model")]
		public Model Model
		{
			get
			{
				return this.model;
			}
		}

		/// <summary>
		/// Gets a value representing encoding property.
		/// </summary>
		[DescriptionAttribute("Desc_QRCodeOptions_Encoding")]
		public int Encoding
		{
			get
			{
				return this.encoding;
			}
		}
}
} 
