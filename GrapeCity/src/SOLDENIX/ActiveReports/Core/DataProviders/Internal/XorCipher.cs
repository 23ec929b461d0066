/*
 * Implements a symmetric cipher that acts as its own transform. The encryptor and decryptor are
 * the same instance, and each byte is XORed with a key byte that the IV selects, so applying the
 * transform twice restores the input. Key and IV are 16 bytes each, and either Create method
 * overwrites them in place before returning this instance.
 */
using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
  internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
  {
    private RandomNumberGenerator random;

    public XorCipher()
    {
      random = RandomNumberGenerator.Create();
      LegalKeySizesValue = new KeySizes[1]
      {
          new KeySizes(128, 128, 0)
      };
      LegalBlockSizesValue = new KeySizes[1]
      {
          new KeySizes(128, 128, 0)
      };
      KeySize = 128;
      BlockSize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
      byte[] key = Key;
      byte[] iv = IV;
      // rgbKey must be at most 16 bytes or CopyTo throws, and a shorter key leaves the remaining
      // bytes of the current key unchanged.
      rgbKey.CopyTo(key, 0);
      rgbIV.CopyTo(iv, 0);
      Key = key;
      IV = iv;
      return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
      byte[] key = Key;
      byte[] iv = IV;
      rgbKey.CopyTo(key, 0);
      rgbIV.CopyTo(iv, 0);
      Key = key;
      IV = iv;
      return this;
    }

    public override void GenerateIV()
    {
      byte[] iv = new byte[16];
      random.GetBytes(iv);
      IV = iv;
    }

    public override void GenerateKey()
    {
      byte[] key = new byte[16];
      random.GetBytes(key);
      Key = key;
    }

    public int TransformBlock(
      byte[] inputBuffer,
      int inputOffset,
      int inputCount,
      byte[] outputBuffer,
      int outputOffset)
    {
      int length = Key.Length;
      int ivLength = IV.Length;
      int index = 0;
      while (index < inputCount)
      {
        // The IV byte picks the key byte: for example, IV[0]=20 with a 16-byte key selects Key[4].
        int keyIndex = IV[index % ivLength];
        outputBuffer[index + outputOffset] = (byte)(inputBuffer[index + inputOffset] ^ Key[keyIndex % length]);
        ++index;
      }
      return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      // There is no padding, so the output length equals inputCount.
      byte[] outputBuffer = new byte[inputCount];
      TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
      return outputBuffer;
    }

    public bool CanReuseTransform => true;

    public bool CanTransformMultipleBlocks => true;

    public int InputBlockSize => 16;

    public int OutputBlockSize => 16;
  }
}
