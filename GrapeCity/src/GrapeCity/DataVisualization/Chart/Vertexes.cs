/*
 * Holds paired x and y value lists for a set of chart vertices; _pack builds one only when both
 * lists are non-null, and the constructor and both accessors pass the lists through
 * ArrayExtension.slice.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Generic;

	using Array = System.Array;

	public class Vertexes : IVertexes
	{
		private readonly List<double> _xValues;
		private readonly List<double> _yValues;

		public static IVertexes _pack(List<double> xs, List<double> ys)
		{
			if (xs != null && ys != null)
			{
				return new Vertexes(xs, ys);
			}
			return null;
		}

		/// <summary>
		/// Protected, so code outside the class hierarchy has to create instances through _pack.
		/// </summary>
		protected Vertexes(List<double> xs, List<double> ys)
		{
			this._xValues = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(xs);
			this._yValues = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(ys);
		}

		public List<double> _xs()
		{
			return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(this._xValues);
		}

		public List<double> _ys()
		{
			return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(this._yValues);
		}

		/// <summary>
		/// Returns null for every name.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}

}
