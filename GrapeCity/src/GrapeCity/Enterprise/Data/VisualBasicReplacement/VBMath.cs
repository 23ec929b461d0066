/*
 * Reproduces a 24-bit pseudo-random generator held in the static seed _rndSeed. Rnd advances the
 * seed with one linear congruential step modulo 2^24 and returns the new seed divided by 2^24, a
 * float in [0, 1). The Randomize overloads replace only bits 8 to 23 of the seed.
 */
using System;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    public static class VBMath
    {
        private static int _rndSeed = 0x050000;

        /// <summary>
        /// only supports - VB.Randomize()
        /// </summary>
        private static void Randomize()
        {
            var timerVal = GetTimer();

            // raw bits of the 32-bit float
            int timerInt = BitConverter.ToInt32(BitConverter.GetBytes(timerVal), 0);

            // & binds tighter than ^, so the low 16 bits are XORed with the upper half before the
            // shift.
            int a = (timerInt & 0xFFFF ^ (timerInt >> 16)) << 8;
            _rndSeed = (_rndSeed & ~0xFFFF00) | a;
        }

        /// <summary>
        /// only supports - VB.Randomize(double number)
        /// </summary>
        private static void Randomize(double number)
        {
            int orgRndSeed = _rndSeed;

            // Reads the high-order half of the double, which sits at byte offset 4 on
            // little-endian machines.
            int numberNew = BitConverter.IsLittleEndian
                ? BitConverter.ToInt32(BitConverter.GetBytes(number), 4)
                : BitConverter.ToInt32(BitConverter.GetBytes(number), 0);

            int newRndSeed = ((numberNew & 0xFFFF ^ (numberNew >> 16)) << 8);

            _rndSeed = (orgRndSeed & ~0xFFFF00) | newRndSeed;
        }

        private static float GetTimer()
        {
            DateTime now = DateTime.Now;
            // For example, 01:02:03.500 gives 3723.5 seconds.
            return (float)((((60 * now.Hour) + now.Minute) * 60) + now.Second + (now.Millisecond / 1000d));
        }

        public static float Rnd()
        {
            return Rnd(1f);
        }

        public static float Rnd(float number)
        {
            int num = _rndSeed;
            // Zero keeps the seed, so the last value is returned again; negative input first
            // reseeds from the float's raw bits.
            if (number != 0d)
            {
                if (number < 0d)
                {
                    // Masking in long turns the sign-set bit pattern into its unsigned 32-bit
                    // value.
                    long seed = BitConverter.ToInt32(BitConverter.GetBytes(number), 0) & 0xFFFFFFFF;
                    num = unchecked((int)(((seed + (seed >> 24)) & 0xFFFFFF)));
                }
                // The long product cannot overflow before the low 24 bits are kept.
                num = unchecked((int)(((num * 1140671485L) + 12820163L) & 0xFFFFFF));
            }
            _rndSeed = num;
            return num / 16777216f;
        }
    }
}
