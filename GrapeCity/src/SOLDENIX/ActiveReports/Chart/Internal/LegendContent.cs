/*
 * Builds a legend from series and custom entries. Draw collects one list of markers, gives each
 * the content's label style and draws it, and then BuildLayout spreads the markers into columns of
 * a horizontal ElementGroup before the base drawing runs.
 */
using System.Collections;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class LegendContent : LayoutElement
	{
        private int columnCount = 1;
		private LegendEntryCollection customEntries;
		private ArrayList markers;
		private SeriesDescriptorCollection series;
		private int rowCount;
		private bool isHorizontal;

        public int ColumnCount
		{
			get{ return columnCount; }
			// Zero and negative values are stored as 0, which makes BuildLayout fall back to the
			// other count.
			set{ columnCount = value > 0 ? value : 0; }
		}

		public int RowCount
		{
			get{ return rowCount; }
			set{ rowCount = value > 0 ? value : 0; }
		}

		public LegendEntryCollection CustomEntries
		{
			get{ return customEntries; }
			set{ customEntries = value; }
		}

		public SeriesDescriptorCollection Series
		{
			get
			{
				if( series == null )
					series = new SeriesDescriptorCollection();
				return series;
			}
		}

		public bool IsHorizontal
		{
			get{ return isHorizontal; }
			set{ isHorizontal = value; }
		}

		public override float HorizontalScale
		{
			get
			{
				// A horizontal legend reports only a vertical scale, and a vertical legend reports
				// only a horizontal scale.
				return IsHorizontal ? 0 : 1;
			}
		}

		public override float VerticalScale
		{
			get
			{
				return IsHorizontal ? 1 : 0;
			}
		}

		public override void Draw( GraphicsStateBase graphics )
		{
			markers = new ArrayList( Series.Count );
			ArrayList pending = new ArrayList();
			LabelLayer currentLayer = null;

			// Series keep their order but are grouped by consecutive owner layer; series that are
			// disabled, have no owner, or have a hidden owner or hidden style are skipped.
			foreach( SeriesDescriptor item in Series )
			{
				if( !item.Enabled || item.Owner == null )
					continue;

				if( item.Owner.Visible )
				{
					if( !item.StyleVisible )
						continue;

					if( currentLayer != item.Owner )
					{
						// group finished; add it to the markers with the reverse order if needed
						FlushGroup( currentLayer, pending );
						currentLayer = item.Owner;
					}

					var legendItems = item.Owner.SeriesIndexMap.GetLegendItems( item );
					if( legendItems == null )
						continue;

					pending.AddRange( legendItems );
				}
			}

			// copy remained
			FlushGroup( currentLayer, pending );

			if( customEntries != null )
			{
				foreach( LegendEntry entry in customEntries )
				{
					markers.Add( new LegendMarker2( entry ) );
				}
			}

			foreach( LegendMarker marker in markers )
			{
				marker.LabelStyle = this.LabelStyle;
				marker.Draw( graphics );
			}

			BuildLayout();

			base.Draw( graphics );
		}

		/// <summary>
		/// Reverses the pending items when the layer's SeriesIndexMap is a ValueSeriesRenderer,
		/// then moves them to markers and empties the list. The check sits inside the loop over the
		/// items, so an empty group is never inspected, which also covers the first call, where
		/// layer is still null.
		/// </summary>
		private void FlushGroup( LabelLayer layer, ArrayList group )
		{
			var count = group.Count;
			
			for( int i = 0; i < count; ++i )
			{
                if( layer.SeriesIndexMap is ValueSeriesRenderer )
				{
					group.Reverse();
                    break;
                }
			}

			markers.AddRange( group );

			group.Clear();
		}

		private void BuildLayout()
		{
			// The group is rebuilt on every Draw and stays empty when there are no markers.
			Group = new ElementGroup( ElementGroup.Orientation.Horizontal );

			if( markers.Count == 0 )
				return;

            // determine how many series we have to place within a column and how many columns we need
            int count = columnCount > 0 ? columnCount : rowCount > 0 ? (int) System.Math.Ceiling( (double) markers.Count / rowCount ) : 1;

			// create columns:
            LayoutElement[] columns = new LayoutElement[count];
			// The column count is ColumnCount when positive, else enough columns for RowCount
			// rows, else 1; e.g. 7 markers with ColumnCount 0 and RowCount 3 give 3 columns.
			for( int i = 0; i < count; ++i )
			{
				columns[i] = new LayoutElement();
				columns[i].Group = new ElementGroup( ElementGroup.Orientation.Vertical );
				Group.Add( columns[i], ElementGroup.Alignment.Near );
			}

			// Horizontal legends deal markers round-robin: with 3 columns, markers 0, 3 and 6
			// share column 0.
			if( IsHorizontal ) // column based distribution
			{
				int j = 0;
				foreach( LegendMarker item in markers )
				{
					columns[j].Group.Add( item, ElementGroup.Alignment.Near );

					if( ++j >= count )
						j = 0;
				}
			}
			else // row (stacked) based distribution
			{
				// Vertical legends fill each column before the next: 7 markers in 3 columns give
				// 3, 3 and 1, and since perColumn times count covers the marker count, column
				// never runs past the array.
				var perColumn = (int) System.Math.Ceiling( (double) markers.Count / count );

				int column = 0;
				int j = 0;
				foreach( LegendMarker item in markers )
				{
					columns[column].Group.Add( item, ElementGroup.Alignment.Near );

					if( ++j >= perColumn )
					{
						++column;
						j = 0;
					}
				}
			}
		}
	}
}
