/*
 * A RenderContext whose body output goes to a caller-supplied StringBuilder rather than to a page.
 * The constructor wraps pageContent in a StringWriter and an HtmlWriter with a tab character, so
 * everything written through BodyWriter is appended to that builder. It also keeps the main
 * rendering context, the page number and the active URI, which GetRelativeUri uses to express
 * links relative to the output location.
 */
using System;
using System.Buffers;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal sealed class DeferredRenderContext : RenderContext
    {
        private readonly HtmlRenderingContext mainContext;

        private readonly HtmlWriter bodyWriter;

        private readonly System.Uri activeUri;

        private readonly int pageNumber;

        private readonly bool isPageLast;

        private readonly System.Drawing.RectangleF bounds;

        private readonly bool isSnapshotLimitedInteractivity;

        public HtmlMainContext MainContext
        {
            get
            {
                return this.mainContext;
            }
        }

        public string GetRelativeUri(System.Uri toUri)
        {
            if (this.activeUri.IsAbsoluteUri)
            {
                return this.activeUri.MakeRelativeUri(toUri).ToString();
            }
            if (!toUri.IsAbsoluteUri)
            {
                return toUri.ToString();
            }
            return this.activeUri.ToString();
        }

        public HtmlWriter BodyWriter
        {
            get
            {
                return this.bodyWriter;
            }
        }

        public int PageNumber
        {
            get
            {
                return this.pageNumber;
            }
        }

        public bool IsPageLast
        {
            get
            {
                return this.isPageLast;
            }
        }

        public System.Drawing.RectangleF Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        public bool IsSnapshotLimitedInteractivity
        {
            get
            {
                return this.isSnapshotLimitedInteractivity;
            }
        }

        /// <summary>
        /// The StringBuilder is owned by the caller, which reads the rendered markup from it after
        /// rendering through this context.
        /// </summary>
        public DeferredRenderContext(HtmlRenderingContext htmlRenderingExtensionContext, System.Uri activeUri, int pageNumber, System.Text.StringBuilder pageContent)
        {
            this.mainContext = htmlRenderingExtensionContext;
            this.pageNumber = pageNumber;
            this.bodyWriter = new HtmlWriter(new System.IO.StringWriter(pageContent), '\t');
            this.activeUri = activeUri;
        }
    }
}
