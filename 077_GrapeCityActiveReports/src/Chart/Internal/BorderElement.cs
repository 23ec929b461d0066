/*
 * Wraps a custom border drawer as a chart element. The drawer's measured insets shrink or grow a
 * layout rectangle, and at draw time the drawer paints the border around the element's bound
 * rectangle.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Handler of some border drawing. Decrement plot area
	/// </summary>
	internal class BorderElement : ChartElement
    {
        private BorderElement(){}
        
        public BorderElement( ICustomBorderDrawer2 drawBorderHandler )
        {
            borderDrawer = drawBorderHandler;
        }

         public override void RecalcBoundRect(ref RectangleF rect, bool bDeflate )
         {
            Margins2 insets = borderDrawer.MeasureBorder();
            // With bDeflate true the insets are taken off the rectangle, and with false they are
            // added back. Example: insets of 5 on every side deflate 0,0,100,50 to 5,5,90,40.
            int diffSign = bDeflate ? 1 : -1;

            rect.Offset(insets.Left * diffSign, insets.Top * diffSign);
            rect.Width  -= (insets.Left + insets.Right ) * diffSign;
            rect.Height -= (insets.Top + insets.Bottom ) * diffSign;

         }

 		protected override void DrawContent(ProjectionRenderer device)
		{
			borderDrawer.DrawBorder(boundRect, device);
		}

        ICustomBorderDrawer2 borderDrawer;

    }
}
