/*
 * Immutable width, height and depth triple for a chart bar; Empty and a default Bar both have all
 * three sizes at zero.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics
{
	public struct Bar
	{
		#region Static Members

		public static readonly Bar Empty = new Bar(0, 0, 0);

		#endregion

		#region Constructors

		public Bar(int width, int height, int depth)
		{
			this.agys = width;
			this.agyt = height;
			this.agyu = depth;
		}

		#endregion Constructors

		#region Properties

		private int agys;

		public int Width { get => this.agys; }

		private int agyt;

		public int Height { get => this.agyt; }

		private int agyu;

		public int Depth { get => this.agyu; }

		/// <summary>
		/// True only when all three sizes are zero, so a Bar with width 0, height 0 and depth 5 is
		/// not empty.
		/// </summary>
		public bool IsEmpty => (this.agys == 0) && (this.agyt == 0) && (this.agyu == 0);

		#endregion Properties
	}
}
