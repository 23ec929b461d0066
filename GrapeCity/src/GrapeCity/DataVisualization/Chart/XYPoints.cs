using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>Defines a class that holds x values, y values, points and indexes of <see cref="ICartesianPointView"/> items.</summary>
	public class XyPoints : IXyPoints
	{
		/// <summary>
		/// The four lists are independent references with no length check between them, so callers
		/// keep them aligned index for index.
		/// </summary>
		List<double?> _xs;
		/// <summary>Gets or sets x values for <see cref="XyPoints"/></summary>
		public List<double?> xs {
			get { return _xs; }
			set { _xs = value; }
		}

        List<double?> _ys;
		/// <summary>Gets or sets y values for <see cref="XyPoints"/></summary>
		public List<double?> ys {
			get { return _ys; }
			set { _ys = value; }
		}

        List<ICartesianPointView> _points;
		/// <summary>Gets or sets points for <see cref="XyPoints"/></summary>
		public List<ICartesianPointView> points {
			get { return _points; }
			set { _points = value; }
		}

        List<double> _index;
		/// <summary>Gets or sets indexes for <see cref="XyPoints"/></summary>
		public List<double> index {
			get { return _index; }
			set { _index = value; }
		}
	}
}
