/*
 * Resolves report rendering settings (line-breaking algorithm, TrueType font hinting,
 * evaluation-error display, report validation skipping and script execution policy) from
 * configuration key/value settings. A static constructor reads process-wide defaults once, from a
 * ReportingConfiguration over the default provider, and stores them in two read-only properties.
 * Each extension method first looks for a more specific IConfigurationManager. That manager comes
 * from a report's services, a layout area's report item or section report, or a passed argument.
 * When no manager is found, or a value is blank or does not parse, the method falls back to the
 * process-wide manager or the stored defaults.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Configuration extension methods.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public static class SettingsExtensions
	{
		/// <summary>
		/// Process-wide manager built once in the static constructor; the overloads use it when no
		/// more specific manager is found, and the provider-based methods use it when given null.
		/// </summary>
		private static readonly IConfigurationManager _configManager;

		/// <summary>
		/// Runs once before first use of the class; if neither branch fires, LineBreaking keeps the
		/// enum's zero value and TrueTypeFontHinting stays false.
		/// </summary>
		static SettingsExtensions()
		{
			_configManager = new ReportingConfiguration(new DefaultConfigurationProvider());
			// Enum.TryParse here is case-sensitive and also accepts numeric strings; a blank or
			// unrecognised value leaves LineBreaking at its default.
			if (!string.IsNullOrWhiteSpace(_configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(_configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm resultEnum))
			{
				LineBreaking = resultEnum;
			}
			// Hinting turns on when either EnableFontSmoothing or Viewer.EnableFontSmoothing
			// parses as true (bool.TryParse ignores case), so "false" or garbage under one key
			// does not cancel "true" under the other.
			if (((!string.IsNullOrWhiteSpace(_configManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("EnableFontSmoothing"), out bool enableFontSmoothing)) && enableFontSmoothing) || ((!string.IsNullOrWhiteSpace(_configManager.Settings.Get("Viewer.EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("Viewer.EnableFontSmoothing"), out bool viewerEnableFontSmoothing)) && viewerEnableFontSmoothing))
			{
				TrueTypeFontHinting = true;
			}
		}

		/// <summary>
		/// Specifies the built-in algorithm to be used for breaking lines. Unicode breaking is used by default.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm LineBreaking { get; }

		/// <summary>
		/// Specifies whether to render true type fonts with hinting. Disabled by default.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool TrueTypeFontHinting { get; }

		/// <summary>
		/// Specifies the built-in algorithm to be used for breaking lines. Unicode breaking is used by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this IReport report)
		{
			// Only the report's own manager is consulted; with none, or a blank or unparsable
			// value, the stored LineBreaking default is returned rather than re-reading the
			// process-wide manager.
			var configManager = ((IServiceProvider)report).GetService(typeof(IConfigurationManager)) as IConfigurationManager;
			if (configManager != null && !string.IsNullOrWhiteSpace(configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm resultManager))
			{
				return resultManager;
			}
			return LineBreaking;
		}

		/// <summary>
		/// Specifies whether to render true type fonts with hinting. Disabled by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this IReport report)
		{
			// Unlike GetLineBreaking(IReport), a report without a manager falls back to the
			// process-wide manager, so EnableFontSmoothing is still read there before the stored
			// default is used.
			var kwpairManager = ((IServiceProvider)report).GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? _configManager;
			if (((!string.IsNullOrWhiteSpace(kwpairManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(kwpairManager.Settings.Get("EnableFontSmoothing"), out bool enableFontSmoothing)) && enableFontSmoothing) || ((!string.IsNullOrWhiteSpace(_configManager.Settings.Get("Viewer.EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("Viewer.EnableFontSmoothing"), out bool viewerEnableFontSmoothing)) && viewerEnableFontSmoothing))
			{
				return true;
			}
			// Reached only when neither key yields true, so a report setting of "false" cannot
			// turn off hinting that the process-wide defaults enabled.
			return TrueTypeFontHinting;
		}

		/// <summary>
		/// Specifies the built-in algorithm to be used for breaking lines. Unicode breaking is used by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this ILayoutArea area)
		{
			// Lookup order is the area's report item services, then, for a layout section, its
			// report's services, then the process-wide manager; each ?. step turns a non-provider
			// or missing service into null so the chain moves on. Example: a section whose item
			// has no manager but whose report has one uses the report's setting.
			var configManager = ((area.ReportItem as IServiceProvider)?.GetService(typeof(IConfigurationManager)) as IConfigurationManager) ?? (((area as ILayoutSection)?.Report as IServiceProvider)?.GetService(typeof(IConfigurationManager)) as IConfigurationManager) ?? _configManager;
			if (!string.IsNullOrWhiteSpace(configManager.Settings.Get("LineBreakingAlgorithm")) && Enum.TryParse(configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm resultManager))
			{
				return resultManager;
			}
			return LineBreaking;
		}

		/// <summary>
		/// Specifies whether to render true type fonts with hinting. Disabled by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this ILayoutArea area)
		{
			var configManager = ((area.ReportItem as IServiceProvider)?.GetService(typeof(IConfigurationManager)) as IConfigurationManager) ?? (((area as ILayoutSection)?.Report as IServiceProvider)?.GetService(typeof(IConfigurationManager)) as IConfigurationManager) ?? _configManager;
			if (((!string.IsNullOrWhiteSpace(configManager.Settings.Get("EnableFontSmoothing")) && bool.TryParse(configManager.Settings.Get("EnableFontSmoothing"), out bool enableFontSmoothing)) && enableFontSmoothing) || ((!string.IsNullOrWhiteSpace(_configManager.Settings.Get("Viewer.EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("Viewer.EnableFontSmoothing"), out bool viewerEnableFontSmoothing)) && viewerEnableFontSmoothing))
			{
				return true;
			}
			return TrueTypeFontHinting;
		}

		/// <summary>
		/// Specifies the built-in algorithm to be used for breaking lines. Unicode breaking is used by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this IConfigurationManager configManager)
		{
			// A null argument means the process-wide manager; Settings?. makes a manager without
			// settings read as blank, which short-circuits to the default instead of throwing.
			var manager = configManager ?? _configManager;
			if (!string.IsNullOrWhiteSpace(manager.Settings?.Get("LineBreakingAlgorithm")) && Enum.TryParse(manager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm resultManager))
			{
				return resultManager;
			}
			return LineBreaking;
		}

		/// <summary>
		/// Specifies whether to render true type fonts with hinting. Disabled by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsTrueTypeFontHinting(this IConfigurationManager configManager)
		{
			var manager = configManager ?? _configManager;
			if (((!string.IsNullOrWhiteSpace(manager.Settings?.Get("EnableFontSmoothing")) && bool.TryParse(manager.Settings.Get("EnableFontSmoothing"), out bool enableFontSmoothing)) && enableFontSmoothing) || ((!string.IsNullOrWhiteSpace(_configManager.Settings.Get("Viewer.EnableFontSmoothing")) && bool.TryParse(_configManager.Settings.Get("Viewer.EnableFontSmoothing"), out bool viewerEnableFontSmoothing)) && viewerEnableFontSmoothing) || TrueTypeFontHinting)
			{
				return true;
			}
			return TrueTypeFontHinting;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]

		public static bool ShowEvaluationErrors(this IConfigurationManager configManager)
		{
			var manager = configManager ?? _configManager;
			// Defaults to true: only a value that parses as false (any casing) hides evaluation
			// errors; missing or unparsable values keep them shown.
			if (!string.IsNullOrWhiteSpace(manager.Settings?.Get("ShowEvaluationErrors")) && bool.TryParse(manager.Settings.Get("ShowEvaluationErrors"), out bool showEvaluationErrors))
			{
				return showEvaluationErrors;
			}
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]	
		internal static bool GetSkipReportValidation(this IConfigurationProvider configurationProvider)
		{
			// A null provider reuses the process-wide manager; otherwise a new
			// ReportingConfiguration is built over the given provider on every call, with nothing
			// cached.
			var reportingConfiguration = configurationProvider == null ? _configManager : new ReportingConfiguration(configurationProvider);
			var skipReportValidationValue = reportingConfiguration.Settings["SkipReportValidation"];
			if (skipReportValidationValue == null)
				return false;

			// Only a value that parses as true enables skipping; a missing or unparsable value
			// gives false.
			if (bool.TryParse(skipReportValidationValue, out var skipReportValidation))
				return skipReportValidation;

			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static bool GetScriptExecutionPolicy(this IConfigurationProvider configurationProvider)
		{
			var reportingConfiguration = configurationProvider == null ? _configManager : new ReportingConfiguration(configurationProvider);
			var value = reportingConfiguration.Settings["ScriptExecutionPolicy"];
			if (value == null)
				return true;

			// Returns false only for "Disabled" in any casing; a missing value or any other text
			// returns true. Example: "disabled" gives false, "Auto" gives true.
			if (string.Equals(value, "Disabled", StringComparison.InvariantCultureIgnoreCase))
				return false;

			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static ScriptExecutionPolicy GetScriptExecutionPolicy(this IConfigurationManager configManager)
		{
			var manager = configManager ?? _configManager;
			// Enum.TryParse without ignoreCase needs the exact member casing, so a differently
			// cased value yields Auto here, whereas the IConfigurationProvider overload compares
			// "Disabled" ignoring case.
			if (!string.IsNullOrWhiteSpace(manager.Settings?.Get("ScriptExecutionPolicy")) && Enum.TryParse<ScriptExecutionPolicy>(manager.Settings.Get("ScriptExecutionPolicy"), out var scriptExecutionPolicy))
			{
				return scriptExecutionPolicy;
			}

			return ScriptExecutionPolicy.Auto;
		}
	}
}
