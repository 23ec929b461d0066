/*
 * Stores the four corners of a possibly rotated rectangle as settable, nullable points. The
 * constructor sets every corner to null, so callers must check each corner before using it. Each
 * property maps straight to its same-named backing field.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RotateRectangle {
		private IPoint? leftBottomPoint;
		private IPoint? leftTopPoint;
		private IPoint? rightTopPoint;
		private IPoint? rightBottomPoint;
		public _RotateRectangle() {
			this.leftTop = null;
			this.rightTop = null;
			this.rightBottom = null;
			this.leftBottom = null;
		}
		public IPoint? leftTop {
			get {
				return this.leftTopPoint;
			}
			set {
				this.leftTopPoint = value;
			}
		}
		public IPoint? rightTop {
			get {
				return this.rightTopPoint;
			}
			set {
				this.rightTopPoint = value;
			}
		}
		public IPoint? rightBottom {
			get {
				return this.rightBottomPoint;
			}
			set {
				this.rightBottomPoint = value;
			}
		}
		public IPoint? leftBottom {
			get {
				return this.leftBottomPoint;
			}
			set {
				this.leftBottomPoint = value;
			}
		}
	}
}
