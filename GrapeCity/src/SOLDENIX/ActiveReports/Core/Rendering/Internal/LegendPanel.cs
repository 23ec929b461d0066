using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Provides functionality for laying out and painting the legend items of the chart's series.
	/// </summary>
    internal class LegendPanel : LayoutElement2 {
		#region ~Properties

		#region -Public
		/// <summary>
		/// Chooses how PrepareLayout computes the pane count: Column uses MaxItemsPerColRow
		/// directly, Row divides the item count by it, Table takes the square root.
		/// </summary>
		public ItemsLayout InnerLayout {
			get { return innerLayout; }
			set { innerLayout = value; }
		}

		/// <summary>
		/// Must be at least 1 whenever items exist: Column with 0 allocates no panes and the first
		/// AddComponent indexes an empty array, and Row divides by it.
		/// </summary>
		public int MaxItemsPerColRow {
			get { return maxItemsPerColRow; }
			set { maxItemsPerColRow = value; }
		}

		public DataPointStyleCollection CustomLegendItems {
			get { return customLegendItems; }
			set { customLegendItems = value; }
		}

		/// <summary>
		/// Created on first read, so callers can add views without checking for null.
		/// </summary>
		public SeriesViewCollection SeriesViews {
			get {
				if (seriesViews == null) {
					seriesViews = new SeriesViewCollection();
				}
				return seriesViews;
			}
		}

		public bool IsHorizontal {
			get { return isHorizontal; }
			set { isHorizontal = value; }
		}
		#endregion

		#region -Overrides
		public override float VerticalElasticity {
			get { return 0.0f; }
		}

		public override float HorizontalElasticity {
			get { return 0.0f; }
		}
		#endregion
		#endregion

		#region ~Methods

		#region -Overrides
		/// <summary>
		/// Rebuilds the item list on every call, so items from an earlier pass never carry over;
		/// fonts are assigned before each item's Prepare so measuring uses the panel font.
		/// </summary>
		public override void Prepare(IRenderContext2 context) {
			if (legendItems != null) {
				legendItems.Clear();
			} else {
				legendItems = new ArrayList(this.SeriesViews.Count);
			}

			// Collect legend items of each series view shown in legend
			foreach (SeriesView sv in this.SeriesViews) {
				// A view shows only when it, its owner and its legend flag are all set; a null
				// owner skips the view rather than failing.
				if (sv.Visible && sv.Owner != null && sv.Owner.Visible && sv.DisplayInLegend) {
					// Let the owner's renderer create legend items for this series view
					LegendItemBase[] items = sv.Owner.Renderer.CreateLegendItems(sv);
					if (items != null) {
						foreach (LegendItemBase item in items) {
							legendItems.Add(item);
						}
					} 
				} 
			} //end of foreach (SeriesView sv in this.SeriesViews)

			// Custom items are added after all series items, so they always appear last.
			if (customLegendItems != null) {
				foreach (DataPointStyle item in customLegendItems) {
					legendItems.Add(new LegendItem2(item));
				}
			}

			// Prepare each collected legend item internally
			foreach (LegendItemBase item in legendItems) {
				item.Font = this.Font;
				item.Prepare(context);
			}

			// Create new layout using item view's on each layout column
			PrepareLayout();
			// Runs after PrepareLayout so the base pass sees the panes and items just built.
			base.Prepare(context);

		} //end of Prepare

		/// <summary>
		/// Creates layout with the given legend items.
		/// </summary>
		private void PrepareLayout() {
			
			// Create horizontal main layout
			ItemLayout.CreateLayout(this, ItemLayout.Orientation.Horizontal);

			// With no items the main layout stays empty and no panes are created.
			if (legendItems.Count == 0) {
				return;
			}

			// Create item's pane(s)
			int paneCount;
			switch (innerLayout) {
				case ItemsLayout.Column:
					paneCount = maxItemsPerColRow;
					break;
				case ItemsLayout.Row:
					// Example: 7 items with 3 per row gives ceiling(7/3) = 3 panes.
					paneCount =
						(int)Math.Ceiling((double)this.legendItems.Count / (double)maxItemsPerColRow);
					break;
				default:
					// Example: 10 items gives ceiling(sqrt(10)) = 4 panes.
					paneCount = (int)Math.Ceiling(Math.Sqrt(this.legendItems.Count));
					break;
			}
			LayoutElement2[] panes = new LayoutElement2[paneCount]; // View of each pane
			for (int i = 0; i < paneCount; i++) {
				// Create vertical column layout
				LayoutElement2 pane = new LayoutElement2();
				ItemLayout.CreateLayout(pane, ItemLayout.Orientation.Vertical);

				panes[i] = pane;
				this.Layout.AddComponent(pane, ItemLayout.Alignment.Near);
			}

			// Add each collected legend item internally to each pane

			if (this.IsHorizontal) {
				// Add each view to the proper pane
				int paneIdx = 0;
				// Round-robin: item k goes to pane k mod paneCount, so consecutive items sit side
				// by side across panes.
				foreach (LegendItemBase lgi in legendItems) {
					panes[paneIdx].Layout.AddComponent(lgi, ItemLayout.Alignment.Near);

					paneIdx++;
					if (paneIdx >= paneCount) {
						paneIdx = 0;
					}
				} //end of foreach (LegendItemBase lgi in legendItems)

			} else {
				// Add each column item to each pane

				// Find max item count in each pane
				int count = 0;
				// Fills each pane up to max before moving on; example 7 items over 3 panes gives
				// max 3, so panes hold 3, 3 and 1.
				int max = (int)Math.Ceiling((double)this.legendItems.Count / (double)paneCount);
				int curPane = 0;
				// Add each view to the proper pane
				foreach (LegendItemBase lgi in legendItems) {
					panes[curPane].Layout.AddComponent(lgi, ItemLayout.Alignment.Near);

					count++;
					if (count >= max) {
						curPane++;
						count = 0;
					}
				} //end of foreach (LegendItemBase lgi in legendItems)
			} //end of if (this.IsHorizontal)

		} //end of PrepareLayout

		public override void Draw(Viewport3D context, IChartMeasureContext canvas) {
			base.Draw(context, canvas);
			
			if (canvas == null) return;

			float halfWidth = 0;
			// A visible border widens the hit area by its full weight on each side.
			if (this.Border.Line.Style != LineStyle.None)
				halfWidth = this.Border.Line.Weight;
			
			// Register legend part area rect for mouse hit-testing.
			RectangleF legIB = this.BoundRect;
			legIB.Inflate(halfWidth, halfWidth);
			
			// Converts twips to pixels for the hit-test rectangle.
			float hInv = canvas.TwipsPerPixelX;
			float vInv = canvas.TwipsPerPixelY;
			RectangleF rectTemp = new RectangleF(
				legIB.X / hInv,
				legIB.Y / hInv,
				legIB.Width / hInv,
				legIB.Height / vInv);

			// Registers the legend area so it can be hit-tested as the chart legend part.
			canvas.AddMeasure(new ChartPartArea(ChartParts.ChartLegend, rectTemp, 0));
		}
		#endregion
		#endregion

		#region ~Enums

		/// <summary>
		/// Specifies how Items are laid out on single Legend.
		/// </summary>
		public enum ItemsLayout {
			/// <summary>
			/// Items are laid out on columns.
			/// </summary>
			Column,
			/// <summary>
			/// Items are laid out on rows.
			/// </summary>
			Row,
			/// <summary>
			/// Items are laid out on table.
			/// </summary>
			Table
		}
		#endregion

		#region ~Members

		#region Instance
		DataPointStyleCollection customLegendItems = null;

		ArrayList legendItems;

		private SeriesViewCollection seriesViews;

		private ItemsLayout innerLayout;
		
		private int maxItemsPerColRow = 1;
		
		private bool isHorizontal;
		
		#endregion
		#endregion
	}
}
