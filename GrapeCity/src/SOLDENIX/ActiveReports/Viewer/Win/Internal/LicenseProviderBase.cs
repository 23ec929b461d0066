/*
 * A license provider for component T. GetLicense reads the design-time license in a designer
 * context and the run-time license otherwise. When no run-time license exists and the process
 * looks like a designer host, it falls back to the design-time license. It then decides whether to
 * show a dialog and whether to throw. Showing a dialog goes through a static launcher field, one
 * per closed generic type. Once that field is set, later calls show no dialog unless a run-time
 * license must end the application. Subclasses supply the dialogs and the feature requirement
 * through virtual hooks.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Reflection;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using global::GrapeCity.ActiveReports.Licensing;
	using global::GrapeCity.Common;
	using global::GrapeCity.Licenses;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class LicenseProviderBase<T> : LicenseProvider where T : LicensedComponentBase, new()
	{
		/// <summary>
		/// Runs once for each closed generic type and calls InjectTo on the Strings type before any
		/// GetLicense call builds a message.
		/// </summary>
		static LicenseProviderBase()
		{
			LocalizedResourceManager.InjectTo(typeof(global::GrapeCity.ActiveReports.Licensing.Strings));
		}

		public sealed override global::System.ComponentModel.License GetLicense(
			LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// May be null when there is no managed entry assembly. It is passed on to the dialog
			// hooks as the license location.
			Assembly licenseLocation = Assembly.GetEntryAssembly();

			LicenseInfo info = null;
			// Changes to Designtime when the fallback below succeeds, while context.UsageMode
			// keeps its original value. Later steps deliberately read one or the other.
			var actualUsageMode = context.UsageMode;

			// Does nothing unless allowExceptions is set. Otherwise it asks AllowShowDialog, then
			// ShouldShowDialog, and then builds the launcher, whose constructor calls the dialog
			// hook synchronously.
			Action<LicenseInfo> allowShowDialogThenShow = by => {
				if (allowExceptions)
				{
					if (this.AllowShowDialog(actualUsageMode, by, instance))
					{
						if (this.ShouldShowDialog(actualUsageMode, by, instance))
						{
							this.CreateShowDialogDummy(
								actualUsageMode,
								type, by, licenseLocation, instance);
						}
					}
				}
			};

			try
			{
				if (context.UsageMode == LicenseUsageMode.Designtime)
				{
					info = GetDesignTimeLicense(type);
				}
				else
				{
					info = GetRunTimeLicense(type);

					// A null or missing run-time license is the only trigger for the designer
					// fallback.
					if (info == null || !info.Exist)
					{
						try
						{
							// If this demand fails, the exception lands in the empty catch, so
							// code without full trust never falls back.
							new PermissionSet(PermissionState.Unrestricted).Demand();

							// 非 .NET Core 环境
							if (Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
							{
								if (this.VerifyDesignTimeEnvironment())
								{
									info = GetDesignTimeLicense(type);
									actualUsageMode = LicenseUsageMode.Designtime;
								}
							}
							// .NET Core 环境
							else if (this.VerifyNetCoreDesignTimeEnvironment())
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
				// Without allowExceptions the error is swallowed and info stays null, which leads
				// into the no-license path below.
				if (allowExceptions)
				{
					throw ex;
				}
			}

			// No license at all: a default-filled info drives the dialog, then OnError throws when
			// allowed. Otherwise null is returned.
			if (info == null)
			{
				info = new LicenseInfo(actualUsageMode);
				allowShowDialogThenShow(info);
				if (allowExceptions)
				{
					this.OnError(actualUsageMode, type);
				}

				return default;
			}

			// Read even at run time; the context is written only in a genuine designer context, so
			// a design-time mode reached through the fallback never writes it.
			var state = LicenseProvider2<T>.DesignTimeLicense.State;
			if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions)
			{
				if (state == ActivationState2.TrialActivated || state == ActivationState2.ProductActivated)
				{
					LicenseProvider2<T>.WriteLicenseContext(context);
				}
			}

			allowShowDialogThenShow(info);

			// Comes after the dialog, so the user sees it first. EndApplication always throws, so
			// no handle is returned.
			if (allowExceptions && ShouldEndApplication(info, actualUsageMode))
			{
				EndApplication(actualUsageMode, type, info);
			}

			return new LicenseHandle(info);
		}

		/// <summary>
		/// Any state other than the enum's zero value counts as existing. For example, TrialExpired
		/// gives exist, valid, trial and expired, which ShouldEndApplication then treats as fatal.
		/// </summary>
		private LicenseInfo CreateLicense(LicenseUsageMode usageMode, ProductLicense<T> original, DateTime date, string computerName)
			=> new LicenseInfo(
					usageMode,
					exist: (uint)original.State > 0u,
					valid: original.State != ActivationState2.InvalidLicense,
					isTrial: original.State == ActivationState2.TrialExpired || original.State == ActivationState2.TrialActivated,
					expired: original.State == ActivationState2.ProductExpired || original.State == ActivationState2.TrialExpired,
					daysLeft: original.GetLeftDays(),
					date, computerName,
					features: ParseFeatures(original.Features), original.LicenseText);

		/// <summary>
		/// 解析字符串格式的功能字符串为 Features 类型
		/// </summary>
		/// <param name="features">以逗号分隔的功能列表</param>
		/// <returns></returns>
		private GrapeCity.Licenses.Features ParseFeatures(string features)
		{
			// Only the exact lowercase "all" maps to Professional. Any other value starts from
			// Standard: "designer, export-pro" splits and trims to Standard|WinDesigner|ExportPro.
			// Unknown tokens are ignored, and matching is case-sensitive.
			if (features == "all")
			{
				return Features.Professional;
			}

			Features value = Features.Standard;

			if (string.IsNullOrEmpty(features))
			{
				return value;
			}

			string[] set = features.Split(',').Select(p => p.Trim()).ToArray();
			if (set.Contains("web-viewer"))
			{
				value |= Features.WebViewer;
			}
			if (set.Contains("web-designer"))
			{
				value |= Features.WebDesigner;
			}
			if (set.Contains("designer"))
			{
				value |= Features.WinDesigner;
			}
			if (set.Contains("control-pro"))
			{
				value |= Features.EnginePro;
			}
			if (set.Contains("export-pro"))
			{
				value |= Features.ExportPro;
			}
			if (set.Contains("web-forms-viewer"))
			{
				value |= Features.WebFormsViewer;
			}
			return value;
		}


		/// <summary>
		/// 需要的功能，如 GrapeCity.Licenses.Features.WinDesigner
		/// </summary>
		internal virtual Features FeatureRequired => Features.None;

		/// <summary>
		/// Compares the entry assembly name, lowercased, with "lc". A null entry assembly gives
		/// false.
		/// </summary>
		protected static bool IsLicenseCompiler
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly == null)
				{
					return default;
				}

				string name = entryAssembly.GetName().Name ?? string.Empty;
				return name.ToLowerInvariant() == "lc";
			}
		}

		internal virtual bool AllowShowDialog(
			LicenseUsageMode usageMode, LicenseInfo info, object licenseHost)
		{
			// 许可编译器中不显示对话框
			if (IsLicenseCompiler)
			{
				return default;
			}

			// At run time a fatal license overrides the show-once rule, so the dialog appears even
			// after an earlier one.
			if (usageMode == LicenseUsageMode.Runtime)
			{
				if (ShouldEndApplication(info))
				{
					return true;
				}
			}

			// 对话框只显示一次
			if (IsShowDialogDummyCreated())
			{
				return default;
			}

			return true;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static LicenseDialogLauncher _showDialogDummy;

		/// <summary>
		/// Decides whether a license state calls for a dialog at all; AllowShowDialog has already
		/// decided whether one may be shown.
		/// </summary>
		internal virtual bool ShouldShowDialog(LicenseUsageMode usageMode, LicenseInfo info, object licenseHost)
		{
			// For the recognised tools, only a complete product license (exists, valid, not a
			// trial, not expired) suppresses the dialog.
			if (LicenseEnvironment.IsAppToolsLicensingMode) {
				if (!info.IsTrial &&info.Exist && info.Valid && !info.Expired)
				{
					// 正式版可用
					return false;
				}
				else
				{
					// Trial or Error
					return true;
				}
			}

			// Expiry is not checked in this branch; an expired license is handled separately by
			// ShouldEndApplication.
			if (info.Exist && info.Valid)
			{
				if (info.IsTrial)
				{
					if (usageMode == LicenseUsageMode.Designtime && this.FeatureRequired == Features.None)
					{
						return false;
					}
				}
				else	// 试用范围之外的状态, 需要检查每个功能点是否被允许
				{
					if(info.IsPRO || this.FeatureRequired == Features.None)
						return false;
					else
						return !info.Features.HasFlag(this.FeatureRequired);
				}
			}

			// An unexpired run-time trial compiled today on another machine gets no dialog. A
			// recorded name "BUILD01" matches a current "build01", so that case still shows the
			// dialog.
			if (info.Exist			// 存在
				&& info.Valid		// 有效
				&& info.IsTrial		// 是试用期间
				&& !info.Expired	// 没超期
				&& usageMode == LicenseUsageMode.Runtime
				&& info.CompiledDate == DateTime.Today)
			{
				string curMachName = LicenseEnvironment.GetMachineName();
				if (!string.IsNullOrEmpty(curMachName) && !curMachName.Equals(info.ComputerName, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The static field is assigned only after the constructor has run the dialog hook. If the
		/// hook throws, the field stays null and a later call may try again.
		/// </summary>
		internal virtual object CreateShowDialogDummy(
			LicenseUsageMode usageMode, Type type, LicenseInfo info, Assembly licenseLocation, object licenseHost)
		{
			return _showDialogDummy = new LicenseDialogLauncher(usageMode, this, type, info, licenseLocation, licenseHost);
		}

		internal bool IsShowDialogDummyCreated()
			=> LicenseProviderBase<T>._showDialogDummy != null;

		/// <summary>
		/// Does nothing by default; subclasses show the design-time dialog here.
		/// </summary>
		internal virtual void ShowDesignTimeLicenseDialog(Type type, LicenseInfo info, object licenseHost)
		{
		}

		internal virtual void ShowRunTimeLicenseDialog(Type type, LicenseInfo info, Assembly licenseLocation, object licenseHost)
		{
		}

		/// <summary>
		/// True for a missing or invalid license, so an empty info is fatal. For a valid license
		/// the result is exactly its Expired flag.
		/// </summary>
		internal virtual bool ShouldEndApplication(LicenseInfo info)
		{
			if (info.Exist)
			{
				if (info.Valid)
				{
					return info.Expired;
				}
			}
			return true;
		}

		internal virtual bool ShouldEndApplication(LicenseInfo info, LicenseUsageMode usageMode)
		{
			return ShouldEndApplication(info);
		}

		/// <summary>
		/// Always throws. If GetEndApplicationMessage gives null or empty, the exception carries no
		/// custom text.
		/// </summary>
		internal virtual void EndApplication(
			LicenseUsageMode usageMode, Type type, LicenseInfo info)
		{
			string text = this.GetEndApplicationMessage(info, type);

			if (string.IsNullOrEmpty(text))
			{
				throw new LicenseException(type);
			}

			throw new LicenseException(type, default, text);
		}

		/// <summary>
		/// Returns null when no case matches, as for a valid trial that has not expired.
		/// </summary>
		internal virtual string GetEndApplicationMessage(LicenseInfo info, Type type)
		{
			string message = default;

			string str = type.Name;

			if (info.IsEmpty)
			{
				message = string.Format(Strings.Exception_NoLicense, str);
			}
			else if (!info.Exist)
			{
				// license for type "{0}" is not exist.
				message = string.Format(Strings.Exception_LicenseNotExist, str);
			}
			else if (!info.Valid)
			{
				// license for type "{0}" is invalid.
				message = string.Format(Strings.Exception_LicenseInvalid, str);
			}
			else if (info.Expired)
			{
				// license is expired.
				message = Strings.Exception_LicenseExpired;
			}
			return message;
		}

		/// <summary>
		/// Always throws, with the generic error-code message and no detail about the license.
		/// </summary>
		internal virtual void OnError(LicenseUsageMode usageMode, Type type)
		{
			string message = Strings.ErrorCodeMessage;
			throw new LicenseException(type, default, message);
		}

		internal virtual void ShowAboutBox(Type componentType)
		{
		}

		/// <summary>
		/// Checks run in this order: the AppDomainManager type name, then the entry assembly (only
		/// when there is no manager), then the base directory, then the process name. The first
		/// check that succeeds returns true.
		/// </summary>
		internal virtual bool VerifyDesignTimeEnvironment()
		{
			AppDomainManager appDomainManager = AppDomain.CurrentDomain.DomainManager;
			if (appDomainManager != null)
			{
				if (string.CompareOrdinal(appDomainManager.GetType().Name, "VsAppDomainManager") == 0 ||
					string.CompareOrdinal(appDomainManager.GetType().Name, "ProcessAppDomainManager") == 0)
				{
					return true;
				}
			}

			if (appDomainManager == null)
			{
				StringComparer ici = StringComparer.InvariantCultureIgnoreCase;

				// 确定入口程序集的名字
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					string publicKeyToken = AssemblyExtensions.GetPublicKeyToken(entryAssembly);

					// Blend
					if (ici.Equals("Blend", entryAssembly.GetName().Name) &&
						ici.Equals("31bf3856ad364e35", publicKeyToken))
					{
						return true;
					}

					if (new string[] { "WpfSurface", "XDesProc" }.Contains(entryAssembly.GetName().Name))
					{
						return true;
					}
				}
			}

			// Matches when the base directory contains this path anywhere, ignoring case. The
			// separators are hard-coded backslashes.
			if (AppDomain.CurrentDomain.BaseDirectory.IndexOf(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
				"\\microsoft\\visualstudio\\",
				StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}

			// devenv 进程自身
			if (Process.GetCurrentProcess().ProcessName == "devenv")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the two entry assembly names listed count, compared without regard to case; a null
		/// entry assembly gives false.
		/// </summary>
		internal virtual bool VerifyNetCoreDesignTimeEnvironment()
		{
			StringComparer ici = StringComparer.InvariantCultureIgnoreCase;

			Assembly entryAssembly = Assembly.GetEntryAssembly();

			if (entryAssembly == null)
			{
				return false;
			}

			if (ici.Equals("WpfSurface", entryAssembly.GetName().Name))
			{
				return true;
			}
			else if (ici.Equals("DesignToolsServer", entryAssembly.GetName().Name))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Records today's date and the current machine name. Exceptions other than
		/// LicenseException are wrapped, with the original kept as the inner exception, so
		/// GetLicense only ever sees a LicenseException.
		/// </summary>
		internal LicenseInfo GetDesignTimeLicense(Type type)
		{
			try
			{
				var original = LicenseProvider2<T>.DesignTimeLicense;
				return CreateLicense(
					LicenseUsageMode.Designtime, original,
					DateTime.Today, LicenseEnvironment.GetMachineName());
			}
			catch (LicenseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new LicenseException(type, null, ex.Message, ex);
			}
		}

		/// <summary>
		/// A null run-time license gives a null info, which starts the designer fallback. The
		/// stored base date and machine name become CompiledDate and ComputerName for
		/// ShouldShowDialog.
		/// </summary>
		internal virtual LicenseInfo GetRunTimeLicense(Type type)
		{
			var original = LicenseProvider2<T>.RunTimeLicense;
			if (original == null)
			{
				return default;
			}
			return CreateLicense(LicenseUsageMode.Runtime, original, original.BaseDate, original.MachineName);
		}

		/// <summary>
		/// Holds no state; building it runs the design-time or run-time hook, and the reference
		/// kept in the static field marks that a dialog was shown.
		/// </summary>
		private class LicenseDialogLauncher
		{
			public LicenseDialogLauncher(
				LicenseUsageMode usageMode, LicenseProviderBase<T> provider,
				Type type, LicenseInfo info, Assembly licenseLocation, object licenseHost)
			{
				if (usageMode == LicenseUsageMode.Designtime)
				{
					provider.ShowDesignTimeLicenseDialog(type, info, licenseHost);
					return;
				}

				provider.ShowRunTimeLicenseDialog(type, info, licenseLocation, licenseHost);
			}
		}
	}
}
