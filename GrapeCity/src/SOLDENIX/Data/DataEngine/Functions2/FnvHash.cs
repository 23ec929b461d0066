/*
 * Computes an FNV-1a hash by XORing each UTF-16 char into the hash and then multiplying; null text
 * gives 0.
 */
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal sealed class FnvHash
  {
    internal static uint Fnv1aHash(string text)
    {
      uint hash = default;
      if (text != null)
      {
        hash = 2166136261u;
        for (int i = 0; i < text.Length; i++)
        {
          hash = (text[i] ^ hash) * 16777619u;
        }
      }
      return hash;
    }
  }
}
