/*
 * Turns the licenses that LicenseLoader holds for a product type into LicenseInfo results for the
 * component licensing framework. It decides whether a license dialog appears and throws
 * LicenseException when use must stop. GetLicense reads the run-time license outside design mode.
 * If none exists and the process looks like a designer host, it falls back to the design-time
 * license and switches the effective usage mode. Dialog and termination decisions go through
 * virtual hooks that derived providers override. A static field per TProduct records that a dialog
 * was already created, which suppresses repeats.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.Common;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Win.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal abstract class LicenseProviderBase<TProduct> : LicenseProvider where TProduct : ProductBase, new()
    {
        /// <summary>
        /// Runs once per closed generic type, before any member is used, so the Licensing.Strings
        /// messages read by GetEndApplicationMessage and OnError are prepared first.
        /// </summary>
        static LicenseProviderBase()
        {
            LicenseStringInjector.InjectTo(typeof(Licensing.Strings));
        }
        /// <summary>
        /// Static per TProduct, so every provider sharing that product type shares it; once it is
        /// set, AllowShowDialog refuses further dialogs except run-time ones whose license must end
        /// the application.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static LicenseDialogDummy _showDialogDummy;
        /// <summary>
        /// Returns an InfoLicense wrapping the computed LicenseInfo, or null when no LicenseInfo
        /// could be produced; with allowExceptions false it never shows dialogs, and the only
        /// exceptions left are those thrown after a LicenseInfo was obtained.
        /// </summary>
        public sealed override License GetLicense(LicenseContext context, Type componentType, object instance, bool allowExceptions)
        {
            var licenseLocation = Assembly.GetEntryAssembly();
            LicenseInfo licResult = null;
            var actualUsageMode = context.UsageMode;
            // The lambda captures the variable actualUsageMode, not its value, so the later switch
            // to Designtime in the fallback is seen when the dialog is decided.
            Action<LicenseInfo> showDialog = (license) =>
            {
                if (allowExceptions)
                {
                    if (AllowShowDialog(actualUsageMode, license, instance))
                    {
                        if (ShouldShowDialog(actualUsageMode, license, instance))
                            CreateShowDialogDummy(actualUsageMode, componentType, license, licenseLocation, instance);
                    }
                }
            };
            try
            {
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                    licResult = GetDesignTimeLicense(componentType);
                }
                else
                {
                    licResult = GetRunTimeLicense(componentType);
                    if (licResult == null || !licResult.Exist)
                    {
                        try
                        {
                            // If the unrestricted permission demand fails, the catch below
                            // swallows it and the design-time fallback is skipped.
                            new PermissionSet(PermissionState.Unrestricted).Demand();
                            // The AssemblyLoadContext type exists only on .NET Core and .NET 5+,
                            // so its absence selects the framework-era designer checks.
                            if (Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
                            {
                                // Legacy .NET
                                if (VerifyDesignTimeEnvironment())
                                {
                                    licResult = GetDesignTimeLicense(componentType);
                                    // From here on, dialog and termination rules treat this
                                    // run-time request as design-time.
                                    actualUsageMode = LicenseUsageMode.Designtime;
                                }
                            }
                            else
                            {
                                // .NET Core / .NET 5+
                                if (VerifyNetCoreDesignTimeEnvironment())
                                {
                                    licResult = GetDesignTimeLicense(componentType);
                                    actualUsageMode = LicenseUsageMode.Designtime;
                                }
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // When exceptions are not allowed, licResult stays null and the null path below
                // handles it.
                if (allowExceptions)
                    throw ex;
            }
            // The empty LicenseInfo exists only to drive the dialog decision; OnError then throws
            // when allowed, otherwise null signals "no license" to the framework.
            if (licResult == null)
            {
                licResult = new LicenseInfo(actualUsageMode);
                showDialog(licResult);
                if (allowExceptions)
                    OnError(actualUsageMode, componentType);
                return null;
            }

            // The context is written only for a real design-time request (the original context
            // mode, not the fallback) whose design license is an activated trial or activated
            // product.
            var dynamicState = LicenseLoader<TProduct>.DesignTimeLicense.State;
            if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions)
            {
                if ((dynamicState == ActivationState.TrialActivated) || (dynamicState == ActivationState.ProductActivated))
                    LicenseLoader<TProduct>.WriteLicenseContext(context);
            }

            showDialog(licResult);
            if (allowExceptions && ShouldEndApplication(licResult, actualUsageMode))
            {  
                EndApplication(actualUsageMode, componentType, licResult);
            }

            return new InfoLicense(licResult);
        }

        /// <summary>
        /// Maps one activation state to flags: Exist unless NotFound, Valid unless InvalidLicense,
        /// IsTrial for TrialActivated or TrialExpired, Expired for ProductExpired or TrialExpired;
        /// e.g. TrialExpired gives exists, valid, trial and expired.
        /// </summary>
        private LicenseInfo CreateLicense(LicenseUsageMode mode, ProductLicense<TProduct> dynamicLicense, DateTime compiledDate, string machineName)
        {
            return new LicenseInfo(mode, dynamicLicense.State != ActivationState.NotFound, dynamicLicense.State != ActivationState.InvalidLicense,
                dynamicLicense.State == ActivationState.TrialExpired || dynamicLicense.State == ActivationState.TrialActivated,
                dynamicLicense.State == ActivationState.ProductExpired || dynamicLicense.State == ActivationState.TrialExpired,
                dynamicLicense.GetLeftDays(), compiledDate, machineName, ParseFeatures(dynamicLicense.Features), dynamicLicense.LicenseText);
        }

        /// <summary>
        /// Only the exact string "all" means Professional; otherwise flags are added to Standard
        /// for each comma-separated, trimmed token matched case-sensitively, e.g. "designer,
        /// export-pro" gives Standard|WinDesigner|ExportPro, and unknown tokens are ignored.
        /// </summary>
        private Features ParseFeatures(string features)
        {
            if (features == "all")
                return Features.Professional;
            var result = Features.Standard;
            if (string.IsNullOrEmpty(features))
                return result;
            var featuresArray = features.Split(',').Select(f => f.Trim()).ToArray();
            if (featuresArray.Contains("web-viewer"))
                result |= Features.WebViewer;
            if (featuresArray.Contains("web-designer"))
                result |= Features.WebDesigner;
            if (featuresArray.Contains("designer"))
                result |= Features.WinDesigner;
            if (featuresArray.Contains("control-pro"))
                result |= Features.EnginePro;
            if (featuresArray.Contains("export-pro"))
                result |= Features.ExportPro;
            if (featuresArray.Contains("web-forms-viewer"))
                result |= Features.WebFormsViewer;
            return result;
        }

        /// <summary>
        /// None means any existing, valid, non-trial license is enough to skip the dialog.
        /// </summary>
        internal virtual Features FeatureRequired => Features.None;

        /// <summary>
        /// The license compiler never gets a dialog; a run-time license that must end the
        /// application always may, and every other case gets a dialog only if none was created
        /// before.
        /// </summary>
        internal virtual bool AllowShowDialog(LicenseUsageMode mode, LicenseInfo license, object instance)
        {
            if (IsLicenseCompiler)
                return false;
            if (mode == LicenseUsageMode.Runtime)
            {
                if (ShouldEndApplication(license))
                    return true;
            }
            return !IsShowDialogDummyCreated();
        }

        internal virtual bool ShouldShowDialog(LicenseUsageMode mode, LicenseInfo license, object instance)
        {
            // In tool mode, only an existing, valid, non-trial license can avoid the dialog, and
            // only while it has not expired.
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                if (!license.IsTrial && license.Exist && license.Valid)
                    return license.Expired;
                return true;
            }

            // HasFlag requires every bit of FeatureRequired, so a requirement combining two
            // features needs both in the license.
            if (license.Exist && license.Valid)
            {
                if (license.IsTrial)
                {
                    if (mode == LicenseUsageMode.Designtime && FeatureRequired == Features.None)
                        return false;
                }
                else
                {
                    if (license.IsPRO || FeatureRequired == Features.None)
                        return false;
                    if (license.Features.HasFlag(FeatureRequired))
                        return false;
                }
            }

            //no dialog for daily build
            if (license.Exist && license.Valid && license.IsTrial && !license.Expired && mode == LicenseUsageMode.Runtime)
            {
                // A trial run-time license compiled today skips the dialog only when the current
                // machine name is known and differs from the license's computer name; an unknown
                // name or the same machine falls through to true.
                if (license.CompiledDate == DateTime.Today)
                {
                    var machine = LicenseEnvironment.GetMachineName();
                    if (!string.IsNullOrEmpty(machine)
                        && !machine.Equals(license.ComputerName, StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The dummy's constructor shows the dialog synchronously, so the static field is set only
        /// after the dialog returns, and stays null if showing it throws.
        /// </summary>
        internal virtual object CreateShowDialogDummy(LicenseUsageMode mode, Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
        {
            _showDialogDummy = new LicenseDialogDummy(mode, this, componentType, license, licenseLocation, instance);
            return _showDialogDummy;
        }

        internal bool IsShowDialogDummyCreated() => _showDialogDummy != null;

        /// <summary>
        /// Exists only for its constructor, which dispatches to the design-time or run-time dialog
        /// hook of the provider.
        /// </summary>
        private class LicenseDialogDummy
        {
            public LicenseDialogDummy(LicenseUsageMode mode, LicenseProviderBase<TProduct> provider, Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
            {
                if (mode == LicenseUsageMode.Designtime)
                {
                    provider.ShowDesignTimeLicenseDialog(componentType, license, instance);
                    return;
                }
                provider.ShowRunTimeLicenseDialog(componentType, license, licenseLocation, instance);
            }
        }

        internal virtual void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo license, object instance)
        {
            //you can show design-time license dialog here.
        }

        internal virtual void ShowRunTimeLicenseDialog(Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
        {
            //you can show run-time license dialog here.
        }

        /// <summary>
        /// True when the license is missing or invalid, or when it is valid but expired; e.g. an
        /// expired trial ends the application.
        /// </summary>
        internal virtual bool ShouldEndApplication(LicenseInfo license)
        {
            if (license.Exist && license.Valid)
            {
                if (license.Expired)
                    return true;
            }
            else
                return true;
            return false;
        }

        /// <summary>
        /// The base ignores mode; derived providers can override this to apply different rules per
        /// usage mode.
        /// </summary>
        internal virtual bool ShouldEndApplication(LicenseInfo license, LicenseUsageMode mode)
        {
            return ShouldEndApplication(license);
        }

        /// <summary>
        /// Always throws: a null or empty message gives the framework's default LicenseException
        /// text for the component.
        /// </summary>
        internal virtual void EndApplication(LicenseUsageMode mode, Type componentType, LicenseInfo license)
        {
            var message = GetEndApplicationMessage(license, componentType);
            if (string.IsNullOrEmpty(message))
                throw new LicenseException(componentType);
            throw new LicenseException(componentType, null, message);
        }

        /// <summary>
        /// Checks IsEmpty, then Exist, Valid and Expired in that order, so the first failing
        /// condition picks the message; a license passing all four yields null.
        /// </summary>
        internal virtual string GetEndApplicationMessage(LicenseInfo license, Type componentType)
        {
            string errorMessage = null;
            string nameOfComponent = componentType.Name;
            if (license.IsEmpty)
            {
                errorMessage =
                    string.Format(Licensing.Strings.Exception_NoLicense,
                    nameOfComponent);
            }
            else if (!license.Exist)
            {
                errorMessage =
                    string.Format(Licensing.Strings.Exception_LicenseNotExist,
                    nameOfComponent);
            }
            else if (!license.Valid)
            {
                errorMessage =
                    string.Format(Licensing.Strings.Exception_LicenseInvalid,
                        nameOfComponent);
            }
            else if (license.Expired)
            {
                errorMessage =
                    Licensing.Strings.Exception_LicenseExpired;
            }

            return errorMessage;
        }

        /// <summary>
        /// Always throws; GetLicense reaches it only when no LicenseInfo could be produced and
        /// exceptions are allowed.
        /// </summary>
        internal virtual void OnError(LicenseUsageMode mode, Type componentType)
        {
            var message = Licensing.Strings.ErrorCodeMessage;
            throw new LicenseException(componentType, null, message);
        }

        internal virtual void ShowAboutBox(Type componentType) { }

        /// <summary>
        /// Returns true at the first match: a designer domain-manager type name, an entry-assembly
        /// check made only when there is no domain manager, a base directory under the per-user
        /// LocalApplicationData designer folder, or the devenv process name.
        /// </summary>
        internal virtual bool VerifyDesignTimeEnvironment()
        {
            var current = AppDomain.CurrentDomain.DomainManager;
            if (current != null && (string.CompareOrdinal(current.GetType().Name, "VsAppDomainManager") == 0
                                    || string.CompareOrdinal(current.GetType().Name, "ProcessAppDomainManager") == 0))
                return true;

            if (current == null)
            {
                var contentEquals = StringComparer.InvariantCultureIgnoreCase;
                var entry = Assembly.GetEntryAssembly();
                if (entry != null)
                {
                    var token = PublicKeyHelper.GetPublicKeyToken(entry);
                    // Both the assembly name and the fixed token must match, case-insensitively.
                    if (contentEquals.Equals("Blend", entry.GetName().Name)
                        && contentEquals.Equals("31bf3856ad364e35", token))
                        return true;
                    if (new[] { "WpfSurface", "XDesProc" }.Contains(entry.GetName().Name))
                        return true; //XamlPadX/XamlDesignerHost
                }
            }

            //VS2019/2022 use process for design
            if (AppDomain.CurrentDomain.BaseDirectory.IndexOf(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\microsoft\visualstudio\",
                    StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            // .NET Core VS
            if (Process.GetCurrentProcess().ProcessName == "devenv")
                return true;

            return false;
        }

        /// <summary>
        /// Only the entry assembly's name is tested, case-insensitively, against two names; a null
        /// entry assembly gives false.
        /// </summary>
        internal virtual bool VerifyNetCoreDesignTimeEnvironment()
        {
            var stringComparer = StringComparer.InvariantCultureIgnoreCase;
            var entry = Assembly.GetEntryAssembly();
            if (entry == null)
                return false;
            if (stringComparer.Equals("WpfSurface", entry.GetName().Name))
                return true; //XamlPadX/XamlDesignerHost
            if (stringComparer.Equals("DesignToolsServer", entry.GetName().Name))
                return true;
            return false;
        }

        /// <summary>
        /// The design-time result is always stamped with today's date and the current machine, and
        /// any non-license failure is wrapped in a LicenseException for componentType.
        /// </summary>
        internal LicenseInfo GetDesignTimeLicense(Type componentType)
        {
            try
            {
                var local = LicenseLoader<TProduct>.DesignTimeLicense;
                var result = CreateLicense(LicenseUsageMode.Designtime, local, DateTime.Today, LicenseEnvironment.GetMachineName());
                return result;
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LicenseException(componentType, null, ex.Message, ex);
            }
        }

        /// <summary>
        /// A null loader result returns null, which GetLicense treats like a missing license and
        /// answers by trying the designer fallback.
        /// </summary>
        internal virtual LicenseInfo GetRunTimeLicense(Type componentType)
        {
            var local = LicenseLoader<TProduct>.RunTimeLicense;
            if (local == null)
                return null;
            // The license's BaseDate and MachineName become CompiledDate and ComputerName, which
            // ShouldShowDialog's same-day check compares against.
            return CreateLicense(LicenseUsageMode.Runtime, local, local.BaseDate, local.MachineName);
        }

        protected static bool IsLicenseCompiler
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                if (entry == null)
                    return false;
                // Matches the license compiler's executable name "lc" case-insensitively; a null
                // name is treated as empty and gives false.
                return (entry.GetName().Name ?? string.Empty).ToLowerInvariant() == "lc";
            }
        }
    }
}
