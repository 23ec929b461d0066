/*
 * Passes items through to a shared DecorationLayer and remembers which ones it added, so Clear and
 * Dispose remove only those items and leave the other items in the shared layer.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// Wraps a <see cref="DecorationLayer"/> and keeps track of the items added through it.
	/// </summary>
	internal class DecorationLayerWrapper : IDecorationLayer
	{
		private readonly DecorationLayer _decorationLayer;
		private readonly List<DecorationItem> _decorationItemList = new List<DecorationItem>();

		public DecorationLayerWrapper(DecorationLayer decorationLayer)
		{
			_decorationLayer = decorationLayer;
		}

		#region IDecorationLayer Members

		public void Add<T>(T item) where T : DecorationItem
		{
			_decorationItemList.Add(item);
			_decorationLayer.Add(item);
		}
		public void Remove<T>(T item) where T : DecorationItem
		{
			_decorationItemList.Remove(item);
			_decorationLayer.Remove(item);
		}

		/// <summary>
		/// Intentionally empty, because the wrapped layer paints every item, including those added
		/// through this wrapper.
		/// </summary>
		public void Render(Graphics graphics)
		{
		}

		public void Clear()
		{
			foreach (DecorationItem decorationItem in _decorationItemList)
			{
				_decorationLayer.Remove(decorationItem);
			}
			_decorationItemList.Clear();
		}
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Disposing removes this wrapper's items from the shared layer; the wrapped layer itself
		/// stays alive.
		/// </summary>
		public void Dispose()
		{
			Clear();
		}
		#endregion
	}
}
