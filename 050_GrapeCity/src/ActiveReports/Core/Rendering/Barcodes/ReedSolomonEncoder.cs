/*
 * Computes Reed-Solomon check symbols over a Galois field. InitGF builds the exponent and
 * logarithm tables from a primitive polynomial, and InitCode uses them to build the generator
 * polynomial. Encode then divides the data by that polynomial, leaving the remainder in res for
 * GetResult to read, so the three must run in that order.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
    internal class ReedSolomonEncoder
    {
        private int fieldMax;
        private int symbolCount;
        private int[] logTable;
        private int[] expTable;
        private int[] generator;
        public int[] res;

        public int GetResult(int count)
        {
            return res[count];
        }

        /// <summary>
        /// Initialize lookup table
        /// </summary>
        /// <param name="poly">primitive polynomial of the field</param>
        public void InitGF(int poly)
        {
            // The loop finds the polynomial's degree from its highest set bit: for 19 (x^4+x+1),
            // highBit ends at 16 and degree at 4, so fieldMax is 15.
            int highBit = 1, degree = 0;
            while (highBit <= poly)
            {
                degree++;
                highBit <<= 1;
            }
            highBit >>= 1;
            degree--;

            fieldMax = (1 << degree) - 1;
            logTable = new int[fieldMax + 1];
            expTable = new int[fieldMax];

            int value = 1;
            int index = 0;
            while (index < fieldMax)
            {
                expTable[index] = value;
                logTable[value] = index;
                // Each step multiplies by 2 and reduces by the polynomial when the top bit is
                // reached. logTable[0] stays 0 because zero has no logarithm.
                value <<= 1;
                if ((value & highBit) != 0)
                    value ^= poly;
                index++;
            }
        }

        /// <summary>
        /// Create generator polynomial
        /// </summary>
        /// <param name="nsym">number of error correction symbols</param>
        /// <param name="index">first root of the generator polynomial, b.</param>
        public void InitCode(int nsym, int index)
        {
            generator = new int[nsym + 1];
            symbolCount = nsym;
            generator[0] = 1;
            // Each pass multiplies the product by (x + 2^index), with generator[0] as the lowest
            // coefficient: for nsym 2 and index 0, this yields [2, 3, 1], that is (x + 1)(x + 2).
            for (int i = 1; i <= nsym; i++)
            {
                generator[i] = 1;
                for (int j = i - 1; j > 0; j--)
                {
                    // Zero coefficients skip the log lookup, because zero has no logarithm.
                    if (generator[j] != 0)
                        generator[j] = expTable[(logTable[generator[j]] + index) % fieldMax];
                    generator[j] = generator[j] ^ (generator[j - 1]);
                }
                generator[0] = expTable[(logTable[generator[0]] + index) % fieldMax];
                index++;
            }
        }

        /// <summary>
        /// Encode byte array
        /// </summary>
        /// <param name="len">data frame length</param>
        /// <param name="data">data codewords</param>
        public void Encode(int len, int[] data)
        {
            int n;
            this.res = new int[symbolCount];
            for (n = 0; n < symbolCount; n++)
                this.res[n] = 0;
            int i;
            for (i = 0; i < len; i++)
            {
                // The highest remainder term XOR the next data symbol gives the feedback. It is
                // scaled by each generator coefficient while the remainder shifts up one place,
                // and zero feedback adds nothing.
                int d = this.res[symbolCount - 1] ^ data[i];
                for (n = symbolCount - 1; n > 0; n--)
                {
                    if (d != 0 && generator[n] != 0)
                        this.res[n] = this.res[n - 1] ^ expTable[(logTable[d] + logTable[generator[n]]) % fieldMax];
                    else
                        this.res[n] = this.res[n - 1];
                }
                if (d != 0 && generator[0] != 0)
                    this.res[0] = expTable[(logTable[d] + logTable[generator[0]]) % fieldMax];
                else
                    this.res[0] = 0;
            }
        }
    }
}
