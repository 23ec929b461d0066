/*
 * Adapts a System.Drawing PageSettings to IPageSettings, so most reads and writes act directly on
 * the wrapped instance. Margins and paper size are converted both ways with ToCommon and ToGdi,
 * and a null value stays null. Paper source is rebuilt from its raw kind and name, and the printer
 * settings wrapper is made once and reused.
 */
using GDI = System.Drawing.Printing;
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	
	internal class PageSettingsWrapper : IPageSettings
	{
		private readonly GDI.PageSettings _pageSettings;

		private IPrinterSettings _printerSettings;
		
		public PageSettingsWrapper(GDI.PageSettings pageSettings)
		{
			_pageSettings = pageSettings;
		}
		
		public Rectangle Bounds => _pageSettings.Bounds;

		public bool Color
		{
			get => _pageSettings.Color;
			set => _pageSettings.Color = value;
		}

		public float HardMarginX => _pageSettings.HardMarginX;

		public float HardMarginY => _pageSettings.HardMarginY;

		public bool Landscape
		{
			get => _pageSettings.Landscape;
			set => _pageSettings.Landscape = value;
		}

		public Margins Margins
		{
			get => _pageSettings.Margins?.ToCommon();
			set => _pageSettings.Margins = value?.ToGdi();
		}

		public GrapeCity.ActiveReports.Printing.PaperSize PaperSize
		{
			get=>_pageSettings.PaperSize?.ToCommon();
			set=>_pageSettings.PaperSize = value?.ToGdi();
		}

		public RectangleF PrintableArea => _pageSettings.PrintableArea;

		/// <summary>
		/// Created from the wrapped page's PrinterSettings on first read and cached, so every later
		/// read returns the same wrapper.
		/// </summary>
		public IPrinterSettings PrinterSettings => _printerSettings ?? (_printerSettings = new PrinterSettingsWrapper(_pageSettings.PrinterSettings));

		public GrapeCity.ActiveReports.Printing.PaperSource PaperSource
		{
			get
			{
				// The raw kind number is cast to PaperSourceKind by value, and the source name is
				// copied alongside it.
				var paperSource = _pageSettings.PaperSource;
				return paperSource == null
					? null
					: new GrapeCity.ActiveReports.Printing.PaperSource((PaperSourceKind)paperSource.RawKind, paperSource.SourceName);
			}
			// Null clears the source. Otherwise a source from the printer's own list with the same
			// raw kind and name is reused, and a new GDI PaperSource is built from the two values
			// only when none matches.
			set => _pageSettings.PaperSource = value == null
				? null
				: _pageSettings.PrinterSettings.PaperSources.Cast<GDI.PaperSource>()
					.FirstOrDefault(a => a.RawKind == value.RawKind && a.SourceName == value.SourceName) ??
					new GDI.PaperSource
					{
						RawKind = value.RawKind,
						SourceName = value.SourceName
					};
		}
		
		public override int GetHashCode()
		{
			return 0;
		}

		public override bool Equals( object obj )
		{
			// A raw GDI PageSettings is compared with the wrapped instance; any other object falls
			// back to reference equality.
			if(obj is GDI.PageSettings pageSettings)
				return _pageSettings.Equals(pageSettings); 
			return base.Equals( obj );
		}

	}
}
