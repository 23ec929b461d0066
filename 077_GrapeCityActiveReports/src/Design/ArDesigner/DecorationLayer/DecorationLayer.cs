/*
 * Holds an ordered list of decoration items for a site. Adding, removing or clearing items also
 * invalidates the screen area of each item involved. Render paints them in the order they were
 * added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// Default implementation of the <see cref="IDecorationLayer"/> interface.
	/// </summary>
	internal sealed class DecorationLayer : IDecorationLayer
	{
		private readonly IDecorationLayerSite _site;
		private readonly IList<DecorationItem> _items;

		internal DecorationLayer(IDecorationLayerSite site)
		{
			if (site == null)
				throw new ArgumentNullException(nameof(site));
			_site = site;
			_items = new List<DecorationItem>();
		}
		#region IDecorationLayer Members
		public void Add<T>(T item) where T : DecorationItem
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			// A given item can appear only once, so Remove and Clear invalidate each area only
			// once.
			if (_items.Contains(item))
			{
				throw new ArgumentException("Item is already in the list");
			}
			InvalidAreaContainer container = new InvalidAreaContainer(_site);
			_items.Add(item);
			item.UpdateScreenArea(container);
		}

		public void Remove<T>(T item) where T : DecorationItem
		{
			if (_items.Contains(item))
			{
				InvalidAreaContainer container = new InvalidAreaContainer(_site);
				_items.Remove(item);
				// The item reports its old area after removal so the site repaints the spot where
				// it was drawn.
				item.UpdateScreenArea(container);
			}
		}

		public void Render(Graphics graphics)
		{
			foreach (DecorationItem item in _items)
			{
				item.PaintImpl(graphics);
			}
		}

		public void Clear()
		{
			InvalidAreaContainer container = new InvalidAreaContainer(_site);
			foreach (DecorationItem item in _items)
			{
				item.UpdateScreenArea(container);
			}
			// Areas are invalidated before the list is emptied, because the items are needed to
			// report where they were.
			_items.Clear();
		}
		#endregion
		#region IDisposable Members
		public void Dispose()
		{
			// Disposing detaches the layer from its site; the items are not cleared here.
			_site.RemoveDecorationLayer(this);
		}
		#endregion
	}
}
