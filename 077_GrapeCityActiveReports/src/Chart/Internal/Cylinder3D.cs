/*
 * Holds the geometry and styles of an elliptical cylinder or ring segment, and DrawContent hands
 * the item itself to the renderer instead of issuing drawing calls. The inner radii start at zero
 * and change only through InnerFactor, and Depth turns the vertical radii into multiples of the
 * horizontal ones.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class Cylinder3D : SceneItem
	{

		private GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle;
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle;
		private PointF center;
		private float outerRX;
		private float outerRY;
		private float innerRX;
		private float innerRY;
		private float height;
		private float startAngle;
		private float sweepAngle;
			
		public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle {
			get{ return lineStyle;}
			set{ lineStyle = value;}
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop FillStyle {
			get{ return fillStyle;}
			set{ fillStyle = value;}
		}

		public float InnerFactor {
			// Scales both inner radii from the current outer ones; e.g. outerRX 10 and outerRY 4
			// with value 0.5 give inner radii 5 and 2. Setting this and Depth in either order ends
			// with the same radii.
			set{ innerRX = outerRX * value;
				innerRY = outerRY * value;
			}
		}

		public float Depth {
			set{
				// Makes each vertical radius value times its horizontal one, e.g. RX 10 and value
				// 0.3 give RY 3.
				outerRY = value * outerRX;
				innerRY = value * innerRX;
			}
		}

		public PointF Center {
			get{ return center;}
			set{ center = value;}
		}

		public RectangleF OuterBounds {
			// Centred on the origin, not on Center: outerRX 10 and outerRY 4 yield (-10, -4, 20,
			// 8).
			get{ return new RectangleF(
				-outerRX,
				-outerRY,
				2 * outerRX,
				2 * outerRY
				);}
		}
		
		public RectangleF InnerBounds {
			get{ 
				// Empty only when both inner radii are zero; a single zero radius still yields a
				// flat rectangle.
				if (innerRX == 0) 
					if (innerRY == 0) return RectangleF.Empty; 

				return new RectangleF(
					-innerRX,
					-innerRY,
					2 * innerRX,
					2 * innerRY
				);}
		}
		
		public float Height {
			get{ return height;}
		}
		
		public float StartAngle {
			get{ return startAngle;}
		}
		
		public float SweepAngle {
			get{ return sweepAngle;}
		}

		public Cylinder3D (GrapeCity.ActiveReports.Chart.Graphics.Line lineStyle, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fillStyle,
			PointF center, float rx, float ry, float height, float startAngle,
			float sweepAngle)
		{

			// With a factor of 0 the new item has no hole until InnerFactor is set.
			float innerRadiusFactor = 0f;
				
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.center = center;
			outerRX = rx;
			outerRY = ry;
			innerRX = outerRX * innerRadiusFactor;
			innerRY = outerRY * innerRadiusFactor;
			this.height = height;
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;

		}


		protected override void DrawContent(ProjectionRenderer renderer) {
			// Adds this item to the renderer as a single-element array rather than drawing here.
			renderer.AddItems(new SceneItem[] {this} );
		}
	}
}
