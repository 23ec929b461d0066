/*
 * Error bar overlay: style, label, end caps, error type, direction, orientation, a value, fields,
 * detail level and detail keys, and an aggregate.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IErrorBarOption : IOverlayOption
    {
		IOverlayStyleOption style { get; set; }
		string label { get; set; }
		bool endCap { get; set; }
		ErrorBarErrorType errorType { get; set; }
		ErrorBarDirection direction { get; set; }
		ErrorBarOrientation orientation { get; set; }
		double? value { get; set; }
		List<string> field { get; set; }
		DetailLevel detailLevel { get; set; }
		List<DataValueType> detailKey { get; set; }
        /// <summary>
        /// Error values are optional positive and negative pairs, and an error field name sits
        /// beside them.
        /// </summary>
        List<IErrorValueOption> errorValues { get; set; }
        string errorField { get; set; }
        Aggregate aggregate { get; set; }
	}
}
