/*
 * A rotated rectangle's four corners plus two settable direction vectors, AutoXDir and AutoYDir,
 * kept as plain properties with no logic.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleAttachInfo : _RotateRectangle
	{
		private Vector autoXDir;
		private Vector autoYDir;
		public Vector AutoXDir {
			get {
				return this.autoXDir;
			}
			set {
				this.autoXDir = value;
			}
		}
		public Vector AutoYDir {
			get {
				return this.autoYDir;
			}
			set {
				this.autoYDir = value;
			}
		}
		public _RectangleAttachInfo() {}
	}
}
