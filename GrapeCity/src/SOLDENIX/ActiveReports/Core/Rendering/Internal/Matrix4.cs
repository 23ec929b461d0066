/*
 * Holds a 4x4 float matrix in row-major fields and builds the rotation, translation, scaling and
 * projection matrices used to place 3D chart points. Translation sits in the bottom row and the
 * perspective term in the right column, so Multiply(Vector3d, Matrix4) applies both with a
 * homogeneous divide. Multiply(Matrix4, Vector3d) uses the column form with no divide. Inverse
 * runs Gauss-Jordan elimination in double precision.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
internal struct Matrix4{private float m11;
private float m12;
private float m13;
private float m14;
private float m21;
private float m22;
private float m23;
private float m24;
private float m31;
private float m32;
private float m33;
private float m34;
private float m41;
private float m42;
private float m43;
private float m44;
private const int ROWS=4;
private const int COLS=4;

public float M11 {
get {
return m11;}}

public float M12 {
get {
return m12;}}

public float M13 {
get {
return m13;}}

public float M14 {
get {
return m14;}}

public float M21 {
get {
return m21;}}

public float M22 {
get {
return m22;}}

public float M23 {
get {
return m23;}}

public float M24 {
get {
return m24;}}

public float M31 {
get {
return m31;}}

public float M32 {
get {
return m32;}}

public float M33 {
get {
return m33;}}

public float M34 {
get {
return m34;}}

public float M41 {
get {
return m41;}}

public float M42 {
get {
return m42;}}

public float M43 {
get {
return m43;}}

public float M44 {
get {
return m44;}}
public static readonly Matrix4 IdenticalMatrix=new Matrix4(new float[]{1.0f,0.0f,0.0f,0.0f,0.0f,1.0f,0.0f,0.0f,0.0f,0.0f,1.0f,0.0f,0.0f,0.0f,0.0f,1.0f});
/// <summary>
/// Reads 16 values row by row, with a[0..3] going into the first row; an array with fewer than 16
/// values throws IndexOutOfRangeException.
/// </summary>
public Matrix4(float[]a){m11=a[0
];m12=a[1];m13=a[2];m14=a[3];m21=a[4];m22=a[5];m23=a[6];m24=a[7];m31
=a[8];m32=a[9];m33=a[10]
;m34=a[11];m41=a[12];m42=a[13];m43=a[14];m44=a[15];}
/// <summary>
/// Angle is in radians. Under the row-vector multiply, y becomes y*cos - z*sin and z becomes y*sin
/// + z*cos, so (0,1,0) at pi/2 maps to (0,0,1).
/// </summary>
public static Matrix4 GetRotationXMatrix(float angle){float sin=(float)
System.Math.Sin(angle);float cos=(float)System.Math
.Cos(angle);return new Matrix4(new float[]{1.0f,0.0f,0.0f,0.0f,0.0f,cos,sin,0.0f,0.0f,-sin,cos,0.0f,0.0f,0.0f,0.0f,1.0f});
}

/// <summary>
/// Under the row-vector multiply, (1,0,0) at pi/2 maps to (0,0,-1).
/// </summary>
public static Matrix4 GetRotationYMatrix(float angle){float sin=(float)
System.Math.Sin(angle);float cos=(float)System.Math
.Cos(angle);return new Matrix4(new float[]{cos,0.0f,-sin,0.0f,0.0f,1.0f,0.0f,0.0f,sin,0.0f,cos,0.0f,0.0f,0.0f,0.0f,1.0f});
}

/// <summary>
/// Only the row-vector multiply adds these bottom-row offsets.
/// </summary>
public static Matrix4 GetTranslationMatrix(float x,float y,float z){
return new Matrix4(new float[]{1.0f,0.0f,0.0f,0.0f,0.0f,1.0f,0.0f,0.0f,0.0f,0.0f,1.0f
,0.0f,x,y,z,1.0f});}

public static Matrix4 GetScalingMatrix(float x,float y,float z){
return new Matrix4(new float[]{x,0.0f,0.0f,0.0f,0.0f,y,0.0f,0.0f,0.0f,0.0f,z,0.0f,0.0f,0.0f,0.0f,1.0f});}

/// <summary>
/// With d in m34, the row-vector multiply gets w = d*z + 1. So d = 0.5 gives (2,2,2) a w of 2, and
/// the divide maps it to (1,1,1).
/// </summary>
public static Matrix4 GetProjectionMatrix(float d){return new Matrix4(new float[]{1.0f,0.0f,0.0f,
0.0f,0.0f,1.0f,0.0f,0.0f,0.0f,0.0f,1.0f,d,0.0f,0.0f,0.0f,1.0f});}

/// <summary>
/// Shears x by dx*z and y by dy*z with no divide, so dx = 0.5 moves (0,0,4) to (2,0,4).
/// </summary>
public static Matrix4 GetOrtProjectionMatrix(float dx,float dy){return new Matrix4(new float[]{
1.0f,0.0f,0.0f,0.0f,0.0f,1.0f,0.0f,0.0f,dx,dy,1.0f,0.0f,0.0f,0.0f,0.0f,1.0f});
}

public static Matrix4 operator *(Matrix4 m,Matrix4 n){
return Multiply(m,n);}
/// <summary>
/// Row-by-column product, so a point p times a*b is transformed by a first, then by b.
/// </summary>
public static Matrix4 Multiply(Matrix4 a,Matrix4 b){

Matrix4 m=new Matrix4(new float[]{a.m11*b.m11+a.m12*b.m21+
a.m13*b.m31+a.m14*b.m41,a.m11*b.m12+a.m12*b.m22+a.m13*b.m32+a.m14*b.m42,
a.m11*b.m13+a.m12*b.m23+a.m13*b.m33+a.m14*b.m43,a.m11*b.m14+a.m12*b.m24+
a.m13*b.m34+a.m14*b.m44,a.m21*b.m11+a.m22*b.m21+a.m23*b.m31+a.m24*b.m41
,a.m21*b.m12+a.m22*b.m22+a.m23*b.m32+a.m24*b.m42,a.m21*b.m13+a.m22*b.m23+
a.m23*b.m33+a.m24*b.m43,a.m21*b.m14+a.m22*b.m24+a.m23*b.m34+a.m24*b.m44
,a.m31*b.m11+a.m32*b.m21+a.m33*b.m31+a.m34*b.m41,a.m31*b.m12+a.m32*b.m22+
a.m33*b.m32+a.m34*b.m42,a.m31*b.m13+a.m32*b.m23+a.m33*b.m33+a.m34*b.m43,
a.m31*b.m14+a.m32*b.m24+a.m33*b.m34+a.m34*b.m44,a.m41*b.m11+a.m42*b.m21+
a.m43*b.m31+a.m44*b.m41,a.m41*b.m12+a.m42*b.m22+a.m43*b.m32+a.m44*b.m42,
a.m41*b.m13+a.m42*b.m23+a.m43*b.m33+a.m44*b.m43,a.m41*b.m14+a.m42*b.m24+
a.m43*b.m34+a.m44*b.m44});

return m;}
public static Vector3d operator *(Matrix4 m,Vector3d p){return Multiply(m,p);}public static Vector3d operator
*(Vector3d p,Matrix4 m){return Multiply(p,m);}
public static Vector3d Multiply(Matrix4 a,Vector3d b
){return new Vector3d(a.m11*b.X+a.m12*b.Y+a.m13*b.Z+a.m14,a.m21*b.X+a.m22*
b.Y+a.m23*b.Z+a.m24,a.m31*b.X+a.m32*b.Y+a.m33*b.Z+a.m34);}
/// <summary>
/// Divides by w only when w differs from 1.
/// </summary>
public static Vector3d
Multiply(Vector3d a,Matrix4 b){float x=b.m11*a.X+b.m21*a.Y+b.m31*a.Z+b.m41;float y=b.m12*a
.X+b.m22*a.Y+b.m32*a.Z+b.m42;float z=b.m13*a.X+b.m23*a.Y+b.m33*a.Z+b.m43;float w=b.m14*
a.X+b.m24*a.Y+b.m34*a.Z+b.m44;if(w!=1.0f){x/=w;y/=w;z/=w;}return new
Vector3d(x,y,z);}
private void DivideRow(double[,]a,int row,double val){for(int i=0;i<4;i++){a[row,
i]=a[row,i]/val;}}private void SubtractRow(double[,]a,int r1,int r2,double val){for(int i=0;i<4;i++){a[r1,i]=a[r1,i
]-(val*a[r2,i]);}}
private double[,]SwapRows(double[,]a,int r1,int r2){double c;for(int i=0;
i<4;i++){c=a[r1,i];a[r1,i]=a[r2,i];a[r2,i]=c;}return a;}
/// <summary>
/// Gauss-Jordan elimination on double copies. A zero pivot is replaced by swapping in a lower row,
/// which flips the sign of det. It throws System.Exception when no row has a nonzero first entry or the
/// tracked det is zero.
/// </summary>
public Matrix4 Inverse(){
// Each row operation is applied both to ders, a copy of this matrix, and to inv, which starts as
// identity, so inv holds the inverse once ders is reduced. Every later row first subtracts earlier
// rows to clear the entries left of its pivot.
double[,]ders=new double[,]{{m11,m12,m13,m14},{m21,m22,m23,m24},{m31,m32
,m33,m34},{m41,m42,m43,m44}};double[,]inv=new double[,]{{1,0,0,0},{0,1,0,0},
{0,0,1,0},{0,0,0,1}};double det=1;if(ders[0,0]==0)
{for(int i=1;i<4;i++){if(ders[i,0]!=0){SwapRows(ders,0,i);SwapRows(inv,0,i);det*=-1;break;}}
}if(ders[0,0]==0)
{throw new Exception("Unable to deteremine the Matrix.Inverse()!");}det*=ders[0,0];
// A zero pivot is swapped with the first lower row that, once cleared the same way, is nonzero in
// that column. det is the product of the pivots, so diag(2,4,1,1) gives det 8 and an inverse
// diagonal of 0.5, 0.25, 1, 1. Back substitution then clears the entries above the diagonal.
DivideRow(inv,0,ders[0,0]);DivideRow(ders,0,ders[0,0]);for(int r=1;r<4;r++){for(int
i=0;i<r;i++){SubtractRow(inv,r,i,ders[r,i]);SubtractRow(ders,r,i,ders[r,i]);}if(ders[r,r]==0){for(int k=r+1;k<4;k++){for(int i=0;i<r;i++){SubtractRow(inv,k,i,ders[k,i]);SubtractRow(ders,k,i,ders[k,i]);}if(ders[k,r]!=0){SwapRows(ders,r,k);SwapRows(inv,r,k);det*=-1;break;}}}if(ders[r,r]!=0
){det*=ders[r,r];DivideRow(inv,r,ders[r,r]);DivideRow(ders,r,ders[r,r]);}else{det=0;}}if(det==0)
{throw new Exception("Unable to deteremine the Matrix.Inverse()!");}for(int r=3;r>
0;r--){for(int i=r-1;i>=0;i--){SubtractRow(inv,i,r,ders[i,r]);SubtractRow(ders,i,r,ders[i,r])
;}}float[]o=new float[16];for(int r=0;r<4;r++){for(int c
=0;c<4;c++){o[4*r+c]=(float)inv[r,c];}}return new Matrix4(o);}
/// <summary>
/// Compares all 16 entries exactly; a non-Matrix4 argument falls back to base.Equals.
/// </summary>
public override bool Equals(object
o){if(!(o is Matrix4)){return base.Equals(o);}Matrix4 mo=(Matrix4)o;return m11==mo.m11&&m12==mo.
m12&&m13==mo.m13&&m14==mo.m14&&m21==mo.m21&&m22==mo.m22&&m23==mo.m23&&m24==mo.
m24&&m31==mo.m31&&m32==mo.m32&&m33==mo.m33&&m34==mo.m34&&m41==mo.m41&&m42==mo.
m42&&m43==mo.m43&&m44==mo.m44;}
public static bool operator==(Matrix4 m1,Matrix4 m2){return
m1.Equals(m2);}
public static bool operator!=(Matrix4 m1,Matrix4 m2){return!m1.Equals(m2);}
public override
int GetHashCode(){return base.GetHashCode();}}
}
