using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Contains ActiveReport configuration extension properties and method
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class SettingsExtensions
	{
		private static readonly IConfigurationManager _configManager;

		static SettingsExtensions()
		{
			// Process-wide defaults are read once, when the class is first used. Later changes to
			// the configuration are not picked up by LineBreaking or TrueTypeFontHinting.
			_configManager = new ReportingConfiguration(new DefaultConfigurationProvider());
			if (!string.IsNullOrWhiteSpace(_configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(_configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm lineBreaking))
				LineBreaking = lineBreaking;
			if (!string.IsNullOrWhiteSpace(_configManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("EnableFontSmoothing"), out bool hinting) && hinting)
				TrueTypeFontHinting = true;
		}

		/// <summary>
		/// Gets a value indicating what <see cref="LineBreakingAlgorithm"/> is set as default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static LineBreakingAlgorithm LineBreaking { get; }

		/// <summary>
		/// Gets a value indicating whether TrueType Font Hinting is set as default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static bool TrueTypeFontHinting { get; }

		/// <summary>
		/// Gets a value indicating what <see cref="LineBreakingAlgorithm"/> is set in configuration settings.
		/// </summary>
		/// <param name="report"></param>
		/// <returns>LineBreakingAlgorithm</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this IReport report)
		{
			// A configuration manager supplied by the report takes priority. When the report has
			// none, the process-wide defaults are used.
			var configManager = report.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? _configManager;
			if (!string.IsNullOrWhiteSpace(configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm lineBreaking))
				return lineBreaking;
			return LineBreaking;
		}

		/// <summary>
		/// Gets a value indicating whether TrueType Font Hinting is set as default.
		/// </summary>
		/// <param name="report"></param>
		/// <returns>bool</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this IReport report)
		{
			var configManager = report.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? _configManager;
			// A report-level "false" cannot switch off hinting that the defaults turned on,
			// because a false result falls through to TrueTypeFontHinting.
			if (!string.IsNullOrWhiteSpace(configManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(configManager.Settings.Get("EnableFontSmoothing"), out bool hinting) && hinting)
				return true;
			return TrueTypeFontHinting;
		}

		/// <summary>
		/// Gets a value indicating what <see cref="LineBreakingAlgorithm"/> is set in configuration settings.
		/// </summary>
		/// <param name="area"></param>
		/// <returns>LineBreakingAlgorithm</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this ILayoutArea area)
		{
			// The item's service is tried first. If there is none, the area's report is tried when
			// the area is a section, and after that the process-wide defaults.
			var configManager = area.ReportItem?.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? (area as ILayoutSection)?.Report?.GetService(typeof(IConfigurationManager)) as IConfigurationManager
				?? _configManager;
			if (!string.IsNullOrWhiteSpace(configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm lineBreaking))
				return lineBreaking;
			return LineBreaking;
		}

		/// <summary>
		/// Gets a value indicating whether TrueType Font Hinting is set as default.
		/// </summary>
		/// <param name="area"></param>
		/// <returns>bool</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this ILayoutArea area)
		{
			var configManager = area.ReportItem?.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? (area as ILayoutSection)?.Report?.GetService(typeof(IConfigurationManager)) as IConfigurationManager
				?? _configManager;
			if (!string.IsNullOrWhiteSpace(configManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(configManager.Settings.Get("EnableFontSmoothing"), out bool hinting) && hinting)
				return true;
			return TrueTypeFontHinting;
		}

		/// <summary>
		/// Gets a value indicating what <see cref="LineBreakingAlgorithm"/> is set in configuration settings.
		/// </summary>
		/// <param name="configManager"></param>
		/// <returns>LineBreakingAlgorithm</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this IConfigurationManager configManager)
		{
			var manager = configManager ?? _configManager;
			// Unlike the other overloads, this one tolerates a null Settings collection.
			if (!string.IsNullOrWhiteSpace(manager.Settings?.Get("LineBreakingAlgorithm")) && Enum.TryParse(manager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm lineBreaking))
				return lineBreaking;
			return LineBreaking;
		}

		/// <summary>
		/// Gets a value indicating whether TrueType Font Hinting is set as default.
		/// </summary>
		/// <param name="configManager"></param>
		/// <returns>bool</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this IConfigurationManager configManager)
		{
			var manager = configManager ?? _configManager;
			if (!string.IsNullOrWhiteSpace(manager.Settings?.Get("EnableFontSmoothing")) && bool.TryParse(manager.Settings.Get("EnableFontSmoothing"), out bool hinting) && hinting)
				return true;
			return TrueTypeFontHinting;
		}

		/// <summary>
		/// Reads SkipReportValidation setting from <see cref="IConfigurationProvider"/>.
		/// If <see cref="IConfigurationProvider"/> is <c>null</c>, uses the default configuration and initializes it if needed.
		/// If the SkipReportValidation setting is not found, returns <c>false</c>.
		/// If the value of the setting is not bool, returns <c>false</c>.
		/// </summary>
		/// <param name="configProvider">Custom configuration provider to initialize the configuration manager.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static bool GetSkipReportValidation(this IConfigurationProvider configProvider)
		{
			IConfigurationManager cfg = configProvider == null
				? _configManager
				: new ReportingConfiguration(configProvider);
			// A missing setting or one that is not "true" or "false" returns false. Each call with
			// a provider builds a new ReportingConfiguration.
			var skipReportValidationSetting = cfg.Settings["SkipReportValidation"];
			if (skipReportValidationSetting == null)
				return false;
			return bool.TryParse(skipReportValidationSetting, out bool result) ? result : false;
		}
	}
}
