using System;
using System.Runtime.InteropServices;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
  internal class WmfDimensionReader
  {
    private const uint PlaceableKey = 0x9AC6CDD7;
    private const ushort META_SETWINDOWEXT = 0x020C;
    private const ushort META_SCALEWINDOWEXT = 0x0410;
    private const ushort META_DIBBITBLT = 0x0940;
    private const ushort META_DIBSTRETCHBLT = 0x0B41;

    /// <summary>
    /// Reads the dimensions of a wmf image.
    /// </summary>
    /// <param name="reader">binary reader</param>
    /// <returns>return dimensions of wmf</returns>
    public static ImageDimensions GetWmfDimensions(BinaryReader reader)
    {
      // Always reads from the start of the stream, whatever position the caller left it at.
      reader.BaseStream.Position = 0;
      int width = 0;
      int height = 0;
      float dpiX = 0F;
      float dpiY = 0F;

      // A placeable header starts with this key. Without it, the stream starts with the standard
      // header and is re-read from byte 0.
      uint key = reader.ReadUInt32();

      if (key == PlaceableKey)
      {
        //[WMF Placeable Header: Get Picture Size]
        WmfPlaceableHeader Placeable;
        Placeable.Key = key;
        Placeable.Handle = reader.ReadUInt16();
        Placeable.Left = reader.ReadInt16();
        Placeable.Top = reader.ReadInt16();
        Placeable.Right = reader.ReadInt16();
        Placeable.Bottom = reader.ReadInt16();
        Placeable.Inch = reader.ReadUInt16();
        Placeable.Reserved = reader.ReadUInt32();
        Placeable.Checksum = reader.ReadUInt16();

        // Size is in logical units; Inch gives units per inch, which is used as both DPI values.
        width = Placeable.Right - Placeable.Left;
        height = Placeable.Bottom - Placeable.Top;
        dpiX = Placeable.Inch;
        dpiY = Placeable.Inch;
      }
      else
      {
        // standart metafile header, no placeable header
        reader.BaseStream.Seek(0, SeekOrigin.Begin);
        //[Standard Metafile Header]
        WmfHeader Header;
        Header.Type = reader.ReadUInt16();
        Header.HeaderSize = reader.ReadUInt16();
        Header.Version = reader.ReadUInt16();
        Header.SizeLow = reader.ReadUInt16();
        Header.SizeHight = reader.ReadUInt16();
        Header.NumberOfObjects = reader.ReadUInt16();
        Header.MaxRecord = reader.ReadUInt32();
        Header.NumberOfMembers = reader.ReadUInt16();
        // Walks the records to the end of the stream. If several SETWINDOWEXT records appear, the
        // last one wins, and DPI stays 0.
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
          uint RecordSize = reader.ReadUInt32();
          ushort RecordFunction = reader.ReadUInt16();
          switch (RecordFunction)
          {
            case META_SETWINDOWEXT:
              // The record's parameters are stored in reverse order, so height comes before width.
              height = reader.ReadInt16();
              width = reader.ReadInt16();
              break;
            case META_SCALEWINDOWEXT:
            case META_DIBBITBLT:
            case META_DIBSTRETCHBLT:
              // RecordSize counts 16-bit words and includes the 6 bytes already read. Example:
              // size 5 skips 10 - 6 = 4 bytes.
              reader.BaseStream.Seek((long)(RecordSize * 2u - 6u), SeekOrigin.Current);
              break;
            default:
              reader.BaseStream.Seek((long)(RecordSize * 2u - 6u), SeekOrigin.Current);
              break;
          }
        }
      }

      return new ImageDimensions(width, height, dpiX, dpiY);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct WmfHeader
    {
      public UInt16 Type;
      public UInt16 HeaderSize;
      public UInt16 Version;
      public UInt16 SizeLow;
      public UInt16 SizeHight;
      public UInt16 NumberOfObjects;
      public UInt32 MaxRecord;
      public UInt16 NumberOfMembers;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct WmfPlaceableHeader
    {
      public UInt32 Key;
      public UInt16 Handle;
      public Int16 Left;
      public Int16 Top;
      public Int16 Right;
      public Int16 Bottom;
      public UInt16 Inch;
      public UInt32 Reserved;
      public UInt16 Checksum;
    }
  }

  internal struct ImageDimensions
  {
    ///<summary>
    ///The width of wmf image.
    ///</summary>
    public readonly int Width;

    ///<summary>
    ///The height of wmf image.
    ///</summary>
    public readonly int Height;

    ///<summary>
    ///The dpiX resolution of wmf image.
    ///</summary>
    public readonly float DpiX;

    ///<summary>
    ///The dpiY resolution of wmf image.
    ///</summary>
    public readonly float DpiY;

    ///<summary>
    ///Initializes a new instance of the <see cref="ImageDimensions"/> struct.
    ///</summary>
    ///<param name="width">the width of wmf image.</param>
    ///<param name="height">the height of wmf image.</param>
    ///<param name="dpiX">the dpiX resolution of wmf image.</param>
    ///<param name="dpiY">the dpiY resolution of wmf image.</param>
    public ImageDimensions(int width, int height, float dpiX, float dpiY)
    {
      Width = width;
      Height = height;
      DpiX = dpiX;
      DpiY = dpiY;
    }
  }
}
