using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.Licensing.Tools;
using GARRITO;

namespace GrapeCity.Licenses
{
	/// <summary>
	/// Base provider which implements license resolving
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class GcLicenseProvider<TProduct> : LicenseProvider
		where TProduct : ProductDescriptor, new()
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static ShowDialogDummy _showDialogDummy;

		static GcLicenseProvider()
		{
			LicenseResourceManager.InjectTo(typeof (Strings));
		}

		/// <summary>
		/// Base provider available licenses
		/// </summary>
		protected abstract ProductDescriptor[] Products { get; }

		/// <summary>
		/// Resolves license
		/// </summary>
		public sealed override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// The entry assembly may be null in hosted processes; it is only passed on to the
			// run-time dialog.
			var licenseLocation = Assembly.GetEntryAssembly();
			GcLicenseInfo licenseInfo = null;

			var usageMode = context.UsageMode;
			// The dialog is only considered when exceptions are allowed and, via AllowShowDialog,
			// at most once per process unless an ending licence is found at run time.
			Action<GcLicenseInfo> createDialog = licenseInfoState =>
			{
				if (allowExceptions && 
					AllowShowDialog(usageMode, licenseInfoState, instance) 
					&& ShouldShowDialog(usageMode, licenseInfoState, instance))
					CreateShowDialogDummy(usageMode, type, licenseInfoState, licenseLocation, instance);
			};

			try
			{
				// if design time then try get design time license
				if (context.UsageMode == LicenseUsageMode.Designtime)
				{
					licenseInfo = GetDesignTimeLicense(type);
				}
				// if runtime env. then try find runtime license
				else
				{
					// get runtime license info
					licenseInfo = GetRunTimeLicense(type);
					// and if it jot exist (disabled or invalid)
					if (licenseInfo == null || !licenseInfo.Exist)
					{
						// Failures while probing for a designer host are swallowed, so the
						// run-time result stands.
						try
						{
							// deny gac licensing trick
							new PermissionSet(PermissionState.Unrestricted).Demand();

							// AssemblyLoadContext is only present on .NET Core, so this picks the
							// designer check that fits the runtime.
							if (Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
							{
								// try to resolve in case of design
								if (VerifyDesignTimeEnvironment())
								{
									// get design time license
									licenseInfo = GetDesignTimeLicense(type);
									// and change license usage type
									usageMode = LicenseUsageMode.Designtime;
								}
							}
							else if (VerifyNetCoreDesignTimeEnvironment())
							{
								// get design time license
								licenseInfo = GetDesignTimeLicense(type);
								// and change license usage type
								usageMode = LicenseUsageMode.Designtime;
							}
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
				// With allowExceptions false, lookup errors leave licenseInfo null and the method
				// returns null.
				if (allowExceptions)
					throw;
			}

			// if nothing was found
			if (licenseInfo == null)
			{
				// create empty info license
				licenseInfo = new GcLicenseInfo(usageMode);
				// and show dialog/trial period dialog
				createDialog(licenseInfo);
				// and terminate the application
				if (allowExceptions)
					OnError(usageMode, type);
				// return null, if exception is'nt thrown
				return null;
			}

			// This queries GARRITO a second time; a null result returns null without showing any
			// dialog or ending the app.
			var license = SA3LicenseManager.GetDesignTimeLicense(string.Empty, Products);
			if (license == null)
				return null;

			// The licence is written into the LicenseContext only at design time with a valid
			// activation, so it can be embedded at build.
			if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions && license.State == ActivationState.Valid)
			{
				SA3LicenseManager.WriteLicenseContext(context, license.Feature, license.Product, license.CurrentInnerLicense as SA3DesignTimeLicense);
			}

			// show dialog if need
			createDialog(licenseInfo);

			// shows "Trial period expired" message and  terminate app if license not exist or invalid 
			if (allowExceptions && ShouldEndApplication(licenseInfo, usageMode))
			{
				// show message and terminate the app
				EndApplication(usageMode, type, licenseInfo);
			}

			// all is ok -> return contents wrapper
			return new GcLicense(licenseInfo);
		}

		private GcLicenseInfo CreateLicense(LicenseUsageMode usageMode, SA3ComponentLicense licenseData)
		{
			// Null licence data gives an info object with Exist and Valid both false.
			if (licenseData == null)
				return new GcLicenseInfo(usageMode);

			// At design time the build date and machine are today's date and this machine. At run
			// time they come from the embedded licence.
			var compiledDate = DateTime.Today;
			var computerName = Utils.GetMachineName();

			if (usageMode == LicenseUsageMode.Runtime && licenseData is SA3RunTimeLicense rt)
			{
				compiledDate = rt.BuildDate.UtcDateTime;
				computerName = rt.BuildMachine;
			}

			string licenseText;
			// A null LeftDays means a perpetual licence; a negative value means it is past its
			// expiry date.
			if (licenseData.LeftDays == null)
			{
				licenseText = "Never Expired";
			}
			else
			{
				if (licenseData.LeftDays < 0)
				{
					licenseText = $"{licenseData.ExpiredDate:d}, Expired";
				}
				else
				{
					licenseText = $"{licenseData.ExpiredDate:d}, {licenseData.LeftDays} day(s) left";
				}
			}

			// The subscription is detected by prefix; DaysLeft is 0 when there is no expiry.
			return new GcLicenseInfo(
				usageMode,
				licenseData.DisplayName.StartsWith("ARS"),
				licenseData.State != ActivationState.None,
				licenseData.State != ActivationState.Invalid,
				licenseData.Trial,
				licenseData.State == ActivationState.Expired,
				licenseData.LeftDays ?? 0,
				compiledDate,
				computerName,
				ParseFeatures(licenseData.Features),
				licenseText);
		}

		private Features ParseFeatures(HashSet<string> licenseDataFeatures)
		{
			// An empty set means Standard only; "all" means Professional and skips every other
			// flag.
			var features = Features.Standard;
			if (licenseDataFeatures?.Count == 0)
			{
				return features;
			}
			if (licenseDataFeatures.Contains("all"))
			{
				return Features.Professional;
			}
			if (licenseDataFeatures.Contains("web-viewer"))
			{
				features |= Features.WebViewer;
			}
			if (licenseDataFeatures.Contains("web-designer"))
			{
				features |= Features.WebDesigner;
			}
			if (licenseDataFeatures.Contains("designer"))
			{
				features |= Features.WinDesigner;
			}
			if (licenseDataFeatures.Contains("control-pro"))
			{
				features |= Features.EnginePro;
			}
			if (licenseDataFeatures.Contains("export-pro"))
			{
				features |= Features.ExportPro;
			}
			if (licenseDataFeatures.Contains("web-forms-viewer"))
			{
				features |= Features.WebFormsViewer;
			}

			return features;
		}

		#region overridable

		/// <summary>
		/// Required license feature
		/// </summary>
		internal virtual Features FeatureRequired => Features.None;

		/// <summary>
		/// Allows to show trial dialog. In design time and in case wrong 
		/// required feature will not show the trial period dialog
		/// </summary>
		internal virtual bool AllowShowDialog(LicenseUsageMode actualUsageMode, GcLicenseInfo state, object instance)
		{
			// Dialogs are never shown while running under the licence compiler, lc.
			if (IsLicenseCompiler)
				return false;

			// At run time a licence that would end the app always gets the dialog, even if one has
			// already been shown.
			if (actualUsageMode == LicenseUsageMode.Runtime && ShouldEndApplication(state))
				return true;

			return !IsShowDialogDummyCreated();
		}

		/// <summary>
		/// True if the trial dialog should appear
		/// </summary>
		internal virtual bool ShouldShowDialog(LicenseUsageMode actualUsageMode, GcLicenseInfo licenseInfo, object instance)
		{
			// licensing from the AppTools window
			if (Utils.IsAppToolsLicensingMode)
				return licenseInfo.IsTrial || !licenseInfo.Exist || !licenseInfo.Valid || licenseInfo.Expired;

			//-- check license state
			if (licenseInfo.Exist && licenseInfo.Valid)
			{
				//-- check is trial
				if (licenseInfo.IsTrial)
				{
					//-- check license mode
					if (actualUsageMode == LicenseUsageMode.Designtime && FeatureRequired == Features.None)
						return false;
				}
				else
				{
					// expired subscription - trial mode
					if (licenseInfo.IsSubscription && licenseInfo.Expired)
					{
						// An expired, non-trial subscription is treated like a trial and is always
						// prompted.
						return true;
					}

					// no required features or pro license exists
					if (licenseInfo.IsPRO || FeatureRequired == Features.None)
						return false;

					// license contains required feature
					return !licenseInfo.Features.HasFlag(FeatureRequired);
				}
			}

			//-- check license is valid
			if (licenseInfo.Exist && licenseInfo.Valid && licenseInfo.IsTrial && !licenseInfo.Expired && actualUsageMode == LicenseUsageMode.Runtime && licenseInfo.CompiledDate == DateTime.Today)
			{
				//-- machine name restriction for trial license
				var rmName = Utils.GetMachineName();
				if (!string.IsNullOrEmpty(rmName) && !rmName.Equals(licenseInfo.ComputerName, StringComparison.OrdinalIgnoreCase))
					return false;
			}

			// true in all other cases
			return true;
		}

		internal virtual object CreateShowDialogDummy(LicenseUsageMode actualUsageMode, Type componentType, GcLicenseInfo licenseInfoState, Assembly licenseLocation, object instance)
		{
			// The dummy is kept statically, so every provider with the same TProduct sees that a
			// dialog was created.
			_showDialogDummy = new ShowDialogDummy(actualUsageMode, this, componentType, licenseInfoState, licenseLocation, instance);
			return _showDialogDummy;
		}

		internal bool IsShowDialogDummyCreated()
		{
			return _showDialogDummy != null;
		}

		internal virtual void ShowDesignTimeLicenseDialog(Type componentType, GcLicenseInfo licenseInfo, object instance)
		{
		}

		internal virtual void ShowRunTimeLicenseDialog(Type componentType, GcLicenseInfo licenseInfo, Assembly licenseLocation, object instance)
		{
		}

		/// <summary>
		/// True if the app needs to be terminated
		/// </summary>
		internal virtual bool ShouldEndApplication(GcLicenseInfo licenseInfo)
		{
			// show 'trial license expired' high priority to license not exist or invalid messages 
			return !licenseInfo.Exist || !licenseInfo.Valid || licenseInfo.Expired;
		}

		/// <summary>
		/// True if the app needs to be terminated (allowing to define additional condtions at the app level)
		/// </summary>
		internal virtual bool ShouldEndApplication(GcLicenseInfo licenseInfo, LicenseUsageMode actualUsageMode)
		{
			return ShouldEndApplication(licenseInfo);
		}

		/// <summary>
		/// Shows message about trial period expired end app
		/// </summary>
		internal virtual void EndApplication(LicenseUsageMode actualUsageMode, Type componentType, GcLicenseInfo state)
		{
			// With no message, for example an existing, valid and unexpired licence, the exception
			// is thrown without text.
			var message = GetEndApplicationMessage(state, componentType);
			if (string.IsNullOrEmpty(message))
				throw new LicenseException(componentType);

			throw new LicenseException(componentType, null, message);
		}

		internal virtual string GetEndApplicationMessage(GcLicenseInfo licenseInfo, Type componentType)
		{
			// The order matters: the empty check comes first because an empty licence also fails
			// Exist.
			string message = null;
			var componentName = componentType.Name;

			// license is not defined
			if (licenseInfo.IsEmpty)
			{
				message = string.Format(Strings.Exception_NoLicense, componentName);
			}
			// license is not exist
			else if (!licenseInfo.Exist)
			{
				message = string.Format(Strings.Exception_LicenseNotExist, componentName);
			}
			// license invalid
			else if (!licenseInfo.Valid)
			{
				message = string.Format(Strings.Exception_LicenseInvalid, componentName);
		}
			// license is expired
			else if (licenseInfo.Expired)
			{
				message = Strings.Exception_LicenseExpired;
			}

			return message;
		}

		/// <summary>
		/// Thrown License exception and terminates application
		/// </summary>
		internal virtual void OnError(LicenseUsageMode actualUsageMode, Type type)
		{
			// Thrown after no licence info could be obtained at all.
			var message = Strings.ErrorCodeMessage;
			throw new LicenseException(type, null, message);
		}

		/// <summary>
		/// Show About box
		/// </summary>
		[Obfuscation(Feature = "renaming", Exclude = true)]
		internal virtual void ShowAboutBox(Type componentType)
		{
		}

		internal virtual bool VerifyDesignTimeEnvironment()
		{
			// Known Visual Studio domain managers indicate a designer host.
			var domainManager = AppDomain.CurrentDomain.DomainManager;
			if (domainManager != null)
			{
				var domainManagerTypeName = domainManager.GetType().Name;
				if (string.CompareOrdinal(domainManagerTypeName, "VsAppDomainManager") == 0
					|| string.CompareOrdinal(domainManagerTypeName, "ProcessAppDomainManager") == 0)
					return true;
			}

			if (domainManager == null)
			{
				var nameComparer = StringComparer.InvariantCultureIgnoreCase;
				var entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					var entryKeyToken = entryAssembly.GetPublicKeyToken();
					// Blend only counts when both its name and its public key token match.
					if (nameComparer.Equals("Blend", entryAssembly.GetName().Name) && nameComparer.Equals("31bf3856ad364e35", entryKeyToken))
						return true;

					var designEntryAssemblies = new[] { "WpfSurface", "XDesProc" };
					if (designEntryAssemblies.Contains(entryAssembly.GetName().Name))
						return true;
				}
			}

			// Processes running from the Visual Studio local-data folder count as designer hosts.
			if (AppDomain.CurrentDomain.BaseDirectory.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\microsoft\\visualstudio\\", StringComparison.OrdinalIgnoreCase) >= 0)
				return true;

			if (Process.GetCurrentProcess().ProcessName == "devenv")
				return true;

			return false;
		}

		internal virtual bool VerifyNetCoreDesignTimeEnvironment()
		{
			var nameComparer = StringComparer.InvariantCultureIgnoreCase;
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly == null)
				return false;

			if (nameComparer.Equals("PreviewGeneratorCore", entryAssembly.GetName().Name))
				return true;

			if (nameComparer.Equals("WpfSurface", entryAssembly.GetName().Name))
				return true;

			if (nameComparer.Equals("DesignToolsServer", entryAssembly.GetName().Name))
				return true;

			return false;
		}

		internal GcLicenseInfo GetDesignTimeLicense(Type componentType)
		{
			try
			{
				// Candidates are sorted by GetLicensePriority, and the lowest rank wins. A
				// candidate that is not an SA3DesignTimeLicense becomes null, which gives an empty
				// licence.
				var sa3DesignTimeLicense = SA3LicenseManager
					.GetDesignTimeLicense(string.Empty, Products)
					.AllInnerLicenses
					.OrderBy(x => GetLicensePriority(x))
					.FirstOrDefault() as SA3DesignTimeLicense;
				return CreateLicense(LicenseUsageMode.Designtime, sa3DesignTimeLicense);
			}
			catch (LicenseException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Any other failure is wrapped, so callers only see LicenseException.
				throw new LicenseException(componentType, null, e.Message, e);
			}
		}

		internal virtual GcLicenseInfo GetRunTimeLicense(Type componentType)
		{
			var rt = GetSA3RunTimeLicense();
			return CreateLicense(LicenseUsageMode.Runtime, rt);
		}

		internal virtual SA3RunTimeLicense GetSA3RunTimeLicense()
		{
			// Uses the same ranking as the design-time lookup.
			return SA3LicenseManager.GetRunTimeLicense(string.Empty, Products)
				.AllInnerLicenses
				.OrderBy(x => GetLicensePriority(x))
				.FirstOrDefault() as SA3RunTimeLicense;
		}

		private int GetLicensePriority(SA3ComponentLicense license)
		{
			// Ranks from 0 to 8, lowest first. Paid export-pro is 0, paid other is 1, trial
			// export-pro is 2 and trial other is 3. Expired adds 4, and missing or invalid is 8.
			var isExportLicense = license.Features.Contains("export-pro");
			var isMissingOrInvalid = license?.State == ActivationState.None || license?.State == ActivationState.Invalid;
			if (isMissingOrInvalid)
				return 8;

			var subscriptionPriority = license.State == ActivationState.Expired ? 4 : 0;

			if (isExportLicense && !license.Trial)
				return subscriptionPriority;

			if (!isExportLicense && !license.Trial)
				return 1 + subscriptionPriority;

			if (license.Trial & isExportLicense)
				return 2 + subscriptionPriority;

			if (license.Trial & !isExportLicense)
				return 3 + subscriptionPriority;

			return 8;
		}

		#endregion

		protected static bool IsLicenseCompiler
		{
			get
			{
				var entryAssembly = Assembly.GetEntryAssembly();
				// Matches an entry assembly named "lc" in any case; a missing name counts as
				// empty.
				return entryAssembly != null && (string.IsNullOrEmpty(entryAssembly.GetName().Name) ? string.Empty : entryAssembly.GetName().Name).ToLowerInvariant() == "lc";
			}
		}

		#region private classes

		private class ShowDialogDummy
		{
			public ShowDialogDummy(LicenseUsageMode actualUsageMode, GcLicenseProvider<TProduct> provider, Type componentType, GcLicenseInfo licenseInfoState, Assembly licenseLocation, object instance)
			{
				// The dialog runs inside the constructor, so creating the dummy is what shows it.
				if (actualUsageMode == LicenseUsageMode.Designtime)
				{
					provider.ShowDesignTimeLicenseDialog(componentType, licenseInfoState, instance);
				}
				else
				{
					provider.ShowRunTimeLicenseDialog(componentType, licenseInfoState, licenseLocation, instance);
				}
			}
		}

		#endregion
	}
}
