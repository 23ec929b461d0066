/*
 * Decides the licence for a component. GetLicense takes a LicenseInfo from TProduct's design-time
 * or run-time cache. When the run-time licence is missing but the process looks like a designer
 * host, it falls back to the design-time licence. CreateLicense maps the cache's activation state
 * and feature string onto LicenseInfo flags. Virtual hooks then decide whether to launch a licence
 * dialog and whether to end with a LicenseException. The launcher field is static per closed
 * generic type; once it is set, AllowShowDialog lets a dialog through again only at run time for a
 * licence that would end the application.
 */
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Common;
using GrapeCity.Licenses;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal abstract class LicenseProviderBase<TProduct> : LicenseProvider where TProduct : LicenseProduct, new()
    {
        /// <summary>
        /// Runs once per closed generic type, before any member is used, so the Strings resources
        /// behind the exception messages are ready.
        /// </summary>
        static LicenseProviderBase()
        {
            //call string init
            LocalizedResourceManager.InjectTo(typeof(Strings));
        }

        /// <summary>
        /// Returns null when no LicenseInfo could be obtained; if allowExceptions is set, OnError
        /// throws first. Otherwise it returns a LicenseInstance, unless EndApplication throws. The
        /// local mode may switch to Designtime, while context.UsageMode keeps the caller's value.
        /// Dialogs and ending use mode; the cache write uses the context value.
        /// </summary>
        public sealed override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            var licenseLocation = Assembly.GetEntryAssembly();
            LicenseInfo license = null;
            var mode = context.UsageMode;
            // Deferred so the same dialog test serves both the null and non-null paths. The lambda
            // captures mode, so it sees a switch to Designtime made below. Nothing is shown unless
            // allowExceptions is set.
            Action<LicenseInfo> showDialogDummyCreator = (runtimeLicense) =>
            {
                if (allowExceptions
                    && AllowShowDialog(mode, runtimeLicense, instance)
                    && ShouldShowDialog(mode, runtimeLicense, instance))
                {
                    CreateShowDialogDummy(mode, type, runtimeLicense, licenseLocation, instance);
                }
            };

            // With allowExceptions false, any failure here is swallowed and license keeps its last
            // value, possibly null, which the null branch below handles.
            try
            {
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                    license = GetDesignTimeLicense(type);
                }
                else
                {
                    license = GetRunTimeLicense(type);
                    // A missing run-time licence, or one whose state is the default (Exist false),
                    // triggers the designer-host check.
                    if (license == null || !license.Exist)
                    {
                        try
                        {
                            // Demand throws when the domain lacks full permissions. The empty
                            // catch then leaves the run-time result in place.
                            var ps = new PermissionSet(PermissionState.Unrestricted);
                            ps.Demand();

                            // AssemblyLoadContext exists only on .NET Core and later, so its
                            // absence selects the .NET Framework host checks.
                            if (Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
                            {
                                if (VerifyDesignTimeEnvironment())
                                {
                                    license = GetDesignTimeLicense(type);
                                    mode = LicenseUsageMode.Designtime;
                                }
                            }
                            else if (VerifyNetCoreDesignTimeEnvironment())
                            {
                                license = GetDesignTimeLicense(type);
                                mode = LicenseUsageMode.Designtime;
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (allowExceptions)
                    throw;
            }

            // With no info at all, the dialog still gets a chance with an info that holds only the
            // mode. OnError then throws when exceptions are allowed; otherwise null is returned.
            if (license == null)
            {
                license = new LicenseInfo(mode);
                showDialogDummyCreator(license);

                if (allowExceptions)
                    OnError(mode, type);

                return null;
            }

            // The licence context is written only for a design-time request that may throw, and
            // only when the cached design-time state is an activated trial or product. Expired or
            // invalid states are not written.
            ActivationState3 licenseState = LicenseCache<TProduct>.DesignTimeLicense.State;
            if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions &&
                (licenseState == ActivationState3.TrialActivated || licenseState == ActivationState3.ProductActivated))
            {
                LicenseCache<TProduct>.WriteLicenseContext(context);
            }

            showDialogDummyCreator(license);

            // With the base rules, a missing, invalid or expired licence throws here when
            // exceptions are allowed, so it never reaches the return.
            if (allowExceptions && ShouldEndApplication(license, mode))
                EndApplication(mode, type, license);

            return new LicenseInstance(license);
        }

        /// <summary>
        /// Maps one activation state to the flags. The default state means not existing,
        /// InvalidLicense means not valid, either trial state sets IsTrial, and either expired
        /// state sets Expired. For example, TrialExpired gives Exist, Valid, IsTrial and Expired
        /// all true.
        /// </summary>
        private LicenseInfo CreateLicense(LicenseUsageMode mode, LicenseValidator<TProduct> data, DateTime compileDate, string machineName)
        {
            return new LicenseInfo(mode,
                default(ActivationState3) != data.State,
                ActivationState3.InvalidLicense != data.State,
                ActivationState3.TrialExpired == data.State || ActivationState3.TrialActivated == data.State,
                ActivationState3.ProductExpired == data.State || ActivationState3.TrialExpired == data.State,
                data.GetLeftDays(),
                compileDate,
                machineName,
                ParseFeatures(data.Features),
                data.LicenseText);
        }

        /// <summary>
        /// Adds flags to Standard for each known token in the comma list. Tokens are trimmed but
        /// compared case-sensitively, and unknown ones are ignored. For example, " web-viewer,
        /// export-pro" gives Standard | WebViewer | ExportPro. Exactly "all" gives Professional
        /// alone, and null or empty gives Standard.
        /// </summary>
        private Features ParseFeatures(string featuresFlags)
        {
            if (featuresFlags == "all")
                return Features.Professional;

            Features features = Features.Standard;

            if (string.IsNullOrEmpty(featuresFlags))
                return features;

            var featureArray = featuresFlags.Split(',').Select(c => c.Trim()).ToArray();

            if (featureArray.Contains("web-viewer"))
                features = features | Features.WebViewer;

            if (featureArray.Contains("web-designer"))
                features = features | Features.WebDesigner;

            if (featureArray.Contains("designer"))
                features = features | Features.WinDesigner;

            if (featureArray.Contains("control-pro"))
                features = features | Features.EnginePro;

            if (featureArray.Contains("export-pro"))
                features = features | Features.ExportPro;

            if (featureArray.Contains("web-forms-viewer"))
                features = features | Features.WebFormsViewer;

            return features;
        }

        /// <summary>
        /// None means no specific feature is demanded. ShouldShowDialog then accepts any valid
        /// non-trial licence, and a valid trial at design time, without a dialog.
        /// </summary>
        internal virtual Features FeatureRequired => Features.None;

        /// <summary>
        /// The licence compiler never gets a dialog. At run time, a licence that would end the
        /// application always allows one; otherwise only the first launcher creation is allowed.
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
            // In tool mode, a trial, missing or invalid licence shows the dialog, and a full valid
            // licence shows it only when expired.
            if (LicensingHelper.IsAppToolsLicensingMode)
            {
                if (license.IsTrial || !license.Exist || !license.Valid)
                    return true;

                return license.Expired;
            }

            // A valid non-trial licence shows nothing when it is professional or no feature is
            // required; otherwise the dialog appears only when FeatureRequired is missing. A valid
            // trial skips the dialog only at design time with no feature required, and otherwise
            // falls through.
            if (license.Exist && license.Valid)
            {
                if (license.IsTrial)
                {
                    if ((mode == LicenseUsageMode.Designtime) && (FeatureRequired == Features.None))
                        return false;
                }
                else
                {
                    if (license.IsPRO || FeatureRequired == Features.None)
                        return false;

                    return !license.Features.HasFlag(FeatureRequired);
                }
            }

            // A valid, unexpired run-time trial whose CompiledDate is today gets no dialog on a
            // different machine. For example, ComputerName BUILD1 on machine build2 returns false.
            // An empty current name, or a case-insensitive match, still shows the dialog.
            if (license.Exist && license.Valid && license.IsTrial && !license.Expired && mode == LicenseUsageMode.Runtime && license.CompiledDate == DateTime.Today)
            {
                var machineName = LicensingHelper.GetMachineName();
                if (!string.IsNullOrEmpty(machineName) && !machineName.Equals(license.ComputerName, StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            // Missing, invalid and every remaining trial case show the dialog.
            return true;
        }

        /// <summary>
        /// Constructing the launcher shows the dialog at once. Storing it in the static field makes
        /// IsShowDialogDummyCreated true for later calls.
        /// </summary>
        internal virtual object CreateShowDialogDummy(LicenseUsageMode mode, Type componentType, LicenseInfo license, Assembly licensedApplication, object instance)
        {
            _showDialogDummy = new LicenseDialogLauncher(mode, this, componentType, license, licensedApplication, instance);
            return _showDialogDummy;
        }

        internal bool IsShowDialogDummyCreated()
        {
            return _showDialogDummy != null;
        }

        /// <summary>
        /// Empty hooks: derived providers supply the design-time and run-time dialogs, and here
        /// nothing is shown.
        /// </summary>
        internal virtual void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo license, object instance)
        {
        }

        internal virtual void ShowRunTimeLicenseDialog(Type componentType, LicenseInfo license, Assembly licensedApplication, object instance)
        {
        }

        /// <summary>
        /// A missing or invalid licence ends the application; otherwise only expiry does, so a
        /// valid trial with days left continues.
        /// </summary>
        internal virtual bool ShouldEndApplication(LicenseInfo license)
        {
            if (!license.Exist || !license.Valid)
                return true;

            return license.Expired;
        }

        /// <summary>
        /// The base ignores mode and applies the mode-free rule.
        /// </summary>
        internal virtual bool ShouldEndApplication(LicenseInfo license, LicenseUsageMode mode)
        {
            return ShouldEndApplication(license);
        }

        /// <summary>
        /// Always throws. The LicenseException carries the specific message when
        /// GetEndApplicationMessage supplies one, and the framework default otherwise.
        /// </summary>
        internal virtual void EndApplication(LicenseUsageMode mode, Type componentType, LicenseInfo license)
        {
            var endApplicationMessage = GetEndApplicationMessage(license, componentType);
            if (string.IsNullOrEmpty(endApplicationMessage))
                throw new LicenseException(componentType);
            else
                throw new LicenseException(componentType, null, endApplicationMessage);
        }

        /// <summary>
        /// Checks in order and keeps the first match: empty info, then missing, invalid and
        /// expired. A licence passing all four gets null. The expired message is the only one
        /// without the component name.
        /// </summary>
        internal virtual string GetEndApplicationMessage(LicenseInfo license, Type componentType)
        {
            string message = null;
            var componentName = componentType.Name;
            if (license.IsEmpty)
                message = string.Format(GrapeCity.ActiveReports.Licensing.Strings.Exception_NoLicense, componentName);
            else if (!license.Exist)
                message = string.Format(Strings.Exception_LicenseNotExist, componentName);
            else if (!license.Valid)
                message = string.Format(Strings.Exception_LicenseInvalid, componentName);
            else if (license.Expired)
                message = GrapeCity.ActiveReports.Licensing.Strings.Exception_LicenseExpired;

            return message;
        }

        /// <summary>
        /// Always throws with the fixed error-code message, whatever the mode.
        /// </summary>
        internal virtual void OnError(LicenseUsageMode mode, Type componentType)
        {
            var message = GrapeCity.ActiveReports.Licensing.Strings.ErrorCodeMessage;
            throw new LicenseException(componentType, null, message);
        }

        internal virtual void ShowAboutBox(Type componentType)
        {
        }


        /// <summary>
        /// Its constructor shows the dialog that matches the mode; the object itself only records
        /// that a dialog was launched.
        /// </summary>
        private class LicenseDialogLauncher
        {
            public LicenseDialogLauncher(LicenseUsageMode mode, LicenseProviderBase<TProduct> licenseProvider, Type componentType, LicenseInfo license, Assembly licensedApplication, object instance)
            {
                if (mode == LicenseUsageMode.Designtime)
                    licenseProvider.ShowDesignTimeLicenseDialog(componentType, license, instance);
                else
                    licenseProvider.ShowRunTimeLicenseDialog(componentType, license, licensedApplication, instance);
            }
        }

        /// <summary>
        /// Designer-host detection on .NET Framework returns true on the first match. It checks the
        /// domain manager's type name, then the entry assembly's name and token, then a base
        /// directory under the local application data tooling path, then the process name.
        /// </summary>
        internal virtual bool VerifyDesignTimeEnvironment()
        {
            var currentAppDomainManagerType = AppDomain.CurrentDomain.DomainManager;
            if (currentAppDomainManagerType != null)
            {
                if (string.CompareOrdinal(currentAppDomainManagerType.GetType().Name, "VsAppDomainManager") == 0 ||
                string.CompareOrdinal(currentAppDomainManagerType.GetType().Name, "ProcessAppDomainManager") == 0)
                {
                    return true;
                }
            }

            // The entry assembly checks run only when no domain manager is set.
            if (currentAppDomainManagerType == null)
            {
                var comparer = StringComparer.InvariantCultureIgnoreCase;
                var args = Assembly.GetEntryAssembly();
                if (args != null)
                {
                    var publicKeyToken = AssemblyExtensions.GetPublicKeyToken(args);
                    if (comparer.Equals("Blend", args.GetName().Name) && comparer.Equals("31bf3856ad364e35", publicKeyToken))
                    {
                        return true;
                    }
                    // This list uses the default case-sensitive comparison, unlike the comparer
                    // above.
                    if (new[] { "WpfSurface", "XDesProc" }.Contains(args.GetName().Name)
                        )
                    {
                        return true;
                    }
                }
            }

            // The path is joined with backslashes, so only a Windows-style base directory can
            // match; the match ignores case.
            if (AppDomain.CurrentDomain.BaseDirectory.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\microsoft\\visualstudio\\", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (Process.GetCurrentProcess().ProcessName == "devenv")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Designer-host detection on .NET Core uses only the entry assembly's name, compared
        /// case-insensitively. With no entry assembly it returns false.
        /// </summary>
        internal virtual bool VerifyNetCoreDesignTimeEnvironment()
        {
            var comparer = StringComparer.InvariantCultureIgnoreCase;
            var args = Assembly.GetEntryAssembly();
            if (args == null)
            {
                return false;
            }

            if (comparer.Equals("WpfSurface", args.GetName().Name))
            {
                return true;
            }

            if (comparer.Equals("DesignToolsServer", args.GetName().Name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always reads the design-time cache, stamping today's date and the current machine name.
        /// Any other exception from the cache is wrapped in a LicenseException carrying its message
        /// and the original as inner exception.
        /// </summary>
        internal LicenseInfo GetDesignTimeLicense(Type componentType)
        {
            try
            {
                var data = LicenseCache<TProduct>.DesignTimeLicense;
                return CreateLicense(LicenseUsageMode.Designtime, data, DateTime.Today, LicensingHelper.GetMachineName());
            }
            catch (LicenseException)
            {
                // Licence errors pass through unchanged, so callers see the original message.
                throw;
            }
            catch (Exception e)
            {
                throw new LicenseException(componentType, null, e.Message, e);
            }
        }

        /// <summary>
        /// Returns null when the run-time cache is empty, which GetLicense treats like a missing
        /// licence. Otherwise the date and machine name come from the cached data, not the current
        /// machine.
        /// </summary>
        internal virtual LicenseInfo GetRunTimeLicense(Type componentType)
        {
            var data = LicenseCache<TProduct>.RunTimeLicense;
            if (data == null)
                return null;
            return CreateLicense(LicenseUsageMode.Runtime, data, data.BaseDate, data.MachineName);
        }

        /// <summary>
        /// Static, so it is shared by every provider instance with the same TProduct, and nothing
        /// here resets it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static LicenseDialogLauncher _showDialogDummy = null;

        /// <summary>
        /// True when the entry assembly's name is "lc" in any case; with no entry assembly it is
        /// false.
        /// </summary>
        protected static bool IsLicenseCompiler
        {
            get
            {
                var args = Assembly.GetEntryAssembly();
                if (args == null)
                    return false;

                return (args.GetName().Name ?? string.Empty).ToLowerInvariant() == "lc";
            }
        }
    }
}
