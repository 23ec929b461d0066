/*
 * Encrypts a stream under a password. A 16-byte key is derived from the password and a fresh
 * 16-byte random salt by repeated hashing; one encryptor, set to ECB with no padding, then
 * encrypts a random verifier, the verifier's hash and the stream content. The salt and both
 * encrypted verifier values are returned through out parameters, and the encrypted content is the
 * return value.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
  internal static class PasswordEncryptor
  {
    #region Private static readonly methods

    /// <summary>
    /// Hashes input1 followed by input2 with a new hasher on each call, so the argument order
    /// matters.
    /// </summary>
    private static byte[] MergeBytes(byte[] input1, byte[] input2)
    {
      var sha = new Sha1Hasher();

      var mergedSaltAndPassword = new byte[input1.Length + input2.Length];
      input1.CopyTo(array: mergedSaltAndPassword, index: 0);
      input2.CopyTo(array: mergedSaltAndPassword, index: input1.Length);

      return sha.ComputeHash(mergedSaltAndPassword);
    }

    #endregion

    #region Static methods

    public static byte[] GenerateRandomBytes(int length)
    {
      var salt = new byte[length];

      using (var random = RandomNumberGenerator.Create())
        random.GetBytes(salt);

      return salt;
    }

    public static byte[] EncryptToBytes(Stream inputStream, string password, out byte[] salt, out byte[] encryptedVerifier, out byte[] encryptedVerifierHash)
    {
      salt = GenerateRandomBytes(length: 16);

      // The key starts as hash(salt + UTF-16LE password). Each of the 50000 rounds then hashes 4
      // bytes of i followed by the previous hash, and a final round appends 4 zero bytes. That
      // hash is XORed into the front of a 64-byte block of 0x36 bytes, and the first 16 bytes of
      // the block's hash become the key.
      var passwordBytes = Encoding.Unicode.GetBytes(s: password);
      var h = MergeBytes(input1: salt, input2: passwordBytes);

      // BitConverter emits the int in machine byte order.
      for (var i = 0; i < 50000; i++) h = MergeBytes(input1: BitConverter.GetBytes(value: i), input2: h);

      h = MergeBytes(input1: h, input2: BitConverter.GetBytes(value: 0));

      var sha = new Sha1Hasher();
      var buffer1 = new byte[64];
      for (var i = 0; i < buffer1.Length; i++) buffer1[i] = 0x36;

      for (var i = 0; i < h.Length; i++) buffer1[i] = (byte) (buffer1[i] ^ h[i]);
      h = sha.ComputeHash(buffer1);

      var encryptionKey = new byte[16];
      Array.Copy(sourceArray: h, destinationArray: encryptionKey, length: 16);

      using (var Cryptor = new AesCryptoProvider())
      {
        Cryptor.Mode = CipherMode.ECB;
        Cryptor.KeySize = 128;
        Cryptor.Key = encryptionKey;
        Cryptor.Padding = PaddingMode.None;

        var encryptor = Cryptor.CreateEncryptor();

        var verifier = GenerateRandomBytes(length: 16);
        var hashOfVerifier = sha.ComputeHash(verifier);
        // The 20-byte hash is zero-filled to 32 bytes because padding is off and the transform
        // needs whole blocks.
        var encryptedVerifierHashBuffer = new byte[32];
        Array.Copy(sourceArray: hashOfVerifier, destinationArray: encryptedVerifierHashBuffer, length: 20);
        encryptedVerifier = encryptor.TransformFinalBlock(inputBuffer: verifier, inputOffset: 0, inputCount: verifier.Length);
        encryptedVerifierHash = encryptor.TransformFinalBlock(inputBuffer: encryptedVerifierHashBuffer, inputOffset: 0, inputCount: encryptedVerifierHashBuffer.Length);

        return EncryptStream(inputStream: inputStream, transformer: encryptor);
      }
    }

    /// <summary>
    /// Feeds the input through the transform byte by byte from position 0, then appends zeros to
    /// fill the last block. Example: 100 bytes with a 16-byte block leaves 4, so 12 zeros follow
    /// and 112 bytes are encrypted. Empty input yields an empty array, and the input is left at
    /// position 0.
    /// </summary>
    internal static byte[] EncryptStream(Stream inputStream, ICryptoTransform transformer)
    {
      var outputBuffer = new byte[0];

      using (MemoryStream tempStream = new MemoryStream())
      {
        using (var reader = new CryptoStream(stream: tempStream, transform: transformer, mode: CryptoStreamMode.Write))
        {
          inputStream.Seek(offset: 0, origin: SeekOrigin.Begin);
          var binReader = new BinaryReader(input: inputStream);
          while (inputStream.Position < inputStream.Length) reader.WriteByte(value: binReader.ReadByte());

          inputStream.Seek(offset: 0, origin: SeekOrigin.Begin);
          var blockSize = transformer.InputBlockSize;

          if (blockSize > 1)
          {
            var padding = (int) (inputStream.Length % blockSize);
            if (padding > 0)
            {
              var b = new byte[blockSize - padding];
              reader.Write(buffer: b, offset: 0, count: blockSize - padding);
            }
          }

          outputBuffer = tempStream.ToArray();
        }
      }

      return outputBuffer;
    }

    #endregion
  }
}
