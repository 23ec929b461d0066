/*
 * Represents one node in a tree of chart points, holding its name, parent, children, a key taken
 * from a dimension's raw value, and an optional numeric value. _calcValue sets the value and also
 * writes the raw y value under the value definition's data field name. Depth, path, root and
 * percentages are left to subclasses, and _levelValue builds on _depth to sum values one tree
 * level down.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseHierarchicalPointDataModel : _PointDataModel, IBaseHierarchicalPointDataModel, IPointDataModel
	{
		/// <summary>
		/// Stays null until _calcValue receives a non-null y value.
		/// </summary>
		private System.Nullable<double> calculatedValue = null;
		private readonly string name;
		private readonly IAggregateValueEncodingDefinition valueDefinition;
		private IDimensionValue yValue = null;

		public _BaseHierarchicalPointDataModel(
			string name,
			IBaseHierarchicalPointDataModel parent,
			IAggregateValueEncodingDefinition valueDefinition,
			IDataSlices dataSlices,
			IDimensionValue dimensionValue,
			IDimensionValue yValue): base(dataSlices)
		{
			this.name = name;
			this.parent = parent;
			this.children = new List<IBaseHierarchicalPointDataModel>();
			this.valueDefinition = valueDefinition;
			this.key = dimensionValue.rawValue;
			this.yValue = yValue;
			
			if (yValue != null)
			{
				this._calcValue(yValue);
			}
		}

		public abstract List<string> _path();

		public string _name()
		{
			return this.name;
		}

		public System.Nullable<double> _value()
		{
			return this.calculatedValue;
		}

		public abstract string _valueDefinition();

		public abstract int _depth();

		public abstract IRootHierarchicalPointDataModel _root();

		public abstract double _percentageDetail();

		public abstract double _percentageLevel();

		public abstract double _percentagePlot();

		public void _calcValue(IDimensionValue yValue)
		{
			this.yValue = yValue;
			// A null argument still replaces the stored y value but leaves calculatedValue and the
			// data values unchanged.
			if (this.yValue == null)
			{
				return;
			}

			if (this.valueDefinition != null)
			{
				this.GetDataValueTypes().set(this.valueDefinition._getDataFieldDefinition()._dataField._name, this.yValue.rawValue);
			}

			this.calculatedValue = this.yValue._value();
		}

		/// <summary>
		/// Example: a depth-1 node asked for depth 2 returns the sum of its children's values;
		/// asked for depth 0 it returns 0, and a null value counts as 0.
		/// </summary>
		public double _levelValue(double depth)
		{
			double value = 0;
			if (depth > this._depth())
			{
				foreach (var child in this.children)
				{
					value += child._levelValue(depth);
				}
			}
			else if (depth == this._depth())
			{
				var sv = this._value();
				if (sv.HasValue)
				{
					value = sv.Value;
				}
			}

			return value;
		}

		public List<IBaseHierarchicalPointDataModel> children { get; private set; }
		
		public IBaseHierarchicalPointDataModel parent { get; private set; }
		
		public DataValueType key { get; private set; }
	}
}
