/*
 * Adapts a System.Drawing.Printing printer settings object to IPrinterSettings by forwarding each
 * scalar property to the wrapped instance. The collection properties (paper sizes, paper sources,
 * resolutions) are rebuilt as arrays of the library's own types on every read, while the default
 * page settings wrapper is created once and cached. The raw settings object is also exposed
 * internally for code that needs the GDI type.
 */
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;
using System.Linq;

namespace GrapeCity.ActiveReports.Win.Internal;

internal class PrinterSettingsWrapper : IPrinterSettings
{
	private readonly System.Drawing.Printing.PrinterSettings _printerSettings;

	/// <summary>
	/// Filled lazily by DefaultPageSettings; the wrapper reached through that page settings
	/// object's PrinterSettings is a separate PrinterSettingsWrapper built by PageSettingsWrapper,
	/// not this instance.
	/// </summary>
	private PageSettingsWrapper _pageSettings;

	public bool CanDuplex => _printerSettings.CanDuplex;

	public bool Collate
	{
		get
		{
			return _printerSettings.Collate;
		}
		set
		{
			_printerSettings.Collate = value;
		}
	}

	public short Copies
	{
		get
		{
			return _printerSettings.Copies;
		}
		set
		{
			_printerSettings.Copies = value;
		}
	}

	public IPageSettings DefaultPageSettings => _pageSettings ?? (_pageSettings = new PageSettingsWrapper(_printerSettings.DefaultPageSettings));

	public GrapeCity.ActiveReports.Printing.Duplex Duplex
	{
		get
		{
			return _printerSettings.Duplex;
		}
		set
		{
			_printerSettings.Duplex = value;
		}
	}

	public bool IsDefaultPrinter => _printerSettings.IsDefaultPrinter;

	public bool IsPlotter => _printerSettings.IsPlotter;

	public bool IsValid => _printerSettings.IsValid;

	public int LandscapeAngle => _printerSettings.LandscapeAngle;

	public int MaximumCopies => _printerSettings.MaximumCopies;

	public int MaximumPage
	{
		get
		{
			return _printerSettings.MaximumPage;
		}
		set
		{
			_printerSettings.MaximumPage = value;
		}
	}

	public int MinimumPage
	{
		get
		{
			return _printerSettings.MinimumPage;
		}
		set
		{
			_printerSettings.MinimumPage = value;
		}
	}

	public GrapeCity.ActiveReports.Printing.PaperSize[] PaperSizes
	{
		get
		{
			// Produces a fresh array each call, so replacing elements in the returned array does
			// not change the printer, and an empty collection yields an empty array.
			System.Drawing.Printing.PrinterSettings.PaperSizeCollection paperSizes = _printerSettings.PaperSizes;
			GrapeCity.ActiveReports.Printing.PaperSize[] array = new GrapeCity.ActiveReports.Printing.PaperSize[paperSizes.Count];
			for (int i = 0; i < paperSizes.Count; i++)
			{
				array[i] = PrintingTypeConverters.ToCommon(paperSizes[i]);
			}
			return array;
		}
	}

	public GrapeCity.ActiveReports.Printing.PrintRange PrintRange
	{
		get
		{
			return _printerSettings.PrintRange;
		}
		set
		{
			_printerSettings.PrintRange = value;
		}
	}

	public int FromPage
	{
		get
		{
			return _printerSettings.FromPage;
		}
		set
		{
			_printerSettings.FromPage = value;
		}
	}

	public int ToPage
	{
		get
		{
			return _printerSettings.ToPage;
		}
		set
		{
			_printerSettings.ToPage = value;
		}
	}

	public bool PrintToFile
	{
		get
		{
			return _printerSettings.PrintToFile;
		}
		set
		{
			_printerSettings.PrintToFile = value;
		}
	}

	public string PrintFileName
	{
		get
		{
			return _printerSettings.PrintFileName;
		}
		set
		{
			_printerSettings.PrintFileName = value;
		}
	}

	public string PrinterName
	{
		get
		{
			return _printerSettings.PrinterName;
		}
		set
		{
			_printerSettings.PrinterName = value;
		}
	}

	/// <summary>
	/// Each read copies the printer's sources into a new collection, casting each raw kind number
	/// directly to PaperSourceKind and keeping its name.
	/// </summary>
	public GrapeCity.ActiveReports.Printing.PaperSourceCollection PaperSources => new GrapeCity.ActiveReports.Printing.PaperSourceCollection(_printerSettings.PaperSources.Cast<System.Drawing.Printing.PaperSource>().Select((System.Drawing.Printing.PaperSource ps) => new GrapeCity.ActiveReports.Printing.PaperSource((GrapeCity.ActiveReports.Printing.PaperSourceKind)ps.RawKind, ps.SourceName)).ToArray());

	/// <summary>
	/// Like PaperSources, a new collection is built per read, carrying each resolution's kind and
	/// its X and Y values.
	/// </summary>
	public GrapeCity.ActiveReports.Printing.PrinterResolutionCollection PrinterResolutions => new GrapeCity.ActiveReports.Printing.PrinterResolutionCollection((from ps in _printerSettings.PrinterResolutions.Cast<System.Drawing.Printing.PrinterResolution>()
		select new GrapeCity.ActiveReports.Printing.PrinterResolution(ps.Kind, ps.X, ps.Y)).ToArray());

	public bool SupportsColor => _printerSettings.SupportsColor;

	/// <summary>
	/// Gives internal callers the underlying GDI object for APIs that need the System.Drawing type
	/// rather than the interface.
	/// </summary>
	internal System.Drawing.Printing.PrinterSettings InternalPrinterSettings => _printerSettings;

	public PrinterSettingsWrapper(System.Drawing.Printing.PrinterSettings printerSettings)
	{
		_printerSettings = printerSettings;
	}

	/// <summary>
	/// All instances hash to 0, which keeps hashing consistent with Equals whatever it is compared
	/// with.
	/// </summary>
	public override int GetHashCode()
	{
		return 0;
	}

	public override bool Equals(object obj)
	{
		// Only a raw PrinterSettings is compared through the wrapped object; another wrapper
		// compares by reference.
		if (obj is System.Drawing.Printing.PrinterSettings obj2)
		{
			return _printerSettings.Equals(obj2);
		}
		return base.Equals(obj);
	}
}
