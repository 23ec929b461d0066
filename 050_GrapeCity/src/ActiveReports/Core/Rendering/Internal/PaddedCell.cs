/*
 * Wraps a legend component with a padding. It measures the component inside a constraint reduced
 * by that padding and draws it inside its arranged bounds reduced by the same padding. The size it
 * stores is what LegendRow adds up into a row size.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class PaddedCell
	{
		public PaddedCell(IMapSizedComponent item) 
			: this(item, default(MapPadding))
		{
		}

		public PaddedCell(IMapSizedComponent item, MapPadding padding)
		{
			if(item == null) throw new ArgumentNullException(nameof(item));

			Item = item;
			Padding = padding;
		}

		public IMapSizedComponent Item
		{
			get;
			private set;
		}

		public MapPadding Padding
		{
			get;
			private set;
		}

		public SizeF MeasuredSize
		{
			get;
			private set;
		}

		public RectangleF ArrangedBounds
		{
			get;
			private set;
		}

		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constaints)
		{
			// The inner constraint never goes below zero, and the result is clamped back to the
			// outer constraint. With a constraint of 500 by 100, a padding width of 40 and height
			// of 20, and an item returning 600 by 50, the result is 500 by 70.
			var measured = this.Item.Measure(tm, canvas, new SizeF(Math.Max(constaints.Width - this.Padding.Width, 0), Math.Max(constaints.Height - this.Padding.Height, 0)));
			var size = new SizeF(Math.Min(measured.Width + this.Padding.Width, constaints.Width), Math.Min(measured.Height + this.Padding.Height, constaints.Height));
			this.MeasuredSize = size;
			return size;
		}

		public void Arrange(ITextMetricsProvider tm, RectangleF bounds)
		{
			this.ArrangedBounds = bounds;
		}

		public void Render(IMapRenderDevice context) 
		{
			// The padding is removed from the arranged bounds, with width and height floored at
			// zero, before the item draws.
			var bounds = new RectangleF(
				this.ArrangedBounds.Left + this.Padding.Left,
				this.ArrangedBounds.Top + this.Padding.Top,
				 Math.Max(this.ArrangedBounds.Width - this.Padding.Width, 0),
				Math.Max(this.ArrangedBounds.Height - this.Padding.Height, 0));

			this.Item.Render(context, bounds);
		}
	}
}
