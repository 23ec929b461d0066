/*
 * Marks a signature property with a resource key. Each read of ResourceValue looks that key up in
 * this assembly's resources for the current UI culture, and PdfSignatureHelper uses the result as
 * the field's label.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.Signing
{
    internal sealed class SignatureLabelAttribute : Attribute
    {
        private readonly string _resourceKey;

        public SignatureLabelAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public string ResourceKey
        {
            get { return _resourceKey; }
        }

        public string ResourceValue
        {
            get { return Resources.ResourceManager.GetString(_resourceKey); }
        }
    }
}
