/*
 * One chart data point as rendered: its values, export settings and custom properties, tooltip,
 * action and image-map areas for interactivity, and its style, marker and data label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IChartDataPoint
	{
		DataElementOutput DataElementOutput { get; }
		/// <summary>
		/// Values are typed as object, so each consumer must convert them itself.
		/// </summary>
		object[] DataValues { get; }
		CustomPropertyCollection CustomProperties { get; }
		string DataElementName { get; }
		IAction Action { get; }
		string ToolTip { get; }
		Collection<ImageMapArea> MapAreas { get; }
		IStyle Style { get; }
		IMarker Marker { get; }
		IDataLabel DataLabel { get; }
		IEnumerable<KeyValuePair<string, string>> StyleProperties { get; }
		bool ShowBeginEndMarkersOnly { get; }
	}
}
