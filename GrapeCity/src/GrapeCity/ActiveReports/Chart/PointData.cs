/*
 * Holds one chart point: an x value that can be set later, the given y values array (kept by
 * reference, not copied), and an empty flag that starts false.
 */
using System;
namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	internal sealed class PointData
	{
		private object _xValue;
		private readonly object[] _yValues;
		private bool _isEmpty;

		public PointData(object xValue, object[] yValues)
		{
			_xValue = xValue;
			_yValues = yValues;
		}

		public object XValue
		{
			get
			{
				return _xValue;
			}
			set
			{
				_xValue = value;
			}
		}

		public object[] YValues
		{
			get
			{
				return _yValues;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return _isEmpty;
			}
			set
			{
				_isEmpty = value;
			}
		}
	}
}
