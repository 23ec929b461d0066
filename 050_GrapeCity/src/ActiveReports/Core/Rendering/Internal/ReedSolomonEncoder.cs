/*
 * Computes Reed-Solomon error-correction values for a block of data over the QR code GF256 field.
 * Generator polynomials are cached by degree, starting from the constant 1, and grown on demand.
 * encode divides the shifted data by the matching generator and writes the remainder into the
 * block's tail.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ReedSolomonEncoder
	{
		private GF256 galoisField;

		private ArrayList cachedGenerators;

		public ReedSolomonEncoder(GF256 field)
		{
			if (!GF256.QR_CODE_FIELD.Equals((object)field))
			{
				throw new System.ArgumentException("Only QR Code is supported at this time");
			}
			galoisField = field;
			cachedGenerators = ArrayList.Synchronized(new ArrayList(10));
			cachedGenerators.Add((object)new GF256Poly(field, new int[1] { 1 }));
		}

		private GF256Poly BuildGenerator(int degree)
		{
			if (degree >= cachedGenerators.Count)
			{
				GF256Poly lastGenerator = (GF256Poly)cachedGenerators[cachedGenerators.Count - 1];
				for (int i = cachedGenerators.Count; i <= degree; i++)
				{
					// Generator i is generator i-1 times (x + Exp(i-1)), so degree 2 is (x +
					// Exp(0))(x + Exp(1)).
					GF256Poly nextGenerator = lastGenerator.Multiply(new GF256Poly(galoisField, new int[2]
					{
						1,
						galoisField.Exp(i - 1)
					}));
					cachedGenerators.Add((object)nextGenerator);
					lastGenerator = nextGenerator;
				}
			}
			return (GF256Poly)cachedGenerators[degree];
		}

		public void encode(int[] toEncode, int ecBytes)
		{
			if (ecBytes == 0)
			{
				throw new System.ArgumentException("No error correction bytes");
			}
			int num = toEncode.Length - ecBytes;
			if (num <= 0)
			{
				throw new System.ArgumentException("No data bytes provided");
			}
			GF256Poly generator = BuildGenerator(ecBytes);
			int[] array = new int[num];
			System.Array.Copy((System.Array)toEncode, 0, (System.Array)array, 0, num);
			int[] coefficients = new GF256Poly(galoisField, array).MultiplyByMonomial(ecBytes, 1).DivideAndRemainder(generator)[1].Coefficients;
			// The remainder loses its leading zeros, so it can be shorter than ecBytes. With 26
			// values and 10 ec bytes, data fills 0-15, and an 8-term remainder leaves 16 and 17
			// zeroed and fills 18-25.
			int num2 = ecBytes - coefficients.Length;
			for (int i = 0; i < num2; i++)
			{
				toEncode[num + i] = 0;
			}
			System.Array.Copy((System.Array)coefficients, 0, (System.Array)toEncode, num + num2, coefficients.Length);
		}
	}
}
