/*
 * Provides a fixed rectangle tied to a report item as a layout area. Only the bounds and the
 * content range are assigned, all in the constructor; every other property keeps its default of
 * null or false, and HitTest throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class LayoutArea : ILayoutArea // layout
	{
		/// <inheritdoc />
		public float Left { get; private set; }

		/// <inheritdoc />
		public float Top { get; private set; }

		/// <inheritdoc />
		public float Width { get; private set; }

		/// <inheritdoc />
		public float Height { get; private set; }

		/// <inheritdoc />
		public IContentRange ContentRange { get; private set; }

		/// <inheritdoc />
		public IReportItem ReportItem => ContentRange as IReportItem ?? ContentRange.Owner;

		/// <inheritdoc />
		public bool IsFirstHorizontally { get; private set; }

		/// <inheritdoc />
		public bool IsLastHorizontally { get; private set; }

		/// <inheritdoc />
		public bool IsFirstVertically { get; private set; }

		/// <inheritdoc />
		public bool IsLastVertically { get; private set; }

		/// <inheritdoc />
		public IMetadataDictionary MetadataDictionary { get; private set; }

		/// <inheritdoc />
		public HitTestInfo HitTest(PointF point)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public IReadOnlyList<ILayoutArea> Children { get; private set; }

		/// <inheritdoc />
		public ILayoutPage Page { get; private set; }

		/// <inheritdoc />
		public ILayoutArea Parent { get; private set; }

		/// <inheritdoc />
		public string Name { get; private set; }

		/// <inheritdoc />
		public IList<InteractiveArea> InteractivityAreas { get; private set; }

		/// <summary>
		/// Initializes a new instance of <see cref="LayoutArea"/>
		/// </summary>
		public LayoutArea(IReportItem item, RectangleF bounds)
		{
			// A report item that is not a content range is wrapped, with itself as Owner. Either
			// way ReportItem resolves to the item passed in: a content range that is also a report
			// item is returned directly, and the wrapper, not being a report item, falls through
			// to its Owner.
			ContentRange = item as IContentRange ?? new ReportItemContentRange(item);
			Left = bounds.X;
			Top = bounds.Y;
			Width = bounds.Width;
			Height = bounds.Height;
		}

		/// <summary>
		/// Minimal content range whose only role is to point back at the report item it wraps.
		/// </summary>
		private class ReportItemContentRange : IContentRange
		{
			public ReportItemContentRange(IReportItem item)
			{
				Owner = item;
			}

			/// <inheritdoc />
			public IReportItem Owner { get; private set; }
		}
	}
}
