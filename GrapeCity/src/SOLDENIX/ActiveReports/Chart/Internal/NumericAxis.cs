/*
 * Positions integer indices along an axis and builds their tick labels. GetPadding turns
 * ActualMinimum and ActualMaximum into an index span, and GetOffsets uses that span together with
 * ValueToPosition and ExtraSpace. ExtraSpace is cached, and UpdateScale clears the cache.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using System;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

internal sealed class NumericAxis: Axis2
{
	private readonly IFormatProvider formatProvider;
	private IValueSource labelFormatter;
	private float extraSpace = float.NaN;

	public NumericAxis(StyledElementBase style, AxisDirection direction, IFormatProvider provider) : base(style, direction)
	{
		formatProvider = provider;
	}

	public IValueSource LabelFormatter
	{
		get
		{
			return labelFormatter;
		}

		set
		{
			labelFormatter = value;
		}
	}

	/// <summary>
	/// The casts truncate toward zero, so ActualMinimum 0.7 and ActualMaximum 5.2 give first 0 and
	/// count 5.
	/// </summary>
	public override void GetPadding(out int first, out int count)
	{
		first = (int)ActualMinimum;
		count = (int)ActualMaximum - first;
	}

	public override float ExtraSpace
	{
		get
		{
			// NaN means the value has not been computed yet. It is read from aioa on first use
			// after construction or after UpdateScale.
			if (float.IsNaN(extraSpace))
			{
				extraSpace = (float)aioa;
			}

			return extraSpace;
		}
	}

	protected override void UpdateScale()
	{
		base.UpdateScale();
		// Runs after the base rescale so that the next ExtraSpace read recomputes the cached
		// value.
		extraSpace = float.NaN;
	}

	public override void GetOffsets(int index, out float start, out float end)
	{
		GetPadding(out int first, out int count);
		// Only indices in [first, first + count) get an offset; with first 0 and count 5, index 5
		// yields start and end of 0.
		if (first <= index && index - first < count)
		{
			start = ValueToPosition(index);
			end = start + ExtraSpace;
			return;
		}

		start = end = 0f;
	}

	protected override float ValueToPixel(double value)
	{
		// The half-unit shift places value 2 at the position of 2.5.
		return ValueToPosition(value + 0.5);
	}

	protected override string FormatLabel(int index, double value)
	{
		string label = string.Empty;
		double remaining = ActualMaximum - value;
		double threshold = 0.5 * ainf.boie;
		// A value within the threshold of ActualMaximum keeps its empty label, but it still goes
		// through the resource-string check below.
		if (remaining > threshold)
		{
			// Text from tickLabels wins; the formatter is asked only when that text is empty, and
			// 1 + value is the last fallback, so value 0 formats the number 1.
			label = tickLabels[index];
			if (label.Length == 0 && labelFormatter != null)
			{
				object formatted = labelFormatter.GetValue((int)value);
				if (formatted != null)
				{
					label = string.Format(formatProvider, ainl, formatted);
				}
			}

			if (label.Length == 0)
			{
				label = string.Format(formatProvider, ainl, (1d + value));
			}
		}

		// A label equal to this resource string is shown as empty.
		if (label == ResourceStringTable.GetResourceString(26304))
		{
			return string.Empty;
		}

		return label;
	}
}
