/*
 * Holds a map view's zoom: the definition's Zoom expression is evaluated in the given evaluator on
 * the first read of Zoom, and that result is reused afterwards.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal abstract class MapViewBase2
{
	private readonly Lazy<double> _zoom;

	public double Zoom => _zoom.Value;

	/// <summary>
	/// Both arguments are required; a null definition or evaluator throws before anything is
	/// captured.
	/// </summary>
	protected MapViewBase2(MapView definition, IExpressionEvaluatorService evaluator)
	{
		if (definition == null)
		{
			throw new ArgumentNullException("definition");
		}
		if (evaluator == null)
		{
			throw new ArgumentNullException("evaluator");
		}
		_zoom = new Lazy<double>(() => evaluator.Evaluate<double>(definition.Zoom));
	}
}
