/*
 * Exposes the rendering palette to a theme manager: GetElements pairs each control type and
 * element type with a callback that writes the theme color into this instance's Colors.
 * ControlRendering.GetImpl creates this class only when a theme manager is supplied. It registers
 * the instance with themeManager.AddControl. When a service container is available, it also stores
 * the instance under its own type, so later ControlRendering objects built with a theme manager
 * reuse it. No child controls are reported. ReApplyColors only holds whatever the theming caller
 * assigns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    internal sealed class VsControlRenderingImpl : BaseControlRenderingImpl, IColorableControl
    {
        public VsControlRenderingImpl(IServiceProvider serviceProvider) :
            base(serviceProvider)
        {
        }

        /// <summary>
        /// Each call builds a new array and new delegates. The lambdas capture this instance, so
        /// applying a color changes the Colors that ControlRendering forwards as its own.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new[]
            {
                new ColorableElement() // report layers toolbar background/border
                {
                    // Start and end gradient pairs receive the same color through chained
                    // assignment, so applying color c sets both ToolbarBackgroundStart and
                    // ToolbarBackgroundEnd to c and the gradient paints flat.
                    ControlType = ControlType.LayerListToolbar,
                    ElementType = ElementType.Background,
                    ApplyColor = c => Colors.ToolbarBackgroundStart = Colors.ToolbarBackgroundEnd = c
                },
                new ColorableElement() // report layers buttons background
                {
                    ControlType = ControlType.LayerListToolbarButton,
                    ElementType = ElementType.Border,
                    ApplyColor = c => Colors.ActiveCaptionStart = c
                },
                new ColorableElement() // panel-title-toolbar background
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Background,
                    ApplyColor = c => Colors.TitleBarBackgroundStart = Colors.TitleBarBackgroundEnd = c
                },
                new ColorableElement() // panel-title-toolbar text
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Text,
                    ApplyColor = c => Colors.ActiveCaptionText = c
                },
                new ColorableElement() // panels background
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Background,
                    ApplyColor = c => Colors.ControlBackground = c
                },
                new ColorableElement() // panels border
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Border,
                    ApplyColor = c => Colors.ControlDark = c
                },
                new ColorableElement() // TabControl header (highlighted row cells)
                {
                    ControlType = ControlType.ControlRenderingHighlight,
                    ElementType = ElementType.Background,
                    ApplyColor = c => Colors.Highlight = c
                },
                new ColorableElement() // TabControl header (highlighted row cells text)
                {
                    ControlType = ControlType.ControlRenderingHighlight,
                    ElementType = ElementType.Text,
                    ApplyColor = c => Colors.HighlightText = c
                },
                new ColorableElement() // control backgrounds and toolbar buttons
                {
                    ControlType = ControlType.ControlRenderingWindow,
                    ElementType = ElementType.Background,
                    ApplyColor = c => Colors.Window = c
                },
                new ColorableElement() // control text
                {
                    ControlType = ControlType.ControlRenderingWindow,
                    ElementType = ElementType.Text,
                    ApplyColor = c => Colors.WindowText = c
                },
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // An empty sequence means theming does not descend any further from this object.
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// ControlRendering's ReApplyColors getter and setter pass straight through to this
        /// property.
        /// </summary>
        public Action<IColorableControl> ReApplyColors { get; set; }
    }
}
