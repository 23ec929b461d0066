/*
 * Turns an encrypted, optionally compressed stream into a readable in-memory stream. DecryptStream
 * reads a length-prefixed header and an IV, unmasks the header by XOR with the IV, and takes the
 * flags, algorithm code and key from it. It then decrypts and/or inflates the rest of the stream
 * through the same reader. CreateAlgorithm maps the code to a cipher, and CopyStream moves bytes
 * in 4096-byte chunks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal class EncryptedStreamReader
	{
		public static Stream DecryptStream(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			// The stream layout is a UInt16 header length, the header bytes, a one-byte IV length,
			// the IV bytes, then the payload up to the end of the stream.
			int headerLength = reader.ReadUInt16();
			byte[] header = new byte[headerLength];
			reader.Read(header, 0, headerLength);
			int ivLength = reader.ReadByte();
			byte[] iv = new byte[ivLength];
			reader.Read(iv, 0, iv.Length);
			// The IV repeats across the header; with a 16-byte IV, the header byte at index 16 is
			// XORed with iv[0].
			for (int i = 0; i < headerLength; i++)
			{
				header[i] ^= iv[i % ivLength];
			}

			byte flags = 0;
			SymmetricAlgorithm algorithm = null;
			BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
			try
			{
				// The leading string is read only to advance past it.
				headerReader.ReadString();
				flags = headerReader.ReadByte();
				byte algorithmCode = headerReader.ReadByte();
				byte keyOffset = headerReader.ReadByte();
				int keyLength = headerReader.ReadByte();
				byte[] key = new byte[keyLength];
				headerReader.Read(key, 0, keyLength);
				if (keyOffset < 64)
				{
					headerReader.Read(key, 0, keyLength);
				}
				else
				{
					byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
					if (publicKey == null)
					{
						throw new InvalidOperationException();
					}
					// A key offset of 64 or more takes the key from the assembly's public key,
					// starting at keyOffset + 12.
					Buffer.BlockCopy(publicKey, keyOffset + 12, key, 0, keyLength);
				}
				algorithm = CreateAlgorithm(algorithmCode);
				algorithm.IV = iv;
				algorithm.Key = key;
			}
			finally
			{
				if (headerReader != null)
				{
					headerReader.Dispose();
				}
			}

			MemoryStream memoryStream = new MemoryStream();
			// With flag bit 2 clear, the rest of the base stream is decrypted, and flag bit 1 then
			// also inflates the decrypted bytes.
			if ((flags & 2) == 0)
			{
				CryptoStream cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read);
				try
				{
					CopyStream(cryptoStream, memoryStream);
				}
				finally
				{
					if (cryptoStream != null)
					{
						cryptoStream.Dispose();
					}
				}
				if ((flags & 1) != 0)
				{
					// Rewind so the inflater reads the decrypted bytes from the start.
					memoryStream.Position = 0L;
					MemoryStream inflatedStream = new MemoryStream();
					Inflater.Decompress(memoryStream, inflatedStream);
					memoryStream = inflatedStream;
				}
			}
			else if (flags == 1)
			{
				Inflater.Decompress(reader.BaseStream, memoryStream);
			}
			else
			{
				CopyStream(reader.BaseStream, memoryStream);
			}
			// Rewind so callers read the result from its start.
			memoryStream.Position = 0L;
			return memoryStream;
		}

		public static SymmetricAlgorithm CreateAlgorithm(byte code)
		{
			switch (code)
			{
				case 1:
					return DES.Create();
				case 2:
					return Aes.Create();
				case 3:
					return TripleDES.Create();
				case 4:
					return Rijndael.Create();
				case 5:
					return RC2.Create();
				case 6:
					return new XorCipher();
				default:
					// Unknown codes, including 0, throw.
					throw new NotSupportedException(string.Format("Not supported encryption code {0}", code));
			}
		}

		public static void CopyStream(Stream source, Stream destination)
		{
			byte[] array = new byte[4096];
			for (;;)
			{
				int num = source.Read(array, 0, array.Length);
				// A read of zero bytes marks the end of the source.
				if (num <= 0)
				{
					break;
				}
				destination.Write(array, 0, num);
			}
		}
	}
}
