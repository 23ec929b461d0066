using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents axis scale class with ability to have paddings.
	/// </summary>
	public abstract class _PaddingAxisScale : _AxisScale, IPaddingAxisScale, IAxisScale
	{
		private List<double> domainPadding;
		private List<double> rangePadding;
		private double dataDomainStart;
		private double dataDomainEnd;
		/// <summary>
		/// Minimum value of the domain.
		/// </summary>
		protected double ___min;
		/// <summary>
		/// Maximum value of the domain.
		/// </summary>
		protected double ___max;
		/// <summary>
		/// Domain grid range.
		/// </summary>
		protected IDataDomain ___valueRange;

		/// <summary>
		/// Calculates the domain depending on the axis origin.
		/// </summary>
		protected abstract void _calculateDomainByOrigin();

		/// <summary>
		/// Creates a new instance of {{_PaddingAxisScale}}.
		/// </summary>
		/// <param name="majorTickValueModelBuilder">
		/// Builder for calculating the tick value.
		/// </param>
		public _PaddingAxisScale(ITickValueModelBuilder majorTickValueModelBuilder):base(majorTickValueModelBuilder)
		{
			// Two entries each: index 0 pads the start of the axis, index 1 the end. Zero means no
			// padding.
			domainPadding = new List<double> { 0, 0};
			rangePadding = new List<double> { 0, 0};
			// NaN until a range with exactly two entries has been applied.
			dataDomainStart = double.NaN;
			dataDomainEnd = double.NaN;
			___min = double.NaN;
			___max = double.NaN;
			___valueRange = new _DataDomain(double.NaN, double.NaN);
		}

		/// <summary>
		/// Getter of domain padding related to axis scale.
		/// </summary>
		/// <returns>
		/// Domain padding.
		/// </returns>
		public List<double> _getDomainPadding()
		{
			return domainPadding.slice();
		}

		/// <summary>
		/// Setter of domain padding related to axis scale.
		/// </summary>
		/// <param name="value">
		/// Domain padding.
		/// </param>
		public void _setDomainPadding(List<double> value)
		{
			// Exactly two entries are required because readers index [0] and [1] without checks.
			// The list is kept by reference, not copied.
			if (value.Count == 2)
			{
				domainPadding = value;
				_onDomainPaddingChanged();
			}
			else
			{
				throw new AssertError(ErrorCode.InvalidArgument, new object[] { value });
			}
		}

		/// <summary>
		/// Getter of range padding related to axis scale.
		/// </summary>
		/// <returns>
		/// Range padding.
		/// </returns>
		public List<double> _getRangePadding()
		{
			return rangePadding.slice();
		}

		/// <summary>
		/// Setter of range padding related to axis scale.
		/// </summary>
		/// <param name="value">
		/// Range padding.
		/// </param>
		public void _setRangePadding(List<double> value)
		{
			if (value.Count == 2)
			{
				rangePadding = value;
				_onRangePaddingChanged();
			}
			else
			{
				throw new AssertError(ErrorCode.InvalidArgument, new object[] { value });
			}
		}

		/// <summary>
		/// Handles the change in domain padding.
		/// </summary>
		protected void _onDomainPaddingChanged()
		{
			_dirty();
		}

		/// <summary>
		/// Handles the change in range padding.
		/// </summary>
		protected void _onRangePaddingChanged()
		{
			_dirty();
		}

		/// <summary>
		/// Minimum value of the domain.
		/// </summary>
		/// <returns>
		/// Minimum value of the domain.
		/// </returns>
		protected override double _min()
		{
			return ___min;
		}

		/// <summary>
		/// Maximum value of the domain.
		/// </summary>
		/// <returns>
		/// Maximum value of the domain.
		/// </returns>
		protected override double _max()
		{
			return ___max;
		}

		/// <summary>
		/// The smallest nicer value of the domain.
		/// </summary>
		/// <returns>
		/// The smallest nicer value of the domain.
		/// </returns>
		protected override double _niceMin()
		{
			// Domain padding is in data units and widens the domain outward, e.g. min 10 with
			// padding 2 gives 8.
			return this.___min - domainPadding[0];
		}

		/// <summary>
		/// The largest nicer value of the domain.
		/// </summary>
		/// <returns>
		/// The largest nicer value of the domain.
		/// </returns>
		protected override double _niceMax()
		{
			return this.___max + domainPadding[1];
		}

        /// <summary>
        /// Sets the range values of the axis scale.
        /// </summary>
        /// <param name="value">
        /// The range values of the axis scale.
        /// </param>
		public override void _internalSetRange(List<double> value)
		{
			base._internalSetRange(value);
			this._calculateRange();
		}

		/// <summary>
		/// The start point value of the scale range.
		/// </summary>
		/// <returns>
		/// The start point value of the scale range.
		/// </returns>
		protected override double _start()
		{
			// Start and end may be swapped for reversed axes; direction keeps padding pointing
			// inward, toward the end.
			double direction = this.dataDomainStart > this.dataDomainEnd ? -1 : 1;
			double rangeLength = Math.abs(this.dataDomainStart - this.dataDomainEnd);
			double paddingStart = rangePadding[0];
			double paddingEnd = rangePadding[1];
			double domainPaddingStart = domainPadding[0];
			double totalPadding = paddingStart + paddingEnd;

			// When screen padding exceeds the axis length, the length is split between the ends by
			// their share. For example, with length 100 and padding 80/40, the start moves
			// 80/120*100 ≈ 66.7.
			if (totalPadding > 0 && totalPadding > rangeLength)
			{
				double ratio = paddingStart / totalPadding;
				return this.dataDomainStart + direction * ratio * rangeLength;
			}

			if (domainPaddingStart == 0)
			{
				return this.dataDomainStart + direction * paddingStart;
			}

			double domainLength = this.___max - this.___min;
			// Space already taken by domain padding is subtracted from the screen padding. For
			// example, with length 100, padding 10/10 and domain padding 5 over a domain of 0..50,
			// the offset is 10 - 80*5/50 = 2. When the domain length is zero the division gives an
			// infinity or NaN, so the offset test fails.
			double offset = paddingStart - (rangeLength - totalPadding) * domainPaddingStart / domainLength;
			// When domain padding already covers the screen padding, no extra offset is added.
			if (offset > 0)
			{
				return this.dataDomainStart + direction * offset;
			}
			return this.dataDomainStart;
		}

		/// <summary>
		/// The end point value of the scale range.
		/// </summary>
		/// <returns>
		/// The end point value of the scale range.
		/// </returns>
		protected override double _end()
		{
			// Direction has the opposite sign from the one in _start, so the end moves back toward
			// the start.
			double direction = this.dataDomainStart > this.dataDomainEnd ? 1 : -1;
			double rangeLength = Math.abs(this.dataDomainStart - this.dataDomainEnd);
			double paddingStart = rangePadding[0];
			double paddingEnd = rangePadding[1];
			double domainPaddingEnd = domainPadding[1];
			double totalPadding = paddingStart + paddingEnd;

			if (totalPadding > 0 && totalPadding > rangeLength)
			{
				double ratio = paddingEnd / totalPadding;
				return this.dataDomainEnd + direction * ratio * rangeLength;
			}

			if (domainPaddingEnd == 0)
			{
				return this.dataDomainEnd + direction * paddingEnd;
			}

			double domainLength = this.___max - this.___min;
			double offset = paddingEnd - (rangeLength - totalPadding) * domainPaddingEnd / domainLength;
			if (offset > 0)
			{
				return this.dataDomainEnd + direction * offset;
			}
			return this.dataDomainEnd;
		}

		/// <summary>
		/// Provides the range grid for the given axis scale.
		/// </summary>
		/// <returns>
		/// The range of axis scale.
		/// </returns>
		public override IDataDomain _valueRange()
		{
			// A refresh is needed so that the range reflects the latest padding and domain
			// changes.
			this._refresh();
			return ___valueRange;
		}

		/// <summary>
		/// Converts the domain value to a useful value within the range.
		/// </summary>
		/// <param name="domainValue">
		/// Raw value for Where on the axis coordinate systems
		/// </param>
		/// <returns>
		/// Useful value within the range. Return null if the conversion is unsuccessful.
		/// </returns>
		public override double? value(double? domainValue)
		{
			// Null or NaN input yields null rather than a position.
			if (!domainValue.HasValue || Functions.isNaN(domainValue))
				return null;

			this._refresh();
			double tempDomainValue = domainValue.Value;
			var valueRange = this.___valueRange;
			double domainMax = valueRange._max.Value;
			double domainMin = valueRange._min.Value;
			double paddingStart = this._start();
			double paddingEnd = this._end();
			// A zero-width domain would divide by zero, so every value is mapped to the middle of
			// the padded range.
			if (domainMax == domainMin)
			{
				return (paddingEnd - paddingStart) / 2 + paddingStart;
			}
			// Linear map: domainMin goes to the padded start and domainMax to the padded end.
			return (paddingEnd - paddingStart) / (domainMax - domainMin) * (tempDomainValue - domainMin) + paddingStart;
		}

		/// <summary>
		/// Calculate the value of padding.
		/// </summary>
		protected override void _calculate()
		{
			// The order matters: the range must be set before the domain, and the origin
			// adjustment runs last over the computed min and max.
			this._calculateRange();
			this._calculateDomain();
			this._calculateDomainByOrigin();
		}

		/// <summary>
		/// Calculate the range value of padding.
		/// </summary>
		protected void _calculateRange()
		{
			var range = this._getRange();
			// Any other count leaves the previous start and end, which are NaN initially.
			if (range.Count != 2)
			{
				return;
			}

			// A reversed axis swaps the screen ends, so the domain minimum maps to range[1].
			if (this._getReversed())
			{
				this.dataDomainStart = range[1];
				this.dataDomainEnd = range[0];
			}
			else
			{
				this.dataDomainStart = range[0];
				this.dataDomainEnd = range[1];
			}
		}

		/// <summary>
		/// Calculate the domain value of padding.
		/// </summary>
		protected virtual void _calculateDomain()
		{
			var domainRange = _getDomain();
			var domainMin = domainRange[0];
			var domainMax = domainRange[1];
			// Both bounds missing, or both NaN, collapse the domain to 0..0. A single missing
			// bound copies the other, which gives a zero-width domain.
			if (!domainMin.HasValue && !domainMax.HasValue)
			{
				domainMax = new double?(0);
				domainMin = domainMax;
			}
			else if (Functions.isNaN(domainMin) && Functions.isNaN(domainMax))
			{
				domainMax = new double?(0);
				domainMin = domainMax;
			}
			else if (domainMin.HasValue == false)
			{
				domainMin = domainMax;
			}
			else if (domainMax.HasValue == false)
			{
				domainMax = domainMin;
			}
			// A NaN bound alongside a present one passes through unchanged.
			this.___min = (double)domainMin;
			this.___max = (double)domainMax;
		}
	}
}
