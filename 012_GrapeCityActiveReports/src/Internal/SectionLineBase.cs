/*
 * Base for drawings that run vertically from one report section to another, across pages. For each
 * page, CreateDrawInstances walks that page's draw contexts in registry order. A start-section
 * context opens a DrawInstance where this line's recorded control position falls in the drawn
 * slice, an end-section context closes open spans, and some contexts force running spans to end.
 * Spans still open are then stretched to the vertical bounds of the page's relevant contexts. A
 * subclass draws _instances and then calls ClearDrawInstances, which keeps only unfinished spans,
 * marked Continued, so state carries from one Render call to the next.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    // The section document's page (the core document holds a Page too).
    using Page = GrapeCity.ActiveReports.Document.Section.Page;
    internal abstract class SectionLineBase
    {
        private readonly SectionBoundary _start;
        private readonly SectionBoundary _end;
        private int[] _sectionsStructure;
        private readonly int _identity;
        /// <summary>
        /// Spans for the current page; Continued entries from the previous page stay here between
        /// calls.
        /// </summary>
        protected List<DrawInstance> _instances= new List<DrawInstance>();
        protected float _lineWeight;
        protected LineStyle _lineStyle;
        protected Color _color;
        private float _upperBound;
        private float _bottomBound;
        /// <summary>
        /// A static counter shared by all subclasses; each new object takes its current value as
        /// Identity, so identities run 0, 1, 2… in construction order.
        /// </summary>
        private static int _controlsCount;

        public SectionLineBase(SectionBoundary start, SectionBoundary end, float lineWeight, LineStyle lineStyle, Color color)
        {
            _identity = _controlsCount;
            _controlsCount++;
            _start = start;
            _end = end;
            _lineWeight = lineWeight;
            _lineStyle = lineStyle;
            _color = color;
        }

        /// <summary>
        /// Matched against ControlPosition.ControlIdentity in the draw contexts to find where this
        /// drawing's anchor was placed.
        /// </summary>
        public int Identity => _identity;

        public SectionBoundary Start => _start;

        public SectionBoundary End => _end;

        public abstract void Render(Page page, DeviceInfo info, ITextLayoutService textLayout,
            IImageConverterService imageConverterService, DrawContextRegistry drawingLog, ICollection<CanvasItem> backitems);

        /// <summary>
        /// UnFinished and Continued spans become Continued for the next page, and all others are
        /// dropped. i is stepped back after Remove so that the element shifted into slot i is not
        /// skipped.
        /// </summary>
        protected void ClearDrawInstances()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                var instance = _instances[i];
                DrawInstanceState state = instance.State;
                if (state == DrawInstanceState.UnFinished || state == DrawInstanceState.Continued)
                {
                    instance.State = DrawInstanceState.Continued;
                }
                else
                {
                    _instances.Remove(instance);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns the smallest PageOffset.Y; it reads contexts[0], so the list must not be empty.
        /// </summary>
        private static float CalcUpperBound(IList<SectionDrawContext> contexts)
        {
            float result = contexts[0].PageOffset.Y;
            foreach (SectionDrawContext context in contexts)
            {
                float position = context.PageOffset.Y;
                result = result > position ? position : result;
            }

            return result;
        }

        /// <summary>
        /// Returns the largest bottom of a drawn slice, which is its offset plus its drawn height;
        /// for example, offset 1.0 drawing from 0.5 to 2.0 gives 2.5. It starts from 0, so the
        /// result is never negative.
        /// </summary>
        private static float CalcBottomBound(IList<SectionDrawContext> contexts)
        {
            float result = 0;
            foreach (SectionDrawContext context in contexts)
            {
                float position = context.PageOffset.Y + context.DrawEndPosition - context.DrawStartPosition;
                result = result < position ? position : result;
            }

            return result;
        }

        /// <summary>
        /// The start section's type picks the contexts that set the bounds. GroupHeader uses group
        /// headers plus Odd and Even; GroupFooter adds GroupFooter and Detail to those; Page uses
        /// every context on the page. With no contexts, both bounds are 0.
        /// </summary>
        private void CalculateBounds(Page page, DrawContextRegistry drawingLog)
        {
            List<SectionDrawContext> contexts = null;
            switch (Start.SectionType)
            {
                case SectionType.GroupHeader:
                    contexts = drawingLog.GetDrawContexts(page, SectionType.GroupHeader);
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.Odd));
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.Even));
                    break;
                case SectionType.GroupFooter:
                    contexts = drawingLog.GetDrawContexts(page, SectionType.GroupFooter);
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.Detail));
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.GroupHeader));
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.Odd));
                    contexts.AddRange(drawingLog.GetDrawContexts(page, SectionType.Even));
                    break;
                case SectionType.Page:
                    contexts = drawingLog.GetDrawContexts(page);
                    break;
            }

            if (contexts.Count > 0)
            {
                _bottomBound = CalcBottomBound(contexts);
                _upperBound = CalcUpperBound(contexts);
            }
            else
            {
                _bottomBound = 0;
                _upperBound = 0;
            }
        }

        /// <summary>
        /// Forced ending runs first, so a repeat of the start section closes the previous span at
        /// its top before opening a new one. When start and end are the same section, a span opened
        /// here is also ended in the same call.
        /// </summary>
        private void ProcessDrawContext(SectionDrawContext context)
        {
            if (IfForcedEnding(context))
            {
                EndRunningInstances(context);
            }

            if (context.SectionIdentity == Start.SectionIdentity)
            {
                ProcessStartContext(context);
            }

            if (context.SectionIdentity == End.SectionIdentity)
            {
                ProcessEndContext(context);
            }
        }

        /// <summary>
        /// Returns the index of a section identity in _sectionsStructure, or -1 if it is absent.
        /// </summary>
        private int IndexOf(int value)
        {
            for (int i = 0; i < _sectionsStructure.Length; i++)
            {
                if (_sectionsStructure[i] == value)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// There are two triggers: this is the start section again with the anchor inside its drawn
        /// slice, or the end is an Even section and this Even context comes later in the section
        /// structure. For example, with structure [5, 8, 12], end 8 and context 12, the indexes
        /// compare as 1 &lt; 2, so running spans end.
        /// </summary>
        private bool IfForcedEnding(SectionDrawContext context)
        {
            bool startEvent = false;
            if (context.SectionIdentity == Start.SectionIdentity)
            {
                PointF position = GetPosition(context);
                startEvent =  position.Y >= context.DrawStartPosition &&
                           position.Y <= context.DrawEndPosition;
            }

            bool forceEvent = false;
            if (End.SectionType == SectionType.Even && context.SectionType == SectionType.Even)
            {
                forceEvent = IndexOf(End.SectionIdentity) < IndexOf(context.SectionIdentity);
            }

            return startEvent || forceEvent;
        }

        /// <summary>
        /// Returns the anchor's location in the section with Y clamped to the section height, or
        /// (-1, -1) when none is recorded; if several match, the last one wins.
        /// </summary>
        private PointF GetPosition(SectionDrawContext context)
        {
            PointF result = new PointF(-1, -1);
            foreach (ControlPosition position in context.ControlPositions)
            {
                if (position.ControlIdentity == Identity)
                {
                    result = position.Location;
                    if (result.Y > context.SectionHeight)
                        result.Y = context.SectionHeight;
                }
            }

            return result;
        }

        /// <summary>
        /// A span opens only when the anchor lies within the part of the section drawn on this
        /// page. Its page Y is the section's offset plus the anchor's distance below the drawn
        /// start; for example, offset 3, anchor 0.5 and a drawn start of 0.2 give 3.3.
        /// </summary>
        private void ProcessStartContext(SectionDrawContext start)
        {
            PointF position = GetPosition(start);
            if (position.Y >= start.DrawStartPosition && 
                position.Y <= start.DrawEndPosition)
            {
                DrawInstance instance = new DrawInstance();
                instance.State = DrawInstanceState.Started;
                instance.Start = start.PageOffset.Y + position.Y - start.DrawStartPosition;
                instance.X = start.PageOffset.X + position.X;
                _instances.Add(instance);
            }
        }

        /// <summary>
        /// Only Started and Continued spans change: Started becomes Complete and Continued becomes
        /// JustFinished, while spans that have already ended keep their End.
        /// </summary>
        private static void EndInstance(DrawInstance instance, float endPosition)
        {
            switch (instance.State)
            {
                case DrawInstanceState.Started:
                    instance.End = endPosition;
                    instance.State = DrawInstanceState.Complete;
                    break;
                case DrawInstanceState.Continued:
                    instance.End = endPosition;
                    instance.State = DrawInstanceState.JustFinished;
                    break;
            }
        }

        /// <summary>
        /// Every open span ends at the anchor's page Y, whichever section opened it.
        /// </summary>
        private void ProcessEndContext(SectionDrawContext end)
        {
            PointF position = GetPosition(end);
            if (position.Y >= end.DrawStartPosition && 
                position.Y <= end.DrawEndPosition)
            {
                float endPosition = end.PageOffset.Y + position.Y - end.DrawStartPosition;
                foreach (DrawInstance crossSectionLineInstance in _instances)
                {
                    EndInstance(crossSectionLineInstance, endPosition);
                }
            }
        }

        /// <summary>
        /// Ends running spans at the top of this context, except that a Continued span is removed
        /// when the context is repeated. It iterates over a copy because of those removals.
        /// </summary>
        private void EndRunningInstances(SectionDrawContext context)
        {
            float endPosition = context.PageOffset.Y;
            foreach (DrawInstance instance in _instances.ToArray())
            {
                if (instance.State == DrawInstanceState.Continued && context.IsRepeated)
                {
                    _instances.Remove(instance);
                }
                else
                {
                    EndInstance(instance, endPosition);
                }
            }
        }

        protected void CreateDrawInstances(Page page, DrawContextRegistry drawingLog)
        {
            IList<SectionDrawContext> pageContexts = drawingLog.GetDrawContexts(page);
            // The section structure is refreshed before the contexts are processed because IndexOf
            // reads it.
            _sectionsStructure = drawingLog.GetSectionsStructure();
            foreach (SectionDrawContext context in pageContexts)
            {
                ProcessDrawContext(context);
            }

            if (_instances.Count == 0)
                return;

            CalculateBounds(page, drawingLog);

            // Continued spans cover the whole bounds, new Started spans become UnFinished and run
            // to the bottom bound, and JustFinished spans start at the upper bound; Complete spans
            // keep their own ends.
            foreach (DrawInstance instance in _instances)
            {
                switch (instance.State)
                {
                    case DrawInstanceState.Continued:
                        instance.End = _bottomBound;
                        instance.Start = _upperBound;
                        break;
                    case DrawInstanceState.Started:
                        instance.State = DrawInstanceState.UnFinished;
                        instance.End = _bottomBound;
                        break;
                    case DrawInstanceState.JustFinished:
                        instance.Start = _upperBound;
                        break;
                }
            }
        }
    }
}
