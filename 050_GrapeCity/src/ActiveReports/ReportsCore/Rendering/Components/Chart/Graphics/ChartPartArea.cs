/*
 * Describes one chart part as an image-map area. Its id is the part's enum name, and its
 * coordinates are a flat array read four at a time as left, top, right and bottom. The shape is
 * always reported as a rectangle. One constructor takes a single rectangle, one takes a collection
 * of rectangles (two give eight values), and one copies raw floats as given. A null collection
 * leaves Coordinates null and NumberPartChart at 0.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;


namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics
{
    public sealed class ChartPartArea
    {
        private readonly float[] _coordinates;

        private readonly string _id;
        
        public int NumberPartChart { get; set; }

        public ChartPartArea(ChartParts partType, System.Drawing.RectangleF bounds, int numberPartChart = 0): this(partType)
        {
            _coordinates = new float[4];
            _coordinates[0] = bounds.Left;
            _coordinates[1] = bounds.Top;
            _coordinates[2] = bounds.Right;
            _coordinates[3] = bounds.Bottom;
            NumberPartChart = numberPartChart;
        }
        public ChartPartArea(ChartParts partType, ICollection<System.Drawing.RectangleF> bounds, int numberPartChart = 0) : this(partType)
        {
            if (bounds == null) return;
            NumberPartChart = numberPartChart;
            _coordinates = new float[bounds.Count * 4];
            int i = 0;
            foreach (System.Drawing.RectangleF bound in bounds) {
                _coordinates[i] = bound.Left;
                _coordinates[i + 1] = bound.Top;
                _coordinates[i + 2] = bound.Right;
                _coordinates[i + 3] = bound.Bottom;
                i += 4;
            }
        }
        public ChartPartArea(ChartParts partType, ICollection<float> bounds, int numberPartChart = 0) : this(partType)
        {
            if (bounds == null) return;
            NumberPartChart = numberPartChart;
            _coordinates = new float[bounds.Count];
            int i = 0;
            foreach (float bound in bounds)
            {
                _coordinates[i] = bound;
                i ++;
            }
        }

        private ChartPartArea(ChartParts partType)
        {
            // Enum.GetName returns null for a value that is not defined in ChartParts, which
            // leaves Id null.
            this._id = Enum.GetName(typeof(ChartParts), partType);
        }
        
        public float[] Coordinates
        {
            get { return this._coordinates; }
        }

        /// <summary>
        /// Reports Rectangle whatever the number of coordinates.
        /// </summary>
        public ImageMapShape Shape
        {
            get { return ImageMapShape.Rectangle; }
        }
        public string Id
        {
            get { return this._id; }
        }
    }

}
