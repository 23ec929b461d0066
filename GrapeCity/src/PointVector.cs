/*
 * Mutable 2D point and vector with arithmetic operators and implicit conversions to and from
 * PointF. Multiplying two vectors gives their dot product, and scalar multiplication and division
 * scale both components. Operator ! returns a unit perpendicular rather than a unit vector in the
 * same direction.
 */
using System.Drawing;namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal struct PointVector
{private float x;private float y;public float X {get {return x;}
set {x=value;}}public float Y {get {return y;}set {y=value;}}
public PointVector
(float x,float y){this.x=x;this.y=y;}public PointVector(PointF pt){x=pt.X;y=pt.
Y;}public static readonly PointVector Zero;public override bool Equals(object
obj){if(obj is PointVector){PointVector point=(PointVector)obj;return X==point.X&&Y==
point.Y;}return base.Equals(obj);}
/// <summary>
/// Boxing a struct never gives null, so this always ends in Equals, which compares X and Y exactly.
/// </summary>
public static bool operator==(PointVector p1,
PointVector p2){if((object)p1==null){return(object)p2==null;}return
p1.Equals(p2);}
public static bool operator!=(PointVector p1,PointVector p2){return!(p1==p2);}
public override int GetHashCode(){return base.GetHashCode();}
public
static PointVector operator !(PointVector point){return Normalize(point);}
/// <summary>
/// Divides (-Y, X) by the length, so (3,4) becomes (-0.8, 0.6), and a zero vector gives NaN
/// components.
/// </summary>
public static PointVector Normalize(PointVector point){float len=point.Length;return new
PointVector(-point.Y/len,point.X/len);}
public static PointVector operator *(double
scalar,PointVector point){return Scale(scalar,
point);}
private static PointVector Scale(double scalar,PointVector point){return
new PointVector((float)(scalar*point.X),(float)(scalar*point.Y));}
public static
float operator *(PointVector p1,PointVector p2){return Dot(p1,p2);}
private static float Dot(
PointVector p1,PointVector p2){return p1.X*p2.X+p1.Y*p2.Y;}
/// <summary>
/// Scales by 1/scalar, so (4,2)/2 gives (2,1).
/// </summary>
public static PointVector operator
/(PointVector point,double scalar){return Scale(1/scalar,point);}
public static PointVector
operator +(PointVector p1,PointVector p2){return Add(p1,p2);}
private static PointVector Add(PointVector p1,PointVector
p2){return new PointVector(p1.X+p2.X,p1.Y+p2.Y);}
public static PointVector operator -(PointVector p1,PointVector
p2){return Subtract(p1,p2);}
private static PointVector Subtract(PointVector p1,PointVector p2){return new
PointVector(p1.X-p2.X,p1.Y-p2.Y);}
public static implicit operator PointF(PointVector p){
return ToPointF(p);}
public static implicit operator PointVector(PointF p){return new PointVector(p);
}
private static PointF ToPointF(PointVector p){return new PointF(p.X,p.Y);}
public
float Length {get {return(float)System.Math.Sqrt(X*X+Y*Y);}}}}
