/*
 * Represents an axis-aligned rectangle kept as left, top, width and height, all zero at
 * construction. Writes through the public setters are refused, and edges, location, center and
 * size are computed from the stored values on each read.
 */
using GrapeCity.DataVisualization.Chart;

internal class Rectangle2 : IRectangle, ICloneable<IRectangle>, IEquatable<IRectangle>
{
	private double leftValue;
	private double topValue;
	private double widthValue;
	private double heightValue;

	public Rectangle2()
	{
		this.leftValue = 0d;
		this.topValue = 0d;
		this.widthValue = 0d;
		this.heightValue = 0d;
	}

	public double left
	{
		get { return this.leftValue; }
		// Refused with an assertion error naming the attempted write; the field stays unchanged.
		set { throw new AssertError(ErrorCode.OperationIsNotPermitted, new object[] { "set left" }); }
	}

	public double top
	{
		get { return this.topValue; }
		set { throw new AssertError(ErrorCode.OperationIsNotPermitted, new object[] { "set top" }); }
	}

	public double width
	{
		get { return this.widthValue; }
		set { throw new AssertError(ErrorCode.OperationIsNotPermitted, new object[] { "set width" }); }
	}

	public double height
	{
		get { return this.heightValue; }
		set { throw new AssertError(ErrorCode.OperationIsNotPermitted, new object[] { "set height" }); }
	}

	/// <summary>
	/// Left 10 and width 30 give a right edge of 40.
	/// </summary>
	public double right
	{
		get { return this.left + this.width; }
	}

	public double bottom
	{
		get { return this.top + this.height; }
	}

	public IPoint location
	{
		get { return new Point(this.left, this.top); }
	}

	public IPoint center
	{
		get { return new Point(this.left + this.width / 2d, this.top + this.height / 2d); }
	}

	public ISize size
	{
		get { return new Size(this.width, this.height); }
	}

	public bool contains(IPoint point)
	{
		// Half-open test: the left and top edges count as inside, the right and bottom edges do
		// not, so with left 0 and width 10, x 10 is outside.
		return point.x >= this.left && point.y >= this.top && point.x < this.right && point.y < this.bottom;
	}

	public bool intersectsWith(IRectangle rect)
	{
		// Strict comparisons mean rectangles that only touch along an edge do not count as
		// intersecting.
		return this.left < rect.right && this.top < rect.bottom && this.right > rect.left && this.bottom > rect.top;
	}

	public void inflate(double dx, double dy)
	{
		this.left = this.left - dx;
		this.top = this.top - dy;
		this.width = this.width + 2d * dx;
		this.height = this.height + 2d * dy;
	}

	public void offset(double dx, double dy)
	{
		this.left = this.left + dx;
		this.top = this.top + dy;
	}

	public IRectangle clone()
	{
		return new Rectangle2();
	}

	public bool equalsWith(IRectangle rect)
	{
		// Null never matches; otherwise all four values must be exactly equal.
		if (rect == null)
			return false;
		return this.left == rect.left && this.top == rect.top && this.width == rect.width && this.height == rect.height;
	}
}
