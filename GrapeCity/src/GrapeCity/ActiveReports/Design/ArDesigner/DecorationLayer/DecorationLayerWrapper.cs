/*
 * Tracks the items added through it to a shared DecorationLayer, so Clear and Dispose remove only
 * those items and leave the rest on the layer. Render draws nothing here; painting happens through
 * the underlying layer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
    internal class DecorationLayerWrapper : IDecorationLayer, IDisposable
    {
        public DecorationLayerWrapper(DecorationLayer decorationLayer)
        {
            _decorationLayer = decorationLayer;
        }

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

        public void Render(Graphics graphics)
        {
        }

        public void Clear()
        {
            // Each removal invalidates that item's area on the layer's site; the layer itself
            // stays in use.
            foreach (var item in _decorationItemList)
            {
                _decorationLayer.Remove(item);
            }
            _decorationItemList.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        private readonly DecorationLayer _decorationLayer;
        private readonly List<DecorationItem> _decorationItemList = new List<DecorationItem>();
    }
}
