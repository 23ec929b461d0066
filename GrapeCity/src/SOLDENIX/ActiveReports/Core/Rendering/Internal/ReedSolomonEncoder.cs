/*
 * Computes Reed–Solomon parity symbols over GF(2^m). InitGF builds exponent and log tables from a
 * field polynomial. InitCode builds a monic generator polynomial of the given degree. Encode
 * divides the data by that polynomial in a shift register, leaving the parity in res. Calls must
 * run in the order InitGF, InitCode, Encode, then GetResult.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal class ReedSolomonEncoder {
		#region Fields
		private int fieldMax, parityLength;
		private int[] logTable, expTable;
		private int[] generator;
		public int[] res;
		#endregion
		#region Methods

		/// <summary>
		/// Gets encoded data
		/// </summary>
		/// <param name="index">Array index</param>
		/// <returns></returns>
		public int GetResult(int index)
		{
			return res[index];
		}

		/// <summary>
		/// Initializes Galois field (GF) 
		/// </summary>
		/// <param name="polynomial">GF parametr</param>
		public void InitGF(int polynomial)
		{
			int g1, g2;
			// Counts bits up to the polynomial's top bit. For 285, the loop ends with g1 9 and g2
			// 512, then becomes 8 and 256, giving fieldMax 255.
			for (g2 = 1, g1 = 0; g2 <= polynomial; g2 <<= 1)
			{
				g1++;
			}
			g2 >>= 1;
			g1--;
			fieldMax = (1 << g1) - 1;
			logTable = new int[fieldMax + 1];
			expTable = new int[fieldMax];
			int x = 1;
			for (int i = 0; i < fieldMax; i++)
			{
				expTable[i] = x;
				// logTable[0] is never set, which is why later steps skip zero operands before
				// looking up logs.
				logTable[x] = i;
				x <<= 1;
				if ((x & g2) != 0)
				{
					x ^= polynomial;
				}
			}
		}
		/// <summary>
		/// Initializes reed-solomon  code
		/// </summary>
		/// <param name="length">Reed-Solomon code length</param>
		/// <param name="start">Reed-Solomon initial number</param>
		public void InitCode(int length, int start)
		{
			generator = new int[length + 1];
			parityLength = length;
			generator[0] = 1;
			for (int i = 1; i <= length; i++)
			{
				generator[i] = 1;
				// Multiplies the current generator by a new first-degree factor, one exponent
				// further each pass, working from high to low so that generator[j - 1] is still
				// the old value.
				for (int j = i - 1; j > 0; j--)
				{
                    if (generator[j] != 0)
                    {
                        generator[j] = expTable[(logTable[generator[j]] + start) % fieldMax];
                    }
                    generator[j] ^= generator[j - 1];
				}
				generator[0] = expTable[(logTable[generator[0]] + start) % fieldMax];
				start++;
			}
		}

		/// <summary>
		/// Encodes data with reed-solomon code
		/// </summary>
		/// <param name="length">Output array capacity</param>
		/// <param name="data">Input array</param>
		public void Encode(int length, int[] data)
		{
			res = new int[parityLength];
			for (var i = 0; i < parityLength; i++)
			{
				res[i] = 0;
			}
			for (var i = 0; i < length; i++)
			{
				int h;
				// Feedback symbol: the highest parity register XOR the next data symbol; res[0]
				// holds the lowest coefficient.
				int w = res[parityLength - 1] ^ data[i];
				for (h = parityLength - 1; h > 0; h--)
				{
                    res[h] = (w != 0 && generator[h] != 0) ? res[h - 1] ^ expTable[(logTable[w] + logTable[generator[h]]) % fieldMax] : res[h - 1];
				}
                res[0] = (w != 0 && generator[0] != 0) ? expTable[(logTable[w] + logTable[generator[0]]) % fieldMax] : 0;
			}
		}
		#endregion
	}
}
