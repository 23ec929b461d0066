/*
 * Fixed set of named words for building relative dates. They are grouped as a start point
 * (beginning, end), a shift (current, previous, next) and a period (day through year). Each
 * instance has a Value that defines its identity and a Label that ToString returns for display;
 * for every predefined part the two are the same word. Equality and hashing use Value alone, so a
 * separately constructed part with the same value equals the predefined one and serves as the same
 * dictionary key.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public sealed class RelativeDatePart
	{
		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart StartBegining = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("beginning", "beginning");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart StartEnd = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("end", "end");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart ShiftCurrent = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("current", "current");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart ShiftPrevius = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("previous", "previous");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart ShiftNext = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("next", "next");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart RangeDay = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("day", "day");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart RangeWeek = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("week", "week");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart RangeMonth = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("month", "month");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart RangeQuarter = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("quarter", "quarter");

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart RangeYear = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart("year", "year");

		/// <summary>
		/// Static initializers run in text order, so these arrays must come after the instances or
		/// they would hold nulls. The arrays keep the order written here.
		/// </summary>
		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] DateStartValues = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] { StartBegining, StartEnd };

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] DateShiftValues = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] { ShiftCurrent, ShiftPrevius, ShiftNext };

		public static readonly global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] DateRangeValues = new global::GrapeCity.Viewer.Common.Model.RelativeDatePart[] { RangeDay, RangeWeek, RangeMonth, RangeQuarter, RangeYear };

		public string Label
		{
			get;
			private set;
		}

		public string Value
		{
			get;
			private set;
		}

		/// <summary>
		/// Both strings are required because Equals and GetHashCode call into Value, and ToString
		/// returns Label.
		/// </summary>
		public RelativeDatePart(string value, string label)
		{
			if (value == null)
			{
				throw new global::System.ArgumentNullException("value");
			}
			if (label == null)
			{
				throw new global::System.ArgumentNullException("label");
			}
			Label = label;
			Value = value;
		}

		public override bool Equals(object obj)
		{
			global::GrapeCity.Viewer.Common.Model.RelativeDatePart other = obj as global::GrapeCity.Viewer.Common.Model.RelativeDatePart;
			// The comparison is ordinal and case-sensitive, so "Day" does not equal "day".
			return other != null && Value.Equals(other.Value);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
