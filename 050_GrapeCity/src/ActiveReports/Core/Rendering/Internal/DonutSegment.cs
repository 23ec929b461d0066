/*
 * Describes an elliptical ring sector with separate inner and outer radii on each axis and a start
 * and sweep angle. It draws itself with a single FillCone call that receives its pen, backdrop and
 * every geometric value.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class DonutSegment : ChartDrawable
	{
		#region Properties
		private ChartBackdrop fillStyle;
		public ChartBackdrop FillStyle
		{
			get { return fillStyle; }
			set { fillStyle = value; }
		}

		private Pen2 lineStyle;
		public Pen2 LineStyle
		{
			get { return lineStyle; }
			set { lineStyle = value; }
		}

		private PointF center;
		public PointF Center
		{
			get { return center;}
			set { center = value;}
		}

		private float innerRX;
		public float InnerRX
		{
			get { return innerRX;}
			set { innerRX = value;}
		}
		
		private float innerRY;
		public float InnerRY
		{
			get { return innerRY;}
			set { innerRY = value;}
		}
		
		private float outerRX;
		public float OuterRX
		{
			get { return outerRX;}
			set { outerRX = value;}
		}
		

        private float outerRY;
		public float OuterRY
		{
			get { return outerRY; }
			set { outerRY = value; }
		}
		
		private float startAngle;
		public float StartAngle
		{
			get { return startAngle;}
			set { startAngle = value;}
		}
		

        private float sweepAngle;
		public float SweepAngle
		{
			get { return sweepAngle; }
			set { sweepAngle = value; }
		}
		#endregion Properties

		#region ctor
        private DonutSegment() : this(null, null, -1, null) { }

		/// <summary>
		/// Builds a segment with item index -1 and no mouse handler.
		/// </summary>
		public DonutSegment(ChartBackdrop fillStyle, Pen2 lineStyle) : this(fillStyle, lineStyle, -1, null) {}

        /// <summary>
        /// The handler is converted with as, so any object that is not a ShapeHandler reaches the
        /// base constructor as null.
        /// </summary>
        public DonutSegment(ChartBackdrop fillStyle, Pen2 lineStyle, int itemIndex, object mouseHandler)
            : base(itemIndex, mouseHandler as ShapeHandler)
		{
			// The defaults describe a full ellipse of radius 10 around the origin with no inner
			// radius. 6.2831855 is 2π in float, so the angles are in radians.
			this.Center = new PointF(0, 0);
			InnerRX = 0;
			InnerRY = 0;
			OuterRX = 10;
			OuterRY = 10;
			StartAngle = 0;
            SweepAngle = 6.2831855f;

			FillStyle = fillStyle;
			LineStyle = lineStyle;
		}
		#endregion ctor

		#region draw
		protected override void Render(Graphics3DBase graphics)
		{
			graphics.FillCone(LineStyle, FillStyle, Center, InnerRX, InnerRY, OuterRX, OuterRY, StartAngle, SweepAngle, true);
		}
		#endregion draw
	}
}
