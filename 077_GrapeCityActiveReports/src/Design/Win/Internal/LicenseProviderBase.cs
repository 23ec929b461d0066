using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.Common;
using GrapeCity.Licenses;
using Strings = GrapeCity.ActiveReports.Licensing.Strings;
using GARRITO;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Resolves design-time or run-time license info for T, then decides whether to prompt and
    /// whether to throw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal abstract class LicenseProviderBase<T> : LicenseProvider where T : ProductDescriptor, new()
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ShowDialogDummy _showDialogDummy;

        /// <summary>
        /// Loads the licensing string resources before any message below formats them.
        /// </summary>
        static LicenseProviderBase()
        {
            ResourceInjector.InjectTo(typeof(Strings));
        }

        /// <summary>
        /// With d false, nothing here prompts or throws, and a license that cannot be read just
        /// yields null.
        /// </summary>
        public sealed override License GetLicense(System.ComponentModel.LicenseContext a, Type b, object c, bool d)
        {
            bool allowExceptions = d;
            object instance = c;
            Type type = b;
            Assembly licenseLocation = Assembly.GetEntryAssembly();
            LicenseInfo2 info = null;
            // May switch to Designtime below, so the prompt and the end check follow the detected
            // host rather than the context.
            LicenseUsageMode actualUsageMode = a.UsageMode;
            // The dummy is static per T. After the first prompt, only a run-time license that must
            // end the application prompts again.
            Action<LicenseInfo2> action = delegate (LicenseInfo2 e)
            {
                if (allowExceptions && AllowShowDialog(actualUsageMode, e, instance) && ShouldShowDialog(actualUsageMode, e, instance))
                {
                    CreateShowDialogDummy(actualUsageMode, type, e, licenseLocation, instance);
                }
            };
            try
            {
                if (a.UsageMode == LicenseUsageMode.Designtime)
                {
                    info = GetDesignTimeLicense(type);
                }
                else
                {
                    info = GetRunTimeLicense(type);
                    // With no usable run-time license, the design-time license is used only when
                    // running inside a designer host.
                    if (info == null || !info.Exist)
                    {
                        try
                        {
                            // Needs full trust. Under partial trust the demand throws, and the
                            // empty catch keeps the run-time result.
                            new PermissionSet(PermissionState.Unrestricted).Demand();
                            // This type is absent on .NET Framework, so its presence selects the
                            // .NET Core host check.
                            if (Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
                            {
                                if (VerifyDesignTimeEnvironment())
                                {
                                    info = GetDesignTimeLicense(type);
                                    actualUsageMode = LicenseUsageMode.Designtime;
                                }
                            }
                            else if (VerifyNetCoreDesignTimeEnvironment())
                            {
                                info = GetDesignTimeLicense(type);
                                actualUsageMode = LicenseUsageMode.Designtime;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // With d false, read failures fall through and end as a null result.
                if (allowExceptions)
                {
                    throw ex;
                }
            }
            // Nothing was read. The prompt still runs, then the generic error is thrown when d
            // allows it. Null tells the caller there is no license.
            if (info == null)
            {
                info = new LicenseInfo2(actualUsageMode);
                action(info);
                if (allowExceptions)
                {
                    OnError(actualUsageMode, type);
                }
                return null;
            }
            // The context is persisted only for a real design-time request with an activated trial
            // or product, never after the run-time fallback.
            ActivationState state = LicenseStore2<T>.DesignTimeLicense.State;
            if (a.UsageMode == LicenseUsageMode.Designtime && allowExceptions && (state == ActivationState.TrialActivated || state == ActivationState.ProductActivated))
            {
                LicenseStore2<T>.WriteLicenseContext(a);
            }
            action(info);
            // The prompt runs first, so the user sees the dialog before a missing, invalid or
            // expired license throws.
            if (allowExceptions && ShouldEndApplication(info, actualUsageMode))
            {
                EndApplication(actualUsageMode, type, info);
            }
            return new ProductLicense2(info);
        }

        private LicenseInfo2 CreateLicense(LicenseUsageMode a, LicenseData2<T> b, DateTime c, string d)
        {
            // A nonzero State means the license exists, and anything but InvalidLicense counts as
            // valid. Both trial states set IsTrial and both expired states set Expired, so
            // TrialExpired is trial and expired.
            return new LicenseInfo2(a, b.State != 0, b.State != ActivationState.InvalidLicense, b.State == ActivationState.TrialExpired || b.State == ActivationState.TrialActivated, b.State == ActivationState.ProductExpired || b.State == ActivationState.TrialExpired, b.GetLeftDays(), c, d, ParseFeatures(b.Features), b.LicenseText);
        }

        private Features ParseFeatures(string a)
        {
            // "all" must match exactly and yields Professional alone, without Standard.
            if (a == "all")
            {
                return Features.Professional;
            }
            Features features = Features.Standard;
            if (string.IsNullOrEmpty(a))
            {
                return features;
            }
            // Comma list, trimmed and matched case-sensitively, with unknown names ignored.
            // "designer, export-pro" gives Standard, WinDesigner and ExportPro.
            string[] array = (from c in a.Split(',')
                              select c.Trim()).ToArray();
            if (array.Contains("web-viewer"))
            {
                features |= Features.WebViewer;
            }
            if (array.Contains("web-designer"))
            {
                features |= Features.WebDesigner;
            }
            if (array.Contains("designer"))
            {
                features |= Features.WinDesigner;
            }
            if (array.Contains("control-pro"))
            {
                features |= Features.EnginePro;
            }
            if (array.Contains("export-pro"))
            {
                features |= Features.ExportPro;
            }
            if (array.Contains("web-forms-viewer"))
            {
                features |= Features.WebFormsViewer;
            }
            return features;
        }

        /// <summary>
        /// None means any valid license suffices. Subclasses name the feature they need.
        /// </summary>
        internal virtual Features FeatureRequired => Features.None;

        internal virtual bool AllowShowDialog(LicenseUsageMode a, LicenseInfo2 b, object c)
        {
            // Never prompts when the entry assembly is named lc.
            if (IsLicenseCompiler)
            {
                return false;
            }
            // A run-time license that will end the application always prompts, even after an
            // earlier prompt.
            if (a == LicenseUsageMode.Runtime && ShouldEndApplication(b))
            {
                return true;
            }
            return !IsShowDialogDummyCreated();
        }

        internal virtual bool ShouldShowDialog(LicenseUsageMode a, LicenseInfo2 b, object c)
        {
            // App-tools mode prompts unless the license is an existing, valid, non-trial one that
            // has not expired.
            if (LicensingMode.IsAppToolsLicensingMode)
            {
                if (!b.IsTrial && b.Exist && b.Valid)
                {
                    return b.Expired;
                }
                return true;
            }
            if (b.Exist && b.Valid)
            {
                if (b.IsTrial)
                {
                    // A valid trial at design time stays silent only for providers that need no
                    // feature. Other trial cases fall through.
                    if (a == LicenseUsageMode.Designtime && FeatureRequired == Features.None)
                    {
                        return false;
                    }
                }
                else
                {
                    // For a paid license, Professional or no requirement is enough. Otherwise the
                    // required flag decides.
                    if (b.IsPRO || FeatureRequired == Features.None)
                    {
                        return false;
                    }
                    return !b.Features.HasFlag(FeatureRequired);
                }
            }
            // A valid run-time trial compiled today stays silent on a machine other than the
            // recorded one. The same machine, or an unreadable name, prompts.
            if (b.Exist && b.Valid && b.IsTrial && !b.Expired && a == LicenseUsageMode.Runtime && b.CompiledDate == DateTime.Today)
            {
                string machineName = LicensingMode.GetMachineName();
                if (!string.IsNullOrEmpty(machineName) && !machineName.Equals(b.ComputerName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        internal virtual object CreateShowDialogDummy(LicenseUsageMode a, Type b, LicenseInfo2 c, Assembly d, object e)
        {
            // The dummy's constructor shows the dialog, and storing it marks the prompt as done
            // for this T.
            _showDialogDummy = new ShowDialogDummy(a, this, b, c, d, e);
            return _showDialogDummy;
        }

        internal bool IsShowDialogDummyCreated()
        {
            return _showDialogDummy != null;
        }

        internal virtual void ShowDesignTimeLicenseDialog(Type a, LicenseInfo2 b, object c)
        {
        }

        internal virtual void ShowRunTimeLicenseDialog(Type a, LicenseInfo2 b, Assembly c, object d)
        {
        }

        internal virtual bool ShouldEndApplication(LicenseInfo2 a)
        {
            // Ends on an expired license and on any license that is missing or invalid.
            if (a.Exist && a.Valid)
            {
                return a.Expired;
            }
            return true;
        }

        internal virtual bool ShouldEndApplication(LicenseInfo2 a, LicenseUsageMode b)
        {
            return ShouldEndApplication(a);
        }

        internal virtual void EndApplication(LicenseUsageMode a, Type b, LicenseInfo2 c)
        {
            // Falls back to a bare LicenseException when no message applies, for example an
            // existing, valid, unexpired license.
            string endApplicationMessage = GetEndApplicationMessage(c, b);
            if (string.IsNullOrEmpty(endApplicationMessage))
            {
                throw new LicenseException(b);
            }
            throw new LicenseException(b, null, endApplicationMessage);
        }

        internal virtual string GetEndApplicationMessage(LicenseInfo2 a, Type b)
        {
            string result = null;
            string name = b.Name;
            // IsEmpty is tested before Exist, because an empty license also fails Exist and would
            // otherwise get the not-exist text.
            if (a.IsEmpty)
            {
                result = string.Format(Strings.Exception_NoLicense, name);
            }
            else if (!a.Exist)
            {
                result = string.Format(Strings.Exception_LicenseNotExist, name);
            }
            else if (!a.Valid)
            {
                result = string.Format(Strings.Exception_LicenseInvalid, name);
            }
            else if (a.Expired)
            {
                result = Strings.Exception_LicenseExpired;
            }
            return result;
        }

        internal virtual void OnError(LicenseUsageMode a, Type b)
        {
            // Always throws. GetLicense relies on this to stop use after finding no license.
            string errorCodeMessage = Strings.ErrorCodeMessage;
            throw new LicenseException((b), null, errorCodeMessage);
        }

        internal virtual void ShowAboutBox(Type componentType)
        {
        }

        /// <summary>
        /// Any match counts as a designer host: domain manager type name, entry assembly name and
        /// token, base directory, or process name.
        /// </summary>
        internal virtual bool VerifyDesignTimeEnvironment()
        {
            AppDomainManager domainManager = AppDomain.CurrentDomain.DomainManager;
            if (domainManager != null && (string.CompareOrdinal(domainManager.GetType().Name, "VsAppDomainManager") == 0 || string.CompareOrdinal(domainManager.GetType().Name, "ProcessAppDomainManager") == 0))
            {
                return true;
            }
            if (domainManager == null)
            {
                StringComparer invariantCultureIgnoreCase = StringComparer.InvariantCultureIgnoreCase;
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    string publicKeyToken = AssemblyHelper.GetPublicKeyToken(entryAssembly);
                    // Name and public key token must both match.
                    if (invariantCultureIgnoreCase.Equals("Blend", entryAssembly.GetName().Name) && invariantCultureIgnoreCase.Equals("31bf3856ad364e35", publicKeyToken))
                    {
                        return true;
                    }
                    if (new string[2]
                    {
                        "WpfSurface",
                        "XDesProc"
                    }.Contains(entryAssembly.GetName().Name))
                    {
                        return true;
                    }
                }
            }
            // Matches any base directory containing that folder, ignoring case.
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
        /// Checks entry assembly names only. With no entry assembly, such as under an unmanaged
        /// host, it is not a designer.
        /// </summary>
        internal virtual bool VerifyNetCoreDesignTimeEnvironment()
        {
            StringComparer invariantCultureIgnoreCase = StringComparer.InvariantCultureIgnoreCase;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                return false;
            }
            if (invariantCultureIgnoreCase.Equals("WpfSurface", entryAssembly.GetName().Name))
            {
                return true;
            }
            if (invariantCultureIgnoreCase.Equals("DesignToolsServer", entryAssembly.GetName().Name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always reads the store with today's date and this machine's name. Errors other than
        /// LicenseException are wrapped so callers see one exception type.
        /// </summary>
        internal LicenseInfo2 GetDesignTimeLicense(Type a)
        {
            try
            {
                LicenseData2<T> b = LicenseStore2<T>.DesignTimeLicense;
                return CreateLicense(LicenseUsageMode.Designtime, b, DateTime.Today, LicensingMode.GetMachineName());
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LicenseException(a, null, ex.Message, ex);
            }
        }

        /// <summary>
        /// Null when nothing is stored. Otherwise the stored base date and machine name become
        /// CompiledDate and ComputerName.
        /// </summary>
        internal virtual LicenseInfo2 GetRunTimeLicense(Type a)
        {
            LicenseData2<T> runTimeLicense = LicenseStore2<T>.RunTimeLicense;
            if (runTimeLicense == null)
            {
                return null;
            }
            return CreateLicense(LicenseUsageMode.Runtime, runTimeLicense, runTimeLicense.BaseDate, runTimeLicense.MachineName);
        }

        protected static bool IsLicenseCompiler
        {
            get
            {
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly == null)
                {
                    return false;
                }
                // Compared lowercased, so LC and Lc also match. A null name counts as empty.
                return (entryAssembly.GetName().Name ?? string.Empty).ToLowerInvariant() == "lc";
            }
        }

        /// <summary>
        /// Exists only for its constructor's side effect. The instance just records that a dialog
        /// was shown.
        /// </summary>
        private class ShowDialogDummy
        {
            public ShowDialogDummy(LicenseUsageMode a, LicenseProviderBase<T> b, Type c, LicenseInfo2 d, Assembly e, object f)
            {
                if (a == LicenseUsageMode.Designtime)
                {
                    b.ShowDesignTimeLicenseDialog(c, d, f);
                }
                else
                {
                    b.ShowRunTimeLicenseDialog(c, d, e, f);
                }
            }
        }
    }
}
