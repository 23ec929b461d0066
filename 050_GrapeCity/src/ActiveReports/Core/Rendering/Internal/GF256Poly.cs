/*
 * Polynomial over a GF256 field, stored as coefficients from the highest degree down, with the
 * arithmetic a Reed-Solomon encoder needs: addition, multiplication, scaling, shifting and long
 * division. Every operation builds its result through the constructor, which strips leading zeros
 * so that the first coefficient is non-zero unless the polynomial is zero. Arithmetic on single
 * coefficients is delegated to GF256, and operations that take two polynomials throw when their
 * fields differ.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class GF256Poly
	{
		private GF256 galoisField;

		private int[] coefficientArray;

		internal int[] Coefficients => coefficientArray;

		internal int Degree => coefficientArray.Length - 1;

		/// <summary>
		/// This test is enough only because the constructor removes leading zeros; a zero
		/// polynomial keeps a single 0 coefficient.
		/// </summary>
		internal bool IsZero => coefficientArray[0] == 0;

		internal GF256Poly(GF256 fld, int[] coefficients)
		{
			if (coefficients == null || coefficients.Length == 0)
			{
				throw new System.ArgumentException();
			}
			galoisField = fld;
			int num = coefficients.Length;
			// Leading zeros are dropped, so [0, 0, 5, 7] becomes [5, 7] of degree 1, and an
			// all-zero array shares the field's Zero coefficients. Otherwise the caller's array is
			// kept by reference, not copied.
			if (num > 1 && coefficients[0] == 0)
			{
				int num2 = 1;
				for (; num2 < num && coefficients[num2] == 0; num2++)
				{
				}
				if (num2 == num)
				{
					coefficientArray = fld.Zero.coefficientArray;
				}
				else
				{
					coefficientArray = new int[num - num2];
					System.Array.Copy((System.Array)coefficients, num2, (System.Array)coefficientArray, 0, coefficientArray.Length);
				}
			}
			else
			{
				coefficientArray = coefficients;
			}
		}

		internal int GetCoefficient(int degree)
		{
			// Index 0 holds the highest degree, so for [5, 7] degree 0 yields 7 and degree 1
			// yields 5.
			return coefficientArray[coefficientArray.Length - 1 - degree];
		}

		internal int EvaluateAt(int a)
		{
			if (a == 0)
			{
				return GetCoefficient(0);
			}
			int num = coefficientArray.Length;
			int num2;
			if (a == 1)
			{
				num2 = 0;
				for (int i = 0; i < num; i++)
				{
					num2 = GF256.AddOrSubtract(num2, coefficientArray[i]);
				}
				return num2;
			}
			// Horner's rule: for [c2, c1, c0] the value is built as (c2*a + c1)*a + c0, using
			// field multiplication and AddOrSubtract.
			num2 = coefficientArray[0];
			for (int j = 1; j < num; j++)
			{
				num2 = GF256.AddOrSubtract(galoisField.Multiply(a, num2), coefficientArray[j]);
			}
			return num2;
		}

		internal GF256Poly Add(GF256Poly other)
		{
			if (!galoisField.Equals((object)other.galoisField))
			{
				throw new System.ArgumentException("GF256Polys do not have same GF256 field");
			}
			if (IsZero)
			{
				return other;
			}
			if (other.IsZero)
			{
				return this;
			}
			int[] array = coefficientArray;
			int[] array2 = other.coefficientArray;
			// The shorter array goes into array, and the longer one's extra high-degree terms are
			// copied as is. With lengths 3 and 5, the first 2 entries are copied and the last 3
			// are combined pairwise.
			if (array.Length > array2.Length)
			{
				int[] array3 = array;
				array = array2;
				array2 = array3;
			}
			int[] array4 = new int[array2.Length];
			int num = array2.Length - array.Length;
			System.Array.Copy((System.Array)array2, 0, (System.Array)array4, 0, num);
			for (int i = num; i < array2.Length; i++)
			{
				array4[i] = GF256.AddOrSubtract(array[i - num], array2[i]);
			}
			return new GF256Poly(galoisField, array4);
		}

		internal GF256Poly Multiply(GF256Poly other)
		{
			if (!galoisField.Equals((object)other.galoisField))
			{
				throw new System.ArgumentException("GF256Polys do not have same GF256 field");
			}
			if (IsZero || other.IsZero)
			{
				return galoisField.Zero;
			}
			int[] array = coefficientArray;
			int num = array.Length;
			int[] array2 = other.coefficientArray;
			int num2 = array2.Length;
			// The product of terms i and j lands at index i + j, so lengths 2 and 3 give a result
			// of length 4.
			int[] array3 = new int[num + num2 - 1];
			for (int i = 0; i < num; i++)
			{
				int num3 = array[i];
				for (int j = 0; j < num2; j++)
				{
					array3[i + j] = GF256.AddOrSubtract(array3[i + j], galoisField.Multiply(num3, array2[j]));
				}
			}
			return new GF256Poly(galoisField, array3);
		}

		internal GF256Poly MultiplyByScalar(int scalar)
		{
			if (scalar == 0)
			{
				return galoisField.Zero;
			}
			if (scalar == 1)
			{
				return this;
			}
			int num = coefficientArray.Length;
			int[] array = new int[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = galoisField.Multiply(coefficientArray[i], scalar);
			}
			return new GF256Poly(galoisField, array);
		}

		internal GF256Poly MultiplyByMonomial(int degree, int coefficient)
		{
			if (degree < 0)
			{
				throw new System.ArgumentException();
			}
			if (coefficient == 0)
			{
				return galoisField.Zero;
			}
			int num = coefficientArray.Length;
			// The extra slots at the end stay zero, which shifts every term up by degree.
			int[] array = new int[num + degree];
			for (int i = 0; i < num; i++)
			{
				array[i] = galoisField.Multiply(coefficientArray[i], coefficient);
			}
			return new GF256Poly(galoisField, array);
		}

		internal GF256Poly[] DivideAndRemainder(GF256Poly other)
		{
			if (!galoisField.Equals((object)other.galoisField))
			{
				throw new System.ArgumentException("GF256Polys do not have same GF256 field");
			}
			if (other.IsZero)
			{
				throw new System.ArgumentException("Divide by 0");
			}
			GF256Poly quotient = galoisField.Zero;
			GF256Poly remainder = this;
			int scalar = other.GetCoefficient(other.Degree);
			int scalar2 = galoisField.Inverse(scalar);
			// Each pass cancels the remainder's leading term. The divisor is scaled by that term
			// times the inverse of its own leading coefficient and shifted by the degree gap, and
			// Add then acts as subtraction. The loop stops once the remainder is zero or its
			// degree drops below the divisor's.
			while (remainder.Degree >= other.Degree && !remainder.IsZero)
			{
				int num = remainder.Degree - other.Degree;
				int scalar3 = galoisField.Multiply(remainder.GetCoefficient(remainder.Degree), scalar2);
				GF256Poly other2 = other.MultiplyByMonomial(num, scalar3);
				GF256Poly term = galoisField.BuildMonomial(num, scalar3);
				quotient = quotient.Add(term);
				remainder = remainder.Add(other2);
			}
			return new GF256Poly[2]
			{
				quotient,
				remainder
			};
		}

		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(8 * Degree);
			for (int num = Degree; num >= 0; num--)
			{
				int num2 = GetCoefficient(num);
				if (num2 == 0)
				{
					continue;
				}
				if (num2 < 0)
				{
					stringBuilder.Append(" - ");
					num2 = -num2;
				}
				else if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" + ");
				}
				// A coefficient is printed as a power of a through the field's logarithm. It is
				// left out for a non-constant term whose coefficient is 1.
				if (num == 0 || num2 != 1)
				{
					int num3 = galoisField.Log(num2);
					if (num3 == 0)
					{
						stringBuilder.Append('1');
					}
					else if (num3 == 1)
					{
						stringBuilder.Append('a');
					}
					else
					{
						stringBuilder.Append("a^");
						stringBuilder.Append(num3);
					}
				}
				if (num == 0)
				{
					continue;
				}
				if (num == 1)
				{
					stringBuilder.Append('x');
					continue;
				}
				stringBuilder.Append("x^");
				stringBuilder.Append(num);
			}
			return stringBuilder.ToString();
		}
	}
}
