using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// The distinct pictures of a workbook in the order they were first added, told apart by their
    /// digest (ObjectImage.GetCRC), so that each picture is stored once in the drawing group.
    /// </summary>
    internal sealed class CrcHelper
    {
        private readonly List<ObjectImage> images = new List<ObjectImage>();

        public static bool AreEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        public void AddToMap(ObjectImage image)
        {
            if (map(image.GetCRC()) < 0)
                images.Add(image);
        }

        /// <summary>
        /// Index of the picture with this digest, or -1.
        /// </summary>
        public int map(byte[] crc)
        {
            for (int i = 0; i < images.Count; i++)
            {
                if (AreEqual(images[i].GetCRC(), crc))
                    return i;
            }
            return -1;
        }

        public void Clear()
        {
            images.Clear();
        }

        public int GetSize()
        {
            return images.Count;
        }

        public ObjectImage GetImageAt(int index)
        {
            return images[index];
        }
    }
}
