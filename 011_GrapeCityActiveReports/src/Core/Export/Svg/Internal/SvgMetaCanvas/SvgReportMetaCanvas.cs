using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Serialization;
using static GrapeCity.ActiveReports.Drawing.Serialization.MetaCanvas;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas
{
	/// <summary>
	/// MetaCanvas for the Svg export.
	/// </summary>
	public class SvgReportMetaCanvas : ReportMetaCanvas, IActionRenderer
	{
		private readonly ISvgGroupStore _groupStore;
		private readonly IScopeBookmarkService _scopeBookmarkService;

		/// <summary>
		/// Creates a new instance of <see cref="SvgReportMetaCanvas"/>
		/// </summary>
		/// <param name="outStream">Stream where meta canvas will be saved in a binary format.</param>
		/// <param name="delayedContent">Provides delayed content for DataBar and TextData.</param>
		/// <param name="groupStore">A class that stores all Svg groups that are being drawn.</param>
		/// <param name="images">Image store for SVG images.</param>
		/// <param name="svgMeasurer">Method to measure height and width of svg images.</param>
		/// <returns>New instance of <see cref="SvgReportMetaCanvas"/></returns>
		public static SvgReportMetaCanvas Create(Stream outStream, DelayedContent delayedContent,
			ISvgGroupStore groupStore, IImageWriter images, Func<Stream, SizeF> svgMeasurer)
		{
			return Create(outStream, delayedContent, groupStore, images, svgMeasurer, null);
		}

		/// <summary>
		/// Creates a new instance of <see cref="SvgReportMetaCanvas"/>
		/// </summary>
		/// <param name="outStream">Stream where meta canvas will be saved in a binary format.</param>
		/// <param name="delayedContent">Provides delayed content for DataBar and TextData.</param>
		/// <param name="groupStore">A class that stores all Svg groups that are being drawn.</param>
		/// <param name="images">Image store for SVG images.</param>
		/// <param name="svgMeasurer">Method to measure height and width of svg images.</param>
		/// <param name="scopeBookmarkService">A service that provides all the bookmarks of scoped items.</param>
		/// <returns>New instance of <see cref="SvgReportMetaCanvas"/></returns>
		public static SvgReportMetaCanvas Create(Stream outStream, DelayedContent delayedContent,
			ISvgGroupStore groupStore, IImageWriter images, Func<Stream, SizeF> svgMeasurer, IScopeBookmarkService scopeBookmarkService)
		{
			return new SvgReportMetaCanvas(new SvgMetaSerializer(outStream), delayedContent, groupStore,
				images, svgMeasurer, scopeBookmarkService);
		}

		/// <summary>
		/// Holds one entry per rendered area (null when the area opened no group) so PostRender
		/// knows whether it must emit a matching end item.
		/// </summary>
		private readonly Stack<SvgGroup> _groupStack = new Stack<SvgGroup>();

		private SvgReportMetaCanvas(IMetaCanvasItemWriter canvasSerializer, DelayedContent delayedContent, ISvgGroupStore groupStore, IImageWriter images,
			Func<Stream, SizeF> svgMeasurer, IScopeBookmarkService scopeBookmarkService = null)
			: base(canvasSerializer, delayedContent, images, svgMeasurer)
		{
			_groupStore = groupStore;
			_scopeBookmarkService = scopeBookmarkService;
		}

		/// <summary>
		/// Draws the report meta canvas to provided canvas.
		/// </summary>
		public static new void Draw(IDrawingCanvas canvas, Stream stream, DelayedContent delayed, ISvgGroupStore groupStore,
			IImageStore images, TargetDeviceKind deviceKind)
		{
			var items = SvgMetaSerializer.ReadSvgMeta(new BinaryReader(stream));

			// The filter runs for every item; returning false skips the item. Group items are
			// applied here and every item is passed on to be drawn (drawing ignores group items).
			FilteredMetaCanvas.DrawItems(canvas, items, delayed, images, deviceKind, item =>
			{
				var filteredCanvas = canvas as ISvgGroupScope;
				// Canvases without group support return false, so group items are passed on
				// instead of being applied.
				if (filteredCanvas == null)
					return false;

				switch (item)
				{
					case SvgGroupStartItem metaGroupStart:
						var group = groupStore.GetGroup(metaGroupStart.GroupId);
						filteredCanvas.StartGroup(group);
						break;
					case SvgGroupEndItem _:
						filteredCanvas.EndGroup();
						break;
				}
				return true;
			});
		}

		/// <summary>
		/// Determines whether the action is rendered inside the current Svg group.
		/// </summary>
		/// <param name="action">The action to be rendered.</param>
		/// <param name="region">The area region.</param>
		/// <param name="pageNumber">The number of the page.</param>
		/// <returns><c>true</c> if an Svg group is currently open; otherwise, <c>false</c>.</returns>
		public bool RenderAction(IAction action, RectangleF region, int pageNumber)
		{
			// Reports whether the action lands inside an open group; the arguments are not used.
			return _groupStack.Count > 0 && _groupStack.Peek() != null;
		}

		/// <summary>
		/// Creates a new <see cref="SvgGroup"/> and adds a <see cref="SvgGroupStartItem"/> item to the meta canvas if the provided <paramref name="layoutArea"/> has an action, bookmark, or custom CSS.
		/// </summary>
		/// <param name="layoutArea">Layout area to be processed.</param>
		public override bool PreRender(ILayoutArea layoutArea)
		{
			var group = layoutArea.CreateGroup();
			// Empty groups are neither stored nor written, so plain layout areas add no markup.
			if (!group.IsEmpty)
			{
				_groupStack.Push(group);
				var groupId = _groupStore.AddGroup(group);
				AddItem(new SvgGroupStartItem(groupId));

				var rect = new RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
				// An invisible rectangle spanning the area, so the group has content covering its
				// full bounds even where nothing else is drawn.
				DrawRectangle(new MetaPen(Color.Empty, 0f), rect);
			}
			else
				_groupStack.Push(null);

			// Each scope bookmark becomes an empty start/end pair, giving a bookmark target
			// without wrapping any content.
			if (_scopeBookmarkService != null)
			{
				foreach (var bookmark in _scopeBookmarkService.GetScopeBookmarks(layoutArea))
				{
					var groupId = _groupStore.AddGroup(new SvgGroup { BookmarkTarget = bookmark });
					AddItem(new SvgGroupStartItem(groupId));
					AddItem(new SvgGroupEndItem());
				}
			}
			// The group start is written before base rendering so the area's content falls inside
			// the group.
			return base.PreRender(layoutArea);
		}

		/// <summary>
		/// Adds <see cref="SvgGroupEndItem"/> item and removes top of the stack if it has an action, bookmark, or custom CSS.
		/// </summary>
		public override void PostRender(ILayoutArea layoutArea)
		{
			// PreRender pushes one entry per area; a null entry means the area opened no group.
			if (_groupStack.Count > 0 && _groupStack.Pop() != null)
			{
				AddItem(new SvgGroupEndItem());
			}
			base.PostRender(layoutArea);
		}
	}
}
