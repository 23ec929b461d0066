/*
 * Exposes another adapter's font data behind a separate adapter. Its Dispose does nothing, so
 * releasing this wrapper never disposes the wrapped adapter.
 */
using System;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    internal sealed class DisposeSafeFontDataAdapter : FontDataAdapter
    {
        private readonly FontDataAdapter _baseData;
        private readonly FontDesc _descriptor;

        internal DisposeSafeFontDataAdapter(FontDesc descriptor, FontDataAdapter baseData)
        {
            if(baseData == null)
				throw new ArgumentNullException("baseData");
            _descriptor = descriptor;
			_baseData = baseData;
		}

		public override ITtfReader CreateReader()
		{
			return _baseData.CreateReader();
		}

        /// <summary>
        /// Copies the wrapped adapter's code pages and metrics into the inherited fields instead of
        /// reading any file.
        /// </summary>
        protected override void CheckRetrieveFontData()
        {
            _codePages = _baseData.CodePages;
            _metrics = _baseData.Metrics;
        }

        public override void Dispose()
        {
        }
	}
}
