/*
 * Adapts a System.Drawing PrinterSettings to IPrinterSettings, passing most members straight
 * through to the wrapped instance. Enum properties such as Duplex and PrintRange are converted by
 * casting their numeric values. Paper sizes and paper sources are copied into new arrays on every
 * read. The default page settings wrapper is created once and cached. InternalPrinterSettings
 * hands code in the same assembly the underlying GDI object.
 */
using GDI = System.Drawing.Printing;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class PrinterSettingsWrapper : IPrinterSettings
	{
		private readonly GDI.PrinterSettings _printerSettings;

		internal GDI.PrinterSettings InternalPrinterSettings => _printerSettings;
		
		private PageSettingsWrapper _pageSettings;

		public PrinterSettingsWrapper(GDI.PrinterSettings settings)
		{
			_printerSettings = settings;
		}

		public bool CanDuplex => _printerSettings.CanDuplex;

		public bool Collate
		{
			get => _printerSettings.Collate;
			set => _printerSettings.Collate = value;
		}

		public short Copies
		{
			get => _printerSettings.Copies;
			set => _printerSettings.Copies = value;
		}

		/// <summary>
		/// Built from the printer's DefaultPageSettings on first read; later reads return the same
		/// wrapper around the same PageSettings object.
		/// </summary>
		public IPageSettings DefaultPageSettings => _pageSettings ?? ( _pageSettings = new PageSettingsWrapper( _printerSettings.DefaultPageSettings) );

		public Duplex Duplex
		{
			// The cast maps by numeric value only, so it relies on both Duplex enums giving their
			// members the same values; PrintRange below works the same way.
			get => (Duplex)_printerSettings.Duplex;
			set => _printerSettings.Duplex = (System.Drawing.Printing.Duplex)value;
		}

		public bool IsDefaultPrinter => _printerSettings.IsDefaultPrinter;

		public bool IsPlotter=>_printerSettings.IsPlotter;

		public bool IsValid => _printerSettings.IsValid;

		public int LandscapeAngle => _printerSettings.LandscapeAngle;

		public int MaximumCopies => _printerSettings.MaximumCopies;

		public int MaximumPage
		{
			get => _printerSettings.MaximumPage;
			set => _printerSettings.MaximumPage = value;
		}

		public int MinimumPage
		{
			get=> _printerSettings.MinimumPage;
			set=> _printerSettings.MinimumPage = value;
		}

		public GrapeCity.ActiveReports.Printing.PaperSize[] PaperSizes
		{
			get
			{
				// A fresh array is built on every read, each element converted with ToCommon, so
				// replacing an element in it leaves the printer's own collection unchanged.
				var src = _printerSettings.PaperSizes;
				var result = new GrapeCity.ActiveReports.Printing.PaperSize[src.Count];
				for( int i = 0; i < src.Count; i++)
					result[ i ] = src[ i ].ToCommon();	

				return result;
			}
		}

		public PrintRange PrintRange
		{
			get => ( PrintRange ) _printerSettings.PrintRange;
			set => _printerSettings.PrintRange = ( System.Drawing.Printing.PrintRange ) value;
		}

		public int FromPage
		{
			get => _printerSettings.FromPage;
			set => _printerSettings.FromPage = value;
		}

		public int ToPage
		{
			get => _printerSettings.ToPage;
			set => _printerSettings.ToPage = value;
		}

		public bool PrintToFile
		{
			get => _printerSettings.PrintToFile;
			set => _printerSettings.PrintToFile = value;
		}

		public string PrintFileName
		{
			get => _printerSettings.PrintFileName;
			set => _printerSettings.PrintFileName = value;
		}

		public string PrinterName
		{
			get => _printerSettings.PrinterName;
			set => _printerSettings.PrinterName = value;
		}

		/// <summary>
		/// Also rebuilt on every read. Each GDI source becomes a new PaperSource with its raw kind
		/// cast to PaperSourceKind and its name copied.
		/// </summary>
		public PaperSourceCollection PaperSources => new PaperSourceCollection(_printerSettings.PaperSources
			.Cast<GDI.PaperSource>()
			.Select(a => new GrapeCity.ActiveReports.Printing.PaperSource((PaperSourceKind)a.RawKind, a.SourceName)).ToArray());

		public bool SupportsColor=>_printerSettings.SupportsColor;
		
		public override int GetHashCode()
		{
			return 0;
		}

		public override bool Equals( object obj )
		{
			// Same rule as the page wrapper: a raw GDI PrinterSettings is compared with the
			// wrapped object, and anything else falls back to reference equality.
			if(obj is GDI.PrinterSettings printerSettings )
				return _printerSettings.Equals(printerSettings);
			return base.Equals( obj );
		}
	}
}
