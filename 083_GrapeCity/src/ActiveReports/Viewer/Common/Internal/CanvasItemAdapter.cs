/*
 * Base for adapters that wrap one canvas item of type TItem and expose it through IHyperlinkItem.
 * Subclasses supply Text and BoundsF, and Attach must run before either is read.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using TextItemAdapter = GrapeCity.ActiveReports.Viewer.Common.Internal.IHyperlinkItem;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal abstract class CanvasItemAdapter<TItem> : TextItemAdapter where TItem : CanvasItem
	{
		public void Attach(TItem canvasItem)
		{
			if (canvasItem == null)
				throw new ArgumentNullException(nameof(canvasItem));
			_canvasItem = canvasItem;
		}

		public abstract string Text { get; }

		public abstract RectangleF BoundsF { get; }

		/// <summary>
		/// Converts BoundsF, so subclasses only need to return a RectangleF.
		/// </summary>
		public GrapeCity.Viewer.Common.Rect Bounds => GraphicsConversionExtensions.ToRect(BoundsF);

		/// <summary>
		/// Items are not links unless a subclass overrides this.
		/// </summary>
		public virtual bool IsHyperLink => false;

		public virtual string Link => null;

		protected TItem _canvasItem;
	}
}
