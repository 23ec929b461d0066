/*
 * Marker settings for a series: shape type, size, fill, outline and an optional data label. Draw
 * turns them into a MarkerGraphic at a given point and then draws the label. LegendItem3 calls
 * Draw too, temporarily changing Size. Draw does nothing while Visible is false.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Marker drawn at data points and in legend items.</summary>
	internal class SeriesMarker : InteractiveElement { // internal

		internal enum MarkerType {
			/// <summary>
			/// None is the default, so a new marker draws no shape until a type is set.
			/// </summary>
			None = 0, Point, Square, Circle, Triangle, InvTriangle, Diamond, Pyramid, Cross
		}

		private bool visible;
		private int size = 5;
		private MarkerType type;
		private BackdropElement backdrop;
		private GrapeCity.ActiveReports.Chart.Graphics.Line line;
		private DataLabel2 label;
		private float labelDistanceFactor = 1f;

		public SeriesMarker() {
		}

		// public
		public bool Visible {
			get { return this.visible; }
			set { this.visible = value; }
		}

		public int Size {
			get { return this.size; }
			set {
				// Negative sizes become 0, which suppresses the shape but not the label.
				if(value < 0) {
					value = 0;
				}
				this.size = value;
			}
		}

		public MarkerType Type {
			get { return this.type; }
			set { this.type = value; }
		}

		public BackdropElement Backdrop {
			get { return this.backdrop; }
			set { this.backdrop = value; }
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Line Line {
			get { return this.line; }
			set { this.line = value; }
		}

		public DataLabel2 Label {
			get { return this.label; }
			set { this.label = value; }
		}

		public float LabelDistanceFactor {
			get { return this.labelDistanceFactor; }
			set { this.labelDistanceFactor = value; }
		}

		// public
		public void Draw(ProjectionRenderer device, PointF point, string labelText) {
			if(!this.Visible) {
				return;
			}

			// The anti-alias mode is set before the shape and label are drawn and reset after
			// both.
			device.SetAntiAliasMode(this.antiAliasMode);

			if(this.type != MarkerType.None && this.Size > 0) {
				// A shape needs at least a fill or an outline to be worth creating.
				if(this.Backdrop != null || this.Line != null) {
					MarkerGraphic marker = new MarkerGraphic(this.type, point, this.size);
					if(this.line != null) {
						marker.LineStyle = this.line;
					}
					if(this.Backdrop != null) {
						System.Drawing.RectangleF rect = new RectangleF(point, System.Drawing.SizeF.Empty);
						// Fits the fill to a square of side Size around the point: size 5 at (10,
						// 10) spans 7.5 to 12.5.
						rect.Inflate(this.size / 2f, this.size / 2f);
						this.Backdrop.GraphicsBackdrop.FitToRectangle(rect);
						marker.FillStyle = this.Backdrop.GraphicsBackdrop;
					}
					device.AddItem(marker);
				}
			}

			// The label is drawn even when no shape is; PreserveColor2 is forced off for it and
			// then restored.
			if(this.label != null) {
				//always print labels if they are visible
					bool skipRestore = device.PreserveColor2;
					device.PreserveColor2 = false;
					this.label.Draw(device, point, labelText, this.size);
					device.PreserveColor2 = skipRestore;
			}
			device.ResetAntiAliasMode(this.antiAliasMode);
		}
	}//SeriesMarker
}
