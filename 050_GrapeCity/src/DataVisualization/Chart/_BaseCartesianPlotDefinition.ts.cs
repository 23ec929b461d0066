/*
 * Shared base for Cartesian plot definitions. _buildEncodings splits the encodings into value
 * definitions and single-field detail definitions. _isStack and the two accessors read these
 * fields, so it must run before them; until it runs the fields are null and _isStack returns
 * false. The coordinate system name combines the axis mode with whether the plot is mirrored.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Legend.Views;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseCartesianPlotDefinition : _BasePlotDefinition<ICartesianEncodingsDefinition>, ICartesianPlotDefinition
	{
		/// <summary>
		/// Only the first detail definition is checked, so a stack group detail placed later does
		/// not make the plot stacked.
		/// </summary>
		public bool _isStack()
		{

			var detailEncodings = this._detailDefinitions();
			if (detailEncodings == null)
			{
				return false;
			}
			switch (detailEncodings.Count)
			{
				case 0:
					return false;
				default:
					return detailEncodings[0] is IStackGroupDetailEncodingDefintion;
			}
		}

		public IComparer<IView> _visualViewOrderComparer
		{
			get; private set;
		}

private IValueEncodingDefinition[] valueDefinitions;

private List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions;

public IValueEncodingDefinition[] _valueDefinitions()
{
return this.valueDefinitions;
}
public List<ISingleDataFieldDetailEncodingDefinition> _detailDefinitions()
{
return this.detailDefinitions;
}



		protected override ICartesianEncodingsDefinition _createEmptyEncodingsDefinition()
		{
		return new _CartesianEncodingsDefinition(null,
			new List<IDetailEncodingDefinition>(),
			new List<IValueEncodingDefinition>(),
			null, null, null, null, null,
			new List<IContentEncodingDefinition>(),
			new List<IContentEncodingDefinition>());
		}

		/// <summary>
		/// Rebuilds both lists from scratch on every call; with no value encodings the value list
		/// is empty rather than null.
		/// </summary>
		protected void _buildEncodings()
		{
			var encodings = this._encodingsDefinition;
			this.valueDefinitions = new IValueEncodingDefinition[0];
			var valueEncodingDefinitions = encodings._valueEncodingDefinitions;
			if (valueEncodingDefinitions != null && valueEncodingDefinitions.Count > 0)
			{
				// Without a category encoding, any style value encodings win over the plain ones.
				// For example, [A (style), B, C] keeps only [A], while [B, C] keeps both.
				if (encodings._getCategoryEncodingDefinition() == null)
				{
					List<IValueEncodingDefinition> styleValues = new();
					List<IValueEncodingDefinition> normalValues = new();
					foreach (var valueDefinition in valueEncodingDefinitions)
					{
						if (valueDefinition is IXyStyleValueEncodingDefinition)
						{
							styleValues.push(valueDefinition);
							continue;
						}
						normalValues.push(valueDefinition);
					}
					if (styleValues.Count > 0)
					{
						this.valueDefinitions = styleValues.toArray();
					}
					else
					{
						this.valueDefinitions = normalValues.toArray();
					}
				}
				else
				{
					// With a category encoding, every value encoding is kept in its original
					// order.
					this.valueDefinitions = valueEncodingDefinitions.toArray();
				}
			}
			// Starts as an empty list, so the detail accessor returns an empty list rather than
			// null when the encodings have no details.
			this.detailDefinitions = new List<ISingleDataFieldDetailEncodingDefinition>();
			if (encodings._detailEncodingDefinitions == null)
			{
				return;
			}
			if (encodings._detailEncodingDefinitions.Count <= 0)
			{
				return;
			}
			foreach (var detailEncodingDefinition in encodings._detailEncodingDefinitions)
			{
				// Detail encodings that are not single data field definitions are dropped here.
				if (detailEncodingDefinition is ISingleDataFieldDetailEncodingDefinition definition)
				{
					this.detailDefinitions.push(definition);
				}
			}
		}

		protected bool _isMirror()
		{
			// With swapped axes, any axis mode other than Xy is never mirrored.
			if (this._plotConfigOption.axisMode != AxisMode.Xy && this._plotConfigOption.swapAxes)
			{
				return false;
			}
			// A plot is mirrored only if it has at least one Mirror-group detail and also a
			// category encoding.
			var mirrorDetails = this._encodingsDefinition._detailEncodingDefinitions.filter(detail => detail._group == Group.Mirror);
			if (mirrorDetails.Count <= 0)
			{
				return false;
			}
			return this._encodingsDefinition._getCategoryEncodingDefinition()!=null;
		}

		public AxisMode _getAxisMode()
		{
			return this._plotConfigOption.axisMode;
		}

		/// <summary>
		/// For example, a mirrored Radial plot gives "MirrorCartesianRadial", and a plain plot in
		/// Xy or any unlisted mode falls back to "CartesianXy".
		/// </summary>
		public override string _getCoordinateSystemType()
		{
			var axisMode = this._plotConfigOption.axisMode;
			if (this._isMirror())
			{
				switch (axisMode)
				{
					case AxisMode.Radial:
						return "MirrorCartesianRadial";
					case AxisMode.Polygonal:
						return "MirrorCartesianPolygonal";
					default:
						return "MirrorCartesianXy";
				}
			}
			switch (axisMode)
			{
				case AxisMode.Radial:
					return "CartesianRadial";
				case AxisMode.Polygonal:
					return "CartesianPolygonal";
				default:
					return "CartesianXy";
			}
		}

		public override string _getDataModelType()
		{
			 return "Cartesian";
		}
	}
}
