namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Numerics;


	/// <summary>
	/// Converts between unsigned big endian byte arrays and BigInteger.
	/// </summary>
	internal class BigEndianConverter
	{
		/// <summary>
		/// Converts an unsigned big endian byte array to a BigInteger.
		/// </summary>
		/// <param name="data">The byte array to convert.</param>
		/// <returns>A BigInteger representing the unsigned big endian byte array.</returns>
		public static BigInteger FromUnsignedBigEndian(byte[] data)
		{
			// A null or empty array is read as zero.
			if (data == null || data.Length == 0)
			{
				return new BigInteger(new byte[] { 0 });
			}

			byte[] dataClone = new byte[data.Length];
			Array.Copy(data, 0, dataClone, 0, data.Length);

			if (BitConverter.IsLittleEndian)
				Array.Reverse(dataClone);


			// The check reads data[0], the most significant byte before reversal; if its top bit
			// is set, a zero byte is added at the little-endian end so BigInteger treats the value
			// as positive.
			if ((data[0] & 0x80) != 0)
			{
				// is negative, need padding
				byte[] padded = new byte[dataClone.Length + 1];
				Array.Copy(dataClone, 0, padded, 0, dataClone.Length);
				padded[padded.Length - 1] = 0x00;
				dataClone = padded;
			}

			return new BigInteger(dataClone);
		}

		/// <summary>
		/// Converts a BigInteger to an unsigned big endian byte array of the expected length.
		/// </summary>
		/// <param name="value">The BigInteger to convert.</param>
		/// <param name="expectedLength">The expected length of the resulting byte array.</param>
		/// <returns>A byte array representing the unsigned big endian form of the BigInteger.</returns>
		public static byte[] ToUnsignedAndBigEndian(BigInteger value, int expectedLength)
		{
			byte[] byteArray = value.ToByteArray();

			// 移除 BigInteger 结尾的符号位（Little-endian 时可能最后一个字节为 0）
			if (byteArray.Length > 0 && byteArray[byteArray.Length - 1] == 0)
			{
				Array.Resize(ref byteArray, byteArray.Length - 1);
			}

			// .NET BigInteger 使用 little-endian，需要反转
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(byteArray);
			}

			if (byteArray.Length < expectedLength)
			{
				byte[] padded = new byte[expectedLength];
				Array.Copy(byteArray, 0, padded, expectedLength - byteArray.Length, byteArray.Length);
				return padded;
			}
			else if (byteArray.Length > expectedLength)
			{
				byte[] trimmed = new byte[expectedLength];
				Array.Copy(byteArray, byteArray.Length - expectedLength, trimmed, 0, expectedLength);
				return trimmed;
			}

			return byteArray;
		}



	}
}
