/*
 * Exposes a report body to the renderer through IBody: its height, column count, column spacing,
 * style and report items. The first constructor takes items, style and height from a Body
 * definition; the second takes them directly and can flag the body as the last Fpl page. Service
 * lookups, style creation and item creation all go through the shared rendering context, with the
 * data scope passed along for expression evaluation. The style is built on first use and cached,
 * while items are requested from the context again on every read.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BodyComponent : RenderComponent, IBody
    {
        /// <summary>
        /// Stays null when the second constructor is used, so Definition returns null for
        /// components built from separate items, style and height.
        /// </summary>
        private readonly Body _definition;
        private readonly ReportItemCollection _reportItems;
        private readonly Style _style;
        private readonly Length _height;
        /// <summary>
        /// Set only by the second constructor; when true, the ReportItems getter marks each
        /// FixedPage it produces as the last Fpl page.
        /// </summary>
        private readonly bool _lastFplPage;
        private readonly IReportRenderingContext _context;
        private readonly IDataScopeInternal _dataScope;

        /// <summary>
        /// Created on the first read of IBody.Style and reused after that.
        /// </summary>
        private IStyle _bodyStyle;
        private static readonly Length ColumnSpacingLength = new Length("0.5in");
        private int _columns;
        private Length _columnSpacing;

        public BodyComponent(Body bodyDefinition, IReportRenderingContext context, IDataScopeInternal dataScope, int columns, Length columnSpacing)
        {
            if (bodyDefinition == null)
            {
                throw new System.ArgumentNullException(nameof(bodyDefinition));
            }

            if (context == null)
            {
                throw new System.ArgumentNullException(nameof(context));
            }

            if (dataScope == null)
            {
                throw new System.ArgumentNullException(nameof(dataScope));
            }

            this._dataScope = dataScope;
            this._definition = bodyDefinition;
            this._reportItems = bodyDefinition.ReportItems;
            this._style = bodyDefinition.Style;
            this._height = bodyDefinition.Height;
            _context = context;
            _columns = columns;
            _columnSpacing = columnSpacing;
        }

        /// <summary>
        /// Builds the body from separate items, style and height instead of a Body definition;
        /// unlike the first constructor it does not check those values for null.
        /// </summary>
        public BodyComponent(ReportItemCollection defReportItems, Style defStyle, Length defHeight, IReportRenderingContext context, IDataScopeInternal dataScope, int columns, Length columnSpacing, bool lastFplPage)
        {
            if (context == null)
            {
                throw new System.ArgumentNullException(nameof(context));
            }

            if (dataScope == null)
            {
                throw new System.ArgumentNullException(nameof(dataScope));
            }

            this._dataScope = dataScope;
            this._reportItems = defReportItems;
            this._style = defStyle;
            this._height = defHeight;
            this._lastFplPage = lastFplPage;
            _context = context;
            _columns = columns;
            _columnSpacing = columnSpacing;
        }

        public Body Definition => _definition;

        public override object GetService(System.Type serviceType)
        {
            return _context.GetService(serviceType);
        }

        Length IBody.Height => _height;

        int IBody.Columns => _columns;

        /// <summary>
        /// An undefined spacing falls back to the fixed 0.5 inch; a defined one is returned as is.
        /// </summary>
        Length IBody.ColumnSpacing => _columnSpacing.IsUndefined ? ColumnSpacingLength : _columnSpacing;

        /// <summary>
        /// The data scope must implement IExpressionEvaluatorService or the cast throws; the style
        /// is created once through the context and cached.
        /// </summary>
        IStyle IBody.Style => _bodyStyle ?? (_bodyStyle = _context.CreateStyle(this._style, (IExpressionEvaluatorService)this._dataScope));

        /// <summary>
        /// Gets report items in this body.
        /// </summary>
        /// <seealso cref="ActiveReports.Extensibility.Rendering.Components.IReportItemContainer.ReportItems" />
        public IEnumerable<IReportItem> ReportItems
        {
            get
            {
                // Items are requested from the context on every read; nothing in this class caches
                // them.
                var items = _context.CreateReportItems(this._reportItems, this._dataScope);
                if (_lastFplPage)
                {
                    foreach (var item in items)
                    {
                        if (item is GrapeCity.ActiveReports.Rendering.Components.FixedPage fixedPage)
                        {
                            fixedPage.MarkAsLastFplPage();
                        }
                    }
                }

                return items;
            }
        }
    }
}
