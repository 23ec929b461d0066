/*
 * Draws the series-groups column of the chart data adorner and turns a click on one of its rows
 * into selection of that grouping's designer. The column stacks below the category glyph when the
 * adorner has categories and below the series glyph otherwise, and its height grows with the
 * plot's series grouping count.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Encoding panel items selector.
	/// </summary>
	internal sealed class SeriesGroupGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Creates a new instance of <see cref="SeriesGroupGlyph"/> class.
		/// </summary>
		/// <param name="designer"><see cref="DvChartDesigner"/> object.</param>
		/// <param name="adorner"><see cref="DataAdorner"/> object.</param>
		/// <param name="changeType"><see cref="PlotGlyphType"/> delegate.</param>
		public SeriesGroupGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeType)
			: base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.SeriesGroupsGlyphLabel;
			_image = CommonResources.DvChartEncodings.MakeTransparentCopy();
			_changeSelectedGlyphType = changeType;
		}

		/// <summary>
		/// Gets the boundaries of the glyph.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				if (_designer == null)
				{
					return new Rectangle();
				}

				var bounds = _designer.GetClientRectangle();
				int top = _adorner.HasCategories()
					? _adorner.CategoryGlyph.Bounds.Bottom
					: _adorner.SeriesGlyph.Bounds.Bottom;
				Rectangle rect = new Rectangle(bounds.Left, top, GetItemWidth(bounds), GetItemsHeight());
				// Offsetting x by the client width puts the column to the right of the chart's
				// client area.
				rect.X += bounds.Width;
				return rect;
			}
		}

		/// <summary>
		/// Gets item height.
		/// </summary>
		protected override int GetItemsHeight()
		{
			int itemHeight = GetItemHeight();
			// More than one grouping gives count + 2 rows; otherwise the glyph has three rows.
			// With an item height of 20, four groupings give 6 × 20 = 120, while zero or one
			// grouping gives 60.
			if (_designer.SelectedPlot.SeriesGroupings.Count > 1)
			{
				itemHeight *= _designer.SelectedPlot.SeriesGroupings.Count + 2;
			}
			else
			{
				itemHeight *= 3;
			}

			return itemHeight;
		}

		/// <summary>
		/// Returns UI Context owned by this glyph.
		/// </summary>
		public override Guid UIContext
		{
			get { return DesignUIContexts.DvChartDetailsUIContext; }
		}

		/// <inheritdoc />
		internal override object GetObjectAtPoint(Point point)
		{
			int index = -1;
			for (int i = 0; i < _items.Count; i++)
			{
				if (_items[i].Bounds.Contains(point))
				{
					index = i;
					break;
				}
			}

			// On a hit, the clicked row index goes straight to GetPlotSeriesGroupDesigner and the
			// callback is told SeriesGroup. A miss selects the chart component itself, and either
			// selection is returned.
			if (index >= 0)
			{
				_designer.SelectedItem = GetSelectedComponent(index);
				_changeSelectedGlyphType(PlotGlyphType.SeriesGroup);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			return _designer.SelectedItem;
		}

		private System.ComponentModel.IComponent GetSelectedComponent(int index)
		{
			return _designer.GetPlotSeriesGroupDesigner(index);
		}

	}
}
