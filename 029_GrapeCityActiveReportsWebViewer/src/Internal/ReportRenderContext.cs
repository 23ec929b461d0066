/*
 * Holds the per-render inputs of a report as read-only values fixed at construction: store, data
 * parameters, snapshot, fonts, line breaking, configuration, language and custom context.
 * Disposing it runs the custom context's cleanup action, so its lifetime bounds that context.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using System;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class ReportRenderContext : IDisposable
	{
		private readonly CustomContextHolder customContext;

		/// <summary>
		/// Null when no CustomContextHolder was supplied.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, Func<CustomContextArgs, object>> CustomContext
		{
			get
			{
				return customContext?.Context;
			}
		}

		private readonly ReportSnapshot snapshot;

		public ReportSnapshot Snapshot
		{
			get
			{
				return snapshot;
			}
		}

		private readonly bool isLoadedFromSnapshot;

		public bool IsLoadedFromSnapshot
		{
			get
			{
				return isLoadedFromSnapshot;
			}
		}

		private readonly ReportStore reportStore;

		public ReportStore ReportStore
		{
			get
			{
				return reportStore;
			}
		}

		private readonly DataParameter[] parameters;

		public DataParameter[] Parameters
		{
			get
			{
				return parameters;
			}
		}

		private readonly IFontsFactory fonts;

		public IFontsFactory Fonts
		{
			get
			{
				return fonts;
			}
		}

		private readonly IConfigurationProvider configurationProvider;

		public IConfigurationProvider ConfigurationProvider
		{
			get
			{
				return configurationProvider;
			}
		}

		private readonly LineBreakingAlgorithm lineBreaking;

		public LineBreakingAlgorithm LineBreaking
		{
			get
			{
				return lineBreaking;
			}
		}

		private readonly string language;

		public string Language
		{
			get
			{
				return language;
			}
		}

		public ReportRenderContext(ReportStore reportStore, DataParameter[] dataParameters, ReportSnapshot snapshot, bool isLoadedFromSnapshot, CustomContextHolder customContext, IFontsFactory fonts, LineBreakingAlgorithm? lineBreaking, IConfigurationProvider configurationProvider, string language)
		{
			this.reportStore = reportStore;
			this.parameters = dataParameters;
			this.snapshot = snapshot;
			this.isLoadedFromSnapshot = isLoadedFromSnapshot;
			this.customContext = customContext;
			this.fonts = fonts;
			// A missing line-breaking choice becomes the enum's default value rather than null.
			this.lineBreaking = lineBreaking.GetValueOrDefault();
			// A null provider is replaced by a DefaultConfigurationProvider, so
			// ConfigurationProvider is never null.
			this.configurationProvider = configurationProvider ?? new DefaultConfigurationProvider();
			this.language = language;
		}

		/// <summary>
		/// Does nothing without a holder. Each call invokes the cleanup action again, since nothing
		/// records that it already ran.
		/// </summary>
		public void Dispose()
		{
			this.customContext?.DisposeDomain();
		}

	}
}
