/*
 * Typed list of series views owned by a 3D plot area. Inserting a view points it back at that plot
 * area, and AutoLayoutZ gives each view whose Z is NaN an evenly spaced depth between 0 and 1.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class LayerCollection : CollectionBase
    {
        private PlotArea3D owner;

        public LayerCollection(PlotArea3D parent)
        {
            owner = parent;
        }

        public int Add(SeriesView newLayer)
        {
            return List.Add(newLayer);
        }

        public void Remove(SeriesView layer)
        {
            List.Remove(layer);
        }

        public SeriesView Item(int index)
        {
            return (SeriesView)List[index];
        }

        public int IndexOf(SeriesView layer)
        {
            return List.IndexOf(layer);
        }

        /// <summary>
        /// Runs after each insert, including those made through Add, so every inserted view gets
        /// the owner link.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            SeriesView layer = value as SeriesView;
            if (layer != null)
            {
                layer.seriesContainer = owner;
            }
        }

        /// <summary>
        /// evenly places z-axis-undefined layers between 0 and 1
        /// </summary>
        public void AutoLayoutZ()
        {
            ArrayList undefined = new ArrayList();

            foreach (SeriesView layer in this)
            {
                if (float.IsNaN(layer.Z))
                    undefined.Add(layer);
            }

            if (undefined.Count == 0)
                return;

            // Undefined layers are centred in equal slices in list order, and layers with a set Z
            // keep it. Example: three undefined layers get 1/6, 1/2 and 5/6.
            float step = 1.0f / undefined.Count;
            for (int i = 0; i < undefined.Count; ++i)
                ((SeriesView)undefined[i]).Z= step*(0.5f+i);
        }
    }
}
