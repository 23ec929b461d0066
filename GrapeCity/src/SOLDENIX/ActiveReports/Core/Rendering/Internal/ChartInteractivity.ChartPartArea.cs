using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using DrawingSizeF = System.Drawing.SizeF;
using DrawingPoint = System.Drawing.Point;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics
{
        public sealed class ChartPartArea
        {
            private readonly float[] _coordinates;
            private readonly string _id;

            public int NumberPartChart { get; set; }

            /// <summary>
            /// A single rectangle is stored as four values: left, top, right and bottom.
            /// </summary>
            public ChartPartArea(ChartParts partType, RectangleF bounds, int numberPartChart = 0)
                : this(partType)
            {
                _coordinates = new float[4];
                _coordinates[0] = bounds.Left;
                _coordinates[1] = bounds.Top;
                _coordinates[2] = bounds.Right;
                _coordinates[3] = bounds.Bottom;
                NumberPartChart = numberPartChart;
            }

            /// <summary>
            /// Coordinates hold four values per rectangle, one after another. A null collection
            /// leaves Coordinates null and NumberPartChart at 0.
            /// </summary>
            public ChartPartArea(ChartParts partType, ICollection<RectangleF> bounds, int numberPartChart = 0)
                : this(partType)
            {
                if (bounds == null)
                    return;
                NumberPartChart = numberPartChart;
                _coordinates = new float[bounds.Count*4];
                int i = 0;
                foreach (var bound in bounds)
                {
                    _coordinates[i] = bound.Left;
                    _coordinates[i + 1] = bound.Top;
                    _coordinates[i + 2] = bound.Right;
                    _coordinates[i + 3] = bound.Bottom;
                    i += 4;
                }
            }

            /// <summary>
            /// The values are copied as given, with no check that their count is a multiple of
            /// four. A null collection leaves Coordinates null.
            /// </summary>
            public ChartPartArea(ChartParts partType, ICollection<float> bounds, int numberPartChart = 0)
                : this(partType)
            {
                if (bounds == null)
                    return;
                NumberPartChart = numberPartChart;
                _coordinates = new float[bounds.Count];
                int i = 0;
                foreach (var bound in bounds)
                {
                    _coordinates[i] = bound;
                    i++;
                }
            }

            private ChartPartArea(ChartParts partType)
            {
                // The id is the enum member's name. A value with no named member gives a null id.
                _id = Enum.GetName(typeof(ChartParts), partType);
            }

            public float[] Coordinates
            {
                get { return _coordinates; }
            }

            public string Id
            {
                get { return _id; }
            }

            public Extensibility.Rendering.Interactivity.ImageMapShape Shape
            {
                get { return Extensibility.Rendering.Interactivity.ImageMapShape.Rectangle; }
            }
        }
}
