/*
 * Base for elements drawn on a plot. Paint calls RaiseBeforeRender, then the subclass's
 * DrawContent, then RaiseAfterRender, in that order. ResolvePosition lets each subclass map its
 * values to positions using a horizontal and a vertical axis.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class PlotElement : InteractiveElementBase
	{
		private BackdropElement backdrop;

		private GrapeCity.ActiveReports.Chart.Graphics.Line outline;

		public abstract void DrawContent(GraphicsStateBase graphics);

		internal abstract void ResolvePosition(Axis2 horizontalAxis, Axis2 verticalAxis);

		public virtual BackdropElement Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
			}
		}

		public virtual GrapeCity.ActiveReports.Chart.Graphics.Line Outline
		{
			get
			{
				return outline;
			}
			set
			{
				outline = value;
			}
		}

		public void Paint(GraphicsStateBase graphics)
		{
			RaiseBeforeRender(graphics);
			DrawContent(graphics);
			RaiseAfterRender(graphics);
		}
	}
}
