using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
   /// <summary>
   /// Header of a raw WMF file.
   /// </summary>
   internal sealed class WmfFileHeader
   {
      /// <summary>
      /// Type of WMF file
      /// </summary>
      public WmfType Type;
      /// <summary>
      /// Size of header
      /// </summary>
      public short HeaderSize;
      public short Version;
      /// <summary>
      /// Total size of WMF Metafile in WORDS (including header)
      /// </summary>
      public int Size;
      /// <summary>
      /// Number of GDI objects
      /// </summary>
      public short NoObjects;
      /// <summary>
      /// The maximum record size for the file
      /// </summary>
      public int MaxRecord;
      /// <summary>
      /// Unused
      /// </summary>
      public short NoParameters;

      public static readonly int RecordSize = 18;

      /// <summary>
      /// Windows Memory Metafile flags
      /// </summary>
      internal enum WmfType: short
      {
         /// <summary>
         /// File is a Memory Metafile
         /// </summary>
         Memory = 1,

         /// <summary>
         /// File is a Disk Metafile
         /// </summary>
         DiskFile = 2
      };

      public static WmfFileHeader Read(BinaryReader reader)
      {
         var src = new WmfFileHeader
         {
            Type = (WmfType)reader.ReadInt16(),
            HeaderSize = reader.ReadInt16(),
            Version = reader.ReadInt16(),
            Size = reader.ReadInt32(),
            NoObjects = reader.ReadInt16(),
            MaxRecord = reader.ReadInt32(),
            NoParameters = reader.ReadInt16()
         };
         return src;
      }
   }
}
