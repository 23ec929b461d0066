/*
 * Reads the LineBreakingAlgorithm and SkipReportValidation settings from reporting configuration.
 * A process-wide configuration is built once from the default provider in the static constructor.
 * It is the fallback whenever a report, layout area or caller supplies no configuration manager of
 * its own. Each GetLineBreaking overload first picks a manager, then parses the setting by enum
 * name, and returns Unicode when the setting is blank or does not parse.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Contains additional information about the ActiveReports configuration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class SettingsExtensions
	{
		private static readonly IConfigurationManager _configManager;
		/// <summary>
		/// Runs once per process, and LineBreaking keeps the enum's default value unless the
		/// setting parses; a misspelled algorithm name leaves it unchanged.
		/// </summary>
		static SettingsExtensions()
		{
			_configManager = new ReportingConfiguration(new DefaultConfigurationProvider());
			if (!string.IsNullOrWhiteSpace(_configManager.Settings.Get("LineBreakingAlgorithm")))
			{
				if (Enum.TryParse(_configManager.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm lbSetting))
				{
					LineBreaking = lbSetting;
				}
			}
		}

		/// <summary>
		/// Gets an algorithm that breaks strings into lines in the layout process and report rendering. 
		/// </summary>
		/// <remarks>
		/// This API is for internal use only and may be changed or removed in the future.
		/// </remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm LineBreaking { get; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this Extensibility.Rendering.Components.IReport report)
		{
			// A report that offers its own IConfigurationManager service takes precedence over the
			// shared manager.
			var config = report.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? _configManager;
			if (!string.IsNullOrWhiteSpace(config.Settings.Get("LineBreakingAlgorithm")))
			{
				if (Enum.TryParse(config.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm result))
				{
					return result;
				}
			}
			return LineBreakingAlgorithm.Unicode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this Extensibility.Layout.ILayoutArea area)
		{
			// Lookup order is the area's report item, then the report of the area when the area is
			// a section, then the shared manager.
			var config = area.ReportItem?.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
			if (config == null)
			{
				config = (area as Extensibility.Layout.ILayoutSection)?.Report?.GetService(typeof(IConfigurationManager)) as IConfigurationManager
					   ?? _configManager;
			}

			if (!string.IsNullOrWhiteSpace(config.Settings.Get("LineBreakingAlgorithm")))
			{
				if (Enum.TryParse(config.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm result))
				{
					return result;
				}
			}
			return LineBreakingAlgorithm.Unicode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static LineBreakingAlgorithm GetLineBreaking(this IConfigurationManager configManager)
		{
			var config = configManager ?? _configManager;
			// Settings is null-checked here, so a manager without settings yields Unicode instead
			// of throwing.
			if (!string.IsNullOrWhiteSpace(config.Settings?.Get("LineBreakingAlgorithm")))
			{
				if (Enum.TryParse(config.Settings.Get("LineBreakingAlgorithm"), out LineBreakingAlgorithm result))
				{
					return result;
				}
			}
			return LineBreakingAlgorithm.Unicode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static bool GetSkipReportValidation(this IConfigurationProvider configProvider)
		{
			// A null provider reuses the shared manager, while any other provider is wrapped in a
			// new configuration on every call. A missing or non-boolean value such as "yes" counts
			// as false.
			IConfigurationManager configuration =
				configProvider == null ? _configManager : new ReportingConfiguration(configProvider);

			string value = configuration.Settings["SkipReportValidation"];

			if (value == null)
			{
				return false;
			}

			bool result;
			if (bool.TryParse(value, out result))
			{
				return result;
			}

			return false;
		}
	}
}
