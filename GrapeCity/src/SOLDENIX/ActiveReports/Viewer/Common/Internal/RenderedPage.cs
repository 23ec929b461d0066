/*
 * Holds a finished page: its size, orientation, interactivity, optional body background colour and
 * content items. It also holds a drawing delegate that Render invokes against a Graphics target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class RenderedPage : IRenderedPage
    {
        private readonly Action<Graphics, TargetDeviceKind> _draw;
        private readonly IReadOnlyList<IPageDataItem> _items;

        public IInteractivityProvider Interactivity { get; }

        /// <summary>
        /// Stays null unless the caller supplies it, because the constructor parameter defaults to
        /// null.
        /// </summary>
        public string? BodyBgColor { get; }

        public RenderedPage(Action<Graphics, TargetDeviceKind> draw,
            SizeF size,
            Extensibility.Rendering.Components.PaperOrientation paperOrientation,
            IInteractivityProvider interactivity,
            IReadOnlyList<IPageDataItem> items,
            string? bodyBgColor = null)
        {
            _draw = draw;
            Size = size;
            PaperOrientation = paperOrientation;
            Interactivity = interactivity;
            BodyBgColor = bodyBgColor;
            _items = items;
        }

        public Extensibility.Rendering.Components.PaperOrientation PaperOrientation { get; }

        public SizeF Size { get; }

        /// <summary>
        /// Returns the same list instance passed to the constructor, so any later changes the
        /// caller makes to a mutable backing list show up here.
        /// </summary>
        public IReadOnlyList<IPageDataItem> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Each call forwards to the stored delegate, so a page can be rendered repeatedly onto
        /// different Graphics objects or device kinds.
        /// </summary>
        public void Render(Graphics graphics, TargetDeviceKind deviceKind)
        {
            _draw(graphics, deviceKind);
        }
    }
}
