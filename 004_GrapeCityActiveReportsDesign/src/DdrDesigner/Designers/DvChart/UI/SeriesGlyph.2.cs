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
	internal sealed class SeriesGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Creates a new instance of <see cref="SeriesGlyph"/> class.
		/// </summary>
		/// <param name="designer"><see cref="DvChartDesigner"/> object.</param>
		/// <param name="adorner"><see cref="DataAdorner"/> object.</param>
		/// <param name="changeType"><see cref="PlotGlyphType"/> delegate.</param>
		public SeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeType)
			: base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.SeriesGlyphLabel;
			_image = CommonResources.DvChartValues.MakeTransparentCopy();
			_changeSelectedEncodingType = changeType;
		}

		/// <summary>
		/// Set header
		/// </summary>
		public void SetHeader(string header)
		{
			_text = header;
		}

		/// <summary>
		/// Set Icon
		/// </summary>
		public void SetIcon(Bitmap icon)
		{
			_image = icon.MakeTransparentCopy();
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
				Rectangle rect = new Rectangle(bounds.Left, bounds.Top, GetItemWidth(bounds), GetItemsHeight());

				// When drawn at the bottom, the panel starts under the gauge pointers glyph
				// instead of at the client top.
				if (DrawAtBottom)
				{
					rect.Y = _adorner.GaugePointersGlyph.Bounds.Bottom;
				}
				// Places the panel just past the client area's right edge.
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
			if (_designer.SelectedPlot.DataSeries.Count > 1)
			{
				// Two extra rows beyond the series rows, e.g. 4 series give 6 item heights; zero
				// or one series still gets 3.
				itemHeight *= _designer.SelectedPlot.DataSeries.Count + 2;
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
			get { return DesignUIContexts.DvChartValuesUIContext; }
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

			if (index >= 0)
			{
				_designer.SelectedItem = _designer.GetPlotSeriesDesigner(index);
				_changeSelectedEncodingType(PlotGlyphType.Series);
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			// Returns the chart component itself when the click hit no series item.
			return index < 0 ? _designer.Component : _designer.SelectedItem;
		}
	}
}
