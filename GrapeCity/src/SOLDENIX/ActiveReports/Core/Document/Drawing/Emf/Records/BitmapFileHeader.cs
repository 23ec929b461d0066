/*
 * Holds a bitmap file header's five fields at fixed byte offsets. It can be filled from a
 * BinaryReader, or built with defaults and then given a size and data offset. WriteTo writes the
 * fields back in the same order and widths that Read consumes.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
   /// <summary>
   /// Bitmap Header
   /// </summary>
   [StructLayout(LayoutKind.Explicit)]
   internal sealed class BitmapFileHeader
   {
      [FieldOffset(0)]
      private short hdrType;
      [FieldOffset(2)]
      private int hdrSize;
      [FieldOffset(6)]
      private short hdrReserved1;
      [FieldOffset(8)]
      private short hdrReserved2;
      [FieldOffset(10)]
      private int hdrOffBits;

      /// <summary>
      /// A new header gets the fixed type value and zero reserved words. Size and offset stay 0
      /// until SetSize and SetOffBits are called; if they are not called, WriteTo writes them as 0.
      /// </summary>
      public BitmapFileHeader()
      {
         this.hdrType = 0x4d42;
         this.hdrReserved1 = 0;
         this.hdrReserved2 = 0;
      }

      // The full size of the header structure
      public static readonly int SizeOf = 16;

      public static BitmapFileHeader Read(BinaryReader reader)
      {
         // The initializer runs after the constructor, so the type read from the stream replaces
         // the default. The reads take 2+4+2+2+4 = 14 bytes, in field order.
         var w = new BitmapFileHeader
         {
            hdrType = reader.ReadInt16(),
            hdrSize = reader.ReadInt32(),
            hdrReserved1 = reader.ReadInt16(),
            hdrReserved2 = reader.ReadInt16(),
            hdrOffBits = reader.ReadInt32()
         };
         return w;
      }

      public void SetSize(int size)
      {
         this.hdrSize = size;
      }

      public void SetOffBits(int offBits)
      {
         this.hdrOffBits = offBits;
      }

      /// <summary>
      /// Each field is written with its declared width, so the output matches what Read expects.
      /// </summary>
      public void WriteTo(BinaryWriter writer)
      {
         writer.Write(this.hdrType);
         writer.Write(this.hdrSize);
         writer.Write(this.hdrReserved1);
         writer.Write(this.hdrReserved2);
         writer.Write(this.hdrOffBits);
      }

      public void WriteTo(Stream stream)
      {
         // The writer is not disposed, so the caller's stream stays open.
         WriteTo(new BinaryWriter(stream));
      }
   }
}
