/*
 * Keeps a list of decoration items drawn over a site, and invalidates each item's screen area
 * whenever it is added, removed or cleared, so the site repaints where the item appears or
 * disappears. Render paints the items in insertion order, and Dispose detaches the layer from its
 * site.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal sealed class DecorationLayer : IDecorationLayer, IDisposable
	{
		private readonly IDecorationLayerSite _site;

		private readonly IList<DecorationItem> _items;

		internal DecorationLayer(IDecorationLayerSite site)
		{
			if (site == null)
			{
				throw new ArgumentNullException("site");
			}
			this._site = site;
			this._items = new List<DecorationItem>();
		}

		public void Add<T>(T item) where T : DecorationItem
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// Duplicates are rejected, so each item is painted once per render.
			if (this._items.Contains(item))
			{
				throw new ArgumentException("Item is already in the list");
			}
			InvalidAreaContainer container = new InvalidAreaContainer(this._site);
			this._items.Add(item);
			// Each rectangle the item reports goes straight to the site's Invalidate.
			item.UpdateScreenArea(container);
		}

		public void Remove<T>(T item) where T : DecorationItem
		{
			// Removing an item that is not in the list does nothing.
			if (this._items.Contains(item))
			{
				InvalidAreaContainer container = new InvalidAreaContainer(this._site);
				this._items.Remove(item);
				item.UpdateScreenArea(container);
			}
		}

		public void Render(Graphics graphics)
		{
			foreach (DecorationItem item in this._items)
			{
				item.PaintImpl(graphics);
			}
		}

		public void Clear()
		{
			InvalidAreaContainer container = new InvalidAreaContainer(this._site);
			// Areas are invalidated while the items are still listed, before the list is emptied.
			foreach (DecorationItem item in this._items)
			{
				item.UpdateScreenArea(container);
			}
			this._items.Clear();
		}

		public void Dispose()
		{
			this._site.RemoveDecorationLayer(this);
		}
	}
}
