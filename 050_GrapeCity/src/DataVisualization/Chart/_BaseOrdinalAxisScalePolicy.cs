/*
 * Computes domains, tick positions and label values for an ordinal axis scale, holding no state
 * between calls. Each public generate method first passes the requested unit through a helper that
 * widens it when it would produce too many ticks, then hands it to a loop helper that walks from
 * min toward max. Domain methods wrap the bounds in a _DataDomain, optionally replacing them with
 * custom bounds or widening them to reach an origin. The major unit defaults to 1 and subclasses
 * may override it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BaseOrdinalAxisScalePolicy : IOrdinalAxisScalePolicy, IAxisScalePolicy, IQueryInterface
	{
		/// <summary>
		/// Widens a positive step to ceil(scope / 999) when it would give more than 999 intervals;
		/// for example, 0..5000 with step 1 becomes step 6.
		/// </summary>
		private double _getStep(double min, double max, double step)
		{
			double scope = max - min;
			if (step > 0 && (scope / step) > 999)//limit the ticks to be less than 1000
			{
				step = Math.ceil(scope / 999);
			}
			return step;
		}
		
		/// <summary>
		/// Returns the minor unit unless it is positive and would give more than 1999 intervals;
		/// then it falls back to half the major unit, or to half of ceil(scope / 999) when the
		/// major unit itself is too fine, so 0..5000 with units 1 and 1 gives 3.
		/// </summary>
		private double _getMiniStep(double min, double max, double majorUnit, double minorUnit)
		{
			double scope = max - min;
			if (!(minorUnit > 0))
			{
				return minorUnit;
			}
			if (!((scope / minorUnit) > 1999))//limit the ticks to be less than 2000
			{
				return minorUnit;
			}
			if (!(majorUnit > 0))
			{
				return majorUnit * 0.5;
			}
			if ((scope / majorUnit) > 999)//limit the ticks to be less than 1000
			{
				return Math.ceil(scope / 999) * 0.5;
			}
			return majorUnit * 0.5;
		}

		private List<double> _calculateLabels(double min, double max, double step)
		{
			List<double> ticksList;
			double start;

			// Labels never step by less than one, so 1 / step in toFixed stays at most 1.
			if (step < 1)
			{
				step = 1;
			}

			ticksList = new List<double>();
			// Labels run from the rounded min to the floored max: 0.6..3.4 with step 1 yields 1,
			// 2, 3.
			start = Math.round(min);
			while (start <= Math.floor(max))
			{
				ticksList.push(Functions.parseFloat(start.toFixed(1 / step)));
				start += step;
			}
			return ticksList;
		}

		private List<double> _calculateLabelsByStep(double min, double max, double step)
		{
			List<double> ticksList = new List<double>();
			double i = min;
			while (i <= max)
			{
				ticksList.push(Functions.parseFloat(i.toFixed(1 / step)));
				i += step;
			}

			return ticksList;
		}

		private List<double> _calculateTicks(double min, double max, double step)
		{
			List<double> ticksList = new List<double>();
			double i = min;
			while (i <= max)
			{
				ticksList.push(i);
				i += step;
			}

			return ticksList;
		}

		public IDataDomain calculateMinMax(double? min, double? max)
		{
			return new _DataDomain(min, max);
		}

		/// <summary>
		/// A non-null custom bound replaces the matching computed bound, and a null one keeps it.
		/// </summary>
		public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
		{
			IDataDomain range = this.calculateMinMax(min, max);
			if(customMin!=null)
			{
				range._min = customMin;
			}
			if(customMax!=null)
			{
				range._max = customMax;
			}
			
			return range;
		}

		public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
		{
			// A NaN origin leaves the bounds unchanged; otherwise only the side the origin lies
			// beyond is moved, so 2..5 with origin 0 becomes 0..5.
			if (!Functions.isNaN(origin))
			{
				if (origin < min)
				{
					min = origin;
				}
				else if (origin > max)
				{
					max = origin;
				}
			}
			return new _DataDomain(min, max);
		}

		public virtual double calculateMajorUnit(double min, double max)
		{
			return 1;
		}

		public List<double> generateMajorTicks(double min, double max, double majorUnit)
		{
			return this._calculateLabelsByStep(min, max, this._getStep(min, max, majorUnit));
		}

		public List<double> generateMinorTicks(double min, double max, double majorUnit, double minorUnit)
		{
			return this._calculateTicks(min, max, this._getMiniStep(min, max, majorUnit, minorUnit));
		}

		public List<double> generateLabels(double min, double max, double labelUnit)
		{
			return this._calculateLabels(min, max, this._getStep(min, max, labelUnit));
		}

		public IDataDomain calculateValueRange(double min, double max)
		{
			return new _DataDomain(min, max);
		}

		/// <summary>
		/// Only the ordinal policy name resolves to this object; every other name yields null.
		/// </summary>
		public virtual IQueryInterface queryInterface(string name)
		{
			if(name == "IOrdinalAxisScalePolicy")
			{
				return this;
			}
			return null as IQueryInterface;
		}
	}
}
