/*
 * Lays out a row or a column of text elements. Prepare adds up the minimum sizes of the visible
 * non-floating (docked) components along the dock direction and takes their maximum across it;
 * floating components only widen the overall minimum. RecalcLayout then scales those minimums to
 * fit the given rectangle and shares the leftover space along the dock direction in proportion to
 * each component's elasticity. It sets the bound rectangle of each visible component in collection
 * order. Placements are kept in a hashtable keyed by each component's index, so every component
 * needs an AddComponent call, and Prepare must run before RecalcLayout.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Vertical of horizontal box. Used for placing several labels 
	/// </summary>
	internal class DockPanel : ILayoutConstraints
	{
		public enum Orientation
		{
			Vertical,
			Horizontal
		}

		/// <summary>
		/// Alignment of labels within box 
		/// </summary>
		internal enum Alignment
		{
			Near,
			Center,
			Far
		}

        /// <summary>
        /// Overall minimum including floating components and their margins; set by Prepare and
        /// exposed as MinSize.
        /// </summary>
        System.Drawing.SizeF minSize;

		private TextElementCollection components;

		// orientation: 
		private DockPanel.Orientation orientation;

		// floating:
		System.Collections.Hashtable layoutParameters;

        /// <summary>
        /// Minimum of the docked components only; RecalcLayout scales against this value, not
        /// against minSize.
        /// </summary>
        SizeF minDockSize = Size.Empty;

		/// <summary>
		/// Creates a new object instance.
		/// </summary>
		/// <param name="orientation">Horizontal or vertical</param>
		public DockPanel( Orientation orientation )
		{
			components = new TextElementCollection();
			this.orientation = orientation;
			layoutParameters = new System.Collections.Hashtable();
		}

        ~DockPanel()
        {
            components.Clear();
            layoutParameters.Clear();
        }

		/// <summary>
		/// Gets dock's components collection. 
		/// </summary>
		public TextElementCollection Components{ get{return components;} }

		/// <summary>
		/// Add component for placement with specified params 
		/// </summary>
		/// <param name="component">Component to add</param>
		/// <param name="alignment">Layout parameters structure</param>
		public void AddComponent(LayoutElement component, DockPlacement alignment)
		{
			// Re-adding a component keeps its index and replaces its placement, while a new
			// component is appended and stored under the index Add returns. The keys stay valid
			// only while components are not removed or reordered.
			int i = components.IndexOf(component);
			if( i < 0 )
				i = components.Add(component);
			
			layoutParameters[i] = alignment;	
		}

		/// <summary>
		/// Add component with specified non-floating alignment.
		/// </summary>
		public void AddComponent(LayoutElement component, Alignment alignment)
		{
			AddComponent(component,new DockPlacement(alignment));
		}
        
        /// <summary>
		/// Does layout of the components
		/// </summary>
		/// <param name="layoutRect">Rectangle for layout</param>
		public void RecalcLayout(ProjectionRenderer device, RectangleF layoutRect)
		{
			SizeF sd = MinDockSize;

			// A NaN in the docked minimum aborts layout with NotEnoughSpaceException.
			if(Single.IsNaN(sd.Width) || Single.IsNaN(sd.Height) )
				throw new GrapeCity.ActiveReports.Rendering.Components.Chart.Items.NotEnoughSpaceException("NaN value in min size");

			float wcoef = 1;
			float hcoef = 1;
            // Docked minimums are scaled down only when they exceed the rectangle by more than 3
            // units. Example: a minimum width of 201 in a 100-wide rectangle gives wcoef = 100 /
            // 202 ≈ 0.495.
            if(sd.Width > layoutRect.Width + 3)
                wcoef = layoutRect.Width / (sd.Width + 1);
            if(sd.Height > layoutRect.Height + 3)
                hcoef = layoutRect.Height / (sd.Height + 1);
			
			float elas;
			float unclaimedSpace;


			// Elasticity and unclaimed space are taken only along the dock direction;
			// unclaimedSpace is what remains after the scaled docked minimums.
			if (orientation == Orientation.Vertical)
			{
				elas = VerticalElasticity;
                unclaimedSpace = layoutRect.Height - sd.Height * hcoef;
			}
			else
			{
				elas = HorizontalElasticity;
                unclaimedSpace = layoutRect.Width - sd.Width * wcoef;
			}
			
			// Recalculate layout and position of components:
			RectangleF rcComponent = new RectangleF(layoutRect.Location, Size.Empty);

            // rcComponent advances after each docked component, so the collection order sets the
            // stacking order.
            foreach (TextElement aComponent in components)
            {
                if(!aComponent.Visible)
                    continue;

                LayoutElement idockable = aComponent as LayoutElement;

                // Check if floating layout:

                DockPlacement layoutParams = (DockPlacement)layoutParameters[components.IndexOf(aComponent)];
                
                // Floating components ignore the scale factors and the running position. Each one
                // is placed on its own inside layoutRect from its alignment and margins.
                if (layoutParams.IsFloating == true)
                {
                    // Floating layout:
                    // Check if component fits the allotted space:
                    
                    SizeF sizeClient = Size.Empty;
                    // Each dimension keeps the component's minimum if minimum plus margin fits
                    // within the rectangle plus 3; otherwise it becomes the rectangle size less
                    // the margin. The floored result is at least 2. Example: width 100, margin 10
                    // and minimum 95 give 105, which is past 103, so the width becomes 90.
                    sizeClient.Width = System.Math.Max(
                        (float)System.Math.Floor(
                        idockable.MinSize.Width + layoutParams.MarginX <= layoutRect.Width + 3 ? 
                        idockable.MinSize.Width :                      // Fits, so set default min size
                        layoutRect.Width - layoutParams.MarginX),      // Doesn't fit, so expand up to client's width
                        2);
                    sizeClient.Height = System.Math.Max(
                        (float)System.Math.Floor(
                        idockable.MinSize.Height + layoutParams.MarginY <= layoutRect.Height + 3 ? 
                        idockable.MinSize.Height :                     // Fits, so set default min size
                        layoutRect.Height - layoutParams.MarginY),     // Doesn't fit, so expand up to client's height
                        2);

                    // Starts at the top-left corner. Auto and the left and top variants add the
                    // margin, and the right and bottom variants sit against the far edge less the
                    // margin. Left, Right, Top, Bottom and Center are centred on the other axis,
                    // with no margin on that axis.
                    RectangleF compRect = new RectangleF(layoutRect.Location,sizeClient);
                        
                    // Set horizontal position:
                    if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto || 
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft )
                    {
                        // Auto or Left
                        compRect.Offset(layoutParams.MarginX, 0);                        
                    }
					else if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight )
                    {
                        // Right
                        compRect.Offset(layoutRect.Width - compRect.Width - layoutParams.MarginX, 0);
                    }

                    // Set vertical position:
					if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto || 
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight)
                    {
						// Auto or Top
                        compRect.Offset(0, layoutParams.MarginY);
                    }
                    else if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft )
                    {
                        // Bottom
                        compRect.Offset(0, layoutRect.Height - compRect.Height - layoutParams.MarginY);
                    }

                    // Align offset:
					if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center)
                    {
                        // Example: a layout height of 50 and a component height of 10 put the
                        // component 20 units below the top.
                        compRect.Offset(0, (layoutRect.Height - compRect.Height) / 2);
                    }

					if (layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom ||
						layoutParams.FloatingAlignment == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center)
					{
                        compRect.Offset((layoutRect.Width - compRect.Width) / 2, 0);
					}

                    // Snaps the position down and the size up to whole units before assigning the
                    // rectangle.
                    compRect.Location = new System.Drawing.PointF(
                        (float)System.Math.Floor(compRect.Left),
                        (float)System.Math.Floor(compRect.Top));
                    compRect.Width = (float)System.Math.Ceiling(compRect.Width);
                    compRect.Height = (float)System.Math.Ceiling(compRect.Height);
                    idockable.SetBoundRect(device, compRect);
                }
                else    // not floating
                {
                    // Check if component fits the allotted space:
                    SizeF sizeClient = new SizeF((float)System.Math.Floor(idockable.MinSize.Width * wcoef), (float)System.Math.Floor(idockable.MinSize.Height * hcoef));

                    // Get alignment        
                    Alignment al = layoutParams.Alignment;

                    // Layout direction 

                    if (orientation == Orientation.Vertical)
                    {
                        // In a column, each component gets its floored scaled minimum height plus
                        // a share of the unclaimed space: that space times its elasticity over the
                        // elasticity not yet used. The last elastic component therefore absorbs
                        // the rest. Example: 60 spare with elasticities 1 and 2 gives
                        // floor(60·1/3) = 20, then floor(40·2/2) = 40.
                        rcComponent.Height = sizeClient.Height;
                        rcComponent.X = layoutRect.X;

                        // The elas > 0 test keeps the share from dividing by zero when no docked
                        // component is elastic.
                        if (elas > 0 && idockable.VerticalElasticity > 0)
                        {
                            float delta = (float)System.Math.Floor(unclaimedSpace * idockable.VerticalElasticity / elas);
                            rcComponent.Height += delta;
                            unclaimedSpace -= delta;
                            elas -= idockable.VerticalElasticity;
                        }

                        // Any horizontal elasticity makes the component span the full width and
                        // skip alignment. Otherwise it keeps its scaled width and is shifted by
                        // Near, Center or Far.
                        if (idockable.HorizontalElasticity > 0)   // component make demands on whole width
                            rcComponent.Width = layoutRect.Width;
                        else
                        {
                            rcComponent.Width = sizeClient.Width;

                            switch (al)
                            {
                                case Alignment.Near:
                                    break;
                                case Alignment.Center:
                                    // The difference is truncated to an integer before halving.
                                    // Example: width 101 and client 50 give 51 / 2 = 25.
                                    rcComponent.X += (int)(layoutRect.Width - sizeClient.Width) / 2;
                                    break;
                                case Alignment.Far:
                                    rcComponent.X += (int)(layoutRect.Width - sizeClient.Width);
                                    break;
                            }
                        }
                    }
                    else	// Horizontal
                    {
                        // The row case mirrors the column case, with width and height swapped.
                        rcComponent.Width = sizeClient.Width;
                        rcComponent.Y = layoutRect.Y;

                        if (elas > 0 && idockable.HorizontalElasticity > 0)
                        {
                            float delta = (float)System.Math.Floor(unclaimedSpace * idockable.HorizontalElasticity / elas);
                            rcComponent.Width += delta;
                            unclaimedSpace -= delta;
                            elas -= idockable.HorizontalElasticity;
                        }

                        if (idockable.VerticalElasticity > 0)	// component make demands on whole height
                            rcComponent.Height = layoutRect.Height;
                        else
                        {
                            rcComponent.Height = sizeClient.Height;

                            switch (al)
                            {
                                case Alignment.Near:
                                    break;
                                case Alignment.Center:
                                    // Unlike the column case, the row offsets are not truncated to
                                    // integers.
                                    rcComponent.Y += (layoutRect.Height - sizeClient.Height) / 2;
                                    break;
                                case Alignment.Far:
                                    rcComponent.Y += layoutRect.Height - sizeClient.Height;
                                    break;
                            }
                        }
                    }
                     // Set component layout:
                    
                    rcComponent.Width = System.Math.Max(rcComponent.Width, 2);
                    // Both dimensions are clamped to at least 2 before the rectangle is assigned.
                    rcComponent.Height = System.Math.Max(rcComponent.Height, 2);
                    
                    idockable.SetBoundRect(device, rcComponent);
                    
                    // Update layout 
                    if (orientation == Orientation.Vertical)
                    {
                        // The next component starts right after this one. The size is reset so the
                        // next pass recomputes it from that component's minimum.
                        rcComponent.Y += rcComponent.Height;
                        rcComponent.Height = 0;
                    }
                    else
                    {
                    rcComponent.X += rcComponent.Width;
                    rcComponent.Width = 0;
                    }
                }
            }
		}

        /// <summary>
		/// Calculates minimal sizes of the dock from its components
		/// </summary>
		/// <param name="device">Device graphics</param>
		public void Prepare(ProjectionRenderer device)
		{
			// Each visible component is prepared first so that its MinSize is valid. Docked sizes
			// add up along the dock direction and take the maximum across it, and floating sizes
			// with margins on both sides only raise the overall minimum. Example: a column with
			// docked 40×10 and 60×15 plus a floating 30×5 with margins 20 and 2 gives MinDockSize
			// 60×25 and MinSize 70×25.
			float shiftWidth = 0, shiftHeight = 0;
            float floatingWidth = 0, floatingHeight = 0;

			foreach (TextElement aComponent in components)
            {
                if(!aComponent.Visible)
                    continue;
				
				System.Drawing.SizeF compSize;

				// Get size of the component
				{
					LayoutElement icomp = aComponent as LayoutElement;
					icomp.Prepare( device );
                    compSize = icomp.MinSize; // Must be valid after method Prepare calling
				}

				if( ((DockPlacement)layoutParameters[ components.IndexOf(aComponent) ]).IsFloating )
				{
					// Floating
					
					// Calculate Width and Height of the tree without floating components:
					floatingWidth = System.Math.Max( 
						floatingWidth, 
						compSize.Width + 
						2 * ((DockPlacement)layoutParameters[ components.IndexOf(aComponent) ]).MarginX);
					floatingHeight = System.Math.Max( 
						floatingHeight, 
						compSize.Height + 
						2 * ((DockPlacement)layoutParameters[ components.IndexOf(aComponent) ]).MarginY);
				}
				else
				{
					// Non floating
					
					if( orientation == Orientation.Horizontal )
					{
						shiftWidth += compSize.Width;
                        shiftHeight = System.Math.Max(shiftHeight, compSize.Height);
					}
					else
					{
                        shiftWidth = System.Math.Max(shiftWidth, compSize.Width);
						shiftHeight += compSize.Height;
					}
				}
            }

            minDockSize = new SizeF(shiftWidth, shiftHeight);			
            minSize = new SizeF(System.Math.Max(shiftWidth, floatingWidth), System.Math.Max(shiftHeight, floatingHeight));
		}
		
		/// <summary>
		/// Gets minimal size that is required by the dock with its components.
		/// </summary>
		public System.Drawing.SizeF MinSize{ get{ return minSize; } }

	    /// <summary>
	    /// Gets minimal size that is required by the non-floating components of the dock.
	    /// </summary>
	    public System.Drawing.SizeF MinDockSize{ get{ return minDockSize; } }
        
        /// <summary>
        /// A component not in the collection counts as docked.
        /// </summary>
        internal bool IsFloatingComponent(TextElement component)
        {
            int index = components.IndexOf(component);
            if (index < 0)
                return false;
            return ((DockPlacement) layoutParameters[index]).IsFloating;
        }

		/// <summary>
		/// Gets a vertical elasticity of a dock element.
		/// </summary>
		public float VerticalElasticity
		{
			get
			{
				// Along its own direction the dock's elasticity is the sum over visible docked
				// components. Across it, the elasticity is the smallest of theirs, starting from
				// 100000, so a dock with no such components reports 0 along and 100000 across.
				float vertEla = 0;
				if (orientation == Orientation.Vertical)
				{
                    foreach (TextElement component in components)
					{
                        if(!component.Visible || IsFloatingComponent(component))
                            continue;
						// Vertical oriented dock takes sum of all elasticity of all its children
							ILayoutConstraints compInt = component as ILayoutConstraints;
						vertEla += compInt.VerticalElasticity;
					}
				}
				else
				{
					// Horizontal oriented dock vertical elasticity is based on bargain
					// of top and bottom components
					vertEla = 100000;
                    foreach (TextElement component in components)
					{
                        if (!component.Visible || IsFloatingComponent(component))
                            continue;
						ILayoutConstraints compInt = component as ILayoutConstraints;
						vertEla = System.Math.Min(vertEla, compInt.VerticalElasticity);
					}
				}
				return vertEla;
			}
		}
		
		/// <summary>
		/// Gets a horizontal elasticity of a dock element.
		/// </summary>
		public float HorizontalElasticity
		{
			get
			{
				// Mirrors VerticalElasticity with the axes swapped.
				float horzEla = 0;
				if (orientation == Orientation.Horizontal)
				{
					// Horizontal oriented dock takes sum of all horizontal elasticity of all its children
                    foreach (TextElement component in components)
					{
                        if (!component.Visible || IsFloatingComponent(component))
                            continue;
						ILayoutConstraints compInt = component as ILayoutConstraints;
						horzEla += compInt.HorizontalElasticity;							
					}
				}
				else
				{
					// Vertical oriented dock horizontal elasticity is based on bargain
					// of left and right components
					horzEla = 100000;
                    foreach (TextElement component in components)
					{
                        if (!component.Visible || IsFloatingComponent(component))
                            continue;
						ILayoutConstraints compInt = component as ILayoutConstraints;
						horzEla = System.Math.Min(horzEla, compInt.HorizontalElasticity);	
					}
				}
				return horzEla;
			}
		}
	}
}
