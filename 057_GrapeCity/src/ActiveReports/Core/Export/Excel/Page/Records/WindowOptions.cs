using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Represents the view settings of a worksheet window.
	/// </summary>
	internal class WindowOptions
	{
		private readonly WindowCollection2 _windows;
		private readonly SheetViewSettings _dataModel;

		public WindowOptions(SheetViewSettings impl, WindowCollection2 windows)
		{
			_dataModel = impl;
			_windows = windows;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display outline symbols in a worksheet, if the sheet contains an outline.
		/// </summary>
		public bool DisplayOutline
		{
			get
			{
				return _dataModel.DisplayGuts;
			}
			set
			{
				_dataModel.DisplayGuts = value;
			}
		}

		/// <summary>
		/// Gets or sets normal view zoom.
		/// </summary>
		public int Zoom
		{
			get
			{
				return _dataModel.ZoomInNormalView;
			}
			set
			{
				_dataModel.ZoomInNormalView = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display formulas instead of the calculation result in a cell.
		/// </summary>
		public bool DisplayFormulas
		{
			get
			{
				return _dataModel.DisplayFormulas;
			}
			set
			{
				_dataModel.DisplayFormulas = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to display gridlines.
		/// </summary>
		public bool DisplayGridlines
		{
			get
			{
				return _dataModel.DisplayGridlines;
			}
			set
			{
				_dataModel.DisplayGridlines = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display row and column headings in a worksheet.
		/// </summary>
		public bool DisplayHeadings
		{
			get
			{
				return _dataModel.DisplayHeadings;
			}
			set
			{
				_dataModel.DisplayHeadings = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display 0 values.
		/// </summary>
		public bool DisplayZeros
		{
			get
			{
				return _dataModel.DisplayZeros;
			}
			set
			{
				_dataModel.DisplayZeros = value;
			}
		}

		/// <summary>
		/// Gets or sets whether rows and columns are frozen in the Normal view when scrolling in the worksheet.
		/// </summary>
		public bool FreezePanes
		{
			get
			{
				return _dataModel.FreezePanes;
			}
			set
			{
				// Freezing and the frozen-without-split flag are always set together.
				_dataModel.FreezePanes = value;
				_dataModel.FrozenNoSplit = value;
			}
		}

		/// <summary>
		/// Specifies the position of the vertical pane split, in twips.
		/// </summary>
		public int SplitHorizontal
		{
			// This property name is the reverse of the axis it stores: it reads and writes
			// PaneData.X, the vertical split position, in twips.
			get
			{
				return _dataModel.PaneData.X;
			}
			set
			{
				_dataModel.PaneData.X = value;
			}
		}

		/// <summary>
		/// Specifies the position of the horizontal pane split, in twips.
		/// </summary>
		public int SplitVertical
		{
			// Also reversed by name: this reads and writes PaneData.Y, the horizontal split
			// position.
			get
			{
				return _dataModel.PaneData.Y;
			}
			set
			{
				_dataModel.PaneData.Y = value;
			}
		}

		/// <summary>
		/// Specifies the first visible row in the top or bottom pane. Returns or sets a zero-based index.
		/// </summary>
		public int ScrollRow
		{
			get
			{
				return _dataModel.TopVisibleRow;
			}
			set
			{
				_dataModel.TopVisibleRow = value;
			}
		}

		/// <summary>
		/// Specifies the first visible column in the left or right pane. Returns or sets a zero-based index.
		/// </summary>
		public int ScrollColumn
		{
			get
			{
				return _dataModel.LeftVisibleColumn;
			}
			set
			{
				_dataModel.LeftVisibleColumn = value;
			}
		}

		/// <summary>
		/// Specifies the first visible row in the bottom pane. Returns or sets a zero-based index.
		/// </summary>
		public int SplitRow
		{
			get
			{
				return _dataModel.PaneData.TopVisibleRowInBottomPane;
			}
			set
			{
				_dataModel.PaneData.TopVisibleRowInBottomPane = value;
			}
		}

		/// <summary>
		/// Specifies the first visible column in the right pane. Returns or sets a zero-based index.
		/// </summary>
		public int SplitColumn
		{
			get
			{
				return _dataModel.PaneData.LeftVisibleColumnInRightPane;
			}
			set
			{
				_dataModel.PaneData.LeftVisibleColumnInRightPane = value;
			}
		}
	}

	/// <summary>
	/// Represents a collection of all the windows in worksheet
	/// </summary>
	internal class WindowCollection2 : IEnumerable
	{
		private readonly Worksheet3 _worksheet;

		public WindowCollection2(Worksheet3 worksheet)
		{
			_worksheet = worksheet;
		}

		/// <summary>
		/// Returns a <see cref="WindowOptions"/> object indexed by <paramref name="index"/>.
		/// </summary>
		public WindowOptions this[int index]
		{
			get
			{
				// View settings are padded so there is one per workbook window before indexing. An
				// index beyond that count still throws.
				while (Count < _worksheet.Workbook.Windows.Count)
					_worksheet.Shapes2.Add(new SheetViewSettings());
				// A new wrapper is returned on each access; the state lives in the shared view
				// settings object.
				return new WindowOptions(_worksheet.Shapes2[index], this);
			}
		}

		/// <summary>
		/// Gets the number of objects in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return _worksheet.Shapes2.Count;
			}
		}

		/// <summary>
		/// IEnumerable interface
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new WindowCollectionEnumerator(this);
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection of <see cref="WindowOptions"/> objects.
		/// </summary>
		/// <remarks>Can be used in foreach operator.</remarks>
		private class WindowCollectionEnumerator : IEnumerator
		{
			private readonly WindowCollection2 _windows;
			private IEnumerator _enumerator;

			public WindowCollectionEnumerator(WindowCollection2 windows)
			{
				_windows = windows;
				_enumerator = windows._worksheet.Shapes2.GetEnumerator();
			}

			#region IEnumerator Members

			public void Reset()
			{
				_enumerator.Reset();
			}

			public object Current
			{
				get
				{
					// Each element is wrapped anew; the sequence follows the underlying view
					// settings collection without padding to the window count.
					return new WindowOptions((SheetViewSettings)_enumerator.Current, _windows);
				}
			}

			public bool MoveNext()
			{
				return _enumerator.MoveNext();
			}

			#endregion
		}
	}
}
