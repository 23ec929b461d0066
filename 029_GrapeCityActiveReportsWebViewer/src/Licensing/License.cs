// 049's designer middleware (another assembly) runs on the designer core that this library compiles (its services, store
// and LicenseChecker, on this licence layer); Designer.Tests calls those services as its routes do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.Aspnetcore.Designer")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Designer.Tests")]
namespace GrapeCity.ActiveReports.Web.Viewer.Licensing
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Internal;
    using GARRITO;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

    /// <summary>
    /// Resolves the runtime license once per process. From it, the class derives a license level
    /// and the export permission, and it throws a license exception when viewer use is not allowed.
    /// </summary>
    internal static class License
    {
        /// <summary>
        /// Gets Product information.
        /// </summary>
        private abstract class ActiveReportsDescriptor : LicensedProduct
        {
            protected static readonly System.Version ProductVersion;

            /// <summary>
            /// Runs once, before the first descriptor is created, which happens while the Products
            /// array is initialised. So VendorCode is set before GetSA3RunTimeLicense hands those
            /// descriptors to the validator.
            /// </summary>
            static ActiveReportsDescriptor()
            {
                // Takes the major version of this assembly with minor 0. With major N the product
                // reports version N.0, and both concrete descriptors name themselves
                // "ActiveReports N".
                ProductVersion = new System.Version(typeof(ActiveReportsPerpetual).Assembly.GetName().Version.Major, 0);
                LicenseHelper.VendorCode = "1F";
            }

            /// <summary>
            /// The base reports empty identity values. Only the two concrete descriptors supply a
            /// code, product GUID and name.
            /// </summary>
            public override string Code { get { return string.Empty; } }

            public override Guid Guid { get { return Guid.Empty; } }

            public override string ProductName { get { return string.Empty; } }

            public override Version Version { get { return ProductVersion; } }
        }

        private class ActiveReportsSubscription : ActiveReportsDescriptor
        {
            private static readonly Guid ProductId = new Guid("47237e7a-c301-4986-bb7f-4d4b3fd9e7cd");
            private static readonly string Name = string.Format("ActiveReports {0}", ProductVersion.Major);

            public override string Code { get { return "ARS"; } }

            public override Guid Guid { get { return ActiveReportsSubscription.ProductId; } }

            public override string ProductName { get { return ActiveReportsSubscription.Name; } }
        }

        private class ActiveReportsPerpetual : ActiveReportsDescriptor
        {
            private static readonly Guid ProductId = new Guid("43e54b05-ff61-4339-b52d-b0308373feb1");
            private static readonly string Name = string.Format("ActiveReports {0}", ProductVersion.Major);

            public override string Code { get { return "ARP"; } }

            public override Guid Guid { get { return ActiveReportsPerpetual.ProductId; } }

            public override string ProductName { get { return ActiveReportsPerpetual.Name; } }
        }

        /// <summary>
        /// Declared above the notice strings because static initialisers run in text order, and the
        /// notices interpolate this value.
        /// </summary>
        private static readonly string MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
        /// <summary>
        /// Both product kinds go to the validator, so licenses for either one can be found.
        /// </summary>
        private static readonly LicensedProduct[] Products =
        {
            new ActiveReportsPerpetual(),
            new ActiveReportsSubscription()
        };

        private static string EvaluationNoticePro = $"This document was created using a STANDARD or an EVALUATION version of ActiveReports {MajorVersion}. Only a PROFESSIONAL EDITION licensed user may legally create reports for use in production." +
                                                    $"Please report infractions or address questions to  sales@vendor.example" +
                                                    $" . © SOLDENIX inc. All rights reserved.";

        private static string EvaluationNotice = $"This document was generated with an evaluation version of ActiveReports {MajorVersion}." +
                                                 $"Only a licensed user may legally create reports for use in production. For license troubleshooting help, contact support at support.vendor.example/my-account/my-support." +
                                                 $"To purchase a license, contact sales@vendor.example" +
                                                 $"." +
                                                 $" Copyright © SOLDENIX inc. All rights reserved.";

        /// <summary>
        /// Gets runtime license.
        /// </summary>
        private static readonly Lazy<BuildLicense> _license = new Lazy<BuildLicense>(() => GetSA3RunTimeLicense(), isThreadSafe: true);

        /// <summary>
        /// A missing or non-valid license gives None. Otherwise, trial licenses map to Standard or
        /// ProfessionalTrial, and non-trial licenses to Standard or Professional, depending on the
        /// viewer feature.
        /// </summary>
        internal static LicenseLevel GetLicenseLevel()
        {
            // The Lazy value is computed on first use and reused afterwards. Licenses installed or
            // changed later are not seen while the process runs.
            var license = _license.Value;
            if (license == null) { return LicenseLevel.None;}

            // Any state other than Valid, including Expired, gives None even when a license object
            // exists.
            if (license.State != ActivationState.Valid) { return LicenseLevel.None; }
            // Called with isWebForms false. A license listing "all" must also list
            // "web-forms-viewer" to count; otherwise "web-viewer" is required. Example: features
            // {all, web-viewer} give false, so a valid non-trial license maps to Standard.
            var hasAllFeature = IsFeatureEnabled(license);
            if (license.Trial)
            {
                if (!hasAllFeature) { return LicenseLevel.Standard; }
                return LicenseLevel.ProfessionalTrial;
            }
            
            if (!hasAllFeature) { return LicenseLevel.Standard;}
            return LicenseLevel.Professional;
        }

        private static bool IsFeatureEnabled(LicenseInfo license, bool isWebForms = false)
        {
            var features = license.Features;
            return (license.Features.Contains("all") | isWebForms) ? features.Contains("web-forms-viewer") : features.Contains("web-viewer");
        }

        /// <summary>
        /// The method returns information about whether report export to PDF, RDF and RPX formats is allowed
        /// </summary>
        /// <returns>Returns <see langword="true"/> if report export is allowed (professional, evaluation). Otherwise returns <see langword="false"/>.</returns>
        public static bool IsExportProEnabled()
        {
            // Looks only at the chosen license's feature list, so its State does not change the
            // answer. No license gives false.
            var license = _license.Value;
            if (license == null)
            {
                return false;
            }

            return license.Features.Contains("export-pro");
        }

        public static void CheckLicense(bool isWebForms)
        {
            var license = _license.Value;
            // The checks run in order: missing license, then a state that is not Valid, then the
            // feature. The first failure is thrown.
            if (license == null || license.State == ActivationState.None)
            {
                throw WebViewerLicenseException.NoLicense();
            }

            // Every state other than Valid reaches this branch and is reported with the
            // TrialExpired exception, whether or not the license is a trial.
            if (license.State != ActivationState.Valid || license.State == ActivationState.Expired)
            {
                throw WebViewerLicenseException.TrialExpired();
            }

            // The isWebForms flag selects which feature name IsFeatureEnabled tests. The same
            // license can therefore pass for one viewer kind and fail for the other.
            if (!IsFeatureEnabled(license, isWebForms))
            {
                throw WebViewerLicenseException.NoFeature();
            }
        }

        internal static BuildLicense GetSA3RunTimeLicense()
        {
            var licenseStatus = LicenseValidator.GetLicensesInRuntime(string.Empty, Products);

            // OrderBy is stable and ascending, so the lowest priority wins and ties keep the
            // validator's order. The result is null when no license is found or when the chosen
            // one is not a BuildLicense.
            var licensedDetail = licenseStatus.Licenses.OrderBy(x => GetLicensePriority(x)).FirstOrDefault()as BuildLicense;
            return licensedDetail;
        }

        /// <summary>
        /// Ranks a license, where lower means preferred. Non-trial with export-pro scores 0,
        /// non-trial without it 1, trial with it 2 and trial without it 3. Expired adds 4, and
        /// Invalid or None scores 8. Example: an expired Pro license scores 4 and loses to a valid
        /// Standard trial scoring 3.
        /// </summary>
        private static int GetLicensePriority(LicenseInfo license)
        {
            var isExportEnabled = license.Features.Contains("export-pro");
            int statusModifier;

            switch (license?.State)
            {
                case ActivationState.Invalid:
                case ActivationState.None:
                    return 8;
                default:
                    // States other than Invalid, None and Expired add nothing to the base rank.
                    statusModifier = license.State == ActivationState.Expired ? 4 : 0;
                    break;
            }

            if (isExportEnabled && !license.Trial)
            {
                return 0 + statusModifier;// Pro
            }
            if (!isExportEnabled && !license.Trial)
            {
                return 1 + statusModifier; // Std
            }
            if (license.Trial & isExportEnabled)
            {
                return 2 + statusModifier; // Pro-like trial
            }
            if (license.Trial & !isExportEnabled)
            {
                return 3 + statusModifier; // Std trial 
            }

            return 8;
        }
    }
}
