/*
 * Looks up localized strings from the assembly's resources and supplies thin wrappers that expose
 * GrapeCity.SharpCells spreadsheet and chart objects through an object-model style API. Most
 * wrappers hold one underlying object and forward property reads and writes to it. They build a
 * fresh wrapper on each access to a child such as a border, title or gridline set. SheetCollection
 * and AxisCollection adapt underlying collections into enumerators that wrap each element as it is
 * read. NullableBool models a three-state boolean in which null means undefined, and
 * BuiltInStyleParser maps style names to built-in style values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ResourceStrings
	{
		/// <summary>
		/// Created once for the type; ResourceManager.GetString returns null when no resource has
		/// that id, so callers receive null rather than an exception.
		/// </summary>
		private static readonly ResourceManager manager = new ResourceManager("GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources.Strings", Assembly.GetExecutingAssembly());
		public static string GetString(string id)
		{
			return ResourceStrings.manager.GetString(id);
		}
	}
	// Collections
	internal sealed class SheetCollection : IEnumerable
	{
		private IList _cells;

		internal SheetCollection(IList cells) { _cells = cells; }
		internal SheetCollection(CellRange3 cell) { _cells = new object[] { cell }; }

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SheetEnumerator(null, _cells.GetEnumerator());
		}

		public int Count { get { return _cells.Count; } }

		public CellRange3 this[int index]
		{
			// The index is 1-based: this[1] returns _cells[0]. Each call wraps the element in a
			// new CellRange3, so two reads of the same index give distinct objects.
			get { return new CellRange3((Range)_cells[index - 1]); }
		}

		/// <summary>
		/// Movement and reset go straight to the underlying enumerator; only Current adds wrapping.
		/// </summary>
		private class SheetEnumerator : IEnumerator
		{
			private Worksheet4 _sheet;
			private IEnumerator _enumerator;

			public SheetEnumerator(Worksheet4 ws, IEnumerator enumerator)
			{
				_sheet = ws; _enumerator = enumerator;
			}

			object IEnumerator.Current
			{
				// A new CellRange3 is built on every read of Current.
				get { return new CellRange3((Range)_enumerator.Current); }
			}

			bool IEnumerator.MoveNext()
			{
				return _enumerator.MoveNext();
			}

			void IEnumerator.Reset()
			{
				_enumerator.Reset();
			}
		}
	}

	internal class AxisCollection : IEnumerable
	{
		private AxisCollection2 _collection;

		internal AxisCollection(AxisCollection2 collection)
		{
			this._collection = collection;
		}

		public long Count
		{
			get { return _collection.Count; }
		}

		/// <summary>
		/// Returns an axis for the specified type and axis group.
		/// </summary>
		/// <param name="type">Axis type.</param>
		/// <param name="axisGroup">Axis group which holds the axis.</param>
		/// <returns>Axis of the specified type and axis group.</returns>
		public Axis this[GrapeCity.SharpCells.AxisType type, GrapeCity.SharpCells.AxisGroup axisGroup]
		{
			// Each access builds a new Axis wrapper around the underlying axis.
			get { return new Axis(_collection[type, axisGroup]); }
		}

		/// <summary>
		/// Returns an axis for the specified type and primary axis group.
		/// </summary>
		/// <param name="type">Axis type.</param>
		/// <returns>Axis of the specified type and primary axis group.</returns>
		public Axis this[GrapeCity.SharpCells.AxisType type]
		{
			get { return new Axis(_collection[type]); }
		}

		public IEnumerator GetEnumerator()
		{
			return new AxisEnumerator(_collection.GetEnumerator());
		}

		private class AxisEnumerator : IEnumerator
		{
			private IEnumerator _secondary;

			public AxisEnumerator(IEnumerator enumerator) { _secondary = enumerator; }

			#region IEnumerator Members

			public void Reset()
			{
				_secondary.Reset();
			}

			public object Current
			{
				// The as cast gives null for an element that is not a ChartAxis, and that null is
				// then wrapped in an Axis.
				get { return new Axis(_secondary.Current as ChartAxis); }
			}

			public bool MoveNext()
			{
				return _secondary.MoveNext();
			}

			#endregion
		}
	}
	// Charts
	internal class Axis
	{
		/// <summary>
		/// Underlying chart axis; most members read or write its same-named property directly.
		/// </summary>
		private ChartAxis _group;

		internal Axis(ChartAxis group) { _group = group; }

		public bool AxisBetweenCategories
		{
			get { return _group.AxisBetweenCategories; }
			set { _group.AxisBetweenCategories = value; }
		}

		public GrapeCity.SharpCells.AxisGroup AxisGroup
		{
			get { return _group.AxisGroup; }
		}

		public AxisTitleWrapper AxisTitle
		{
			// Passes this wrapper along so the title can turn HasTitle off through it.
			get { return new AxisTitleWrapper(_group.AxisTitle, this); }
		}

		public bool BaseUnitIsAuto
		{
			get { return _group.BaseUnitIsAuto; }
			set { _group.BaseUnitIsAuto = value; }
		}

		public CellBorder2 Border
		{
			// A new CellBorder2 is created on each read.
			get { return new CellBorder2(_group.Border); }
		}

		public object CategoryNames
		{
			// Category names are not stored on the axis: they are the XValues of
			// SeriesCollection(1) of a Chart2 built over the axis's chart, and setting them writes
			// there.
			get { return new Chart2(_group.chart).SeriesCollection(1).XValues; }
			set { new Chart2(_group.chart).SeriesCollection(1).XValues = value; }
		}

		public GrapeCity.SharpCells.CategoryType CategoryType
		{
			get { return _group.CategoryType; }
			set { _group.CategoryType = value; }
		}

		public GrapeCity.SharpCells.AxisCrosses Crosses
		{
			get { return _group.Crosses; }
			set { _group.Crosses = value; }
		}

		public double CrossesAt
		{
			get { return _group.CrossesAt; }
			set { _group.CrossesAt = value; }
		}

		public bool HasMajorGridlines
		{
			get { return _group.HasMajorGridlines; }
			set { _group.HasMajorGridlines = value; }
		}

		public bool HasMinorGridLines
		{
			get { return _group.HasMinorGridlines; }
			set { _group.HasMinorGridlines = value; }
		}

		public bool HasTitle
		{
			get { return _group.HasTitle; }
			set { _group.HasTitle = value; }
		}

		public Gridlines MajorGridlines
		{
			// The boolean passed to Gridlines is true for the major set here and false for the
			// minor set below.
			get { return new Gridlines(_group.MajorGridlines, this, true); }
		}

		public GrapeCity.SharpCells.TickMark MajorTickMark
		{
			get { return _group.MajorTickMark; }
			set { _group.MajorTickMark = value; }
		}

		public double MajorUnit
		{
			get { return _group.MajorUnit; }
			set { _group.MajorUnit = value; }
		}

		public bool MajorUnitIsAuto
		{
			get { return _group.MajorUnitIsAuto; }
			set { _group.MajorUnitIsAuto = value; }
		}

		public double MaximumScale
		{
			get { return _group.MaximumScale; }
			set { _group.MaximumScale = value; }
		}

		public bool MaximumScaleIsAuto
		{
			get { return _group.MaximumScaleIsAuto; }
			set { _group.MaximumScaleIsAuto = value; }
		}

		public double MinimumScale
		{
			get { return _group.MinimumScale; }
			set { _group.MinimumScale = value; }
		}

		public bool MinimumScaleIsAuto
		{
			get { return _group.MinimumScaleIsAuto; }
			set { _group.MinimumScaleIsAuto = value; }
		}

		public Gridlines MinorGridlines
		{
			get { return new Gridlines(_group.MinorGridlines, this, false); }
		}

		public GrapeCity.SharpCells.TickMark MinorTickMark
		{
			get { return _group.MinorTickMark; }
			set { _group.MinorTickMark = value; }
		}

		public double MinorUnit
		{
			get { return _group.MinorUnit; }
			set { _group.MinorUnit = value; }
		}

		public bool MinorUnitIsAuto
		{
			get { return _group.MinorUnitIsAuto; }
			set { _group.MinorUnitIsAuto = value; }
		}

		public bool ReversePlotOrder
		{
			get { return _group.ReversePlotOrder; }
			set { _group.ReversePlotOrder = value; }
		}


		public GrapeCity.SharpCells.ScaleType ScaleType
		{
			get { return _group.ScaleType; }
			set { _group.ScaleType = value; }
		}

		public GrapeCity.SharpCells.TickLabelPosition TickLabelPosition
		{
			get { return _group.TickLabelPosition; }
			set { _group.TickLabelPosition = value; }
		}

		public long TickLabelSpacing
		{
			get { return _group.TickLabelSpacing; }
			set { _group.TickLabelSpacing = value; }
		}

		public long TickMarkSpacing
		{
			get { return _group.TickMarkSpacing; }
			set { _group.TickMarkSpacing = value; }
		}

		public GrapeCity.SharpCells.AxisType Type
		{
			get { return _group.Type; }
			set { _group.Type = value; }
		}
	}

	internal class AxisTitleWrapper
	{
		private AxisTitle _axisTitle;
		private Axis _group;

		internal AxisTitleWrapper(AxisTitle axisTitle, Axis group)
		{
			_axisTitle = axisTitle; _group = group;
		}

		public CellBorder2 Border
		{
			get { return new CellBorder2(_axisTitle.Border); }
		}

		/// <summary>
		/// Gets or sets the axis caption.
		/// </summary>
		public string Caption
		{
			get { return _axisTitle.Caption; }
			set { _axisTitle.Caption = value; }
		}

		public FontFormat Font
		{
			get { return new FontFormat(_axisTitle.Font); }
		}

		/// <summary>
		/// Gets or sets the caption horizontal alignment.
		/// </summary>
		public GrapeCity.SharpCells.HAlign HorizontalAlignment
		{
			get { return _axisTitle.HorizontalAlignment; }
			set { _axisTitle.HorizontalAlignment = value; }
		}

		public InteriorFormat2 Interior
		{
			get { return new InteriorFormat2(_axisTitle.Interior); }
		}

		/// <summary>
		/// Gets the axis title's name.
		/// </summary>
		public string Name
		{
			get { return _axisTitle.Name; }
		}

		/// <summary>
		/// Gets or sets the axis title orientation.
		/// </summary>
		public int Orientation
		{
			get { return _axisTitle.Orientation; }
			set { _axisTitle.Orientation = value; }
		}

		public bool Shadow
		{
			get { return _axisTitle.Shadow; }
			set { _axisTitle.Shadow = value; }
		}

		/// <summary>
		/// Gets or sets the axis caption text.
		/// </summary>
		public string Text
		{
			get { return _axisTitle.Text; }
			set { _axisTitle.Text = value; }
		}

		/// <summary>
		/// Gets or sets the caption vertical alignment.
		/// </summary>
		public GrapeCity.SharpCells.VAlign VerticalAlignment
		{
			get { return _axisTitle.VerticalAlignment; }
			set { _axisTitle.VerticalAlignment = value; }
		}

		/// <summary>
		/// Deletes the axis title.
		/// </summary>
		public void Delete()
		{
			// Removes the title by clearing HasTitle on the owning axis wrapper, which forwards to
			// the chart axis.
			_group.HasTitle = false;
		}
	}

	/// <summary>
	/// Reference-type boolean with three states: True, False, and Undefined, which is null.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class NullableBool : IFormattable
	{

		private bool _value1;

		private NullableBool(bool value)
		{
			_value1 = value;
		}

		public static readonly NullableBool True = (NullableBool)true;
		public static readonly NullableBool False = (NullableBool)false;
		/// <summary>
		/// Casting null to a reference type gives a null reference, so Undefined is null and never
		/// passes through the bool conversion.
		/// </summary>
		public static readonly NullableBool Undefined = (NullableBool)null;

		public static implicit operator bool(NullableBool value)
		{
			// The == operator routes to object.Equals, which reports true for a null value, so
			// converting Undefined to bool throws InvalidCastException with the NullBooleanWrapper
			// resource text.
			if (value == (NullableBool)null)
				throw new InvalidCastException(ResourceStrings.GetString("NullBooleanWrapper"));
			return value._value1;
		}
		/// <summary>
		/// Creates a new instance on every call, so comparisons must go by value through Equals.
		/// </summary>
		public static implicit operator NullableBool(bool value)
		{
			return new NullableBool(value);
		}

		/// <summary>
		/// The format argument is ignored; only the provider is passed to bool.ToString.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return _value1.ToString(formatProvider);
		}
		#region Equality members

		private bool _Equals(NullableBool obj)
		{
			return _value1.Equals(obj._value1);
		}

		/// <summary>
		/// Two distinct instances wrapping the same bool are equal; null and other types are not.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) { return false; }
			if ((object)this == obj) { return true; }
			return (obj is NullableBool) && _Equals((NullableBool)obj);
		}

		public override int GetHashCode()
		{
			return _value1.GetHashCode();
		}

		/// <summary>
		/// object.Equals handles null on either side before calling the overridden Equals, so
		/// Undefined == Undefined is true and True == Undefined is false.
		/// </summary>
		public static bool operator ==(NullableBool left, NullableBool right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(NullableBool left, NullableBool right)
		{
			return !object.Equals(left, right);
		}


		#endregion
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CellBorder2 : FormatBase
	{

		private BorderCollection _borders;
		private GrapeCity.SharpCells.BordersIndex _index;
		/// <summary>
		/// Binds to one edge of a collection; every property passes _index to the native borders.
		/// </summary>
		public CellBorder2(BorderCollection borders, GrapeCity.SharpCells.BordersIndex index)
		{
			_borders = borders; _index = index;
		}


		/// <summary>
		/// Wraps raw borders in a new BorderCollection and leaves _index at the default value of
		/// BordersIndex.
		/// </summary>
		internal CellBorder2(IBorders borders)
		{
			_borders = new BorderCollection(borders);
		}

		public System.Drawing.Color Color
		{
			get { return _borders.nativeBorders.GetColor(_index); }
			set { _borders.nativeBorders.SetColor(_index, value); }
		}

		public int ColorIndex
		{
			get { return _borders.nativeBorders.GetColorIndex(_index); }
			set { _borders.nativeBorders.SetColorIndex(_index, value); }
		}

		public GrapeCity.SharpCells.BorderLineStyle LineStyle
		{
			get { return _borders.nativeBorders.GetLineStyle(_index); }
			set { _borders.nativeBorders.SetLineStyle(_index, value); }
		}

		public GrapeCity.SharpCells.BorderWeight Weight
		{
			get { return _borders.nativeBorders.GetWeight(_index); }
			set { _borders.nativeBorders.SetWeight(_index, value); }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class BorderCollection
	{
		internal IBorders nativeBorders;
		/// <summary>
		/// Built on the first use of the indexer and reused afterwards, so the same CellBorder2
		/// comes back for a given index.
		/// </summary>
		private CellBorder2[] _borders = null;

		internal BorderCollection(IBorders borders)
		{
			nativeBorders = borders;
		}

		public System.Drawing.Color Color
		{
			get { return nativeBorders.Color; }
			set { nativeBorders.Color = value; }
		}

		public int ColorIndex
		{
			get { return nativeBorders.ColorIndex; }
			set { nativeBorders.ColorIndex = value; }
		}

		public CellBorder2 this[GrapeCity.SharpCells.BordersIndex borderIndex]
		{
			get
			{
				if (_borders == null)
				{
					_borders = new CellBorder2[]
                    {
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.EdgeTop),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.EdgeBottom),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.EdgeLeft),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.EdgeRight),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.InsideHorizontal),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.InsideVertical),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.DiagonalDown),
                        new CellBorder2(this, GrapeCity.SharpCells.BordersIndex.DiagonalUp)
                    };
				}
				// The enum's integer value is the array position, so this returns the border built
				// for that index only when BordersIndex numbers these eight members 0 to 7 in the
				// order listed; a value outside 0 to 7 throws IndexOutOfRangeException.
				return _borders[(int)borderIndex];
			}
		}

		internal GrapeCity.SharpCells.BorderLineStyle LineStyle
		{
			get { return nativeBorders.LineStyle; }
			set { nativeBorders.LineStyle = value; }
		}

		internal GrapeCity.SharpCells.BorderWeight Weight
		{
			get { return nativeBorders.Weight; }
			set { nativeBorders.Weight = value; }
		}
	}
    /// <summary>
    /// Maps built-in style names to BuiltInStyle values by exact, case-sensitive match.
    /// </summary>
    internal class BuiltInStyleParser
    {
		/// <summary>
		/// These public strings equal the literals ParseBuiltInStyle matches on.
		/// </summary>
		public static string Comma = "Comma";
		public static string Comma0 = "Comma [0]";
		public static string Currency = "Currency";
		public static string Currency0 = "Currency [0]";
		public static string Normal = "Normal";
		public static string Percent = "Percent";

		internal static GrapeCity.SharpCells.Implementation.BuiltInStyle ParseBuiltInStyle(string styleName)
		{
			switch (styleName)
			{
				case ("Normal"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Normal;
				case ("Comma"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Comma;
				case ("Percent"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Percent;
				case ("Comma [0]"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Comma0;
				case ("Currency [0]"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Currency0;
				case ("Currency"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Currency;
				case ("Hyperlink"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.Hyperlink;
				case ("FollowedHyperlink"):
					return GrapeCity.SharpCells.Implementation.BuiltInStyle.FollowedHyperlink;
			}
			// Any unmatched name, including null or a different letter case, falls back to Normal.
			// Example: "percent" yields Normal, while "Percent" yields Percent.
			return GrapeCity.SharpCells.Implementation.BuiltInStyle.Normal;
		}
	}
}
