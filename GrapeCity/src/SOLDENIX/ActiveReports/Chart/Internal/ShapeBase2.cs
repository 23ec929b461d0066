namespace GrapeCity.ActiveReports.Chart.Internal
{
	using GrapeCity.ActiveReports.Chart.Graphics;

	/// <summary>
	/// Base for drawable chart shapes that may carry a mouse handler. Render wraps the subclass's
	/// ProcessRender: when a handler is set, it ends the current drawing before that call and
	/// registers the handler's item, with its index, afterwards.
	/// </summary>
	internal abstract class ShapeBase2
	{
		protected ShapeBase2()
		{
		}

		internal ShapeBase2(int handlerIndex, IMouseHandler handler)
		{
			this.handlerIndex = handlerIndex;
			mouseHandler = handler;
		}

		internal int HandlerIndex
		{
			get { return handlerIndex; }
			set { handlerIndex = value; }
		}

		internal IMouseHandler MouseHandler
		{
			get { return mouseHandler; }
			set { mouseHandler = value; }
		}

		protected abstract void ProcessRender(GraphicsStateBase renderInto);

		internal virtual void Render(GraphicsStateBase renderInto)
		{
			var handler = MouseHandler;
			if (handler != null)
			{
				renderInto.EndDrawing();
			}
			ProcessRender(renderInto);
			if (MouseHandler != null)
			{
				renderInto.DrawHandlerItem(MouseHandler, HandlerIndex);
			}
		}

		public virtual float GetBottom()
		{
			return 0.0f;
		}

		/// <summary>
		/// Stays at -1 until an index is assigned.
		/// </summary>
		private int handlerIndex = -1;
		private IMouseHandler mouseHandler;
	}
}
