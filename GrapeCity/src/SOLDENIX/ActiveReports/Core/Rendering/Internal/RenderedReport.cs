/*
 * Adapts a page report definition into the rendering-side report object: the constructor checks
 * its inputs, registers document-map, bookmark and style-sheet services in the shared container,
 * and builds the report sections. Most properties read straight from Definition, with fallbacks
 * for missing page sizes, culture and data element style. Culture, license level and evaluation
 * messages are computed on first read and cached in fields. The evaluation message comes from a
 * provider set by SetEvaluationMessageProvider and can be replaced by a snapshot message whose RSA
 * signature checks out; otherwise LicenseInformation supplies the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class RenderedReport : GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportBase, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent, System.IServiceProvider, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport
    {
        /// <summary>
        /// A new GUID is made per instance in "N" format (32 hex digits, no hyphens), so each
        /// rendered report gets a distinct IReport.Version.
        /// </summary>
        private readonly string version;

        private static readonly Length DefaultPageHeight = new Length("11in");
        private static readonly Length DefaultPageWidth = new Length("8.5in");

        private const string PublicKey = "<RSAKeyValue><Modulus>RSA_PUBLIC_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string SignString = "SIGN_STRING_PLACEHOLDER";

        public readonly GrapeCity.ActiveReports.PageReportModel.Report Definition;
        public readonly ResourceLocator ResourceLocator;
        private readonly GrapeCity.ActiveReports.Core.Rendering.IServiceContainer services;
        public readonly GrapeCity.ActiveReports.Rdl.Themes.ITheme ThemeService;
        private readonly GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService textLayoutService;
        private CultureInfo culture;
        private readonly string reportLanguage;
        private readonly IReadOnlyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase> reportSections;
        private Func<bool, string> evaluationMessageProvider;
        private string evaluationMessage;
        private string alternateEvaluationMessage;
        private LicenseLevel? licenseLevel;
        private string customEvaluationMessage;
        private GrapeCity.ActiveReports.Drawing.FontInfo customEvaluationMessageFont;
        private System.Drawing.Color customEvaluationMessageColor;

        internal RenderedReport(IReportRenderingContext renderingContext, GrapeCity.ActiveReports.PageReportModel.Report reportDef, GrapeCity.ActiveReports.Core.Rendering.IServiceContainer services, IDataScopeInternal dataScope)
        {
            if (renderingContext == null)
            {
                throw new ArgumentNullException("renderingContext");
            }
            if (reportDef == null)
            {
                throw new ArgumentNullException("reportDef");
            }
            if (dataScope == null)
            {
                throw new ArgumentNullException("dataScope");
            }
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }
            // Each null check runs before any field is set, so a failed construction leaves the
            // rendering context untouched.
            EvaluationPosition = EvalPosition.Bottom;
            Definition = reportDef;
            ResourceLocator = renderingContext.ResourceLocator;
            ThemeService = new GrapeCity.ActiveReports.Core.Rendering.ThemeService(reportDef, renderingContext.ResourceLocator);
            reportLanguage = renderingContext.ReportLanguage;
            // The context's Report is set before the sections are built, so anything that reads it
            // while they are constructed sees this instance.
            renderingContext.Report = this;
            version = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            this.services = services;
            // The same Anchors object is registered under both IPageProcessor and
            // BookmarkRegistrar; the cast throws InvalidCastException if DocumentMapContext is not
            // a DocumentMapProvider.
            services.AddService(typeof(IPageProcessor), ((DocumentMapProvider)renderingContext.DocumentMapContext).Anchors);
            services.AddService(typeof(BookmarkRegistrar), ((DocumentMapProvider)renderingContext.DocumentMapContext).Anchors);
            services.AddService(typeof(IDocumentMapProvider), renderingContext.DocumentMapContext);
            services.AddService(typeof(GrapeCity.ActiveReports.PageReportModel.DocumentMap), reportDef.DocumentMap);
            services.AddService(typeof(IStyleSheetService), new StyleSheetService(reportDef, renderingContext.ResourceLocator, services, renderingContext.ConstEvaluator));
            // Looked up once here and kept, so GetService can answer for ITextLayoutService
            // without going through the container.
            textLayoutService = services.GetService(typeof(GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService)) as GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService;

            // Only the first body item is checked for a FixedPage, and only when it has at least
            // one page does the report use the fixed-page section.
            GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage = reportDef.Body != null && reportDef.Body.ReportItems.Count > 0
                ? reportDef.Body.ReportItems[0] as GrapeCity.ActiveReports.PageReportModel.FixedPage
                : null;
            if (fixedPage != null && fixedPage.Pages.Count > 0)
            {
                reportSections = new GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase[] { new MainReportSection2(fixedPage, Definition, renderingContext, dataScope, null) };
            }
            else if (Definition.ReportSections?.Count > 0)
            {
                // Every branch yields at least one section, so ReportSections is never empty and
                // the ReportSections[0] reads below have an element to index.
                reportSections = Definition.ReportSections
                    .Select(section => new ReportSectionWrapper(section, renderingContext, dataScope))
                    .ToList()
                    .AsReadOnly();
            }
            else
            {
                reportSections = new GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase[] { new MainReportSection(Definition, renderingContext, dataScope) };
            }
            ConsumeContainerWhitespace = Definition.ConsumeContainerWhitespace;
            ViewerType = GrapeCity.ActiveReports.PageReportModel.ViewerType.Report;
        }

        public bool IsFpl
        {
            // Unlike the constructor's test, this scans every body item and does not look at the
            // page count, so a FixedPage with no pages still counts.
            get { return Definition.Body.ReportItems.FirstOrDefault(item => item is GrapeCity.ActiveReports.PageReportModel.FixedPage) != null; }
        }

        public override IReadOnlyList<GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase> ReportSections
        {
            get { return reportSections; }
        }

        [Obsolete]
        public IBody Body
        {
            get { return ReportSections[0].Body; }
        }

        [Obsolete]
        public IPageSection PageHeader
        {
            get { return ReportSections[0].Page.PageHeader; }
        }

        [Obsolete]
        public IPageSection PageFooter
        {
            get { return ReportSections[0].Page.PageFooter; }
        }

        string IReport.Name
        {
            get { return Definition.Name; }
        }

        string IReport.DataTransform
        {
            get { return Definition.DataTransform; }
        }

        string IReport.DataSchema
        {
            get { return Definition.DataSchema; }
        }

        string IReport.DataElementName
        {
            get { return Definition.DataElementName; }
        }

        string IReport.Version
        {
            get { return version; }
        }

        public override GrapeCity.ActiveReports.PageReportModel.ViewerType ViewerType
        {
            get { return Definition.ViewerType; }
        }

        public override bool HasDelayedValues
        {
            get { return RenderHelpers.HasDelayedContentImpl(Definition, ResourceLocator, RenderHelpers.HasDelayedContent); }
        }

        public CultureInfo Culture
        {
            get
            {
                // Double-checked locking on Definition: the unlocked test skips the lock once
                // culture is set, and the test inside the lock stops two threads from both
                // building it.
                if (culture == null)
                {
                    lock (Definition)
                    {
                        if (culture != null)
                        {
                            return culture;
                        }
                        if (!string.IsNullOrEmpty(reportLanguage))
                        {
                            try
                            {
                                culture = new CultureInfo(reportLanguage);
                            }
                            catch (ArgumentException ex)
                            {
                                // An unknown language name is rethrown with the name in the
                                // message, and culture stays null, so the next read tries again.
                                throw new ArgumentException("Invalid Report language specified (" + reportLanguage + ")", ex);
                            }
                        }
                        else
                        {
                            culture = CultureInfo.CurrentCulture;
                        }
                        // A neutral culture such as "de" becomes a specific one such as "de-DE",
                        // since neutral cultures carry no regional number or date formats.
                        if (culture.IsNeutralCulture)
                        {
                            culture = CultureInfo.CreateSpecificCulture(culture.Name);
                        }
                    }
                }
                return culture;
            }
        }

        GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle IReport.DataElementStyle
        {
            get
            {
                // Auto and any value not listed both map to AttributeNormal; only ElementNormal
                // maps to ElementNormal.
                switch (Definition.DataElementStyle)
                {
                    case GrapeCity.ActiveReports.PageReportModel.DataElementStyle.Auto:
                        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle.AttributeNormal;
                    case GrapeCity.ActiveReports.PageReportModel.DataElementStyle.AttributeNormal:
                        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle.AttributeNormal;
                    case GrapeCity.ActiveReports.PageReportModel.DataElementStyle.ElementNormal:
                        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle.ElementNormal;
                    default:
                        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle.AttributeNormal;
                }
            }
        }

        [Obsolete]
        Length IReport.Width
        {
            // Width and PageWidth read the same value; 8.5in is the fallback handed to MakeValid,
            // and 11in for the height.
            get { return LengthExtensions.MakeValid(Definition.PageWidth, DefaultPageWidth); }
        }

        [Obsolete]
        Length IReport.PageWidth
        {
            get { return LengthExtensions.MakeValid(Definition.PageWidth, DefaultPageWidth); }
        }

        [Obsolete]
        Length IReport.PageHeight
        {
            get { return LengthExtensions.MakeValid(Definition.PageHeight, DefaultPageHeight); }
        }

        [Obsolete]
        Length IReport.LeftMargin
        {
            // Margins use zero as the fallback handed to MakeValid.
            get { return LengthExtensions.MakeValid(Definition.LeftMargin, Length.Zero); }
        }

        [Obsolete]
        Length IReport.TopMargin
        {
            get { return LengthExtensions.MakeValid(Definition.TopMargin, Length.Zero); }
        }

        [Obsolete]
        Length IReport.RightMargin
        {
            get { return LengthExtensions.MakeValid(Definition.RightMargin, Length.Zero); }
        }

        [Obsolete]
        Length IReport.BottomMargin
        {
            get { return LengthExtensions.MakeValid(Definition.BottomMargin, Length.Zero); }
        }

        public Pagination Pagination
        {
            get
            {
                // A page height of exactly zero selects AutoHeight; any other height, including a
                // default-filled one, gives Standard.
                if (!(Definition.PageHeight == Length.Zero))
                {
                    return Pagination.Standard;
                }
                return Pagination.AutoHeight;
            }
        }

        public override int StartPageNumber
        {
            get { return Definition.StartPageNumber; }
        }

        int IReport.StartPageNumber
        {
            get { return StartPageNumber; }
        }

        bool IReport.HasSharedDataSet
        {
            // True as soon as any data set refers to a shared data set; false when there are no
            // data sets.
            get { return Definition.DataSets.Any(dataSet => dataSet.SharedDataSet != null); }
        }

        public bool ConsumeContainerWhitespace { get; private set; }

        [Obsolete]
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation IReport.PaperOrientation
        {
            get
            {
                // Every value other than Landscape reports Portrait.
                if (Definition.PaperOrientation != GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Landscape)
                {
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation.Portrait;
                }
                return GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation.Landscape;
            }
        }

        public object GetService(Type serviceType)
        {
            // The cached text layout service wins over the container; when it was not found at
            // construction, the lookup falls through to services.
            if (serviceType == typeof(GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService) && textLayoutService != null)
            {
                return textLayoutService;
            }
            if (services == null)
            {
                return null;
            }
            return services.GetService(serviceType);
        }

        public IEnumerable<IRenderComponent> RenderComponents
        {
            // The report itself has no child render components; content is reached through
            // ReportSections.
            get { return Enumerable.Empty<IRenderComponent>(); }
        }

        public string CustomEvaluationMessage
        {
            get { return customEvaluationMessage; }
            set { customEvaluationMessage = value; }
        }

        public GrapeCity.ActiveReports.Drawing.FontInfo CustomEvaluationMessageFont
        {
            get { return customEvaluationMessageFont; }
            set { customEvaluationMessageFont = value; }
        }

        public System.Drawing.Color CustomEvaluationMessageColor
        {
            get { return customEvaluationMessageColor; }
            set { customEvaluationMessageColor = value; }
        }

        LicenseLevel IReport.LicenseLevel
        {
            get { return LicenseLevel; }
        }

        /// <summary>
        /// Queried from LicenseInformation on first read and cached; SetLicenseLevel can preset it,
        /// and SetLicenseLevel(null) makes the next read query again.
        /// </summary>
        public override LicenseLevel LicenseLevel
        {
            get
            {
                if (!licenseLevel.HasValue)
                {
                    licenseLevel = LicenseInformation.GetLicenseLevel();
                }
                return licenseLevel.Value;
            }
        }

        string IReport.GetEvaluationMessage(bool alternate)
        {
            return GetEvaluationMessage(alternate);
        }

        public override string GetEvaluationMessage(bool alternate)
        {
            // Normal and alternate messages are cached apart, so each is computed at most once; a
            // provider set after the first call for a flag has no effect on that flag.
            if (!alternate && evaluationMessage != null)
            {
                return evaluationMessage;
            }
            if (alternate && alternateEvaluationMessage != null)
            {
                return alternateEvaluationMessage;
            }
            string message = null;
            if (evaluationMessageProvider != null)
            {
                message = evaluationMessageProvider(alternate);
            }
            // The snapshot message is considered only when the provider returned a message; with
            // no provider or a null result, LicenseInformation supplies the text.
            if (message != null)
            {
                ReportSnapshot snapshot = GetService(typeof(ReportSnapshot)) as ReportSnapshot;
                if (snapshot != null && snapshot.EvaluationMessage != null && snapshot.Signature != null)
                {
                    // The signature covers the UTF-8 bytes of the snapshot message followed by
                    // SignString, checked against PublicKey with SHA-512.
                    string signedText = snapshot.EvaluationMessage + SignString;
                    string signature = snapshot.Signature;
                    try
                    {
                        bool verified;
                        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                        {
                            try
                            {
                                byte[] data = Encoding.UTF8.GetBytes(signedText);
                                byte[] signatureBytes = Convert.FromBase64String(signature);
                                rsa.FromXmlString(PublicKey);
                                verified = rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA512"), signatureBytes);
                            }
                            finally
                            {
                                // Clearing PersistKeyInCsp keeps the imported key from being
                                // stored in a key container when the provider is disposed.
                                rsa.PersistKeyInCsp = false;
                            }
                        }
                        if (verified)
                        {
                            // Only a verified signature replaces the provider's message with the
                            // snapshot's; a mismatch keeps the provider's text.
                            message = snapshot.EvaluationMessage;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // An exception in the check, such as a Base64 signature that fails to decode, is
            // swallowed above, leaving the provider's message in place.
            message = message ?? LicenseInformation.GetEvalMessage(alternate);
            // The result is cached even when it came from the fallback, so later calls with the
            // same flag return it without checking again.
            if (!alternate)
            {
                evaluationMessage = message;
            }
            else
            {
                alternateEvaluationMessage = message;
            }
            return message;
        }

        internal void SetLicenseLevel(LicenseLevel? level)
        {
            licenseLevel = level;
        }

        /// <summary>
        /// Call before the first GetEvaluationMessage for a flag; once a message is cached, a new
        /// provider is not consulted for it.
        /// </summary>
        internal void SetEvaluationMessageProvider(Func<bool, string> provider)
        {
            evaluationMessageProvider = provider;
        }
    }
}
