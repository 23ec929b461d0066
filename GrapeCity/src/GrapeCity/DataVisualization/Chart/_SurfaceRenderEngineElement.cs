using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Provides the implementation of the <see cref="ISurfaceRenderEngineElement"/> interface.
	/// Represents a root element on the render engine element tree.
	/// </summary>
	/// <exclude/>
	public class _SurfaceRenderEngineElement : _RenderEngineElement, ISurfaceRenderEngineElement
	{
		public _SurfaceRenderEngineElement
		(
			double width,
			double height
		):
			base(null, null, null)
		{
			this.width = width;
			this.height = height;
			// The list is created once and cannot be replaced from outside, so callers fill this
			// same instance.
			this.children = new List<IRenderEngineElement>();
		}

		private double _width;
        /// <summary>
        /// Gets or sets the surface 'width' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double width
		{
			get
			{
				return _width;
			}

			set
			{
				// Negative sizes are rejected as soon as they are set, including from the
				// constructor. Zero is accepted, and draw then skips the whole surface.
				if (value < 0)
				{
					throw new AssertError(ErrorCode.UnexpectedNegativeValue, new object[] { value });
				}

				_width = value;
			}
		}

		private double _height;
        /// <summary>
        /// Gets or sets the surface 'height' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double height
		{
			get
			{
				return _height;
			}

			set
			{
				if (value < 0)
				{
					throw new AssertError(ErrorCode.UnexpectedNegativeValue, new object[] { value });
				}

				_height = value;
			}
		}

		private List<IRenderEngineElement> _children;
        /// <summary>
        /// Gets the list of descendant elements to be rendered on this rendering surface.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public List<IRenderEngineElement> children
		{
			get
			{
				return _children;
			}

			private set
			{
				_children = value;
			}
		}

		/// <summary>
        /// Draws the surface and its descendant elements (if any) by means of the specified render engine.
        /// </summary>
        /// <param name="renderEngine">The render engine to draw this element.</param>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public override void draw(IRenderEngineApi renderEngine)
		{
			// A zero-sized surface draws neither the viewport nor any children.
			if (this.width == 0 || this.height == 0)
			{
				return;
			}

			// The viewport is set before any child draws, so every child renders against this
			// surface's size.
			renderEngine.setRenderViewportSize(width, height);

			// Children draw in list order, each with the same engine instance.
			foreach (var child in this.children)
			{
				child.draw(renderEngine);
			}
		}
	}
}
