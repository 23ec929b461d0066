/*
 * Static helpers for signed and unsigned byte arrays, string bytes, unsigned right shifts on
 * signed integers, character copying and resizing an ArrayList to an exact count. The array
 * converters return null for null input and otherwise an array of the same length.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ConversionHelpers
    {
        public static byte[] ToByteArray(sbyte[] values)
        {
            byte[] result = null;
            if (values != null)
            {
                result = new byte[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // The cast keeps the bit pattern in the default unchecked context: -1 becomes
                    // 255 and -128 becomes 128.
                    result[i] = (byte)values[i];
                }
            }
            return result;
        }

        public static byte[] ToByteArray(string text)
        {
            return System.Text.Encoding.UTF8.GetBytes(text);
        }

        public static byte[] ToByteArray(object[] values)
        {
            byte[] result = null;
            if (values != null)
            {
                result = new byte[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // This unboxes, so each element must be a boxed byte; a boxed int or any other
                    // type throws InvalidCastException.
                    result[i] = (byte)values[i];
                }
            }
            return result;
        }

        public static int URShift(int number, int bits)
        {
            if (number >= 0)
            {
                return number >> bits;
            }
            // The arithmetic shift fills with sign bits, and adding 2 << ~bits cancels them
            // because ~bits is masked to 31 - bits. For -8 shifted by 1: -8 >> 1 is -4, 2 << 30
            // wraps to int.MinValue, and the wrapped sum 2147483644 is the logical shift of
            // 0xFFFFFFF8. With bits 0, 2 << 31 is 0 and the number comes back unchanged.
            return (number >> bits) + (2 << ~bits);
        }

        public static int URShift(int number, long bits)
        {
            return URShift(number, (int)bits);
        }

        public static long URShift(long number, int bits)
        {
            if (number >= 0)
            {
                return number >> bits;
            }
            return (number >> bits) + (2L << (~bits));
        }

        public static long URShift(long number, long bits)
        {
            return URShift(number, (int)bits);
        }

        public static long Identity(long literal)
        {
            return literal;
        }

        public static ulong Identity(ulong literal)
        {
            return literal;
        }

        public static float Identity(float literal)
        {
            return literal;
        }

        public static double Identity(double literal)
        {
            return literal;
        }

        public static void GetCharsFromString(string sourceString, int sourceStart, int sourceEnd, char[] destination, int destinationStart)
        {
            int sourceIndex = sourceStart;
            int destinationIndex = destinationStart;
            // Copies the half-open range from sourceStart up to but excluding sourceEnd; an empty
            // or reversed range copies nothing.
            while (sourceIndex < sourceEnd)
            {
                destination[destinationIndex] = sourceString[sourceIndex];
                sourceIndex++;
                destinationIndex++;
            }
        }

        public static void SetCapacity(ArrayList list, int newCapacity)
        {
            if (newCapacity > list.Count)
            {
                // Growing pads the list with null entries so Count reaches newCapacity, and
                // shrinking drops the tail; Capacity cannot be set below Count, so this comes
                // first.
                list.AddRange(new Array[newCapacity - list.Count]);
            }
            else if (newCapacity < list.Count)
            {
                list.RemoveRange(newCapacity, list.Count - newCapacity);
            }
            list.Capacity = newCapacity;
        }

        public static sbyte[] ToSByteArray(byte[] values)
        {
            sbyte[] result = null;
            if (values != null)
            {
                result = new sbyte[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    result[i] = (sbyte)values[i];
                }
            }
            return result;
        }
    }
}
