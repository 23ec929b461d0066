/*
 * Builds a matrix's layout: a full layout from its data cells when it has any, otherwise a
 * divisible block of the matrix's size filled with placeholders.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class MatrixLayoutExtensions
    {
        public static ILayoutGroup<ILayoutGroup<ILayoutItem>> MatrixLayout(this LayoutContext2 context, IMatrix ds)
        {
            if (ds.DataCells.Any())
            {
                var layout = new MatrixLayoutBuilder(context, ds);
                return layout.BuildLayout();
            }

            // The casts truncate the twip sizes to whole numbers.
            var width = (int)ds.Width.ToTwips();
            var height = (int)ds.Height.ToTwips();
            
            // Each piece ignores its width and height and uses PlaceholderItem.Instance.
            return LayoutExtensions3.Divisible<ILayoutItem>(width, height, (w, h) => PlaceholderItem.Instance);
        }
    }
}
