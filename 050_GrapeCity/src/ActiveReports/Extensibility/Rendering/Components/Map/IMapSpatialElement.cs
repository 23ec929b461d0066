/*
 * Data shared by point, line and polygon map elements: name, geometry shape, offset, transparency,
 * shadow, action, hidden flag, and data-element export settings.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapSpatialElement
	{
		string Name { get; }
		GeoShape Shape { get; }
		double OffsetX { get; }
		double OffsetY { get; }
		double Transparency { get; }
		double ShadowIntensity { get; }
		IAction Action { get; }
		bool Hidden { get; }
		string DataElementLabel { get; }
		string DataElementName { get; }
		DataElementOutput DataElementOutput { get; }
		/// <summary>
		/// Named values with untyped values, so consumers must convert each one themselves.
		/// </summary>
		IEnumerable<KeyValuePair<string, object>> Values { get; }
	}
}
