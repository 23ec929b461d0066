/*
 * Holds a text value, its anchor point and text style, plus an optional border pen and backdrop.
 * It renders them all through a single DrawText call on the graphics.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TextLabel : ChartDrawable
	{
		#region Properties
		private TextStyle2 style;
		public TextStyle2 Style
		{
			get { return style; }
			set { style = value; }
		}

		private PointF anchorPoint;
		public PointF AnchorPoint
		{
			get { return anchorPoint; }
			set { anchorPoint = value; }
		}

		private string textValue;
		public string TextValue
		{
			get { return textValue; }
			set { textValue = value; }
		}

		private Pen2 boundLineStyle;
		public Pen2 BoundLineStyle
		{
			get { return boundLineStyle; }
			set { boundLineStyle = value; }
		}

		private ChartBackdrop boundFillStyle;
		public ChartBackdrop BoundFillStyle
		{
			get { return boundFillStyle; }
			set { boundFillStyle = value; }
		}
		#endregion Properties

		#region draw
		protected override void Render(Graphics3DBase graphics)
		{
			// The border styles are passed even when null; DrawText decides how to handle them.
			graphics.DrawText(Style, AnchorPoint, TextValue, BoundLineStyle, BoundFillStyle);
		}
		#endregion draw

		#region ctor
		/// <summary>
		/// The border pen and fill are not set here and stay null until assigned.
		/// </summary>
		public TextLabel(TextStyle2 style, PointF anchorPoint, string textValue)
		{
			Style = style;
			AnchorPoint = anchorPoint;
			TextValue = textValue;
		}
		#endregion ctor
	}
}
