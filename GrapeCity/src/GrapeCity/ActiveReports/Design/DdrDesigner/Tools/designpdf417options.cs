using System;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define Pdf417Properies.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignPdf417Options
	{
		/// <summary>
		/// All four fields are readonly, so a changed option needs a new instance built through the
		/// constructor.
		/// </summary>
		private readonly int _columns;
		private readonly int _rows;
		private readonly ErrorCorrectionLevel _errorCorrectionLevel;
		private readonly Pdf417Type _type;
		/// <summary>
		/// Initializes a new instance of the DesignPdf417Options class.
		/// </summary>
		/// <param name="columns">The number of data columns.</param>
		/// <param name="rows">The number of rows of symbol.</param>
		/// <param name="errorCorrectionLevel">The error correction level.</param>
		/// <param name="type">The type of Pdf417.</param>
		public DesignPdf417Options(int columns, int rows, ErrorCorrectionLevel errorCorrectionLevel, Pdf417Type type)
		{
			// Values are stored unchecked; a default instance has zero columns and rows and the
			// zero values of both enums.
			this._columns = columns;
			this._rows = rows;
			this._errorCorrectionLevel = errorCorrectionLevel;
			this._type = type;
		}

		/// <summary>
		/// Gets the number of data columns.
		/// </summary>
		[DescriptionAttribute("Desc_PDF417Options_Column")]
		public int Columns
		{
			get
			{
				return this._columns;
			}
		}

		/// <summary>
		/// Gets the number of rows of symbol.
		/// </summary>
		[DescriptionAttribute("Desc_PDF417Options_Row")]
		public int Rows
		{
			get
			{
				return this._rows;
			}
		}

		/// <summary>
		/// Gets the error correct level.
		/// </summary>
		[DescriptionAttribute("Desc_PDF417Options_ErrorLevel")]
		public ErrorCorrectionLevel ErrorCorrectionLevel
		{
			get
			{
				return this._errorCorrectionLevel;
			}
		}

		/// <summary>
		/// Gets the type of pdf417.
		/// </summary>
		[DescriptionAttribute("Desc_PDF417Options_Type")]
		public Pdf417Type Type
		{
			get
			{
				return this._type;
			}
		}
}
} 
