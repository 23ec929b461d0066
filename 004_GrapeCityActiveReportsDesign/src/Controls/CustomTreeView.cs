/*
 * A tree view that offers its colors to the theming interface as four colorable elements: the
 * tree's background and foreground, and the tree item's background and foreground. Each element
 * carries a setter that writes BackColor, ForeColor, SelectedColor or SelectedTextColor. It
 * reports no child controls.
 */
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class CustomTreeView : TreeView, IColorableControl
    {
        public Action<IColorableControl> ReApplyColors { get; set; }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Because GetElements is an iterator, the border is cleared only when enumeration
            // starts, not when the method is called.
            BorderStyle = BorderStyle.None;

            yield return new ColorableElement
            {
                ControlType = ControlType.TreeView,
                ElementType = ElementType.Background,
                ApplyColor = color => BackColor = color
            };

            yield return new ColorableElement
            {
                ControlType = ControlType.TreeView,
                ElementType = ElementType.Foreground,
                ApplyColor = color => ForeColor = color
            };

            yield return new ColorableElement
            {
                ControlType = ControlType.TreeViewItem,
                ElementType = ElementType.Background,
                ApplyColor = color => SelectedColor = color
            };

            yield return new ColorableElement
            {
                ControlType = ControlType.TreeViewItem,
                ElementType = ElementType.Foreground,
                ApplyColor = color => SelectedTextColor = color
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// These default to the system highlight colors until the tree item elements assign new
        /// ones.
        /// </summary>
        public Color SelectedTextColor { get; set; } = Color.FromKnownColor(KnownColor.HighlightText);
        public Color SelectedColor { get; set; } = Color.FromKnownColor(KnownColor.Highlight);
    }
}
