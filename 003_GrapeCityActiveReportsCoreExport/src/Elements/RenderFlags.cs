/*
 * Carries RenderOptions bits, row and column spans and an attribute collection through renderer
 * calls. AddFlags and RemoveFlags return new values with bits set or cleared and leave the
 * receiver unchanged. The copies share the same NameValueCollection instance, so attributes added
 * through one value are seen by the other.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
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
    internal struct RenderFlags
    {
        private RenderOptions flags;

        private int rowSpan;

        private int colSpan;

        private NameValueCollection attributes;

        /// <summary>
        /// Every copy of Empty shares one attribute collection, so adding attributes to it changes
        /// them for all users of Empty.
        /// </summary>
        public static readonly RenderFlags Empty = new RenderFlags(RenderOptions.None);

        public RenderOptions Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        public int ColSpan
        {
            get
            {
                return this.colSpan;
            }
            set
            {
                this.colSpan = value;
            }
        }

        public int RowSpan
        {
            get
            {
                return this.rowSpan;
            }
            set
            {
                this.rowSpan = value;
            }
        }

        public NameValueCollection Attributes
        {
            get
            {
                return this.attributes;
            }
        }

        /// <summary>
        /// Both this constructor and the three-argument one create a fresh collection, while the
        /// overloads taking attributes store the given reference as is, including null.
        /// </summary>
        public RenderFlags(RenderOptions flags)
                : this(flags, 0, 0,
            new NameValueCollection())
        {
        }

        public RenderFlags(RenderOptions flags, NameValueCollection attributes)
                : this(flags, 0, 0,
            attributes)
        {
        }

        public RenderFlags(RenderOptions flags, int rowSpan, int colSpan)
        {
            this.flags = flags;
            this.rowSpan = rowSpan;
            this.colSpan = colSpan;
            this.attributes = new NameValueCollection();
        }

        public RenderFlags(RenderOptions flags, int rowSpan, int colSpan, NameValueCollection attributes)
        {
            this.flags = flags;
            this.rowSpan = rowSpan;
            this.colSpan = colSpan;
            this.attributes = attributes;
        }

        /// <summary>
        /// Setting bits that are already set has no effect; for example HideOverflowStyle plus
        /// ForceRelative gives both bits, and removing HideOverflowStyle afterwards leaves only
        /// ForceRelative.
        /// </summary>
        public RenderFlags AddFlags(RenderOptions newFlags)
        {
            return new RenderFlags(this.flags | newFlags, this.rowSpan, this.colSpan, this.attributes);
        }

        public RenderFlags RemoveFlags(RenderOptions removeFlags)
        {
            return new RenderFlags(this.flags & ~removeFlags, this.rowSpan, this.colSpan, this.attributes);
        }
    }
}
