/*
 * Generic license provider: GetLicense resolves a design-time or run-time license through
 * LicenseResolver for the subclass's Products, turns the chosen ProductLicense into a
 * LicenseInfo2, and, when exceptions are allowed, may raise a license dialog and throw a
 * LicenseException to stop use. Subclasses change the flow by overriding virtual hooks such as
 * FeatureRequired, ShouldShowDialog, EndApplication and the two dialog methods. A static field
 * records that a dialog was raised and is shared by all providers with the same T.
 * GetLicensePriority ranks candidate licenses so the best one is taken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class LicenseProviderBase<T> : System.ComponentModel.LicenseProvider
		where T : LicensedProduct, new()
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static LicenseDialogDummy _showDialogDummy = null;

		static LicenseProviderBase()
		{
			// Runs once per closed generic type before its first use, so the licensing Strings
			// resources are injected before any message is formatted.
			ResourceInjector.InjectTo(typeof(GrapeCity.ActiveReports.Licensing.Strings));
		}

		protected abstract LicensedProduct[] Products
		{
			get;
		}

		public sealed override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			var licenseLocation = Assembly.GetEntryAssembly();

			LicenseInfo2 licenseInfo = null;
			// Switches to Designtime below when a run-time lookup finds nothing but a designer
			// host is detected; the later hooks receive this value, not context.UsageMode.
			LicenseUsageMode actualUsageMode = context.UsageMode;

			// A dialog is considered only when exceptions are allowed, and raised only if
			// AllowShowDialog and ShouldShowDialog both agree.
			Action<LicenseInfo2> ensureDialogWillBeShowed = (lc) =>
			{
				if (allowExceptions)
				{
					if (this.AllowShowDialog(actualUsageMode, lc, instance))
					{
						if (this.ShouldShowDialog(actualUsageMode, lc, instance))
						{
							this.CreateShowDialogDummy(actualUsageMode, type, lc, licenseLocation, instance);
						}
					}
				}
			};

			try
			{
				if (context.UsageMode == LicenseUsageMode.Designtime)
				{
					licenseInfo = this.GetDesignTimeLicense(type);
				}
				else
				{
					licenseInfo = this.GetRunTimeLicense(type);
					// A missing or non-existent run-time license falls back to the design-time
					// license if the host looks like a designer.
					if (licenseInfo is null || !licenseInfo.Exist)
					{
						try
						{
							// The presence of AssemblyLoadContext marks a .NET Core-style runtime;
							// otherwise the base VerifyDesignTimeEnvironment throws, the empty
							// catch swallows it, and the run-time result stands.
							var assemblyLoadContext = Type.GetType("System.Runtime.Loader.AssemblyLoadContext");
							if (assemblyLoadContext == null)
							{
								if (this.VerifyDesignTimeEnvironment())
								{
									licenseInfo = this.GetDesignTimeLicense(type);
									actualUsageMode = LicenseUsageMode.Designtime;
								}
							}
							else
							{
								if (this.VerifyNetCoreDesignTimeEnvironment())
								{
									licenseInfo = this.GetDesignTimeLicense(type);
									actualUsageMode = LicenseUsageMode.Designtime;
								}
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
				// Without allowExceptions, a failed lookup leaves licenseInfo null and is handled
				// below as no license.
				if (allowExceptions)
				{
					throw;
				}
			}

			// No license at all: an empty info is built for the dialog decision, OnError throws
			// when allowed, and null is returned otherwise.
			if (licenseInfo is null)
			{
				licenseInfo = new LicenseInfo2(actualUsageMode);
				ensureDialogWillBeShowed(licenseInfo);
				if (allowExceptions)
				{
					this.OnError(actualUsageMode, type);
				}

				return null;
			}

			// The design-time resolution is repeated here whatever the usage mode; a null result
			// makes GetLicense return null.
			ComponentLicense cli = LicenseResolver.GetDesignTimeLicense(string.Empty, Products);
			if (cli == null)
			{
				return null;
			}

			// Only a valid design-time license checked with exceptions allowed is written into the
			// license context.
			if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions && cli.State == ActivationApi.ActivationState.Valid)
			{
				LicenseResolver.WriteLicenseContext(context, cli.Feature, cli.Product, cli.CurrentInnerLicense as FileLicense);
			}

			ensureDialogWillBeShowed(licenseInfo);
			if (allowExceptions)
			{
				// By default, Exist false, Valid false or Expired true ends the application with a
				// LicenseException.
				if (this.ShouldEndApplication(licenseInfo, actualUsageMode))
				{
					this.EndApplication(actualUsageMode, type, licenseInfo);
				}
			}

			return new ProductLicense2(licenseInfo);
		}

		private LicenseInfo2 CreateLicense(System.ComponentModel.LicenseUsageMode usageMode, ProductLicense licenseData)
		{
			// Null data yields an info with only the usage mode set.
			if (licenseData == null)
			{
				return new LicenseInfo2(usageMode);
			}

			// Design-time values default to today and this machine; a run-time BuildLicense
			// supplies its recorded build date, converted to UTC, and its build machine instead.
			var compiledDate = DateTime.Today;
			var buildMachine = LicenseHelper.GetMachineName();
			string expirationDateInfo;

			if (usageMode == LicenseUsageMode.Runtime && licenseData is BuildLicense v12license)
			{
				compiledDate = v12license.BuildDate.UtcDateTime;
				buildMachine = v12license.BuildMachine;
			}

			// Text examples: no LeftDays gives the never-expired text; LeftDays -3 gives the date
			// plus Expired; LeftDays 12 gives the date and "12 day(s) left".
			if (!licenseData.LeftDays.HasValue)
			{
				expirationDateInfo = "Never Expired";
			}
			else if (licenseData.LeftDays < 0)
			{
				expirationDateInfo = $"{licenseData.ExpiredDate:d}, Expired";
			}
			else
			{
				expirationDateInfo = $"{licenseData.ExpiredDate:d}, {licenseData.LeftDays} day(s) left";
			}

			// Subscription is inferred from a display-name prefix; Exist is false only for a
			// corrupted distributed key and Valid is false only for the Invalid state, so an
			// expired license still counts as existing and valid.
			return new LicenseInfo2(usageMode,
						  licenseData.DisplayName.StartsWith("ARS"),
						  licenseData.State != ActivationApi.ActivationState.CorruptedDistributedKey,
						  licenseData.State != ActivationApi.ActivationState.Invalid,
						  licenseData.Trial,
						  licenseData.State == ActivationApi.ActivationState.Expired,
						  licenseData.LeftDays ?? 0,
						  compiledDate,
						  buildMachine,
						  this.ParseFeatures(licenseData.Features),
						  licenseText: expirationDateInfo);
		}

		private GrapeCity.Licenses.Features ParseFeatures(System.Collections.Generic.HashSet<string> licenseDataFeatures)
		{
			// Maps feature names onto flags starting from Standard; an empty set stays Standard,
			// and "all" returns Professional alone, ignoring other entries. Example:
			// {"designer","export-pro"} gives Standard | WinDesigner | ExportPro.
			var features = GrapeCity.Licenses.Features.Standard;
			if (licenseDataFeatures?.Count == 0)
			{
				return features;
			}

			if (licenseDataFeatures.Contains("all"))
			{
				return GrapeCity.Licenses.Features.Professional;
			}

			if (licenseDataFeatures.Contains("web-viewer"))
			{
				features |= GrapeCity.Licenses.Features.WebViewer;
			}

			if (licenseDataFeatures.Contains("web-designer"))
			{
				features |= GrapeCity.Licenses.Features.WebDesigner;
			}

			if (licenseDataFeatures.Contains("designer"))
			{
				features |= GrapeCity.Licenses.Features.WinDesigner;
			}

			if (licenseDataFeatures.Contains("control-pro"))
			{
				features |= GrapeCity.Licenses.Features.EnginePro;
			}

			if (licenseDataFeatures.Contains("export-pro"))
			{
				features |= GrapeCity.Licenses.Features.ExportPro;
			}

			if (licenseDataFeatures.Contains("web-forms-viewer"))
			{
				features |= GrapeCity.Licenses.Features.WebFormsViewer;
			}
			return features;
		}

		internal virtual GrapeCity.Licenses.Features FeatureRequired
		{
			get { return GrapeCity.Licenses.Features.None; }
		}

		internal virtual bool AllowShowDialog(LicenseUsageMode actualUsageMode, LicenseInfo2 state, object instance)
		{
			// The license compiler (entry assembly named lc) never shows dialogs.
			if (LicenseProviderBase<T>.IsLicenseCompiler)
			{
				return false;
			}

			// At run time a failing license always allows a dialog, even if one was already
			// created; otherwise only the first request in the process may show one.
			if (actualUsageMode == LicenseUsageMode.Runtime)
			{
				if (this.ShouldEndApplication(state))
				{
					return true;
				}
			}

			return !this.IsShowDialogDummyCreated();
		}

		internal virtual bool ShouldShowDialog(LicenseUsageMode actualUsageMode, LicenseInfo2 licenseInfo, object instance)
		{
			// For the product's own tools, only a non-trial, existing, valid license can suppress
			// the dialog, and it does so only while unexpired.
			if (LicenseHelper.IsAppToolsLicensingMode)
			{
				return !licenseInfo.IsTrial && licenseInfo.Exist && licenseInfo.Valid
					? licenseInfo.Expired
					: true;
			}

			if (licenseInfo.Exist && licenseInfo.Valid)
			{
				if (licenseInfo.IsTrial)
				{
					// A usable trial at design time shows no dialog when no feature is required;
					// other trial cases fall through to the machine check below.
					if (actualUsageMode == LicenseUsageMode.Designtime &&
						this.FeatureRequired == GrapeCity.Licenses.Features.None)
					{
						return false;
					}
				}
				else
				{
					// An expired subscription always prompts, even while valid.
					if (licenseInfo.IsSubscription && licenseInfo.Expired)
					{
						return true;
					}

					if (licenseInfo.IsPRO || this.FeatureRequired == GrapeCity.Licenses.Features.None)
					{
						return false;
					}

					// Example: if Export is required and Features hold only Standard |
					// WinDesigner, the flag is missing, so the dialog is shown.
					return !licenseInfo.Features.HasFlag(this.FeatureRequired);
				}
			}

			// A trial run on its build day on a different machine suppresses the dialog; the same
			// machine or an unreadable name leaves it shown.
			if (licenseInfo.Exist && licenseInfo.Valid && licenseInfo.IsTrial && !licenseInfo.Expired &&
				actualUsageMode == LicenseUsageMode.Runtime &&
				licenseInfo.CompiledDate == DateTime.Today)
			{
				var machineName = LicenseHelper.GetMachineName();
				if (!string.IsNullOrEmpty(machineName) && !machineName.Equals(licenseInfo.ComputerName,
						StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}

			return true;
		}

		internal virtual object CreateShowDialogDummy(LicenseUsageMode actualUsageMode, Type componentType, LicenseInfo2 licenseInfoState, Assembly licenseLocation, object instance)
		{
			// Constructing the dummy shows the dialog at once; storing it in the static field
			// makes IsShowDialogDummyCreated true for later calls.
			_showDialogDummy = new LicenseDialogDummy(actualUsageMode, this, componentType, licenseInfoState, licenseLocation, instance);
			return _showDialogDummy;
		}

		internal bool IsShowDialogDummyCreated()
		{
			return _showDialogDummy != null;
		}

		internal virtual void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo2 licenseInfo, object instance)
		{
		}

		internal virtual void ShowRunTimeLicenseDialog(Type componentType, LicenseInfo2 licenseInfo, Assembly licenseLocation, object instance)
		{
		}

		internal virtual bool ShouldEndApplication(LicenseInfo2 licenseInfo)
		{
			return !licenseInfo.Exist || !licenseInfo.Valid || licenseInfo.Expired;
		}

		internal virtual bool ShouldEndApplication(LicenseInfo2 licenseInfo, LicenseUsageMode actualUsageMode)
		{
			return ShouldEndApplication(licenseInfo);
		}

		internal virtual void EndApplication(LicenseUsageMode actualUsageMode, Type componentType, LicenseInfo2 state)
		{
			// When GetEndApplicationMessage finds no message, as for a valid unexpired license, a
			// LicenseException without a custom message is thrown.
			string message = this.GetEndApplicationMessage(state, componentType);
			if (string.IsNullOrEmpty(message))
			{
				throw new LicenseException(componentType);
			}

			throw new LicenseException(componentType, null, message);
		}

		internal virtual string GetEndApplicationMessage(LicenseInfo2 licenseInfo, Type componentType)
		{
			string message = null;
			var productVersionString = componentType.Name;
			// States are checked in a fixed order and the first match picks the message, formatted
			// with the component type's name except in the expired case.
			if (licenseInfo.IsEmpty)
			{
				message = string.Format(
					GrapeCity.ActiveReports.Licensing.Strings.Exception_NoLicense, productVersionString);
			}
			else if (!licenseInfo.Exist)
			{
				message = string.Format(
					GrapeCity.ActiveReports.Licensing.Strings.Exception_LicenseNotExist, productVersionString);
			}
			else if (!licenseInfo.Valid)
			{
				message = string.Format(
							GrapeCity.ActiveReports.Licensing.Strings.Exception_LicenseInvalid, productVersionString);
			}
			else if (licenseInfo.Expired)
			{
				message = GrapeCity.ActiveReports.Licensing.Strings.Exception_LicenseExpired;
			}
			return message;
		}

		internal virtual void OnError(LicenseUsageMode actualUsageMode, Type type)
		{
			// Always throws; EngineLicenseProvider overrides this to stay silent for the product's
			// own tools.
			var activationErrorMessage = GrapeCity.ActiveReports.Licensing.Strings.ErrorCodeMessage;
			throw new LicenseException(type, null, activationErrorMessage);
		}

		internal virtual void ShowAboutBox(Type componentType)
		{
		}

		internal virtual bool VerifyDesignTimeEnvironment()
		{
			// GetLicense's catch turns this throw into the plain run-time result.
			throw new System.PlatformNotSupportedException();
		}

		internal virtual bool VerifyNetCoreDesignTimeEnvironment()
		{
			// Recognizes three designer host processes by entry-assembly simple name,
			// case-insensitively; a null entry assembly means not a designer.
			var stringComparer = StringComparer.InvariantCultureIgnoreCase;
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly == null)
			{
				return false;
			}

			if (stringComparer.Equals("PreviewGeneratorCore", entryAssembly.GetName().Name))
			{
				return true;
			}

			if (stringComparer.Equals("WpfSurface", entryAssembly.GetName().Name))
			{
				return true;
			}

			if (stringComparer.Equals("DesignToolsServer", entryAssembly.GetName().Name))
			{
				return true;
			}

			return false;
		}

		internal LicenseInfo2 GetDesignTimeLicense(Type componentType)
		{
			try
			{
				// Takes the inner license with the lowest priority number; a null or
				// non-FileLicense result becomes an empty info through CreateLicense.
				var licenseData = LicenseResolver.GetDesignTimeLicense(string.Empty, this.Products)
										  .AllInnerLicenses
										  .OrderBy(x => this.GetLicensePriority(x))
										  .FirstOrDefault() as FileLicense;

				return this.CreateLicense(System.ComponentModel.LicenseUsageMode.Designtime, licenseData);
			}
			catch (LicenseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// A LicenseException passes through unchanged; any other failure is wrapped with
				// the component type and kept as the inner exception.
				throw new LicenseException(componentType, null, ex.Message, ex);
			}
		}

		internal virtual LicenseInfo2 GetRunTimeLicense(Type componentType)
		{
			var licenseData = this.GetSA3RunTimeLicense();
			return this.CreateLicense(LicenseUsageMode.Runtime, licenseData);
		}

		internal virtual BuildLicense GetSA3RunTimeLicense()
		{
			// Uses the same ranking as design time, but only a BuildLicense is accepted.
			return LicenseResolver.GetRunTimeLicense(string.Empty, this.Products)
										.AllInnerLicenses
										.OrderBy(x => this.GetLicensePriority(x))
										.FirstOrDefault() as BuildLicense;
		}

		private int GetLicensePriority(ProductLicense license)
		{
			var isExportPro = license.Features.Contains("export-pro");
			if (license?.State is ActivationApi.ActivationState.CorruptedDistributedKey or ActivationApi.ActivationState.CorruptedLicense)
			{
				return 8;
			}

			// Corrupted licenses score 8; others score 0 to 3, with non-trial before trial and
			// export-pro before the rest, plus 4 when expired. Example: an expired non-trial
			// export-pro license scores 0 + 4 = 4, behind a current trial at 2 or 3 but ahead of a
			// corrupted one at 8.
			var penalty = license.State == ActivationApi.ActivationState.Expired ? 4 : 0;
			if (isExportPro && !license.Trial)
			{
				return 0 + penalty;
			}

			if (!isExportPro && !license.Trial)
			{
				return 1 + penalty;
			}

			if (license.Trial && isExportPro)
			{
				return 2 + penalty;
			}

			if (license.Trial && !isExportPro)
			{
				return 3 + penalty;
			}
			return 8;
		}

		private class LicenseDialogDummy
		{
			public LicenseDialogDummy(LicenseUsageMode actualUsageMode, LicenseProviderBase<T> provider, Type componentType, LicenseInfo2 licenseInfoState, Assembly licenseLocation, object instance)
			{
				// Dispatches to the design-time or run-time dialog hook according to the actual
				// usage mode.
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

		protected static bool IsLicenseCompiler
		{
			get
			{
				var entry = Assembly.GetEntryAssembly();
				return entry is not null && string.Equals(entry.GetName().Name ?? string.Empty, "lc", StringComparison.InvariantCultureIgnoreCase);
			}
		}
	}
}
