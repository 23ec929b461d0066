/*
 * Contracts a map renderer uses: it creates actions and styles from definitions with an expression
 * evaluator and checks licensing and a banner. Its render device supplies text metrics, resources,
 * a canvas and a culture, and tracks interactive areas. The public interfaces are hidden from
 * IntelliSense, and two internal enums name the drawing layers and the ways rule ranges are
 * distributed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IActionFactory
	{
		IAction CreateAction(PageReportModel.Action action, IExpressionEvaluatorService evaluator);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IMapLicenseProvider
	{
		bool IsLicensed { get; }

		string MapLicenseBanner { get; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IMapRenderDevice
	{
		ITextMetricsProvider TextMetricsProvider { get; }

		ResourceLocator ResourceLocator { get; }

		IDrawingCanvas Canvas { get; }

		IFormatProvider Culture { get; }

		IMapLicenseProvider LicenseProvider { get; }

		IInteractiveScope TrackInteractiveArea(object element, bool transparent);

		IInteractiveScope TrackInteractiveArea(object element, bool transparent, RectangleF bounds);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IStyleFactory
	{
		IStyle Create(PageReportModel.Style style, IExpressionEvaluatorService evaluator);
	}

	internal enum MapLayerLevel
	{
		/// <summary>
		/// Numbered 0 to 3 from Shadow to MarkerAndLabel, so comparing values compares layer
		/// levels.
		/// </summary>
		Shadow = 0,
		Element = 1,
		Border = 2,
		MarkerAndLabel = 3
	}

	internal enum MapRuleDistributionType
	{
		Optimal = 0,
		EqualInterval = 1,
		EqualDistribution = 2,
		Custom = 3
	}
}
