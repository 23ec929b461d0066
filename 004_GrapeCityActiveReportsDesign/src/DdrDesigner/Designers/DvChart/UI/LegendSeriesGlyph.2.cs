/*
 * Draws the legend column of the chart data adorner, placed directly under the series group glyph,
 * and offers color, shape and size legend entries. _activeMenuIndex is shared state: GetMenu sets
 * it to match whichever legend designer is currently selected, GetObjectAtPoint sets it from a
 * mouse hit, and ActiveMenu and UIContext read it. A hit selects the plot's matching value
 * component, reports its type through the constructor callback, and invalidates the behavior
 * service so the adorner glyphs are repositioned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
	internal sealed class LegendSeriesGlyph : BaseDataAdornerGlyph
	{
		/// <summary>
		/// Creates a new instance of <see cref="LegendSeriesGlyph"/> class.
		/// </summary>
		/// <param name="designer"><see cref="DvChartDesigner"/> object.</param>
		/// <param name="adorner"><see cref="DataAdorner"/> object.</param>
		/// <param name="changeType"><see cref="PlotGlyphType"/> delegate.</param>
		public LegendSeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeType)
			: base(designer, adorner)
		{
			_text = Resources.Ddr.Resources.LegendsGlyphLabel;
			_image = CommonResources.DvChartEncodings.MakeTransparentCopy();
			_changeSelectedGlyphType = changeType;
		}

		/// <summary>
		/// Active menu type.
		/// </summary>
		public PlotGlyphType ActiveMenu
		{
			// Requires _activeMenuIndex to be a valid index into _menu. A negative or too-large
			// index makes the List indexer throw ArgumentOutOfRangeException.
			get { return _menu[_activeMenuIndex].GlyphType; }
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
				// The height is fixed at five item rows plus three vertical paddings. With an item
				// height of 20 and a padding of 4, this gives 100 + 12 = 112.
				int height = (GetItemHeight() * 5) + (BaseDataAdornerGlyph.FieldItemsVertPadding * 3);
				Rectangle rect = new Rectangle(bounds.Left, _adorner.SeriesGroupGlyph.Bounds.Bottom, GetItemWidth(bounds),
					height);
				// Shifting by the client width places the glyph to the right of the chart's client
				// area, as SeriesGroupGlyph also does.
				rect.X += bounds.Width;
				return rect;
			}
		}

		/// <summary>
		/// Returns UI Context owned by this glyph.
		/// </summary>
		public override Guid UIContext
		{
			get
			{
				switch (ActiveMenu)
				{
					case PlotGlyphType.Color:
						return DesignUIContexts.DvChartColorUIContext;
					case PlotGlyphType.Shape:
						return DesignUIContexts.DvChartShapeUIContext;
					case PlotGlyphType.Size:
						return DesignUIContexts.DvChartSizeUIContext;
					default:
						// Only the three legend kinds have a UI context; any other active type
						// throws.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <inheritdoc />
		internal override object GetObjectAtPoint(Point point)
		{
			// The first menu entry whose bounds contain the point wins. When none does,
			// _activeMenuIndex keeps its earlier value.
			for (int i = 0; i < _menu.Count; i++)
			{
				if (_menu[i].Bounds.Contains(point))
				{
					_activeMenuIndex = i;
					break;
				}
			}
			if (_activeMenuIndex >= 0)
			{
				_designer.SelectedItem = GetSelectedComponent(ActiveMenu);
				_changeSelectedGlyphType(ActiveMenu);
				_designer.BehaviorService.Invalidate(); // To update glyph locations
			}
			else
			{
				_designer.SelectedItem = _designer.Component;
			}

			return _designer.SelectedItem;
		}

		private System.ComponentModel.IComponent GetSelectedComponent(PlotGlyphType type)
		{
			switch (type)
			{
				case PlotGlyphType.Color:
					return _designer.GetPlotColorValue();
				case PlotGlyphType.Shape:
					return _designer.GetPlotShapeValue();
				case PlotGlyphType.Size:
					return _designer.GetPlotSizeValue();
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		private List<MainMenuItem> GetMenu()
		{
			string colorLabel = _designer.GetPlotColorValueLabel();
			string shapeLabel = _designer.GetPlotShapeValueLabel();
			string sizeLabel = _designer.GetPlotSizeValueLabel();
			var menu = new List<MainMenuItem>();
			if (ShowColor)
			{
				if (_designer.SelectedItem == _designer.SelectedPlot.ColorLegendDesigner)
				{
					_activeMenuIndex = 0;
				}

				menu.Add(new MainMenuItem(PlotGlyphType.Color) { Text = Resources.Ddr.Resources.ColorLegendGlyphLabel, 
					Item = new MenuItem() { Text = colorLabel } });
			}

			if (ShowShape)
			{
				if (_designer.SelectedItem == _designer.SelectedPlot.ShapeLegendDesigner)
				{
					_activeMenuIndex = 1;
				}

				menu.Add(new MainMenuItem(PlotGlyphType.Shape) { Text = Resources.Ddr.Resources.ShapeLegendGlyphLabel,
					Item = new MenuItem() { Text = shapeLabel } });
			}

			if (ShowSize)
			{
				if (_designer.SelectedItem == _designer.SelectedPlot.SizeLegendDesigner)
				{
					// Size is counted after color and, when shown, shape. For example, with color
					// and size shown but shape hidden, size is at index 1.
					_activeMenuIndex = ShowShape ? 2 : 1;
				}

				menu.Add(new MainMenuItem(PlotGlyphType.Size) { Text = Resources.Ddr.Resources.SizeLegendGlyphLabel,
					Item = new MenuItem() { Text = sizeLabel } });
			}

			return menu;
		}

		private class MenuItem
		{
			public Rectangle Bounds { get; set; }
		}
	}
}
