/*
 * Base class for a printer, identified by a name. Subclasses supply paper sizes through
 * PopulatePaperSizes. The first read of PaperSizes caches them as a read-only list, and
 * GetPaperSize looks them up by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class PrinterSettings
	{
		protected PrinterSettings(string printerName)
		{
			// A null or empty printer name throws ArgumentException.
			if (string.IsNullOrEmpty(printerName))
			{
				throw new ArgumentException();
			}
			this._printerName = printerName;
		}
		public IList<PaperSize> PaperSizes
		{
			get
			{
				// After the first read, the same read-only list is returned and PopulatePaperSizes
				// is not called again.
				return this._paperSizes ?? (this._paperSizes = this.PopulatePaperSizes().ToList<PaperSize>().AsReadOnly());
			}
		}

		protected abstract IEnumerable<PaperSize> PopulatePaperSizes();
		public PaperSize GetPaperSize(string sizeName)
		{
			// Matching is exact and case-sensitive under the invariant culture. With no match the
			// result is default(PaperSize), whose IsEmpty is true.
			return this.PaperSizes.FirstOrDefault((PaperSize size) => string.Compare(size.Name, sizeName, StringComparison.InvariantCulture) == 0);
		}

		public string PrinterName
		{
			get
			{
				return this._printerName;
			}
		}

		private IList<PaperSize> _paperSizes;
		private readonly string _printerName;
	}
}
