using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// A row-major 4x4 float matrix. The builders below put offsets in the bottom row, which
	/// matches the row-vector form p * m (TransformPointRow). The form m * p (TransformPoint) reads
	/// the last column instead.
	/// </summary>
	internal struct Matrix4x4
	{
		//
		//	    [ m11, m12, m13, m14 ]
		//	m =	[ m21, m22, m23, m24 ]
		//		[ m31, m32, m33, m34 ]
		//		[ m41, m42, m43, m44 ]
		//

		
		public static readonly Matrix4x4 IdenticalMatrix = new Matrix4x4(new float[]{1, 0, 0, 0,  0, 1, 0, 0,  0, 0, 1, 0,  0, 0, 0, 1});

		#region fields

		private float
			m11, // x-scale
			m12, 
			m13, 
			m14, 

			m21,
			m22, // y-scale
			m23,
			m24,

			m31,
			m32,
			m33, // z-scale
			m34,

			m41,
			m42,
			m43,
			m44;

		private const int ROWS = 4;
		private const int COLS = 4;

		#endregion // fields

		//----------------------------
		// component access properties
		//----------------------------

		public float M11
		{
			get{ return m11; }
		}

		public float M12
		{
			get{ return m12; }
		}

		public float M13
		{
			get{ return m13; }
		}

		public float M14
		{
			get{ return m14; }
		}

		public float M21
		{
			get{ return m21; }
		}

		public float M22
		{
			get{ return m22; }
		}

		public float M23
		{
			get{ return m23; }
		}

		public float M24
		{
			get{ return m24; }
		}

		public float M31
		{
			get{ return m31; }
		}

		public float M32
		{
			get{ return m32; }
		}

		public float M33
		{
			get{ return m33; }
		}

		public float M34
		{
			get{ return m34; }
		}

		public float M41
		{
			get{ return m41; }
		}

		public float M42
		{
			get{ return m42; }
		}

		public float M43
		{
			get{ return m43; }
		}

		public float M44
		{
			get{ return m44; }
		}

		/// <summary>
		/// Reads 16 values row by row, so mat[0..3] is the first row. A shorter array throws
		/// IndexOutOfRangeException, and extra values are ignored.
		/// </summary>
		public Matrix4x4( float[] mat)
		{
			m11 = mat[0]; m12 = mat[1]; m13 = mat[2]; m14 = mat[3];
			m21 = mat[4]; m22 = mat[5]; m23 = mat[6]; m24 = mat[7];
			m31 = mat[8]; m32 = mat[9]; m33 = mat[10]; m34 = mat[11];
			m41 = mat[12]; m42 = mat[13]; m43 = mat[14]; m44 = mat[15];
			return;
		}

		//-----------------------------
		// methods to create transforms
		//-----------------------------

		// rotate about the x axis
		/// <summary>
		/// Create a homogeneous transformation matrix for a rotation about the x-axis by an angle in radians (positive for counterclockwise).
		/// </summary>
		/// <param name="theta">Rotation angle in radians</param>
		/// <returns>Transformation matrix for rotation by angle theta</returns>
		public static Matrix4x4 RotationX( float theta)
		{
			// With p * m, y' = y*cos - z*sin and z' = y*sin + z*cos. For theta = pi/2, (0,1,0)
			// becomes about (0,0,1). Computed in double, then narrowed to float.
			double cosT = Math.Cos( theta);
			double sinT = Math.Sin( theta);
			return new Matrix4x4( new float[]{ 1, 0, 0, 0, 
										       0, (float)cosT, (float)sinT, 0, 
										       0, -(float)sinT, (float)cosT, 0, 
										       0, 0, 0, 1} );
		}


		// rotate about the y axis
		/// <summary>
		/// Create a homogeneous transformation matrix for a rotation about the y-axis by an angle in radians (positive for counterclockwise).
		/// </summary>
		/// <param name="theta">Rotation angle in radians</param>
		/// <returns>Transformation matrix for rotation by angle theta</returns>
		public static Matrix4x4 RotationY( float theta)
		{
			// With p * m, x' = x*cos + z*sin and z' = -x*sin + z*cos. For theta = pi/2, (1,0,0)
			// becomes about (0,0,-1).
			double cosT = Math.Cos( theta);
			double sinT = Math.Sin( theta);
			return new Matrix4x4( new float[]{ (float)cosT, 0, -(float)sinT, 0, 
										       0, 1, 0, 0, 
										       (float)sinT, 0, (float)cosT, 0, 
										       0, 0, 0, 1} );
		}

		// translate
		/// <summary>
		/// Create a homogeneous matrix for a translation by x, y, and z.
		/// </summary>
		/// <param name="x">Translation along x axis</param>
		/// <param name="y">Translation along y axis</param>
		/// <param name="z">Translation along z axis</param>
		/// <returns>Transformation matrix for translation by x, y, z</returns>
		public static Matrix4x4 Translation(float x, float y, float z)
		{
			// Offsets sit in the bottom row, so only p * m applies them. Translation(5,0,0) moves
			// (1,2,3) to (6,2,3) with p * m, while m * p returns (1,2,3).
			return new Matrix4x4( new float[]{ 1, 0, 0, 0, 
										       0, 1, 0, 0, 
										       0, 0, 1, 0, 
										       x, y, z, 1} );
		}			

		// scale
		/// <summary>
		/// Create a homogeneous matrix for scaling by sx, sy, and sz along each axis, respectively.
		/// </summary>
		/// <param name="sx">x-scalar</param>
		/// <param name="sy">y-scalar</param>
		/// <param name="sz">z-scalar</param>
		/// <returns>Transformation matrix used to scale</returns>
		public static Matrix4x4 Scale( float sx, float sy, float sz)
		{
			return new Matrix4x4( new float[]{ sx, 0, 0, 0, 
									           0, sy, 0, 0, 
									           0, 0, sz, 0, 
									           0, 0, 0, 1} );
		}


		// perspective along z axis
		/// <summary>
		/// Create a homogeneous matrix whose third row carries the perspective coefficient pz in its last column.
		/// </summary>
		/// <param name="pz">Perspective coefficient for the z axis</param>
		/// <returns>Perspective transformation matrix</returns>
		public static Matrix4x4 PerspectiveZ(float pz)
		{
			// pz lands in m34. With p * m the fourth coordinate becomes 1 + pz*z, and x, y, z are
			// divided by it: pz = 0.5 and (4,6,2) give w = 2 and (2,3,1). With m * p, pz is only
			// added to z.
			return new Matrix4x4( new float[]{ 1, 0, 0, 0, 
										       0, 1, 0, 0, 
										       0, 0, 1, pz, 
										       0, 0, 0, 1} );
		}


		// shear along the z axis
		/// <summary>
		/// Create a shear matrix such that sx and sz are the coefficients of shear along the x and z axes, respectively, in the yx and yz planes.
		/// </summary>
		/// <param name="sx">Scalar for yx-shear (shear along x axis)</param>
		/// <param name="sz">Scalar for yz-shear (shear along z axis)</param>
		/// <returns>Shear transformation matrix</returns>
		public static Matrix4x4 Shear(float sx, float sz)
		{
			// With p * m, x' = x + sx*z and y' = y + sz*z; sx = 1 maps (0,0,2) to (2,0,2).
			return new Matrix4x4( new float[]{ 1, 0, 0, 0, 
										       0, 1, 0, 0, 
										       sx, sz, 1, 0, 
										       0, 0, 0, 1} );
		}

		// combined homogeneous matrix multiplication
		/// <summary>
		/// Multiplies two transformation matrices.
		/// </summary>
		/// <param name="m">Left transform matrix</param>
		/// <param name="n">Right transform matrix</param>
		/// <returns>Product of transformation matrix</returns>
		public static Matrix4x4 operator * ( Matrix4x4 m, Matrix4x4 n)
		{
			return Multiply( m, n);
		}

		// transform a point by a matrix
		/// <summary>
		/// Applys the left transformation matrix to the right point.
		/// </summary>
		/// <param name="m">Left transformation matrix</param>
		/// <param name="p">Right point</param>
		/// <returns>Transformed point</returns>
		public static Vector3 operator * ( Matrix4x4 m, Vector3 p)
		{
			return TransformPoint( m, p);
		}

		// transform a point by a matrix
		/// <summary>
		/// Applys the right transformation matrix to the left point.
		/// </summary>
		/// <param name="m">Right transformation matrix</param>
		/// <param name="p">Left point </param>
		/// <returns>Transformed point</returns>
		public static Vector3 operator * ( Vector3 p, Matrix4x4 m)
		{
			return TransformPointRow( p, m);
		}

		// static versions of matrix overloads
		/// <summary>
		/// Multiplies two transformation matrices.
		/// </summary>
		/// <param name="m">Left transform matrix</param>
		/// <param name="n">Right transform matrix</param>
		/// <returns>Product of transformation matrix</returns>
		public static Matrix4x4 Multiply( Matrix4x4 m, Matrix4x4 n)
		{
			// Standard product m·n. With row vectors, p * (m * n) applies m first and then n, so
			// operand order decides the result.
			return new Matrix4x4( new float[]{ m.m11*n.m11 + m.m12*n.m21 + m.m13*n.m31 + m.m14*n.m41, m.m11*n.m12 + m.m12*n.m22 + m.m13*n.m32 + m.m14*n.m42, m.m11*n.m13 + m.m12*n.m23 + m.m13*n.m33 + m.m14*n.m43, m.m11*n.m14 + m.m12*n.m24 + m.m13*n.m34 + m.m14*n.m44, 
										       m.m21*n.m11 + m.m22*n.m21 + m.m23*n.m31 + m.m24*n.m41, m.m21*n.m12 + m.m22*n.m22 + m.m23*n.m32 + m.m24*n.m42, m.m21*n.m13 + m.m22*n.m23 + m.m23*n.m33 + m.m24*n.m43, m.m21*n.m14 + m.m22*n.m24 + m.m23*n.m34 + m.m24*n.m44, 
										       m.m31*n.m11 + m.m32*n.m21 + m.m33*n.m31 + m.m34*n.m41, m.m31*n.m12 + m.m32*n.m22 + m.m33*n.m32 + m.m34*n.m42, m.m31*n.m13 + m.m32*n.m23 + m.m33*n.m33 + m.m34*n.m43, m.m31*n.m14 + m.m32*n.m24 + m.m33*n.m34 + m.m34*n.m44, 
										       m.m41*n.m11 + m.m42*n.m21 + m.m43*n.m31 + m.m44*n.m41, m.m41*n.m12 + m.m42*n.m22 + m.m43*n.m32 + m.m44*n.m42, m.m41*n.m13 + m.m42*n.m23 + m.m43*n.m33 + m.m44*n.m43, m.m41*n.m14 + m.m42*n.m24 + m.m43*n.m34 + m.m44*n.m44} );
		}


		// like previous but with a Vector3
		/// <summary>
		/// Transforms point by matrix.
		/// </summary>
		/// <param name="m">Transformation matrix</param>
		/// <param name="p">Point to be transformed in 3D</param>
		/// <returns>Transformed point</returns>
		public static Vector3 TransformPoint( Matrix4x4 m, Vector3 p)
		{
			// Uses the last column as offsets and ignores the fourth row entirely; no division by
			// w happens here.
			return new Vector3( m.m11*p.X + m.m12*p.Y + m.m13*p.Z + m.m14, 
				m.m21*p.X + m.m22*p.Y + m.m23*p.Z + m.m24,	
                m.m31*p.X + m.m32*p.Y + m.m33*p.Z + m.m34);
		}


		// like just previous but with row vector convention
		/// <summary>
		/// Transforms point by matrix.
		/// </summary>
		/// <param name="p">Point to be transformed in 3D</param>
		/// <param name="m">Transformation matrix</param>
		/// <returns>Transformed point</returns>
		public static Vector3 TransformPointRow( Vector3 p, Matrix4x4 m)
		{
			float x  = m.m11*p.X + m.m21*p.Y + m.m31*p.Z + m.m41;
			float y  = m.m12*p.X + m.m22*p.Y + m.m32*p.Z + m.m42;
            float z  = m.m13*p.X + m.m23*p.Y + m.m33*p.Z + m.m43;
			float hw = m.m14*p.X + m.m24*p.Y + m.m34*p.Z + m.m44;

			// Division happens only when w differs from 1. A w of 0 gives infinity or NaN, since
			// float division does not throw.
			if( hw != 1.0f)
			{
				x /= hw;
				y /= hw;
                z /= hw;
			}

			return new Vector3( x, y, z);
		}


		//----------------------------------------------------------
		// invert a homogeneous matrix using Gauss-Jordan elimination
		//----------------------------------------------------------

		// multiply matrix row, k, by a (adapted from Foley et.al.) *********

		private void mrm( double [,] rb, int k, double a)
		{
			// Divides every entry of row k by a, which brings the pivot to 1.
			int j;
			for( j = 0; j < 4; j++)
			{
				rb[k,j] = rb[k,j]/a;				
			}
		}


		// adapted from above
		private void rmrm( double [,] c, int k, int l, double s)
		{
			int j;
			for( j = 0; j < 4; j++)
			{
				// Row k loses s times row l. s arrives by value, so it stays fixed while row k
				// changes.
				c[k,j] = c[k,j] - s*c[l,j];
			}
		}


		// swap rows k and l
		private double[,] invex( double [,] c, int k, int l)
		{
			// Swaps in place and returns the same array it was given.
			double temp;
			int j;
			for( j = 0; j < 4; j++)
			{
				temp = c[k,j];
				c[k,j] = c[l,j];
				c[l,j] = temp;
			}
			return c;
		}


		public Matrix4x4 Invert()
		{
			// Works in double on a copy of the fields. b starts as identity and receives every row
			// operation applied to a, so it holds the inverse once a is reduced to identity.
			double[,] a = new double[,]{{m11, m12, m13, m14}, 
									     {m21, m22, m23, m24}, 
									     {m31, m32, m33, m34}, 
									     {m41, m42, m43, m44}};

			double[,] b = new double[,]{{1, 0, 0, 0}, 
									 {0, 1, 0, 0}, 
									 {0, 0, 1, 0}, 
									 {0, 0, 0, 1}};

			double det = 1;
			int  i, j, k;

			// Rows are swapped only for the first column: if a[0,0] is 0, the first lower row with
			// a nonzero entry there is moved up.
			if( a[0,0] == 0)
			{
				for( i = 1; i < 4; i++)
				{			
					if( a[i,0] != 0) 
					{
						invex( a, 0, i);	
						invex( b, 0, i);
						det = -det;
						break;
					}
				}
			}
			det = det*a[0,0];
			// b is scaled before a on purpose. The pivot is read when the call is made, and once
			// a's row is divided the pivot reads 1, so swapping these two calls would leave b
			// unscaled.
			mrm( b, 0, a[0,0]);
			mrm( a, 0, a[0,0]);
			for( i = 1; i < 4; i++)
			{
				for( j = 0; j < i; j++)
				{
					// Same order rule as above: b goes first, because clearing row i of a sets
					// a[i,j] to 0, and b would then have nothing subtracted.
					rmrm( b, i, j, a[i,j]);
					rmrm( a, i, j, a[i,j]);
				}

				if( a[i,i] != 0)
				{
					det = det*a[i,i];
					mrm( b, i, a[i,i]);
					mrm( a, i, a[i,i]);
				}
				
				// A zero pivot throws only when a later entry in the same row is nonzero.
				// Otherwise the row is left as it is and elimination goes on.
				if( a[i,i] == 0)
				{
					for( k = i+1; k < 4; k++)
					{			
						if( a[i,k] != 0) 
						{
							throw( new System.Exception("Inverse Matrix - Gauss-Jordan elimination failed: A[i,i]=0.0"));
						}
					}
				}
			}

			// Back substitution clears the entries above the diagonal, last column first, again
			// updating b before a.
			for( i = 3; i > 0; i--)
			{
				for( j = i-1; j >= 0; j--)
				{
					rmrm( b, j, i, a[j,i]);
					rmrm( a, j, i, a[j,i]);
				}
			}

			// The double result is narrowed back to float, in row-major order.
			float[] matFloat = new float[16];
			for( int x=0; x<4; x++)
			{	
				for(int y=0; y<4; y++)
				{
					matFloat[(x*4+y)] = (float)b[x,y];
				}
			}			

			return new Matrix4x4( matFloat );
		}


		//--------------------
		// equality conditions
		//--------------------

		public static bool operator == ( Matrix4x4 m1, Matrix4x4 m2)
		{
			// Delegates to the struct's default Equals, which compares all sixteen fields.
			return m1.Equals(m2);
		}	// operator ==

		public static bool operator != ( Matrix4x4 m1, Matrix4x4 m2)
		{
			return !m1.Equals(m2);
		}	// operator !=

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	} // struct Matrix4x4
}
