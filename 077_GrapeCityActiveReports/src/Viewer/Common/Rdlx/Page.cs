/*
 * Describes a page for Graphics-based rendering; its size, orientation, interactivity, data items
 * and background color are fixed at construction, and drawing is delegated to the supplied
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Graphics;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    internal class Page : IGraphicsPage
    {
        private readonly Action<System.Drawing.Graphics, TargetDeviceKind> _draw;
        private readonly IReadOnlyList<IPageDataItem> _items;

        public IPageInteractivity Interactivity { get; }

        public string BodyBgColor { get; }

        /// <summary>
        /// bodyBgColor is null when omitted, and items and interactivity are kept as the given
        /// references rather than copies.
        /// </summary>
        public Page(Action<System.Drawing.Graphics, TargetDeviceKind> draw, SizeF size, PaperOrientation paperOrientation, IPageInteractivity interactivity, IReadOnlyList<IPageDataItem> items, string bodyBgColor = null)
        {
            _draw = draw;
            Size = size;
            PaperOrientation = paperOrientation;
            Interactivity = interactivity;
            BodyBgColor = bodyBgColor;
            _items = items;
        }

        #region IGraphicsPage Members

        public PaperOrientation PaperOrientation { get; }

        public SizeF Size { get; }

        #endregion

        #region IPage Members

        public IReadOnlyList<IPageDataItem> Items => _items;

        /// <summary>
        /// Each call runs the draw callback again with the given Graphics and device kind, and
        /// nothing is cached between calls.
        /// </summary>
        public void Render(System.Drawing.Graphics graphics, TargetDeviceKind deviceKind)
        {
            _draw(graphics, deviceKind);
        }

        #endregion
    }
}
