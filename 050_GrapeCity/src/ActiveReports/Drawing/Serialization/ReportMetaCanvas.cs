/*
 * Records report drawing into a serialized meta canvas while marking content that is resolved
 * separately. PreRender and PostRender bracket each layout area. They switch the canvas's target
 * device for an item aimed at another device and restore it when that area ends, and they wrap
 * dynamically hidden items in numbered groups. The nested DelayedContent collects those hidden
 * items and string patch factories. ApplyPatches turns the factories into patches, GroupVisible
 * decides whether a group is shown, and RenderDelayedContent draws delayed text with its patch.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using D = GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Mhtml;
using GrapeCity.ActiveReports.Rendering.Components;
using SD = System.Drawing;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Interfaces;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using G = GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using Rect = GrapeCity.ActiveReports.Drawing.RectangleF;
using Pen = GrapeCity.ActiveReports.Drawing.PenBase;
using RichTextBox = GrapeCity.ActiveReports.Rendering.Tools.RichTextBox;
using Document = GrapeCity.ActiveReports.Drawing.Document;
using OuterDocument = GrapeCity.ActiveReports.Drawing.OuterDocument;
using CanvasState = GrapeCity.ActiveReports.Drawing.CanvasState;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Util;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Expressions.Interfaces;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    /// <summary>
    /// Both stacks hold areas in the order they were opened, so PostRender acts only for an area
    /// that matches the most recent one pushed.
    /// </summary>
    public class ReportMetaCanvas : FilteredMetaCanvas, IReportDrawingCanvas
    {
        private readonly DelayedContent _delayedContent;
        private bool _groupStarted;
        /// <summary>
        /// Areas whose PreRender opened a group, innermost on top.
        /// </summary>
        private readonly Stack<ILayoutArea> _groupAreas = new Stack<ILayoutArea>();
        /// <summary>
        /// Areas that switched the target device; the device to return to is read from the one
        /// below.
        /// </summary>
        private readonly Stack<ILayoutArea> _areas = new Stack<ILayoutArea>();
        private TargetDeviceKind _currentDevice = TargetDeviceKind.All;
        /// <summary>
        /// Group ids already opened on this canvas, so GroupStart runs at most once per id here.
        /// </summary>
        private readonly HashSet<string> _delayedItems = new HashSet<string>();
        protected ReportMetaCanvas(IMetaCanvasItemWriter canvasSerializer, DelayedContent delayedContent, IImageWriter images, Func<Stream, SizeF> svgMeasurer) : base(canvasSerializer, images, svgMeasurer)
        {
            _delayedContent = delayedContent;
        }
        /// <summary>
        /// Wraps the stream in a FilteredBinaryCanvasSerializer; the given DelayedContent receives
        /// the hidden items tracked while rendering.
        /// </summary>
        public static ReportMetaCanvas Create(Stream outStream, DelayedContent delayedContent, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
        {
            return new ReportMetaCanvas(new FilteredBinaryCanvasSerializer(outStream), delayedContent, images, svgMeasurer);
        }

        /// <summary>
        /// Always returns true, and areas without an owning report item are left untouched.
        /// Example: an outer item on another device pushes its area, a nested item on that same
        /// device pushes nothing, and only the outer area restores the device.
        /// </summary>
        public virtual bool PreRender(ILayoutArea layoutArea)
        {
            var reportItem = layoutArea.ContentRange?.Owner;
            if (reportItem != null)
            {
                var targetDevice = reportItem.TargetDevice;
                if (_currentDevice != targetDevice)
                {
                    _areas.Push(layoutArea);
                    SetTargetDevice(targetDevice);
                    _currentDevice = targetDevice;
                }
                if (reportItem.IsDynamicallyHidden)
                {
                    // Each call registers the item anew, and the returned id is its position in
                    // the tracked list as text, e.g. "0" for the first hidden item.
                    var groupId = _delayedContent.TrackVisibility(reportItem);
                    if (!_delayedItems.Contains(groupId))
                    {
                        GroupStart(groupId);
                        _delayedItems.Add(groupId);
                        _groupStarted = true;
                        _groupAreas.Push(layoutArea);
                    }
                }
            }
            return true;
        }

        public virtual void PostRender(ILayoutArea layoutArea)
        {
            // Closes the group opened by PreRender for this same area. Open groups are tracked per
            // area, so nested groups close in order.
            if (_groupAreas.Count > 0 && _groupAreas.Peek() == layoutArea)
            {
                GroupEnd();
                _groupAreas.Pop();
                _groupStarted = _groupAreas.Count > 0;
            }
            if (_areas.Count > 0 && _areas.Peek() == layoutArea)
            {
                _areas.Pop();
                // After popping, the device of the enclosing switched area is restored, or
                // TargetDeviceKind.All, the initial value, when no switched area is left.
                var targetDevice = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : TargetDeviceKind.All;
                SetTargetDevice(targetDevice);
                _currentDevice = targetDevice;
            }
        }
        /// <summary>
        /// Collects what is resolved after rendering: dynamically hidden items addressed by
        /// index-based group ids, and string patch factories keyed by PatchTargetId.
        /// </summary>
        public class DelayedContent : IPatchCollector
        {
            private IBookmarkService _bookmarkService;
            private readonly IList<IReportItem> _dynamicHiddenItems;
            private readonly IDictionary<PatchTargetId, Func<PatchContext, StringPatch>> _patchFns;
            private readonly IDictionary<PatchTargetId, StringPatch> _patches;
            private bool _hasDelayedText;
            private int _currentPatchId = 0;

            /// <summary>
            /// True when no string patch was registered and no hidden item was tracked.
            /// </summary>
            public bool IsEmpty => !_hasDelayedText && _dynamicHiddenItems.Count == 0;
            public DelayedContent(IBookmarkService bookmarkService)
            {
                _bookmarkService = bookmarkService;
                _dynamicHiddenItems = new List<IReportItem>();
                _patchFns = new Dictionary<PatchTargetId, Func<PatchContext, StringPatch>>();
                _patches = new Dictionary<PatchTargetId, StringPatch>();
            }

            internal string TrackVisibility(IReportItem item)
            {
                _dynamicHiddenItems.Add(item);
                return (_dynamicHiddenItems.Count - 1).ToString();
            }

            /// <summary>
            /// Runs each registered factory with a context built on the bookmark service and stores
            /// the result under its id. Call it once, because Dictionary.Add throws for keys that
            /// are already present.
            /// </summary>
            public void ApplyPatches()
            {
                var context = new PatchContext(_bookmarkService);
                foreach (var patchRec in _patchFns)
                {
                    var patch = patchRec.Value(context);
                    _patches.Add(patchRec.Key, patch);
                }
            }

            /// <summary>
            /// Parses the id back to a list index. A group is visible when its item is not hidden
            /// and no tracked Rectangle that contains it, directly or through further Rectangles,
            /// is hidden. For example, an item inside a visible Rectangle that sits in a hidden one
            /// returns false.
            /// </summary>
            public bool GroupVisible(string groupId)
            {
                if ((!int.TryParse(groupId, out var itemIndex) || !_dynamicHiddenItems[itemIndex].Hidden)
                    && !CheckContainerReportItems(_dynamicHiddenItems[itemIndex]))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Walks upward only through Rectangles that were themselves tracked as dynamically
            /// hidden items; other containers are not considered.
            /// </summary>
            private bool CheckContainerReportItems(IReportItem reportItem)
            {
                foreach (var contaiterItem in _dynamicHiddenItems.Where(item => item is GrapeCity.ActiveReports.Rendering.Components.Rectangle))
                {
                    if (((GrapeCity.ActiveReports.Rendering.Components.Rectangle)contaiterItem).ReportItems.Contains(reportItem) && (contaiterItem.Hidden || CheckContainerReportItems(contaiterItem)))
                    {
                        return true;
                    }
                }
                return false;
            }

            void IPatchCollector.AddStringPatch(PatchTargetId id, Func<PatchContext, StringPatch> createPatch)
            {
                _hasDelayedText = true;
                // Dictionary.Add throws on a repeated id; ids from NewId differ because the
                // counter only grows.
                _patchFns.Add(id, createPatch);
            }

            PatchTargetId IPatchCollector.NewId()
            {
                // Post-increment yields 0, 1, 2 and so on for each DelayedContent instance.
                return new PatchTargetId(_currentPatchId++);
            }

            internal void RenderDelayedContent(IDrawingCanvas canvas, PatchTargetId patchId, DelayedTextCanvasItem delayedText)
            {
                // Push and Pop bracket the transform change so it does not carry over to later
                // drawing on the canvas.
                canvas.PushState();
                // Without a patch for this id, for example before ApplyPatches or when no factory
                // was registered for it, the recorded text is drawn in its recorded rectangle.
                if (_patches.TryGetValue(patchId, out var patch))
                {
                    // The patch transform is combined with the current one, and the patch supplies
                    // text, bounds and format, while font and brush still come from the recorded
                    // item.
                    canvas.Transform = patch.Transform * canvas.Transform;
                    using (var brushImpl = MetaCanvas.ConvertBrush(canvas, delayedText.Brush))
                        canvas.DrawString(patch.Text, delayedText.Font, brushImpl, patch.Bounds, patch.Format);
                }
                else
                    using (var brushImpl = MetaCanvas.ConvertBrush(canvas, delayedText.Brush))
                        canvas.DrawString(delayedText.Text, delayedText.Font, brushImpl, delayedText.LayoutRectangle, delayedText.Format);

                canvas.PopState();
            }

        }
    }
}
