using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (BiffWorkbookWriter's FILEPASS record, Composer): the BIFF8 RC4
	/// encryption of a workbook that has an open password. The password and the random salt give a
	/// 128-bit key for every 1024-byte block of the workbook stream (MD5, as the BIFF8 RC4 scheme
	/// has it); the FILEPASS record carries the salt and a random verifier with its MD5 hash, both
	/// encrypted with the key of block 0. Record bodies after FILEPASS are encrypted with the key
	/// stream at their stream offset; record headers, BOF, FILEPASS, INTERFACEHDR and the sheet
	/// offset of BOUNDSHEET stay plain. The RC4 cipher is BouncyCastle's (already a package of the
	/// project).
	/// </summary>
	internal static class Rc4Encryption
	{
		private const int BlockSize = 1024;

		public static byte[] GenerateSalt(int length)
		{
			byte[] salt = new byte[length];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(salt);
			}
			return salt;
		}

		public static byte[] GetRC4Key(byte[] salt, string password, uint block)
		{
			return BlockKey(PasswordHash(salt, password), block);
		}

		public static void GenerateVerifier(byte[] key, out byte[] encryptedVerifier, out byte[] encryptedVerifierHash)
		{
			byte[] verifier = GenerateSalt(16);
			byte[] hash;
			using (MD5 md5 = MD5.Create())
			{
				hash = md5.ComputeHash(verifier);
			}
			RC4Engine rc4 = new RC4Engine();
			rc4.Init(true, new KeyParameter(key));
			encryptedVerifier = new byte[16];
			encryptedVerifierHash = new byte[16];
			rc4.ProcessBytes(verifier, 0, 16, encryptedVerifier, 0);
			rc4.ProcessBytes(hash, 0, 16, encryptedVerifierHash, 0);
		}

		/// <summary>
		/// Encrypts, in place, the records of the workbook stream that starts at start, all of them
		/// written already.
		/// </summary>
		public static void EncryptStream(Stream stream, long start, byte[] salt, string password)
		{
			byte[] passwordHash = PasswordHash(salt, password);
			long end = stream.Position;
			KeyStream keys = new KeyStream(passwordHash);
			byte[] header = new byte[4];
			long position = start;
			while (position + 4 <= end)
			{
				stream.Position = position;
				ReadFully(stream, header, 4);
				int id = BitConverter.ToUInt16(header, 0);
				int length = BitConverter.ToUInt16(header, 2);
				long body = position + 4;
				int plain = PlainBytes(id, length);
				if (plain < length)
				{
					byte[] data = new byte[length - plain];
					stream.Position = body + plain;
					ReadFully(stream, data, data.Length);
					keys.Apply(data, body + plain - start);
					stream.Position = body + plain;
					stream.Write(data, 0, data.Length);
				}
				position = body + length;
			}
			stream.Position = end;
		}

		/// <summary>How many leading body bytes of a record stay plain.</summary>
		private static int PlainBytes(int id, int length)
		{
			switch (id)
			{
				case 0x0809: // BOF
				case 0x002F: // FILEPASS
				case 0x00E1: // INTERFACEHDR
				case 0x0194: // USREXCL
				case 0x0195: // FILELOCK
				case 0x0196: // RRDINFO
				case 0x0138: // RRDHEAD
					return length;
				case 0x0085: // BOUNDSHEET: the sheet's stream offset
					return Math.Min(4, length);
				default:
					return 0;
			}
		}

		private static byte[] PasswordHash(byte[] salt, string password)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] h0 = md5.ComputeHash(Encoding.Unicode.GetBytes(password ?? string.Empty));
				byte[] buffer = new byte[16 * (5 + 16)];
				for (int i = 0; i < 16; i++)
				{
					Array.Copy(h0, 0, buffer, i * 21, 5);
					Array.Copy(salt, 0, buffer, i * 21 + 5, 16);
				}
				return md5.ComputeHash(buffer);
			}
		}

		private static byte[] BlockKey(byte[] passwordHash, uint block)
		{
			byte[] buffer = new byte[9];
			Array.Copy(passwordHash, 0, buffer, 0, 5);
			BitConverter.GetBytes(block).CopyTo(buffer, 5);
			using (MD5 md5 = MD5.Create())
			{
				return md5.ComputeHash(buffer);
			}
		}

		private static void ReadFully(Stream stream, byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
				{
					throw new EndOfStreamException();
				}
				read += n;
			}
		}

		/// <summary>The RC4 key stream of the workbook stream, re-keyed at every 1024-byte block.</summary>
		private sealed class KeyStream
		{
			private readonly byte[] passwordHash;
			private RC4Engine rc4;
			private long block = -1;
			private int offsetInBlock;

			public KeyStream(byte[] passwordHash)
			{
				this.passwordHash = passwordHash;
			}

			/// <summary>XORs data with the key stream bytes at stream offsets offset, offset + 1, ...</summary>
			public void Apply(byte[] data, long offset)
			{
				for (int i = 0; i < data.Length; i++)
				{
					long at = offset + i;
					long atBlock = at / BlockSize;
					int atOffset = (int)(at % BlockSize);
					if (atBlock != block || atOffset < offsetInBlock)
					{
						rc4 = new RC4Engine();
						rc4.Init(true, new KeyParameter(BlockKey(passwordHash, (uint)atBlock)));
						block = atBlock;
						offsetInBlock = 0;
					}
					while (offsetInBlock < atOffset)
					{
						rc4.ReturnByte(0);
						offsetInBlock++;
					}
					data[i] = rc4.ReturnByte(data[i]);
					offsetInBlock++;
				}
			}
		}
	}
}
