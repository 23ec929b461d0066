using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
   /// <summary>
   /// It is prepended to a regular WMF and in effect turns it into a WMF
   /// metafile.
   /// http://www.fileformat.info/format/wmf/corion.htm
   /// </summary>
   internal class PlaceableWmfHeader
   {
      /// <summary>
      /// Structure that defines location on an output device.
      /// </summary>
      public struct PWMFRect16
      {
         /// <summary>
         /// X coordinate of the upper-left corner of the rectangle.
         /// </summary>
         public short Left;
         /// <summary>
         /// Y coordinate of the upper-left corner of the rectangle.
         /// </summary>
         public short Top;
         /// <summary>
         /// X coordinate of the lower-right corner of the rectangle.
         /// </summary>
         public short Right;
         /// <summary>
         /// Y coordinate of the lower-right corner of the rectangle.
         /// </summary>
         public short Bottom;

         /// <summary>
         /// Reads a PWMFRect16 from a stream.
         /// </summary>
         public static PWMFRect16 Read(BinaryReader reader)
         {
            PWMFRect16 src = new PWMFRect16
            {
               Left = reader.ReadInt16(),
               Top = reader.ReadInt16(),
               Right = reader.ReadInt16(),
               Bottom = reader.ReadInt16()
            };
            return src;
         }
      }

      /// <summary>
      /// Values for a metafile key.
      /// </summary>
      public static readonly uint Key1 = 0x9AC6CDD7;
      /// <summary>
      /// Values for a metafile key.
      /// </summary>
      public static readonly uint Key2 = 0x00090002;
      /// <summary>
      /// Values for a metafile key.
      /// </summary>
      public static readonly uint Key3 = 0x00090001;
      /// <summary>
      /// Size of a PWMFHEADER structure.
      /// When fully coded, this is not necessarily the size of the corresponding
      /// C++ object, although it under most circumstances will be. In either case,
      /// this is the only value which can be used for this purpose.
      /// </summary>
      public static readonly int Size = 22;

      /// <summary>
      /// Value to identify Windows Placeable Metafiles. (Placeable Metafiles).
      /// Placeable Metafiles are identified by the APM (Aldus Placeable
      /// Metafile) header at the front of a normal metafile.
      /// </summary>
      public short Hmf;
      /// <summary>
      /// The rectangle that bounds the metafile image on the output device,
      /// in twips.
      /// (For Windows version 3.0, upper-left = (0, 0). For some applications
      /// that use the Metafile functions, it will be more efficient if the
      /// upper-left = (0, 0)).
      /// </summary>
      public PWMFRect16 BoundingBox;
      /// <summary>
      /// The number of twips per inch used to represent the image. Normally,
      /// there are 1440 twips per inch; however, this number can be changed to
      /// scale the image.
      /// Larger numbers indicate greater reduction; for example, if this value is
      /// 2880, then the image is half the normal size.
      /// Smaller numbers indicate enlargement; 720 indicates double the normal
      /// size.
      /// An inch parameter of 0 defaults to 1440 twips per inch.
      /// </summary>
      public short Inch;
      /// <summary>
      /// Reserved; must be set to 0.
      /// </summary>
      public uint Reserved;
      /// <summary>
      /// Validity checksum of the 11 16-bit words in the metafile header,
      /// exclusive of the checksum word itself.
      /// </summary>
      public ushort Checksum;

      // constructor
      private PlaceableWmfHeader()
      { }

      /// <summary>
      /// Reads a PWMFHEADER instance from a stream.
      /// </summary>
      /// <param name="reader">BinaryReader to use for reading</param>
      /// <returns>Destination structure</returns>
      public static PlaceableWmfHeader Read(BinaryReader reader)
      {
         PlaceableWmfHeader src = new PlaceableWmfHeader
         {
            Hmf = reader.ReadInt16(),
            BoundingBox = PlaceableWmfHeader.PWMFRect16.Read(reader),
            Inch = reader.ReadInt16(),
            Reserved = reader.ReadUInt32(),
            Checksum = reader.ReadUInt16()
         };
         return src;
      }
   }
}
