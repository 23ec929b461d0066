/*
 * Keeps designer-wide layout preferences (grid drawing, mode, step and spacing, snap/layout mode,
 * ruler units, prompt flag, preview page count) in static fields. The static constructor loads
 * them once from GlobalUserSettings, and each setter writes a changed value back. Each change is
 * saved under a SettingKeys name and announced through the static PropertyChanged event, which
 * uses that same name. The screen resolution is also read at startup and used to convert points,
 * sizes and rectangles between inches and device units.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GridSettings2
	{
		#region Attributes
		/// <summary>
		/// There are 2.54 centimetres per inch, so dividing a centimetre value by this gives
		/// inches.
		/// </summary>
		internal static readonly float CmToInch = 2.54f;
		/// <summary>
		/// Set by Initialize, which the static constructor runs before any member is used, so the
		/// conversion methods see the loaded resolution.
		/// </summary>
		private static float _dpiX = 0;
		private static float _dpiY = 0;
		private static bool _promptUser = true;
		private static bool _drawGrid = false;
		private static GridMode _gridMode;
		private static int _gridStepX = 0;
		private static int _gridStepY = 0;
		private static int _layoutMode = (int)LayoutMode.SnapLines;
		private static MeasurementUnits _designUnits = MeasurementUnits.Inches;
		private static int _previewPages;
		/// <summary>
		/// Stays null until the GridSpacing setter stores a value; the getter then falls back to
		/// GridSpacingDefault.
		/// </summary>
		private static Length? _gridSpacing;

		internal static readonly Color RegularGridLineColor = SystemColors.Control;
		internal static readonly Color MajorGridLineColor = SystemColors.ControlDark;
		internal static readonly Color DotColor = SystemColors.ControlDark;
		#endregion

		#region Constructor
		static GridSettings2()
		{
			Initialize();
		}
		#endregion

		#region Properties public
		#region PropertyChanged
		internal static event PropertyChangedEventHandler PropertyChanged;
		#endregion PropertyChanged
		#endregion Properties

		#region Setting initialization
		private static void Initialize()
		{
			// The resolution reported by a Graphics over a throwaway 1x1 bitmap is taken as the
			// drawing-surface resolution; both objects are disposed right after reading it.
			using (Bitmap bmp = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					_dpiX = g.DpiX;
					_dpiY = g.DpiY;
				}
			}
			// Each read falls back to the given default when the key is absent; enums are stored
			// as ints and cast back.
			_drawGrid = GlobalUserSettings.GetBool(SettingKeys.DrawGrid, true);
			_gridMode = (GridMode)GlobalUserSettings.GetInt32(SettingKeys.GridMode, (int)GridMode.Lines);
			_gridStepX = GlobalUserSettings.GetInt32(SettingKeys.GridX, 16);
			_gridStepY = GlobalUserSettings.GetInt32(SettingKeys.GridY, 16);
			_layoutMode = GlobalUserSettings.GetInt32(SettingKeys.LayoutMode, (int)LayoutMode.SnapLines);
			_designUnits = (MeasurementUnits)GlobalUserSettings.GetInt32(SettingKeys.RulerUnits, (int)MeasurementUnits.Inches);
			_promptUser = GlobalUserSettings.GetBool(SettingKeys.PromptUser, true);
			_previewPages = GlobalUserSettings.GetInt32(SettingKeys.PreviewPages, CommonResources.PropertyPreviewPagesDefaultValue);
		}

		/// <summary>
		/// The event is static, so the sender is null and handlers tell settings apart by
		/// PropertyName, which is the SettingKeys constant.
		/// </summary>
		private static void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(null, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion Setting initialization

		#region Device transformation functions
		/// <summary>
		/// Gets the horizontal resolution of the drawing surface.
		/// </summary>
		public static float dpiX
		{
			get { return _dpiX; }
		}

		/// <summary>
		/// Gets the vertical resolution of the drawing surface.
		/// </summary>
		public static float dpiY
		{
			get { return _dpiY; }
		}

		/// <summary>
		/// Multiplying inches by dots per inch gives device units, e.g. X = 1.5 at 96 dpi becomes
		/// 144.
		/// </summary>
		internal static PointF InchesToDevice(PointF point)
		{
			point.X *= dpiX;
			point.Y *= dpiY;
			return point;
		}

		internal static SizeF InchesToDevice(SizeF size)
		{
			size.Width *= dpiX;
			size.Height *= dpiY;
			return size;
		}

		/// <summary>
		/// Inverse of InchesToDevice: 144 device units at 96 dpi become 1.5 inches.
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
		/// X and Width use the horizontal resolution and Y and Height the vertical one, so unequal
		/// resolutions convert correctly.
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
		#endregion Device transformation functions

		#region Misc

		/// <summary>
		/// Only a real change is saved and announced, so assigning the current value does nothing;
		/// ref lets one helper update whichever backing field is passed.
		/// </summary>
		private static void UpdateGlobalSetting(string key, ref int value, int newValue)
		{
			if (value != newValue)
			{
				value = newValue;
				GlobalUserSettings.Set(key, newValue);
				OnPropertyChanged(key);
			}
		}

		private static void UpdateGlobalSetting(string key, ref bool value, bool newValue)
		{
			if (value != newValue)
			{
				value = newValue;
				GlobalUserSettings.Set(key, newValue);
				OnPropertyChanged(key);
			}
		}
		#endregion Misc

		#region Grid
		internal static Length GridSpacing
		{
			get => _gridSpacing ?? GridSpacingDefault;
			set
			{
				// Since && binds tighter than ||, the value is saved when it differs from the
				// default, or when an earlier stored value differed from it. Setting the default
				// while nothing non-default is stored is skipped.
				if (_gridSpacing != null && _gridSpacing != GridSpacingDefault || value != GridSpacingDefault)
				{
					_gridSpacing = value;
					GlobalUserSettings.Set(SettingKeys.GridSpacing, value.ToString(CultureInfo.InvariantCulture));
					OnPropertyChanged(SettingKeys.GridSpacing);
				}
			}
		}

		private static Length GridSpacingDefault
		{
			get
			{
				// The DesignerCultureService default is used when that service is registered,
				// otherwise ConversionService.DefaultGridSpacing. It applies only when no
				// GridSpacing string is saved, and the value is parsed back from an
				// invariant-culture string.
				var defaultValue = (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService)?.GridSpacingDefault ?? ConversionService.DefaultGridSpacing;
				return new Length(GlobalUserSettings.GetString(SettingKeys.GridSpacing, defaultValue.ToString(CultureInfo.InvariantCulture)));
			}
		}

		internal static bool DrawGrid
		{
			get { return _drawGrid; }
			set { UpdateGlobalSetting(SettingKeys.DrawGrid, ref _drawGrid, value); }
		}

		internal static GridMode GridMode
		{
			get { return _gridMode; }
			set
			{
				if (_gridMode != value)
				{
					_gridMode = value;
					GlobalUserSettings.Set(SettingKeys.GridMode, (int)value);
					OnPropertyChanged(SettingKeys.GridMode);
				}
			}
		}

		/// <summary>
		/// The -1 fallback separates "never saved" from any stored mode; the result is false when
		/// the key is missing or holds -1.
		/// </summary>
		internal static bool GridModeExists
		{
			get { return GlobalUserSettings.GetInt32(SettingKeys.GridMode, -1) != -1; }
		}

		/// <summary>
		/// LayoutMode is tested as bit flags here and in SnapGrid and SnapLines, so several options
		/// can be on at once.
		/// </summary>
		internal static bool ShowDimensionLines
		{
			get { return (LayoutMode & LayoutMode.DimHelperLines) != 0; }
		}

		internal static int PreviewPages
		{
			get { return _previewPages; }
			set { UpdateGlobalSetting(SettingKeys.PreviewPages, ref _previewPages, value); }
		}

		internal static int GridX
		{
			get { return _gridStepX; }
			set { UpdateGlobalSetting(SettingKeys.GridX, ref _gridStepX, value); }
		}

		internal static int GridY
		{
			get { return _gridStepY; }
			set { UpdateGlobalSetting(SettingKeys.GridY, ref _gridStepY, value); }
		}

		/// <summary>
		/// Kept as an int so the int overload of UpdateGlobalSetting can save it.
		/// </summary>
		internal static LayoutMode LayoutMode
		{
			get { return (LayoutMode)_layoutMode; }
			set { UpdateGlobalSetting(SettingKeys.LayoutMode, ref _layoutMode, (int)value); }
		}

		internal static bool SnapGrid
		{
			get { return (LayoutMode & LayoutMode.SnapGrid) != 0; }
		}

		internal static bool SnapLines
		{
			get { return (LayoutMode & LayoutMode.SnapLines) != 0; }
		}

		#endregion

		#region DesignUnits
		/// <summary>
		/// Saved and announced under the RulerUnits key, matching what Initialize reads.
		/// </summary>
		internal static MeasurementUnits DesignUnits
		{
			get { return _designUnits; }
			set
			{
				if (_designUnits != value)
				{
					_designUnits = value;
					GlobalUserSettings.Set(SettingKeys.RulerUnits, (int)_designUnits);
					OnPropertyChanged(SettingKeys.RulerUnits);
				}
			}
		}

		internal static bool PromptUser
		{
			get { return _promptUser; }
			set { UpdateGlobalSetting(SettingKeys.PromptUser, ref _promptUser, value); }
		}

		#endregion

		#region GetConfigFlag
		/// <summary>
		/// Reads the configuration manager's settings rather than user settings, and returns
		/// defaultValue when the entry is absent or bool.TryParse rejects it.
		/// </summary>
		internal static bool GetConfigFlag(string name, bool defaultValue)
		{
			var cfg = GlobalServices.Instance.EnsureConfigurationManager(null).Settings;
			if (!bool.TryParse(cfg[name], out bool value))
				return defaultValue;
			return value;
		}
		#endregion GetConfigFlag
		#region Constants

		/// <summary>
		/// Each constant is both the persisted setting name and the PropertyName raised on change.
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
		#endregion Constants
	}
}
