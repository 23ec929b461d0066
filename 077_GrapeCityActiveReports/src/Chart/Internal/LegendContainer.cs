namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Legend layout element.</summary>
	internal class LegendContainer : LayoutElement {
		
		private int maxColumnCount = 1;
		private LegendItemCollection customLegendItems;
		private System.Collections.ArrayList legendItems;
		private ChartSeriesCollection seriesViews;
		private int maxRowCount;
		private bool isHorizontal;


		/// <summary>
		/// Zero (or any non-positive value) means no fixed column count; the column count is then
		/// derived from MaxRowCount.
		/// </summary>
		public int MaxColumnCount {
			get { return maxColumnCount; }
			set { maxColumnCount = ((value > 0) ? value : 0); }
		}

		/// <summary>
		/// Zero means no row limit; it is only consulted when MaxColumnCount is zero.
		/// </summary>
		public int MaxRowCount {
			get { return maxRowCount; }
			set { maxRowCount = ((value > 0) ? value : 0); }
		}

		public LegendItemCollection CustomLegendItems {
			get { return customLegendItems; }
			set { customLegendItems = value; }
		}

		public ChartSeriesCollection SeriesViews {
			get {
				if(this.seriesViews == null) {
					this.seriesViews = new ChartSeriesCollection();
				}
				return this.seriesViews;
			}
		}

		public bool IsHorizontal {
			get { return isHorizontal; }
			set { isHorizontal = value; }
		}

		/// <summary>
		/// A horizontal legend stretches only in width, a vertical one only in height.
		/// </summary>
		public override float VerticalElasticity {
			get { return this.IsHorizontal ? 0f : 1f; }
		}

		public override float HorizontalElasticity {
			get { return this.IsHorizontal ? 1f : 0f; }
		}

		#region Overrides

		/// <summary>Prepare legend rendering.</summary>
		/// <param name="device">The device, to provide rendering methods.</param>
		public override void Prepare(ProjectionRenderer device){
			// Items are rebuilt on every Prepare, so nothing from an earlier pass carries over.
			this.legendItems = new System.Collections.ArrayList(this.SeriesViews.Count);
			SeriesView currSeries = null;
			System.Collections.ArrayList tempList = new System.Collections.ArrayList();

			//copying legend items information from views
			foreach(ChartSeries2 sw in this.SeriesViews) {
				// Series without a visible layer, or hidden from the legend, contribute nothing.
				if(sw.Visible && sw.Layer != null && sw.Layer.Visible && sw.DisplayInLegend) {

					// Items are buffered per layer so a stacked layer's group can be reversed as a
					// whole before it is appended.
					if(currSeries != sw.Layer) {
						this.FlushSeriesItems(currSeries, tempList);
						currSeries = sw.Layer;
					}

					LegendItemBase[] items = sw.Layer.Renderer.CreateLegendItems(sw);
					if(items != null) {
						tempList.AddRange(items);
					}
				}
			}
			// Flushes the last layer's group; with no qualifying series the buffer is empty and
			// this does nothing.
			this.FlushSeriesItems(currSeries, tempList);

			// this items may be added in code, load them at last
			if(this.customLegendItems != null) {
				// Custom items come after all series items, so they always appear last.
				foreach(LegendItem2 item in this.customLegendItems) {
					this.legendItems.Add(new LegendItem3(item));
				}
			}

			// measuring legend items
			foreach(LegendItemBase lge in this.legendItems) {
				// Font must be assigned before Prepare, because measuring uses it.
				lge.Font = this.Font;
				lge.Prepare(device);
			}

			//placing legend items
			this.ArrangeItems();
			
			//finish preparing
			base.Prepare(device);
		}

		/// <summary>
		/// Moves the buffered items of one layer into the legend and empties the buffer; series is
		/// only read when the buffer is non-empty.
		/// </summary>
		private void FlushSeriesItems(SeriesView series, System.Collections.ArrayList items) {
			if(items.Count > 0) {
				// Reversing lists the stacked series in the order their bands appear on the chart.
				if(series.Renderer is StackedChartRenderer) {//reverse items of stacked series
					items.Reverse();
				}
				this.legendItems.AddRange(items);
				items.Clear();
			}
		}

		#endregion
		#region Layouting
		/// <summary>
		/// Builds one vertical column panel per column inside a horizontal panel; an empty legend
		/// gets an empty layout.
		/// </summary>
		private void ArrangeItems() {
			this.Layout = new DockPanel(DockPanel.Orientation.Horizontal);

			if(this.legendItems.Count == 0) {
				return;
			}

			//computing count of columns or rows
			int colcount;
			if(this.maxColumnCount == 0) {
				// Example: 7 items with MaxRowCount 3 give ceil(7/3) = 3 columns.
				colcount = (this.maxRowCount == 0) ? 1 : (int)System.Math.Ceiling((double)this.legendItems.Count / (double)this.maxRowCount);
			}
			else {
				colcount = this.maxColumnCount;
			}

			//creating list of layout containers
			LayoutElement[] cont = new LayoutElement[colcount];

			for(int i = 0; i < colcount; i++) {
				LayoutElement p = new LayoutElement();
				p.Layout = new DockPanel(DockPanel.Orientation.Vertical);
				cont[i] = p;
				this.Layout.AddComponent(p, DockPanel.Alignment.Near);
			}

			// placing legend items to list of layout contaners
			if(this.IsHorizontal) {//container for current layout
				int currCol = 0;//number of current layouted column

				foreach(LegendItemBase lge in this.legendItems) {
					cont[currCol].Layout.AddComponent(lge, DockPanel.Alignment.Near);
					if(++currCol >= colcount) {
						currCol = 0;
					}
				}
			}
			else {
				int indexInCol = 0;//number of current layoted item in column
				// Vertical order fills each column top to bottom; example: 7 items in 3 columns
				// gives 3 per column, leaving 3, 3 and 1.
				int colHeight = (int)System.Math.Ceiling((double)this.legendItems.Count / (double)colcount);//height of column
				int currCol = 0;//number of current layouted column

				foreach(LegendItemBase lge in this.legendItems) {
					cont[currCol].Layout.AddComponent(lge, DockPanel.Alignment.Near);
					if(++indexInCol >= colHeight) {
						currCol++;
						indexInCol = 0;
					}
				}
			}
		}
		#endregion
	}//LegendContainer
}
