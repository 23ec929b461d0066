/*
 * Arranges child layout elements along one axis, either stacked (vertical) or side by side
 * (horizontal), while docked elements are pinned to an edge, a corner or the centre of the area
 * instead of taking a slot in the flow. Elements and their LegendPlacement are registered through
 * Add, which keys each placement by the element's index in Items. Measure must run before Layout:
 * it draws each enabled element, then caches the flow size and the overall size that Layout and
 * TotalSize read. Layout shrinks flow elements that overflow the area and shares leftover space
 * among elements with a positive scale.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Placement of one element in an ElementGroup: either a slot in the flow with a cross-axis
	/// alignment, or a docked position with edge margins.
	/// </summary>
	internal struct LegendPlacement
	{
		public bool IsDocked;

		public ElementGroup.Alignment FlowAlignment;
		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment DockAlignment;
		public int MarginX;
		public int MarginY;

		/// <summary>
		/// Flow placement: not docked, dock alignment Auto and zero margins.
		/// </summary>
		public LegendPlacement( ElementGroup.Alignment alignment )
		{
			IsDocked = false;
			FlowAlignment = alignment;
			DockAlignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto;
			MarginY = MarginX = 0;
		}

		/// <summary>
		/// Docked placement; negative margins are clamped to 0, and FlowAlignment is set to Near
		/// although Layout does not read it for docked elements.
		/// </summary>
		public LegendPlacement( GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment alignment, int marginX, int marginY )
		{
			IsDocked = true;
			DockAlignment = alignment;
			MarginX = System.Math.Max( 0, marginX );
			MarginY = System.Math.Max( 0, marginY );
			FlowAlignment = ElementGroup.Alignment.Near;
		}
	}

	internal class ElementGroup : IDimensions
	{
        private SizeF totalSize;
		private StyledElementCollection items;
        private Orientation orientation;
		/// <summary>
		/// Stays empty until Measure runs, so a Layout call before Measure sees a zero flow size
		/// and applies no scaling.
		/// </summary>
		private SizeF flowSize = Size.Empty;
		/// <summary>
		/// Maps an element's index in items to its boxed LegendPlacement; every enabled element
		/// must have an entry, because unboxing a missing (null) entry in Measure or Layout throws.
		/// </summary>
		private Hashtable placements;
        internal enum Alignment
		{
			Near,
			Center,
			Far
		}

        internal enum Orientation
		{
			Vertical,
			Horizontal
		}

        public ElementGroup( Orientation orientation )
		{
			items = new StyledElementCollection();
			this.orientation = orientation;
			placements = new Hashtable();
		}

        ~ElementGroup()
		{
			items.Clear();
			placements.Clear();
		}

        public StyledElementCollection Items
		{
			get { return items; }
		}
		
        /// <summary>
        /// If the element is already present, its index is reused and its placement replaced, so
        /// adding the same element twice does not duplicate it.
        /// </summary>
        public void Add( LayoutElement element, LegendPlacement placement )
		{
			int index = items.IndexOf( element );
			if( index < 0 )
				index = items.Add( element );
			placements[index] = placement;
		}

        public void Add( LayoutElement element, Alignment alignment )
		{
			Add( element, new LegendPlacement( alignment ) );
		}

        public void Layout( GraphicsStateBase graphics, RectangleF area )
		{
			SizeF flow = FlowSize;
			if( float.IsNaN( flow.Width ) || float.IsNaN( flow.Height ) )
				throw new ChartException( ResourceStringTable.GetResourceString(28112) );

			// The scale factors shrink flow elements only when they overflow by more than 3 units;
			// e.g. a flow 200 wide in an area 100 wide gives scaleX = 100 / 201, about 0.4975,
			// while a flow 102 wide in that area keeps 1.
			float scaleX = 1f;
			float scaleY = 1f;

			if( flow.Width > area.Width + 3 )
				scaleX = area.Width / ( flow.Width +1 );
			
			if( flow.Height > area.Height + 3 )
				scaleY = area.Height / ( flow.Height +1 );

			// Along the flow axis, freeSpace is what remains after the scaled flow, and scaleTotal
			// is the divisor for sharing it; both shrink as each element takes its share.
			float scaleTotal;
			float freeSpace;
			if( orientation == Orientation.Vertical )
			{
				scaleTotal = TotalOffsetX;
				freeSpace = area.Height - flow.Height * scaleY;
			}
			else
			{
				scaleTotal = TotalOffsetY;
				freeSpace = area.Width - flow.Width * scaleX;
			}

			RectangleF cell = new RectangleF( area.Location, Size.Empty );
			// Elements are visited in Items order; flow elements advance cell, while docked ones
			// are placed against the whole area and leave cell where it is.
			foreach( StyledElementBase item in items )
			{
				if( !item.Enabled )
					continue;
				
				LayoutElement element = item as LayoutElement;
				LegendPlacement placement = (LegendPlacement)placements[items.IndexOf( item )];
				if( placement.IsDocked )
				{
					SizeF dockSize = Size.Empty;
					// A docked size is the element's minimum size, cut back to the area minus one
					// margin when it would overflow by more than 3, then floored and kept at 2 or
					// more.
					dockSize.Width = System.Math.Max( ( float ) System.Math.Floor( element.MinimumSize.Width + placement.MarginX > area.Width+3 ? area.Width - placement.MarginX : element.MinimumSize.Width ), 2 );
					dockSize.Height = System.Math.Max( ( float ) System.Math.Floor( element.MinimumSize.Height + placement.MarginY > area.Height+3 ? area.Height - placement.MarginY : element.MinimumSize.Height ), 2);
					RectangleF dockBounds = new RectangleF( area.Location, dockSize );
					
					// Horizontal position: the enum's zero value and the left-hand alignments sit
					// MarginX from the left edge, and the right-hand ones sit MarginX from the
					// right edge.
					if( placement.DockAlignment == default( GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment ) || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft )
					{
						dockBounds.Offset( placement.MarginX, 0 );
					}
					else if( placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight )
					{
						dockBounds.Offset( area.Width - dockBounds.Width - placement.MarginX, 0 );
					}
					
					// Vertical position works the same way: the zero value and the top alignments
					// sit MarginY below the top, and the bottom alignments sit MarginY above the
					// bottom.
					if( placement.DockAlignment == default( GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment ) || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight )
					{
						dockBounds.Offset( 0, placement.MarginY );
					}
					else if( placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft )
					{
						dockBounds.Offset( 0, area.Height - dockBounds.Height - placement.MarginY );
					}

					// Left, Right and Center are centred vertically, and Top, Bottom and Center
					// horizontally, so Center lands in the middle; e.g. an element 40 high docked
					// Left in an area 100 high moves down by 30.
					if( placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center )
					{
						dockBounds.Offset( 0, ( area.Height - dockBounds.Height ) / 2 );
					}

					if( placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom || placement.DockAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center )
					{
						dockBounds.Offset( ( area.Width - dockBounds.Width ) / 2, 0 );
					}

					// The location is floored and the size ceiled, so the final rectangle sits on
					// whole units around the computed one.
					dockBounds.Location = new PointF( ( float ) System.Math.Floor( dockBounds.Left ), ( float ) System.Math.Floor( dockBounds.Top ) );
					dockBounds.Width = ( float ) System.Math.Ceiling( dockBounds.Width );
					dockBounds.Height = ( float ) System.Math.Ceiling( dockBounds.Height );
					element.SetBounds( graphics, dockBounds );
				}
				else
				{
					// Flow elements use their minimum size times the overflow scale, floored.
					SizeF elementSize = new SizeF( ( float ) System.Math.Floor( element.MinimumSize.Width * scaleX ), ( float ) System.Math.Floor( element.MinimumSize.Height * scaleY ) );
					Alignment flowAlignment = placement.FlowAlignment;
					if( orientation == Orientation.Vertical )
					{
						cell.Height = elementSize.Height;
						cell.X = area.X;

						// Leftover space is split in proportion to the element's scale over what
						// remains of scaleTotal, floored; e.g. freeSpace 90 and scaleTotal 3 give
						// an element with scale 1 an extra 30, leaving 60 and 2 for the rest.
						if( scaleTotal > 0 && element.HorizontalScale > 0 )
						{
							float extra = ( float ) System.Math.Floor( freeSpace * element.HorizontalScale / scaleTotal );
							cell.Height += extra;
							freeSpace -= extra;
							scaleTotal -= element.HorizontalScale;
						}

						// A positive cross-axis scale fills the full area width; otherwise the
						// element keeps its own width and FlowAlignment places it, with Near
						// staying at area.X.
						if( element.VerticalScale > 0 )
						{
							cell.Width = area.Width;
						}
						else
						{
							cell.Width = elementSize.Width;
							switch( flowAlignment )
							{
							case Alignment.Center:
							{
								// The difference is truncated to an int and halved with integer
								// division, e.g. 15.6 becomes 15 and then 7.
								cell.X += ( int )( area.Width - elementSize.Width ) / 2;
								break;
							}

							case Alignment.Far:
							{
								cell.X += ( int )( area.Width - elementSize.Width );
								break;
							}
							}
						}
					}
					else
					{
						// Horizontal flow mirrors the vertical case, with width along the flow and
						// height as the cross axis; here the alignment offsets keep their
						// fractions.
						cell.Width = elementSize.Width;
						cell.Y = area.Y;

						if( scaleTotal > 0 && element.VerticalScale > 0 )
						{
							float extra = ( float ) System.Math.Floor( freeSpace * element.VerticalScale / scaleTotal );
							cell.Width += extra;
							freeSpace -= extra;
							scaleTotal -= element.VerticalScale;
						}

						if( element.HorizontalScale > 0 )
						{
							cell.Height = area.Height;
						}
						else
						{
							cell.Height = elementSize.Height;
							switch( flowAlignment )
							{
							case Alignment.Center:
							{
								cell.Y += ( area.Height - elementSize.Height ) / 2;
								break;
							}

							case Alignment.Far:
							{
								cell.Y += area.Height - elementSize.Height;
								break;
							}
							}
						}
					}

					// Every flow cell is at least 2 units in each direction.
					cell.Width = System.Math.Max( cell.Width, 2 );
					cell.Height = System.Math.Max( cell.Height, 2 );
					element.SetBounds( graphics, cell );

					// After placing an element, cell moves past it and its flow-axis size resets,
					// so the next element starts right after it.
					if( orientation == Orientation.Vertical )
					{
						cell.Y += cell.Height;
						cell.Height = 0;
					}
					else
					{
						cell.X += cell.Width;
						cell.Width = 0;
					}
				}
			}
		}

		/// <summary>
		/// Computes both cached sizes in one pass: docked elements count their size plus a margin
		/// on each side, flow elements add up along the flow axis and take the maximum across it;
		/// e.g. a horizontal flow with widths 30 and 40 and heights 10 and 12 gives a flow size of
		/// 70 by 12.
		/// </summary>
		public void Measure( GraphicsStateBase graphics )
		{
            float flowWidth = 0f;
            float flowHeight = 0f;
			float dockedWidth = 0f;
			float dockedHeight = 0f;
			foreach( StyledElementBase item in items )
			{
				if( !item.Enabled )
					continue;

				( item as LayoutElement ).Draw( graphics );
				var minimumSize = ( item as LayoutElement ).MinimumSize;

				LegendPlacement placement = (LegendPlacement)placements[items.IndexOf( item )];
				if( placement.IsDocked )
				{
					dockedWidth = System.Math.Max( dockedWidth, minimumSize.Width + 2*placement.MarginX );
					dockedHeight = System.Math.Max( dockedHeight, minimumSize.Height + 2*placement.MarginY );
				}
				else
				{
					if( orientation == Orientation.Horizontal )
					{
						flowWidth += minimumSize.Width;
						flowHeight = System.Math.Max( flowHeight, minimumSize.Height );
					}
					else
					{
						flowWidth = System.Math.Max( flowWidth, minimumSize.Width );
						flowHeight += minimumSize.Height;
					}
				}
			}
			flowSize = new SizeF(flowWidth, flowHeight);
			// On each axis TotalSize takes the larger of the flow size and the largest docked
			// size; the two are not added together.
			totalSize = new SizeF( System.Math.Max( flowWidth, dockedWidth ), System.Math.Max( flowHeight, dockedHeight ) );
		}

        public SizeF TotalSize
		{
			get { return totalSize; }
		}

		public SizeF FlowSize
		{
			get{ return flowSize; }
		}

		/// <summary>
		/// Returns false for an element that is not in Items.
		/// </summary>
		internal bool IsDocked( StyledElementBase element )
		{
			int index = items.IndexOf( element );
			if( index < 0 )
				return false;

			return( ( LegendPlacement ) placements[index] ).IsDocked;
		}

        /// <summary>
        /// In vertical orientation this is the sum of OffsetX over enabled, non-docked elements; in
        /// horizontal orientation it is their minimum, which stays 100000 when no element
        /// qualifies. Items must implement IDimensions.
        /// </summary>
        public float TotalOffsetX
		{
			get
			{
				float sum = 0;

                float result;
				if( orientation == Orientation.Vertical )
				{
					foreach( StyledElementBase item in items )
					{
						if( item.Enabled && !IsDocked( item ) )
						{
							IDimensions r = item as IDimensions;
							sum += r.OffsetX;
						}
                    }
                    result = sum;
				}
				else
				{
                    float minimum = 100000;
					foreach( StyledElementBase item in items )
					{
						if( !item.Enabled || IsDocked( item ) )
							continue;

						IDimensions r = item as IDimensions;
                        minimum = System.Math.Min( minimum, r.OffsetX );
					}
                    result = minimum;
                }

				return result;
			}
        }

        /// <summary>
        /// Mirrors TotalOffsetX: horizontal orientation sums OffsetY, vertical takes the minimum,
        /// again 100000 when no element qualifies.
        /// </summary>
        public float TotalOffsetY
		{
			get
			{
				float sum = 0;

                float result;
                if( orientation == Orientation.Vertical )
				{
                    float minimum = 100000;
					foreach( StyledElementBase item in items )
					{
						if( !item.Enabled || IsDocked( item ) )
							continue;

						IDimensions r = item as IDimensions;
                        minimum = System.Math.Min( minimum, r.OffsetY );
					}
                    result = minimum;
				}
				else
				{
					foreach( StyledElementBase item in items )
					{
						if( item.Enabled && !IsDocked( item ) )
						{
							IDimensions r = item as IDimensions;
							sum += r.OffsetY;
						}
                    }
                    result = sum;
                }

				return result;
			}
        }
    }
}
