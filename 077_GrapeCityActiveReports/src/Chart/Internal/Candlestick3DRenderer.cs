/*
 * Draws candlestick boxes as 3D cubes: it passes true to the base so items are depth-sorted, and
 * its boxes implement ICenterPoint, whose Center the base's horizontal comparer reads.
 */
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class Candlestick3DRenderer : CandlestickRenderer
	{
		public Candlestick3DRenderer(SeriesView layer) : base(layer, true)
		{
		}

		protected override SceneItem CreateBox(RectangleF bounds, Direction dir , StyleBase seriesStyle)
		{
			RenkoStyle vbf = (seriesStyle as RenkoStyle);
			// The backdrop is chosen by direction with coral and blue defaults; unlike the flat
			// renderer, the backdrop is not cloned or fitted to the box.
			Backdrop    bf = (dir==Direction.Downswing)?vbf.BoxDownswingBackdrop:vbf.BoxUpswingBackdrop;
			
			if (bf == null)
			{
				bf = (dir==Direction.Downswing)?
					new Backdrop(Color.Coral):
					new Backdrop(Color.Blue);
			}
			return new Candlestick3DItem(vbf.Line, bf, bounds);
		}

		#region Private Members
		class Candlestick3DItem : SceneItem, ICenterPoint
		{
			readonly SceneItem    cube;
			readonly PointF       centerF;

			public PointF Center
			{
				get{ return centerF; }
			}

			public Candlestick3DItem(Line lineStyle, Backdrop fillStyle, RectangleF bounds)
			{
				Box3d cube = new Box3d(lineStyle, fillStyle, bounds);
				// Depth equals the width and OffsetZ is half of it, so the cube is as deep as it
				// is wide.
				cube.Depth   = bounds.Width;
				cube.OffsetZ = bounds.Width/2;
				this.cube = cube;

				centerF = new PointF( bounds.X+bounds.Width/2, bounds.Y+bounds.Height/2);
			}

			protected override void DrawContent(ProjectionRenderer device)
			{
				// The cube is handed to the device rather than drawn here.
				device.AddItem(cube);
			}
		}

		#endregion
	}
}
