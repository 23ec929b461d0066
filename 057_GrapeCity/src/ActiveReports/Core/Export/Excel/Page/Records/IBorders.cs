/*
 * Declares border formatting for a cell format. The Color, ColorIndex, LineStyle and Weight
 * properties read or write a border attribute with no edge given, while each Get/Set method pair
 * reads or writes the same attribute for one edge chosen by a BordersIndex. ICellFormat exposes an
 * instance through its Borders property.
 */
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IBorders
    {
        Color Color { get; set; }
        int ColorIndex { get; set; }
        GrapeCity.SharpCells.BorderLineStyle LineStyle { get; set; }

        GrapeCity.SharpCells.BorderWeight Weight { get; set; }

        /// <summary>
        /// The index picks one BordersIndex value, EdgeTop (0) through DiagonalUp (7); Count (8) is
        /// also a member of that enum.
        /// </summary>
        Color GetColor(GrapeCity.SharpCells.BordersIndex index);

        void SetColor(GrapeCity.SharpCells.BordersIndex index, Color color);

        int GetColorIndex(GrapeCity.SharpCells.BordersIndex index);

        void SetColorIndex(GrapeCity.SharpCells.BordersIndex index, int colorIndex);

        GrapeCity.SharpCells.BorderLineStyle GetLineStyle(GrapeCity.SharpCells.BordersIndex index);

        void SetLineStyle(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderLineStyle lineStyle);

        GrapeCity.SharpCells.BorderWeight GetWeight(GrapeCity.SharpCells.BordersIndex index);

        void SetWeight(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderWeight borderWeight);
    }
}
