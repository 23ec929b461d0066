/*
 * Describes one spatial element on a map layer (a named shape plus display settings and
 * data-output metadata) for the renderer. The name and shape are fixed when the element is
 * constructed. Hidden, the offsets, transparency and shadow intensity are supplied as lazy values,
 * so any expression behind them runs only when a property is first read, and the result is then
 * reused. The action, data-element fields and values stay settable after construction.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class MapSpatialElementBase : IMapSpatialElement
	{
		#region Fields (12) 

		/// <summary>
		/// Each Lazy runs its factory on the first read of the matching property and caches the
		/// result, so a later change to the source cannot alter it.
		/// </summary>
		private readonly Lazy<bool> _hidden;
		private readonly Lazy<double> _offsetX;
		private readonly Lazy<double> _offsetY;
		private readonly Lazy<double> _transparency;
		private readonly Lazy<double> _shadowIntensity;
		/// <summary>
		/// Null means no values were assigned; the Values getter turns this into an empty sequence.
		/// </summary>
		private IEnumerable<KeyValuePair<string, object>> _values;
		private string _name;
		private GeoShape _shape;
		private IAction _action;
		private string _dataElementLabel;
		private string _dataElementName;
		private DataElementOutput _dataElementOutput;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Name and Shape have private setters, so they can only be set here.
		/// </summary>
		protected MapSpatialElementBase(string name, GeoShape shape, Lazy<bool> hidden, Lazy<double> offsetX, Lazy<double> offsetY, Lazy<double> transparency, Lazy<double> shadowIntensity)
		{
			Name = name;
			Shape = shape;
			_hidden = hidden;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_transparency = transparency;
			_shadowIntensity = shadowIntensity;
		}

		#endregion Constructors 

		#region Properties (12) 

		public IAction Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public string DataElementLabel
		{
			get { return _dataElementLabel; }
			set { _dataElementLabel = value; }
		}

		public string DataElementName
		{
			get { return _dataElementName; }
			set { _dataElementName = value; }
		}

		public DataElementOutput DataElementOutput
		{
			get { return _dataElementOutput; }
			set { _dataElementOutput = value; }
		}

		/// <summary>
		/// Only the first read of Hidden can trigger evaluation; later reads return the cached
		/// value.
		/// </summary>
		public bool Hidden
		{
			get { return _hidden.Value; }
		}

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		public double OffsetX
		{
			get { return _offsetX.Value; }
		}

		public double OffsetY
		{
			get { return _offsetY.Value; }
		}

		public GeoShape Shape
		{
			get { return _shape; }
			private set { _shape = value; }
		}

		public double ShadowIntensity
		{
			get { return _shadowIntensity.Value; }
		}

		public double Transparency
		{
			get { return _transparency.Value; }
		}

		public IEnumerable<KeyValuePair<string, object>> Values
		{
			// Callers can enumerate Values without a null check, even when no values were set or
			// null was assigned.
			get { return _values ?? Enumerable.Empty<KeyValuePair<string, object>>(); }
			set { _values = value; }
		}

		#endregion Properties 
	}
}
