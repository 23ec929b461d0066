/*
 * Keeps the designer's process-wide settings in static fields. The static constructor loads them
 * once from saved user settings. Each setter writes a new value back to those settings and then
 * raises the static PropertyChanged event, so listeners see state that has already been saved. The
 * screen DPI is captured at startup and used by the helpers that scale points, sizes and
 * rectangles between inches and device pixels. Grid spacing is resolved lazily, and GetConfigFlag
 * reads boolean flags from the configuration manager with a fallback to a legacy key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using CalroRenamics.Globalization;
using MeasurementUnits = GrapeCity.ActiveReports.Design.MeasurementUnits;

namespace CalroRenamics.Globalization
{
	/// <summary>
	/// Global properties.
	/// </summary>
	static class Globals
	{
		#region Static Fields

		/// <summary>
		/// Device resolution captured once in Initialize; every inch/device conversion below
		/// multiplies or divides by these two values.
		/// </summary>
		private static float _dpiX;
		private static float _dpiY;

		/// <summary>
		/// Static field initializers run before the static constructor body, so Initialize
		/// overwrites these starting values with the saved or fallback settings.
		/// </summary>
		private static bool _promptUser = true;
		private static bool _drawGrid = false;
		private static GridMode _gridMode;
		private static int _gridStepX = 0;
		private static int _gridStepY = 0;
		/// <summary>
		/// Stored as an int so the int overload of UpdateGlobalSetting can save it; the LayoutMode
		/// property casts to and from the flags enum.
		/// </summary>
		private static int _layoutMode = (int)LayoutMode.SnapGrid;
		private static MeasurementUnits _designUnits = MeasurementUnits.Inches;
		private static int _previewPages;
		/// <summary>
		/// Stays null until the GridSpacing setter stores a value; until then the getter returns
		/// GridSpacingDefault.
		/// </summary>
		private static Length? _gridSpacing;
		/// <summary>
		/// Cache for the resolved default, filled on the first read of GridSpacingDefault.
		/// </summary>
		private static Length? _gridSpacingDefault;

		#endregion

		#region Constructor

		static Globals()
		{
			Initialize();
		}

		private static void Initialize()
		{
			// A 1x1 bitmap supplies a Graphics object whose DpiX and DpiY report the resolution;
			// both objects are disposed at the end of the using blocks.
			using (var bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				_dpiX = graphics.DpiX;
				_dpiY = graphics.DpiY;
			}
			_drawGrid = GlobalUserSettings.GetBool("DrawGrid", true);
			_gridMode = (GrapeCity.ActiveReports.Design.GridMode)GlobalUserSettings.GetInt32("GridMode", (int)GridMode.Lines);
			_gridStepX = GlobalUserSettings.GetInt32("GridX", 16);
			_gridStepY = GlobalUserSettings.GetInt32("GridY", 16);
			_layoutMode = GlobalUserSettings.GetInt32("LayoutMode", (int)LayoutMode.SnapGrid);
			// With no saved RulerUnits value, the units become whichever enum member has the value
			// 0.
			_designUnits = (MeasurementUnits)GlobalUserSettings.GetInt32("RulerUnits", 0);
			_promptUser = GlobalUserSettings.GetBool("PromptUser", true);
			_previewPages = GlobalUserSettings.GetInt32("PreviewPages", GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPreviewPagesDefaultValue);
		}
		#endregion

		#region Events

		internal static event PropertyChangedEventHandler PropertyChanged;

		private static void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				// The sender is null because the class is static; the event argument carries the
				// name passed by the setter.
				PropertyChanged(null, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region Internal Constants

		internal static readonly float CmToInch = 2.54f;

		#endregion

		#region Internal Colors

		internal static readonly Color RegularGridLineColor = SystemColors.Control;
		internal static readonly Color MajorGridLineColor = SystemColors.ControlDark;
		internal static readonly Color DotColor = SystemColors.ControlDark;
		#endregion

		#region DPI

		public static float dpiX { get { return _dpiX; } }
		public static float dpiY { get { return _dpiY; } }

		/// <summary>
		/// At 96 DPI the point (1.5, 2) inches becomes (144, 192) pixels. PointF is a struct, so
		/// the caller's value is unchanged and the scaled copy is returned.
		/// </summary>
		internal static PointF InchesToDevice(PointF pt)
		{
			pt.X *= dpiX;
			pt.Y *= dpiY;
			return pt;
		}

		internal static SizeF InchesToDevice(SizeF size)
		{
			size.Width *= dpiX;
			size.Height *= dpiY;
			return size;
		}

		/// <summary>
		/// Inverse of InchesToDevice: at 96 DPI, (144, 192) pixels returns (1.5, 2) inches.
		/// </summary>
		internal static PointF DeviceToInches(PointF pt)
		{
			pt.X /= dpiX;
			pt.Y /= dpiY;
			return pt;
		}

		internal static SizeF DeviceToInches(SizeF size)
		{
			size.Width /= dpiX;
			size.Height /= dpiY;
			return size;
		}

		/// <summary>
		/// Width and height use the same per-axis factors as X and Y, so the whole rectangle scales
		/// consistently.
		/// </summary>
		internal static RectangleF InchesToDevice(RectangleF bounds)
		{
			bounds.X *= dpiX;
			bounds.Y *= dpiY;
			bounds.Width *= dpiX;
			bounds.Height *= dpiY;
			return bounds;
		}

		internal static RectangleF DeviceToInches(RectangleF bounds)
		{
			bounds.X /= dpiX;
			bounds.Y /= dpiY;
			bounds.Width /= dpiX;
			bounds.Height /= dpiY;
			return bounds;
		}

		#endregion

		#region Update Properties

		/// <summary>
		/// Saves and notifies only on a real change, so assigning the current value writes nothing
		/// and raises no event. The ref parameter updates the caller's backing field directly.
		/// </summary>
		private static void UpdateGlobalSetting(string name, ref int value, int newValue)
		{
			if (value != newValue)
			{
				value = newValue;
				GlobalUserSettings.Set(name, newValue);
				OnPropertyChanged(name);
			}
		}

		private static void UpdateGlobalSetting(string name, ref bool value, bool newValue)
		{
			if (value != newValue)
			{
				value = newValue;
				GlobalUserSettings.Set(name, newValue);
				OnPropertyChanged(name);
			}
		}

		#endregion

		#region Internal Properties

		internal static Length GridSpacing
		{
			get
			{
				if (_gridSpacing != null)
				{
					return _gridSpacing.Value;
				}
				return GridSpacingDefault;
			}
			set
			{
				// Saves when a stored override already differs from the default, or when the new
				// value differs from the default. With no override and a value equal to the
				// default, nothing is written.
				if ((_gridSpacing != null && _gridSpacing != GridSpacingDefault) || value != GridSpacingDefault)
				{
					_gridSpacing = value;
					// The invariant culture keeps the saved text parseable whatever the user's
					// locale.
					GlobalUserSettings.Set("GridSpacing", value.ToString(CultureInfo.InvariantCulture));
					OnPropertyChanged(PropertyName.GridSpacing);
				}
			}
		}

		private static Length GridSpacingDefault
		{
			get
			{
				if (_gridSpacingDefault != null)
				{
					return _gridSpacingDefault.Value;
				}
				// Reached only on the first call. A saved GridSpacing setting wins; otherwise the
				// culture service default is used, or ConversionService.DefaultGridSpacing if that
				// service is not registered.
				var designerCulture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				var defaultGridSpacing = designerCulture?.GridSpacingDefault ?? ConversionService.DefaultGridSpacing;
#pragma warning disable CS0618 // Type or member is obsolete
				var defaultGridSpacingText = defaultGridSpacing.ToString(CultureInfo.InvariantCulture);
				// The result is cached, so later changes to the saved setting or the culture
				// service do not affect this value while the process runs.
				_gridSpacingDefault = new Length(GlobalUserSettings.GetString("GridSpacing", defaultGridSpacingText));
#pragma warning restore CS0618 // Type or member is obsolete
				return _gridSpacingDefault.Value;
			}
		}

		internal static bool DrawGrid
		{
			get { return _drawGrid; }
			set { UpdateGlobalSetting(PropertyName.DrawGrid, ref _drawGrid, value); }
		}

		internal static GridMode GridMode
        {
			get { return _gridMode; }
			set 
			{
				if(_gridMode != value)
				{
					_gridMode = value;
					GlobalUserSettings.Set("GridMode", (int)value);
					OnPropertyChanged(PropertyName.GridMode);
				}
			}
		}
		internal static bool GridModeExists
		{
			// The value -1 marks that no GridMode has been saved, which tells a stored value apart
			// from the fallback used in Initialize.
			get { return GlobalUserSettings.GetInt32("GridMode", -1) != -1; }
		}
		internal static bool ShowDimensionLines
		{
			// LayoutMode is a flags value; this property and SnapGrid and SnapLines each test a
			// single bit.
			get { return (LayoutMode & LayoutMode.DimHelperLines) != 0; }
		}

		internal static int PreviewPages
		{
			get { return _previewPages; }
			set { UpdateGlobalSetting(PropertyName.PreviewPages, ref _previewPages, value); }
		}

		internal static int GridX
		{
			get { return _gridStepX; }
			set { UpdateGlobalSetting(PropertyName.GridX, ref _gridStepX, value); }
		}

		internal static int GridY
		{
			get { return _gridStepY; }
			set { UpdateGlobalSetting(PropertyName.GridY, ref _gridStepY, value); }
		}

		internal static LayoutMode LayoutMode
		{
			get { return (LayoutMode)_layoutMode; }
			set { UpdateGlobalSetting(PropertyName.LayoutMode, ref _layoutMode, (int)value); }
		}

		internal static bool SnapGrid { get { return (LayoutMode & LayoutMode.SnapGrid) != 0; } }

		internal static bool SnapLines { get { return (LayoutMode & LayoutMode.SnapLines) != 0; } }

		internal static MeasurementUnits DesignUnits
		{
			get { return _designUnits; }
			set
			{
				if(_designUnits != value)
				{
					_designUnits = value;
					GlobalUserSettings.Set("RulerUnits", (int)_designUnits);
					// The notification uses the RulerUnits name, the same as the settings key.
					OnPropertyChanged(PropertyName.RulerUnits);
				}

			}
		}

		internal static bool PromptUser
		{
			get { return _promptUser; }
			set { UpdateGlobalSetting(PropertyName.PromptUser, ref _promptUser, value); }
		}

		/// <summary>
		/// These strings serve as settings keys and as the names raised through PropertyChanged.
		/// </summary>
		internal static class PropertyName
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

		#region Internal Methods

		internal static bool GetConfigFlag(string key, string legacyKey, bool defaultValue)
		{
			var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
			string configValue = configurationManager.Settings[key];
			if (configValue == null)
			{
				// new config key not specified -- lookup legacy key.
				configValue = configurationManager.Settings[legacyKey];
			}
			// TryParse fails on null or non-boolean text, so a missing or malformed value under
			// both keys returns defaultValue.
			return !bool.TryParse(configValue, out bool result) ? defaultValue : result;
		}
		#endregion
	}
}
