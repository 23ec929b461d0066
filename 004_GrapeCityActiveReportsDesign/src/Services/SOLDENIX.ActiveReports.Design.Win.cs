/*
 * Supplies small services for a Windows Forms report designer: a color editor holder, a data
 * provider factory built lazily from configuration, a message box wrapper, a smart-panel host
 * created on demand, a UI service that shows menus and dialogs relative to the designer's
 * top-level window, and a table of icons keyed by size. ConfiguredDataProvidersFactory reads
 * provider configuration and sets up connection string resolution on the first GetFactory or
 * GetAdapter call. SmartDialogService and UiServiceExImpl each build their window object on first
 * access and cache it. SmartDialogService must be disposed to release its host.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.ReportsCore.Data;

namespace GrapeCity.ActiveReports.Design.Services
{
	/// <summary>
	/// Creates one ColorEditor with the service, so every caller of Editor gets the same instance.
	/// </summary>
	internal sealed class ColorEditorService : IColorEditorService
	{
		private readonly ColorEditor _editor;

		public ColorEditorService()
		{
			_editor = new ColorEditor();
		}

		public ColorEditor Editor { get { return _editor; } }
	}
}

namespace GrapeCity.ActiveReports.Design.Services
{
	/// <summary>
	/// Wraps a CustomDataProvidersFactory in a Lazy so configuration is read on first use, not when
	/// the service is created.
	/// </summary>
	internal class ConfiguredDataProvidersFactory : IDataProvidersFactory
	{
		private readonly Lazy<IDataProvidersFactory> _dataProviders;

		private ConfiguredDataProvidersFactory(Func<GrapeCity.ActiveReports.ReportsCore.Data.CustomDataProvidersFactory> func)
		{
			// The true argument makes the Lazy thread-safe, so the delegate runs at most once and
			// concurrent callers share one factory.
			this._dataProviders = new Lazy<IDataProvidersFactory>(func, true);
		}

		/// <summary>
		/// The only way to build this type, since the constructor is private. The closure captures
		/// serviceProvider, so it must still answer GetService when the first data provider call
		/// arrives.
		/// </summary>
		public static IDataProvidersFactory Create(IServiceProvider serviceProvider)
		{
			return new ConfiguredDataProvidersFactory(() =>
			{
				// Prefers a registered IConfigurationManager and otherwise builds a
				// ReportingConfiguration from the IConfigurationProvider service. The provider
				// list is copied to an array once, so later configuration changes are not seen.
				DataProviderInfo[] dataProviderInfos = (serviceProvider.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? new ReportingConfiguration((IConfigurationProvider)serviceProvider.GetService(typeof(IConfigurationProvider)))).DataProviders.ToArray();
				// When a package service is registered, only its settings are searched. The static
				// ConnectionStringNames lookup is then never reached, even for a name the package
				// lacks.
				Func<string, string> getConnStr = (connectionString) =>
				{
					if (serviceProvider.GetService(typeof(IPackageService)) is IPackageService ps)
					{
						var connectionSettings = ps.GetConnectionStringSettings();
						if (connectionSettings is null)
						{
							// Missing settings give null rather than an exception, the same result
							// as an unknown name.
							return null;
						}

						// Matches names exactly and takes the first hit. For example, with two
						// entries named "Main", the first one's string is returned.
						return connectionSettings.FirstOrDefault(x => x.Name == connectionString)?.ConnectionString;
					}

					return ConnectionStringNames.GetConnectionString(connectionString);
				};

				return new GrapeCity.ActiveReports.ReportsCore.Data.CustomDataProvidersFactory(dataProviderInfos, getConnStr);
			});
		}

		/// <summary>
		/// The first call to either lookup forces the Lazy, so configuration errors surface here
		/// rather than in Create.
		/// </summary>
		public DbProviderFactory GetFactory(string dataProviderName)
		{
			return _dataProviders.Value.GetFactory(dataProviderName);
		}

		public IDbConnectionAdapter GetAdapter(string dataProviderName)
		{
			return _dataProviders.Value.GetAdapter(dataProviderName);
		}
	}
}

namespace GrapeCity.ActiveReports.Design.Services
{
	internal class MessageBoxService : IMessageBoxService
	{
		public void Show(IWin32Window owner, string message, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon)
		{
			MessageBox.Show(owner, message, caption, buttons, icon);
		}
	}
}

namespace GrapeCity.ActiveReports.Design.Services
{
	/// <summary>
	/// Owns the designer action panel host: it is built on the first read of
	/// DesignerActionPanelHost and released by Dispose.
	/// </summary>
	internal sealed class SmartDialogService : IDisposable
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost _designerActionPanelHost;

		private readonly IServiceProvider _serviceProvider;

		public SmartDialogService(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		internal GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost DesignerActionPanelHost
		{
			// Cached after creation. Once Dispose clears the field, the next read builds a fresh
			// host.
			get { return _designerActionPanelHost ?? (_designerActionPanelHost = CreateDesignerActionPanelHost()); }
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost CreateDesignerActionPanelHost()
		{
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost result = null;

			// create the designer panel in a system-aware DPI scope to resolve DPI awareness issues
			if (_serviceProvider.GetService(typeof(IPackageService)) is ICodeDomPackageService cps)
			{
				// The service registered as IPackageService is tried first, but it counts only if
				// it also implements ICodeDomPackageService. result is read after the call
				// returns, which relies on the scope running the action before it returns.
				cps.RunInSystemAwareDpiScope(() => result = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost(_serviceProvider));
			}
			else if (_serviceProvider.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService cps2)
			{
				// Falls back to a service registered directly under ICodeDomPackageService.
				cps2.RunInSystemAwareDpiScope(() => result = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost(_serviceProvider));
			}
			else
			{
				// With neither service present, the host is built in the current DPI context.
				result = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPanelHost(_serviceProvider);
			}

			return result;
		}

		public void Dispose()
		{
			// The null check lets Dispose run repeatedly, or before the host was ever created.
			if (_designerActionPanelHost != null)
			{
				_designerActionPanelHost.Dispose();
				_designerActionPanelHost = null;
			}
		}
	}
}

namespace GrapeCity.ActiveReports.Design.Services
{
	/// <summary>
	/// Anchors context menus and dialogs to the root designer's window rather than to whatever
	/// control is active.
	/// </summary>
	internal sealed class UiServiceExImpl : IUIServiceEx
	{
		private readonly IRootDesigner _designer;
		private Control _ownerWindow;
		internal IRootDesigner Designer { get { return _designer; } }

		/// <summary>
		/// Resolved on first use instead of in the constructor. Once cached it is never refreshed,
		/// so a view moved to another form keeps its old owner.
		/// </summary>
		private Control OwnerWindow
		{
			get
			{
				if (_ownerWindow == null)
				{
					// Hard cast: throws InvalidCastException if the default view is not a Control.
					var designerWindow = (Control)_designer.GetView(ViewTechnology.Default);
					_ownerWindow = designerWindow.TopLevelControl ?? designerWindow;   // top level control can be null in case not added to a form
				}
				return _ownerWindow;
			}
		}

		public UiServiceExImpl(IRootDesigner designer)
		{
			if (designer == null)
				throw new ArgumentNullException(nameof(designer));
			_designer = designer;
		}

		public int ShowContextMenu(ContextMenuStrip menu, Point pt)
		{
			// Converts pt from screen coordinates to the owner's client coordinates, because
			// Show(control, point) takes a point relative to that control. The return value is
			// always 0.
			pt = OwnerWindow.PointToClient(pt);
			menu.Show(OwnerWindow, pt);
			return 0;
		}

		public DialogResult ShowDialog(CommonDialog dlg)
		{
			return dlg.ShowDialog(OwnerWindow);
		}

		/// <summary>
		/// Does not use OwnerWindow. The caller's delegate alone decides how, and over which
		/// window, the dialog appears.
		/// </summary>
		public DialogResult ShowDialog(CommonDialog dlg, Func<CommonDialog, DialogResult> showDialogAction)
		{
			return showDialogAction(dlg);
		}
	}
}

namespace GrapeCity.ActiveReports.Design.Resources
{
	/// <summary>
	/// Every icon field pairs the pixel sizes 16, 24 and 32 with a delegate rather than an image,
	/// so the bitmap is read from DesignerResources when the delegate is invoked.
	/// </summary>
	internal class DesignerIcons
	{
		public DesignerIcons() { }

		/// <summary>
		/// The collection initializer calls Icon's Add with each (size, delegate) pair. The fields
		/// are public and not readonly, so any code in the assembly can replace an icon.
		/// </summary>
		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdPreviewTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.CmdPreviewTab_16px },
		{ 24, () => DesignerResources.CmdPreviewTab_24px },
		{ 32, () => DesignerResources.CmdPreviewTab_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdCodeTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.CmdCodeTab_16px },
		{ 24, () => DesignerResources.CmdCodeTab_24px },
		{ 32, () => DesignerResources.CmdCodeTab_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdDesignerTab = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.CmdDesignerTab_16px },
		{ 24, () => DesignerResources.CmdDesignerTab_24px },
		{ 32, () => DesignerResources.CmdDesignerTab_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon ShowDimensionLinesIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.ShowDimensionLinesIcon_16px },
		{ 24, () => DesignerResources.ShowDimensionLinesIcon_24px },
		{ 32, () => DesignerResources.ShowDimensionLinesIcon_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridEmptyIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.GridEmptyIcon_16px },
		{ 24, () => DesignerResources.GridEmptyIcon_24px },
		{ 32, () => DesignerResources.GridEmptyIcon_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridLinesIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.GridLinesIcon_16px },
		{ 24, () => DesignerResources.GridLinesIcon_24px },
		{ 32, () => DesignerResources.GridLinesIcon_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon GridDotIcon = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.GridDotIcon_16px },
		{ 24, () => DesignerResources.GridDotIcon_24px },
		{ 32, () => DesignerResources.GridDotIcon_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon SnapToGrid = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.SnapToGrid_16px },
		{ 24, () => DesignerResources.SnapToGrid_24px },
		{ 32, () => DesignerResources.SnapToGrid_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon SnapToLines = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.SnapToLines_16px },
		{ 24, () => DesignerResources.SnapToLines_24px },
		{ 32, () => DesignerResources.SnapToLines_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdMouseModePan = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.CmdMouseModePan_16px },
		{ 24, () => DesignerResources.CmdMouseModePan_24px },
		{ 32, () => DesignerResources.CmdMouseModePan_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon CmdMouseModeSelect = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.CmdMouseModeSelect_16px },
		{ 24, () => DesignerResources.CmdMouseModeSelect_24px },
		{ 32, () => DesignerResources.CmdMouseModeSelect_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon Minus = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.Minus_16px },
		{ 24, () => DesignerResources.Minus_24px },
		{ 32, () => DesignerResources.Minus_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon Plus = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.Plus_16px },
		{ 24, () => DesignerResources.Plus_24px },
		{ 32, () => DesignerResources.Plus_32px },
	};

		/// <summary>
		/// The script object and event icons follow the same three-size pattern as the command
		/// icons above.
		/// </summary>
		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon IconRpxScriptObjects = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.IconRpxScriptObjects_16px },
		{ 24, () => DesignerResources.IconRpxScriptObjects_24px },
		{ 32, () => DesignerResources.IconRpxScriptObjects_32px },
	};

		public static GrapeCity.ActiveReports.Design.Win.Internal.Icon IconRpxScriptEvents = new GrapeCity.ActiveReports.Design.Win.Internal.Icon
	{
		{ 16, () => DesignerResources.IconRpxScriptEvents_16px },
		{ 24, () => DesignerResources.IconRpxScriptEvents_24px },
		{ 32, () => DesignerResources.IconRpxScriptEvents_32px },
	};
	}
}
