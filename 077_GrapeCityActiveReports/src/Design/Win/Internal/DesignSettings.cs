/*
 * Holds the report designer's process-wide drawing and layout preferences and converts between
 * inches and screen pixels. The static constructor measures the screen DPI once, then loads each
 * preference from GlobalUserSettings, falling back to a built-in default. Setters write a changed
 * value back to GlobalUserSettings and raise the static PropertyChanged event, with the setting
 * key as the property name, so listeners can redraw. Unchanged values are neither stored nor
 * announced. The DPI values are fixed after type initialization, so a later change to the screen's
 * DPI is not picked up.
 */
using System;
using System.Drawing;
using System.Text;
using GrapeCity.ActiveReports.Design.Win;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Configuration;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignSettings
	{
		/// <summary>
		/// Static event, so it is raised with a null sender; the property name is a SettingKeys
		/// value such as "GridX" or "RulerUnits".
		/// </summary>
		internal static event PropertyChangedEventHandler PropertyChanged;

		static DesignSettings()
		{
			Initialize();
		}

		private static void Initialize()
		{
			// A 1x1 bitmap is the cheapest way to get a Graphics object whose DpiX and DpiY report
			// the screen resolution.
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					_dpiX = graphics.DpiX;
					_dpiY = graphics.DpiY;
				}
			}
			// The second argument of each getter is the default used when nothing is stored, for
			// example a 16-unit grid step and layout mode 2.
			_drawGrid = GlobalUserSettings.GetBool(SettingKeys.DrawGrid, true);
			_gridMode = (GridMode)GlobalUserSettings.GetInt32(SettingKeys.GridMode, 1);
			_gridStepX = GlobalUserSettings.GetInt32(SettingKeys.GridX, 16);
			_gridStepY = GlobalUserSettings.GetInt32(SettingKeys.GridY, 16);
			_layoutMode = GlobalUserSettings.GetInt32(SettingKeys.LayoutMode, 2);
			_designUnits = (MeasurementUnits)GlobalUserSettings.GetInt32(SettingKeys.RulerUnits, 0);
			_promptUser = GlobalUserSettings.GetBool(SettingKeys.PromptUser, true);
			_previewPages = GlobalUserSettings.GetInt32(SettingKeys.PreviewPages, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPreviewPagesDefaultValue);
		}

		private static void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local keeps a handler removed on another thread from
			// causing a null call between the check and the invoke.
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
				handler(null, new PropertyChangedEventArgs(propertyName));
		}

		internal static readonly float CmToInch = 2.54f;
		public static float dpiX
		{
			get
			{
				return _dpiX;
			}
		}
		public static float dpiY
		{
			get
			{
				return _dpiY;
			}
		}
		/// <summary>
		/// Multiplies inches by DPI; at 96 DPI, a point at (1.5, 2) inches becomes (144, 192)
		/// pixels.
		/// </summary>
		internal static PointF InchesToDevice(PointF point)
		{
			point.X *= DesignSettings.dpiX;
			point.Y *= DesignSettings.dpiY;
			return point;
		}
		internal static SizeF InchesToDevice(SizeF size)
		{
			size.Width *= DesignSettings.dpiX;
			size.Height *= DesignSettings.dpiY;
			return size;
		}
		/// <summary>
		/// Inverse of InchesToDevice: at 96 DPI, 48 pixels becomes 0.5 inch.
		/// </summary>
		internal static PointF DeviceToInches(PointF point)
		{
			point.X /= dpiX;
			point.Y /= dpiY;
			return point;
		}
		internal static SizeF DeviceToInches(SizeF size)
		{
			size.Width /= dpiX;
			size.Height /= dpiY;
			return size;
		}
		/// <summary>
		/// Position and size are scaled alike, so the rectangle keeps its shape in both units.
		/// </summary>
		internal static RectangleF InchesToDevice(RectangleF rect)
		{
			rect.X *= dpiX;
			rect.Y *= dpiY;
			rect.Width *= dpiX;
			rect.Height *= dpiY;
			return rect;
		}
		internal static RectangleF DeviceToInches(RectangleF rect)
		{
			rect.X /= dpiX;
			rect.Y /= dpiY;
			rect.Width /= dpiX;
			rect.Height /= dpiY;
			return rect;
		}

		internal static readonly Color RegularGridLineColor = SystemColors.Control;
		internal static readonly Color MajorGridLineColor = SystemColors.ControlDark;
		internal static readonly Color DotColor = SystemColors.ControlDark;

		/// <summary>
		/// Stores, persists and announces newValue only if it differs from localValue, so setting
		/// the same value twice raises one event.
		/// </summary>
		private static void UpdateGlobalSetting(string settingName, ref int localValue, int newValue)
		{
			if (localValue != newValue)
			{
				localValue = newValue;
				GlobalUserSettings.Set(settingName, newValue);
				OnPropertyChanged(settingName);
			}
		}
		private static void UpdateGlobalSetting(string settingName, ref bool localValue, bool newValue)
		{
			if (localValue != newValue)
			{
				localValue = newValue;
				GlobalUserSettings.Set(settingName, newValue);
				OnPropertyChanged(settingName);
			}
		}

		#region Grid

		private static Length? _gridSpacing;
		internal static Length GridSpacing
		{
			get => _gridSpacing ?? GridSpacingDefault;
			set
			{
				// Persists when a non-default value is held or the new value differs from the
				// default. Setting the default when nothing else is stored leaves _gridSpacing
				// null, so the getter still falls back to GridSpacingDefault.
				if ((_gridSpacing.HasValue && _gridSpacing.Value != GridSpacingDefault) || value != GridSpacingDefault)
				{
					_gridSpacing = value;
					GlobalUserSettings.Set(SettingKeys.GridSpacing, value.ToString(CultureInfo.InvariantCulture));
					OnPropertyChanged(SettingKeys.GridSpacing);
				}
			}
		}

		private static Length? _gridSpacingDefault;
		private static Length GridSpacingDefault
		{
			get
			{
				// Computed on first use and cached. A stored GridSpacing string wins; otherwise
				// the culture service's default or ConversionService.DefaultGridSpacing is used,
				// formatted with the invariant culture so it parses the same in any locale.
				if (!_gridSpacingDefault.HasValue)
				{
					var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
					var cultureSetting = (cultureService?.GridSpacingDefault ?? ConversionService.DefaultGridSpacing).ToString(CultureInfo.InvariantCulture);
					_gridSpacingDefault = new Length(GlobalUserSettings.GetString(SettingKeys.GridSpacing, cultureSetting));
				}
				return _gridSpacingDefault.Value;
			}
		}

		private static bool _drawGrid;
		internal static bool DrawGrid
		{
			set
			{
				UpdateGlobalSetting("DrawGrid", ref _drawGrid, value);
			}
			get
			{
				return _drawGrid;
			}
		}

		private static GridMode _gridMode;
		internal static GridMode GridMode
		{
			get
			{
				return _gridMode;
			}
			set
			{
				if (_gridMode != value)
				{
					_gridMode = value;
					GlobalUserSettings.Set("GridMode", (int)value);
					// Same effect as UpdateGlobalSetting: the enum is stored as its integer value
					// and the event is raised inline.
					if (DesignSettings.PropertyChanged != null)
						DesignSettings.PropertyChanged(null, new PropertyChangedEventArgs("GridMode"));
				}
			}
		}

		internal static bool GridModeExists
		{
			get
			{
				// -1 is a sentinel that tells "never stored" apart from any stored mode.
				int gridMode = GlobalUserSettings.GetInt32("GridMode", -1);
				return gridMode != -1;
			}
		}

		// Helper lines
		internal static bool ShowDimensionLines
		{
			get
			{
				// LayoutMode is a flags value, so each helper property tests one bit of it.
				return (LayoutMode & LayoutMode.DimHelperLines) != 0;
			}
		}

		private static int _previewPages;
		internal static int PreviewPages
		{
			get { return _previewPages; }
			set
			{
				UpdateGlobalSetting(SettingKeys.PreviewPages, ref _previewPages, value);
			}
		}

		private static int _gridStepX;
		internal static int GridX
		{
			set
			{
				UpdateGlobalSetting(SettingKeys.GridX, ref _gridStepX, value);
			}
			get
			{
				return _gridStepX;
			}
		}

		private static int _gridStepY;
		internal static int GridY
		{
			set
			{
				UpdateGlobalSetting(SettingKeys.GridY, ref _gridStepY, value);
			}
			get
			{
				return _gridStepY;
			}
		}

		/// <summary>
		/// Held as an int so it can share the int overload of UpdateGlobalSetting; the property
		/// casts it to and from LayoutMode.
		/// </summary>
		private static int _layoutMode = 2;
		internal static LayoutMode LayoutMode
		{
			set
			{
				UpdateGlobalSetting(SettingKeys.LayoutMode, ref _layoutMode, (int)value);
			}
			get
			{
				return (LayoutMode)_layoutMode;
			}
		}

		internal static bool SnapGrid
		{
			get
			{
				return (LayoutMode & LayoutMode.SnapGrid) != 0;
			}
		}

		internal static bool SnapLines
		{
			get
			{
				return (LayoutMode & LayoutMode.SnapLines) != 0;
			}
		}

		private static MeasurementUnits _designUnits = MeasurementUnits.Inches;
		internal static MeasurementUnits DesignUnits
		{
			get
			{
				return _designUnits;
			}
			set
			{
				if (_designUnits != value)
				{
					_designUnits = value;
					// Stored and announced under "RulerUnits", not under the DesignUnits name.
					GlobalUserSettings.Set("RulerUnits", (int)_designUnits);
					if (DesignSettings.PropertyChanged != null)
						DesignSettings.PropertyChanged(null, new PropertyChangedEventArgs("RulerUnits"));
				}
			}
		}

		private static bool _promptUser = true;
		internal static bool PromptUser
		{
			set
			{
				UpdateGlobalSetting(SettingKeys.PromptUser, ref _promptUser, value);
			}
			get
			{
				return _promptUser;
			}
		}

		//Checks the configuration setting and if it is missing or not a boolean uses flagFromGlobalSettings
		internal static bool GetConfigFlag(string vsSettingName, bool flagFromGlobalSettings)
		{
			// A value missing from configuration, or one that is not "true" or "false", fails
			// TryParse, so the caller's global-settings flag is returned instead.
			bool result = false;
			if (!Boolean.TryParse(GlobalServices.Instance.EnsureConfigurationManager(null).Settings[vsSettingName], out result))
				result = flagFromGlobalSettings;
			return result;
		}

		#endregion // Grid

		#region Shared constants
		/// <summary>
		/// These strings serve both as storage keys in GlobalUserSettings and as the property names
		/// passed to PropertyChanged.
		/// </summary>
		internal static class SettingKeys
		{
			public const string DrawGrid = "DrawGrid";
			public const string GridMode = "GridMode";
			public const string GridX = "GridX";
			public const string GridY = "GridY";
			public const string LayoutMode = "LayoutMode";
			public const string RulerUnits = "RulerUnits";
			public const string PromptUser = "PromptUser";
			public const string PreviewPages = "PreviewPages";
			public const string DesignUnits = "DesignUnits";
			public const string GridSpacing = "GridSpacing";
		}

		#endregion

		/// <summary>
		/// Static field initializers run before the static constructor body, so these zeros are
		/// overwritten by Initialize before any conversion can use them.
		/// </summary>
		private static float _dpiX = 0;

		private static float _dpiY = 0;
	}
}
