using System;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define MicroPDF417Options.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignMicroPdf417Options
	{
		/// <summary>
		/// The fields are readonly and have no setters, so each option is fixed once the
		/// constructor has run.
		/// </summary>
		private readonly SymbolCompactionMode _compactionMode;
		private readonly SymbolVersion _verion;
		private readonly int _segmentIndex;
		private readonly int _segmentCount;
		private readonly int _fileID;

		/// <summary>
		/// Gets the compaction mode of the symbol.
		/// </summary>
		[DescriptionAttribute("Desc_MicroPDF417_CompactionMode")]
		public SymbolCompactionMode CompactionMode
		{
			get
			{
				return this._compactionMode;
			}
		}

		/// <summary>
		/// Gets the version(dimensions) of the symbol.
		/// </summary>
		[DescriptionAttribute("Desc_MicroPDF417_SymbolVersion")]
		public SymbolVersion Version
		{
			get
			{
				return this._verion;
			}
		}

		/// <summary>
		/// Gets the segment index.
		/// </summary>
		[DescriptionAttribute("Desc_MicroPDF417_SegmentIndex")]
		public int SegmentIndex
		{
			get
			{
				return this._segmentIndex;
			}
		}

		/// <summary>
		/// Gets the segment count.
		/// </summary>
		[DescriptionAttribute("Desc_MicroPDF417_SegmentCount")]
		public int SegmentCount
		{
			get
			{
				return this._segmentCount;
			}
		}

		/// <summary>
		/// Gets the file id.
		/// </summary>
		[DescriptionAttribute("Desc_MicroPDF417_FileID")]
		public int FileID
		{
			get
			{
				return this._fileID;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DesignMicroPdf417Options class.
		/// </summary>
		/// <param name="compactionMode">The compaction mode of the symbol.</param>
		/// <param name="version">The version(dimensions) of the symbol.</param>
		/// <param name="segmentIndex">The segment index.</param>
		/// <param name="segmentCount">The segment count.</param>
		/// <param name="fileID">The file id.</param>
		public DesignMicroPdf417Options(SymbolCompactionMode compactionMode, SymbolVersion version, int segmentIndex, int segmentCount, int fileID)
		{
			// No check ties the segment index to the segment count or the file id; any combination
			// is stored as given.
			this._compactionMode = compactionMode;
			this._verion = version;
			this._segmentIndex = segmentIndex;
			this._segmentCount = segmentCount;
			this._fileID = fileID;
		}


}
} 
