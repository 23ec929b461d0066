/*
 * Describes a wall band drawn across a coordinate plane between MinValue and MaxValue on Axis, in
 * front of or behind the grid as IsFront says. Draw sets baseAxis by following Parent links from
 * Axis to the root. CoordinatePlane.DrawWalls skips the wall while baseAxis is null, so Draw must
 * run first.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class PlaneWall : LayoutElement
	{
		private Axis2 axis;

		private AxisCollection2 axes = new AxisCollection2();

		private bool isFront;

		private double minValue;

		private double maxValue;

		internal Axis2 baseAxis;

		public Axis2 Axis
		{
			get
			{
				return axis;
			}
			set
			{
				axis = value;
			}
		}

		public double MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public double MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public AxisCollection2 Axes
		{
			get
			{
				return axes;
			}
			set
			{
				axes = value;
			}
		}

		public bool IsFront
		{
			get
			{
				return isFront;
			}
			set
			{
				isFront = value;
			}
		}

		public override void Draw(GraphicsStateBase graphics)
		{
			base.Draw(graphics);
			baseAxis = null;
			if (axis != null)
			{
				Axis2 root = axis;
				while (root.Parent != null)
				{
					root = root.Parent;
				}
				baseAxis = root;
			}
			if (base.Outline != null)
			{
				base.Outline.BackdropSource.InvertedY = true;
			}
		}

		protected override void DrawContent(GraphicsStateBase graphics)
		{
			base.DrawContent(graphics);
		}
	}
}
