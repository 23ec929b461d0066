/*
 * Holds an axis line as two endpoints and a width, and derives from them either a bounding
 * rectangle or a two-point polyline shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _BaseAxisLineView : _BaseView<IAxisView>, IAxisLineView
	{
		public _BaseAxisLineView(IAxisView axisView) : base(axisView)
		{
			// Width starts at zero, so the rectangle has no thickness until _setWidth is called.
			this.width__ = 0;
			_startPoint = null;
			_endPoint = null;
		}

		/// <summary>
		/// Returns null if an endpoint is unset or the line is neither vertical nor horizontal;
		/// e.g. a vertical line from (10,5) to (10,25) with width 2 gives left 9, top 5, width 2,
		/// height 20.
		/// </summary>
		public IRectangle _rectangle()
		{
			if (_startPoint == null || _endPoint == null)
			{
				return null;
			}
			if (_startPoint.x == _endPoint.x)
			{
				return new Rect(
					left: _startPoint.x - this._getWidth() * 0.5,
					top: TypeScript.Math.Min(_startPoint.y, _endPoint.y),
					width: this._getWidth(),
					height: TypeScript.Math.abs(_endPoint.y - _startPoint.y))
					;
			}
			else if (_startPoint.y == _endPoint.y)
			{
				return new Rect(
					left: TypeScript.Math.Min(_startPoint.x, _endPoint.x),
					top: _startPoint.y - this._getWidth() * 0.5,
					width: TypeScript.Math.abs(_startPoint.x - _endPoint.x),
					height: this._getWidth())
					;
			}
			return null;
		}

		/// <summary>
		/// Unlike _rectangle, this has no null or direction checks.
		/// </summary>
		public IShape _shape()
		{
			return new _PolylineShape(new List<IPoint> { _startPoint, _endPoint }, this._getWidth());
		}

		private IPoint start__;
		public IPoint _startPoint
		{
			get
			{
				return this.start__;
			}

			set
			{
				this.start__ = value;
			}
		}

		private IPoint end__;
		public IPoint _endPoint
		{
			get
			{
				return this.end__;
			}

			set
			{
				this.end__ = value;
			}
		}

		double width__;

		public double _getWidth()
		{
			return this.width__;
		}

		public void _setWidth(double value)
		{
			this.width__ = value;
		}

		protected IAxisView _axisView()
		{
			return _ownerView;
		}

	}
}
