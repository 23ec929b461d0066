using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;

namespace GrapeCity.ActiveReports.Export.Image.Win.Internal
{
    internal sealed class TiffTagWriter
    {
        private const int T4OPTION = 292;
        private const int T6OPTION = 293;

        /// <summary>
        /// Placeholder ids that GDI+ writes in place of the real option tags; they are renamed in
        /// the written file afterwards.
        /// </summary>
        private const int TEMP_T4OPTION = 6292;
        private const int TEMP_T6OPTION = 6293;

        /// <summary>
        /// Writes additional tags required by TIFF library.
        /// </summary>
        /// <param name="image"> The image where tags will be added. </param>
        /// <param name="compressionScheme"> Compression scheme defines which tag are required (T6OPTION or T4OPTION) </param>
        /// <exception cref="ArgumentNullException"> Image is null </exception>
        public static void WriteAdditionalTags(Bitmap image, CompressionScheme compressionScheme)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // A property item cannot be built directly, so one is taken from an embedded sample
            // image and reused for every tag below.
            PropertyItem propertyItem = CreatePropertyItem();

            if (propertyItem == null)
            {
                return;
            }

            bool shouldUpdateAdditionalTagsManually = ShouldUpdateAdditionalTagsManually(compressionScheme);

            if (compressionScheme == CompressionScheme.G3Fax2D || compressionScheme == CompressionScheme.CCITT4)
            {
                if (!IsTagPresent(image, T4OPTION))
                {
                    propertyItem.Id = shouldUpdateAdditionalTagsManually ? TEMP_T4OPTION : T4OPTION;
                    propertyItem.Type = 4;
                    propertyItem.Len = 4;
                    // T4Options value 1 (2D coding) goes with G3Fax2D and value 0 with CCITT4, stored as a
                    // little-endian LONG.
                    byte optionValue = (byte) ((compressionScheme == CompressionScheme.G3Fax2D) ? 0x1 : 0x0);
                    propertyItem.Value = new byte[] { optionValue, 0x0, 0x0, 0x0 };
                    image.SetPropertyItem(propertyItem);
                }
            }

            if (compressionScheme == CompressionScheme.G4Fax)
            {
                if (!IsTagPresent(image, T6OPTION))
                {
                    propertyItem.Id = shouldUpdateAdditionalTagsManually ? TEMP_T6OPTION : T6OPTION;
                    propertyItem.Type = 4;
                    propertyItem.Len = 4;
                    propertyItem.Value = new byte[] { 0x0, 0x0, 0x0, 0x0 };
                    image.SetPropertyItem(propertyItem);
                }
            }

            // PlanarConfiguration (0x011C) is set to 1, chunky; FillOrder (0x010A) is set to 1 as
            // a SHORT.
            if (!IsTagPresent(image, 0x011C))
            {
                propertyItem.Id = 0x011C;
                propertyItem.Type = 4;
                propertyItem.Len = 4;
                propertyItem.Value = new byte[] { 0x1, 0x0, 0x0, 0x0 };
                image.SetPropertyItem(propertyItem);
            }

            if (!IsTagPresent(image, 0x010A))
            {
                propertyItem.Id = 0x010A;
                propertyItem.Type = 3;
                propertyItem.Len = 2;
                propertyItem.Value = new byte[] { 0x1, 0x0 };
                image.SetPropertyItem(propertyItem);
            }
        }

        public static void UpdateAddtionalTagsManually(Stream stream, CompressionScheme compression)
        {
            if (ShouldUpdateAdditionalTagsManually(compression) &&
                stream.CanSeek && stream.CanRead && stream.CanWrite)
            {
                if (compression == CompressionScheme.G3Fax2D || compression == CompressionScheme.CCITT4)
                {
                    UpdateAddtionalTagsManually(stream, TEMP_T4OPTION, T4OPTION);
                    return;
                }

                if (compression == CompressionScheme.G4Fax)
                {
                    UpdateAddtionalTagsManually(stream, TEMP_T6OPTION, T6OPTION);
                }
            }
        }

        private static void UpdateAddtionalTagsManually(Stream stream, int tempTag, int realTag)
        {
            // Pending writes must reach the stream before the header is read back.
            stream.Flush();

            BinaryReader reader = new BinaryReader(stream);
            BinaryWriter writer = new BinaryWriter(stream);

            // Remembers initial stream position to restore it later.
            long oldPosition = stream.Position;

            // Moves to the beginning of the data. 
            stream.Position = 0;

            // Byte order identifier: "II" - little-endian byte order, "MM" - big-endian byte order.
            reader.ReadInt16();

            // TIFF version number.
            if (reader.ReadInt16() != 0x2a)
            {
                return;
            }

            // TIFF offset 4 bytes.
            var tiffOffset = reader.ReadInt32();

            // Only the first IFD is processed; the next-IFD offset read at the end is not
            // followed.
            if (tiffOffset != 0 && tiffOffset < stream.Length)
            {               
                stream.Position = tiffOffset;

                // Number of the directory entries.
                short directoryCount = reader.ReadInt16();

                long tagOffset = tiffOffset + sizeof(short);
                long oldTagOffset = tagOffset;
                long foundTagOffset = 0;

                for (int i = 0; i < directoryCount; i++)
                {
                    stream.Position = tagOffset;
                    
                    short tag = reader.ReadInt16();

                    // Tracks where the real tag belongs, so entries stay in ascending tag order as
                    // TIFF requires. Each entry is 12 bytes.
                    if (tag < realTag)
                    {
                        oldTagOffset = tagOffset + 12;
                    }
                    
                    // found the temporary tag -- replace it with the real one.
                    if (tag == tempTag)
                    {
                        foundTagOffset = tagOffset;
                        stream.Position = tagOffset;
                        
                        writer.Write((short) realTag);
                        break;
                    }
                    
                    tagOffset += 12;
                }

                // Moves the renamed entry up to its sorted slot and shifts the entries between one
                // slot down.
                if (foundTagOffset != 0L && foundTagOffset != oldTagOffset)
                {
                    int delta = (int) (foundTagOffset - oldTagOffset);
                    stream.Position = oldTagOffset;
                    byte[] toMove = reader.ReadBytes(delta);
                    byte[] toMove2 = reader.ReadBytes(12);
                    stream.Position = oldTagOffset;
                    writer.Write(toMove2);
                    writer.Write(toMove);
                }

                // Moves to the last directory and gets the pointer to the next Image File Directory.
                stream.Position = tiffOffset + sizeof(short) + directoryCount * 12;
                tiffOffset = reader.ReadInt32();
            }

            // Restores initial stream position.
            stream.Position = oldPosition;
        }

        private static bool ShouldUpdateAdditionalTagsManually(CompressionScheme compression)
        {
            Version version = Environment.OSVersion.Version;
            // Applies from OS version 6.1 upward and only to fax-type compression.
            if ((version.Major > 6 || version.Major == 6 && version.Minor >= 1) &&
                (compression == CompressionScheme.G3Fax2D || compression == CompressionScheme.CCITT4 ||
                 compression == CompressionScheme.G4Fax))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the value indicating whether given image contains tag with given id. 
        /// </summary>
        /// <param name="image"> The image to check. </param>
        /// <param name="idTag"> Tag id to check. </param>
        private static bool IsTagPresent(System.Drawing.Image image, int idTag)
        {
            for (int index = 0; index < image.PropertyIdList.Length; index++)
            {
                if (idTag == image.PropertyIdList[index])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates property item based on value from sample.tif
        /// </summary>
        private static PropertyItem CreatePropertyItem()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream sampleData = assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Export.Image.Win.Resources.sample.tif"))
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(sampleData))
            {
                // Returns null when the sample has no properties, and the caller then writes no
                // tags.
                if (img.PropertyItems.Length > 0)
                {
                    return img.PropertyItems[0];
                }
            }

            return null;
        }
    }
}
