/*
 * Adapts a System.Drawing.Printing page settings object to IPageSettings by forwarding each
 * property to the wrapped instance. Margins, paper size and resolution are converted between GDI
 * types and the library's printing types through PrintingTypeConverters, with null passed through
 * in both directions. The printer settings wrapper is built on first access and cached, and paper
 * size access absorbs invalid-printer errors.
 */
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;
using System.Linq;

namespace GrapeCity.ActiveReports.Win.Internal;

internal class PageSettingsWrapper : IPageSettings
{
	/// <summary>
	/// Every property reads or writes this reference directly, so changes made through the wrapper
	/// show up for anyone else holding the same object.
	/// </summary>
	private readonly System.Drawing.Printing.PageSettings _pageSettings;

	private IPrinterSettings _printerSettings;

	public PageSettingsWrapper(System.Drawing.Printing.PageSettings pageSettings)
	{
		_pageSettings = pageSettings;
	}

	public Rectangle Bounds => _pageSettings.Bounds;

	public bool Color
	{
		get
		{
			return _pageSettings.Color;
		}
		set
		{
			_pageSettings.Color = value;
		}
	}

	public float HardMarginX => _pageSettings.HardMarginX;

	public float HardMarginY => _pageSettings.HardMarginY;

	public bool Landscape
	{
		get
		{
			return _pageSettings.Landscape;
		}
		set
		{
			_pageSettings.Landscape = value;
		}
	}

	public GrapeCity.ActiveReports.Printing.Margins Margins
	{
		get
		{
			System.Drawing.Printing.Margins margins = _pageSettings.Margins;
			if (margins is null)
			{
				return null;
			}
			return PrintingTypeConverters.ToCommon(margins);
		}
		set
		{
			_pageSettings.Margins = value is null ? null : PrintingTypeConverters.ToGdi(value);
		}
	}

	public GrapeCity.ActiveReports.Printing.PaperSize PaperSize
	{
		get
		{
			// Reading the paper size can throw InvalidPrinterException when the printer is
			// unusable; that case yields null rather than an error, as a null size does.
			try
			{
				System.Drawing.Printing.PaperSize paperSize = _pageSettings?.PaperSize;
				if (paperSize is null)
				{
					return null;
				}
				return PrintingTypeConverters.ToCommon(paperSize);
			}
			catch (InvalidPrinterException)
			{
				return null;
			}
		}
		set
		{
			try
			{
				// An InvalidPrinterException from the assignment is swallowed, so callers get no
				// error for an unusable printer.
				_pageSettings.PaperSize = value is null ? null : PrintingTypeConverters.ToGdi(value);
			}
			catch (InvalidPrinterException)
			{
			}
		}
	}

	public RectangleF PrintableArea => _pageSettings.PrintableArea;

	public GrapeCity.ActiveReports.Printing.PrinterResolution PrinterResolution
	{
		get
		{
			System.Drawing.Printing.PrinterResolution resolution = _pageSettings.PrinterResolution;
			if (resolution is null)
			{
				return null;
			}
			return PrintingTypeConverters.ToCommon(resolution);
		}
		set
		{
			_pageSettings.PrinterResolution = value is null ? null : PrintingTypeConverters.ToGdi(value);
		}
	}

	/// <summary>
	/// Created once from the wrapped object's printer settings and reused, so repeated reads return
	/// the same wrapper.
	/// </summary>
	public IPrinterSettings PrinterSettings => _printerSettings ?? (_printerSettings = new PrinterSettingsWrapper(_pageSettings.PrinterSettings));

	public GrapeCity.ActiveReports.Printing.PaperSource PaperSource
	{
		get
		{
			System.Drawing.Printing.PaperSource paperSource = _pageSettings.PaperSource;
			if (paperSource is null)
			{
				return null;
			}
			// The raw kind number is cast straight to PaperSourceKind, so printer-specific values
			// outside the named members are kept as they are.
			return new GrapeCity.ActiveReports.Printing.PaperSource((GrapeCity.ActiveReports.Printing.PaperSourceKind)paperSource.RawKind, paperSource.SourceName);
		}
		set
		{
			if (value == null)
			{
				_pageSettings.PaperSource = null;
				return;
			}
			// Prefers the printer's own source entry matching both RawKind and SourceName; only
			// when none matches is a new source built from those two values.
			_pageSettings.PaperSource = _pageSettings.PrinterSettings.PaperSources.Cast<System.Drawing.Printing.PaperSource>().FirstOrDefault((System.Drawing.Printing.PaperSource ps) => ps.RawKind == value.RawKind && ps.SourceName == value.SourceName) ?? new System.Drawing.Printing.PaperSource
			{
				RawKind = value.RawKind,
				SourceName = value.SourceName
			};
		}
	}

	/// <summary>
	/// Every instance returns 0, so hash codes can never disagree with the Equals override below.
	/// </summary>
	public override int GetHashCode()
	{
		return 0;
	}

	public override bool Equals(object obj)
	{
		// Only a raw PageSettings is compared through the wrapped object; any other argument,
		// including another wrapper, falls back to reference equality.
		if (obj is System.Drawing.Printing.PageSettings obj2)
		{
			return _pageSettings.Equals(obj2);
		}
		return base.Equals(obj);
	}
}
