using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Represents a <see cref="DesignerActionContainer"/> that allows to place <see cref="TypedValueEditor"/>-s within the two-dimensional table.
	/// </summary>
	internal class TableLayoutContainer : DesignerActionContainer
	{
		private readonly object _owner;
		// in the context of the rendering code, the columns of the table are rows, and vice-versa --
		// hence, we need to transpose the values for internal use.
		private readonly int _columnsCount;
		private readonly int _rowsCount;
		private bool _isInitialized;
		private ControlGroupHeadingLabel _label;

		/// <summary>
		/// Gets the controls arranged in a two-dimensional array.
		/// </summary>
		protected Control[,] Editors;

		/// <summary>
		/// The cast succeeds only while every cell is null or a TypedValueEditor; null cells are
		/// yielded as null.
		/// </summary>
		public IEnumerable<TypedValueEditor> Items => Editors.Cast<TypedValueEditor>();

		/// <summary>
		/// Gets or sets the text in the header.
		/// </summary>
		public string LabelText
		{
			get => _label.Text;
			set => _label.Text = value;
		}

		/// <summary>
		/// Creates an instance of the class <see cref="TableLayoutContainer"/>.
		/// </summary>
		/// <param name="controls">Controls arranged in a two-dimensional array.</param>
		public static TableLayoutContainer Create(IServiceProvider serviceProvider, Control[,] controls)
		{
			// The source array is [row, column], so GetLength(1) is the column count and
			// GetLength(0) the row count.
			var tableLayoutContainer = new TableLayoutContainer(serviceProvider, null, false, controls.GetLength(1),
				controls.GetLength(0))
			{
				// transposing the source array as we swap the concepts of rows and columns in the rendering code.
				Editors = Transpose(controls)
			};
			tableLayoutContainer.InitializeComponent();
			return tableLayoutContainer;
		}

		/// <summary>
		/// Swaps the two dimensions: a 2x3 input becomes a 3x2 result with result[c, r] == a[r, c].
		/// </summary>
		private static T[,] Transpose<T>(T[,] a)
		{
			var rowsCount = a.GetLength(0);
			var columnsCount = a.GetLength(1);
			var result = new T[columnsCount, rowsCount];
			for (var row = 0; row < rowsCount; row++)
			{
				for (var column = 0; column < columnsCount; column++)
				{
					result[column, row] = a[row, column];
				}
			}

			return result;
		}

		private Size _cachedLayoutSize = Size.Empty;

		/// <summary>
		/// Creates an instance of the class <see cref="TableLayoutContainer"/>.
		/// </summary>
		protected TableLayoutContainer(IServiceProvider serviceProvider, object owner, bool initializeComponent, int columnsCount, int rowsCount)
			: base(serviceProvider, false)
		{
			// Editors is indexed [column, row]; GetEditorsRow walks the first index to read one
			// row.
			Editors = new Control[columnsCount, rowsCount];
			_owner = owner;
			_columnsCount = columnsCount;
			_rowsCount = rowsCount;

			if (initializeComponent)
			{
				InitializeComponent();
			}
		}

		/// <summary>
		/// Performs initialization of all internal control elements.
		/// </summary>
		protected void InitializeComponent()
		{
			_isInitialized = false;
			Dock = DockStyle.Top;
			using (new SuspendLayoutTransaction(this, true))
			{
				_label = new ControlGroupHeadingLabel(ServiceProvider);
				CreateControls(_owner);
				if (!string.IsNullOrEmpty(_label.Text))
				{
					Controls.Add(_label);
				}

				var array = Editors;
				// add controls to the control over each element of the array.
				var upperBoundRow = array.GetUpperBound(0);
				var upperBoundColumn = array.GetUpperBound(1);
				for (int row = array.GetLowerBound(0); row <= upperBoundRow; row++)
				{
					for (int column = array.GetLowerBound(1); column <= upperBoundColumn; column++)
					{
						var control = array[row, column];
						Controls.Add(control);
					}
				}

				_isInitialized = true;
			}
		}

		/// <summary>
		/// Creates child elements (<see cref="TypedValueEditor"/>-s) that the container will manage for us.
		/// </summary>
		/// <param name="owner">Control object-owner for which the container is being created.</param>
		protected virtual void CreateControls(object owner)
		{
		}

		/// <summary>
		/// Launches the control layout
		/// </summary>
		/// <param name="levent">Parameters of the calculate event.</param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			// The returned size is discarded here; only the bounds it sets on the children matter.
			DoLayout(ClientSize.Width);
		}

		private Size DoLayout(int totalWidth)
		{
			// The flag doubles as a reentrancy guard: SetBounds on children can raise layout
			// again, and nested calls return Size.Empty.
			if (!_isInitialized)
				return Size.Empty;
			_isInitialized = false;
			try
			{
				var isLabelVisible = !string.IsNullOrEmpty(_label.Text);
				// Rows start below the heading label only when it has text, matching the check
				// that added it to Controls.
				var top = isLabelVisible ? _label.Bottom : 0;
				using (new SuspendLayoutTransaction(this, true))
				{
					for (var rowIndex = 0; rowIndex < _rowsCount; ++rowIndex)
					{
						// Null cells are skipped, so later controls in the row shift left rather
						// than leaving a gap.
						var visibleControls = GetEditorsRow(rowIndex).Where(c => c != null).ToArray();
						if (visibleControls.Length == 0)
							continue;

						var firstControl = visibleControls[0];
						var controlIndention = LayoutUtils.GetIndention(ControlRendering, firstControl);
						// One gutter per adjacent pair, so a row of n visible controls has n - 1
						// gutters.
						var gutters = new int[visibleControls.Length - 1];
						for (var columnIndex = 1; columnIndex < visibleControls.Length; ++columnIndex)
						{
							gutters[columnIndex - 1] = LayoutUtils.GetGutter(ControlRendering,
								visibleControls[columnIndex - 1],
								visibleControls[columnIndex]);
						}

						// Without FitColumns the width is split over the full column count, so a
						// row with fewer controls leaves empty space on the right.
						var controlsToLayout = FitColumns ? visibleControls.Length : _columnsCount;
						// With one visible control there are no pairs, so the gutter is estimated
						// from the control against itself for each missing column.
						var totalGutter = gutters.Length != 0
							? gutters.Sum()
							: LayoutUtils.GetGutter(ControlRendering, firstControl, firstControl) * (controlsToLayout - 1);
						// Example: width 300, indention 10, two gutters of 5, three columns gives
						// (300 - 10 - 10) / 3 = 93 per control.
						var width = (totalWidth - controlIndention - totalGutter) / controlsToLayout;
						var maxY = 0;
						var maxHeight = 0;
						for (var i = 0; i < visibleControls.Length; ++i)
						{
							var left = i == 0 ? controlIndention : visibleControls[i - 1].Right + gutters[i - 1];
							var c = visibleControls[i];
							if (c is VerticalStackPanel editor)
							{
								// A VerticalStackPanel gets its height from its preferred size at
								// the computed width; other controls keep their own height.
								var prefSize = editor.GetPreferredSize(new Size(width, int.MaxValue));
								editor.SetBounds(left, top, width, prefSize.Height, BoundsSpecified.All);
							}
							else
							{
								c.SetBounds(left, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
							}

							maxHeight = Math.Max(maxHeight, c.Height);
							maxY = Math.Max(maxY, c.Bottom);
						}

						// Controls docked to the bottom are shifted down so their bottom edges
						// line up with the tallest control in the row.
						visibleControls
							.Where(ce => ce.Dock == DockStyle.Bottom && ce.Height != maxHeight)
							.ForEach(el => el.SetBounds(el.Location.X, el.Location.Y + maxHeight - el.Height, 0, 0, BoundsSpecified.Location));

						top = maxY;
					}

					if (isLabelVisible)
						_label.Width = totalWidth;
				}

				return new Size(totalWidth, top);
			}
			finally
			{
				// Restored in finally so an exception during layout does not leave the container
				// permanently refusing layout.
				_isInitialized = true;
			}
		}

		/// <summary>
		/// When overridden in a derived class, determines whether to adjust the number of columns displayed depending on the number of items available.
		/// </summary>
		protected virtual bool FitColumns => false;

		private IEnumerable<Control> GetEditorsRow(int rowIndex)
		{
			for (var index = 0; index < _columnsCount; ++index)
			{
				yield return Editors[index, rowIndex];
			}
		}

		/// <summary>
		/// Calculates the size the control must have to correctly display all controls in the container.
		/// </summary>
		/// <param name="proposedSize">The width the control is offered.</param>
		/// <returns>The desired size. </returns>
		public override Size GetDesiredSize(Size proposedSize)
		{
			// The cache is keyed only on width; a change in children with the same width returns
			// the stale size.
			if (_cachedLayoutSize.Width == proposedSize.Width)
			{
				return _cachedLayoutSize;
			}

			_cachedLayoutSize = DoLayout(proposedSize.Width);
			return _cachedLayoutSize;
		}
	}
}
