/*
 * Reads a spatial column's raw bytes from an `IDataReader` and decodes them into a `GeoShape` as
 * either geography or geometry data.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

internal static class SpatialReaderExtensions
{
    public static GeoShape GetGeography(this IDataReader reader, int ordinal)
    {
        return SpatialDecoder.Decode(SpatialDecoder.SpatialDataType.Geography, reader.read(ordinal));
    }

    public static GeoShape GetGeometry(this IDataReader reader, int ordinal)
    {
        return SpatialDecoder.Decode(SpatialDecoder.SpatialDataType.Geometry, reader.read(ordinal));
    }

    /// <summary>
    /// Copies the column in chunks of `blobSize`, advancing the offset by each count until
    /// `GetBytes` returns 0. A 600-byte value is read as 256, 256 and 88.
    /// </summary>
    private static byte[] read(this IDataReader reader, int ordinal, int blobSize = 256)
    {
        var mem = new System.IO.MemoryStream();
        long offset = 0;
        long count;
        var buffer = new byte[blobSize];
        while ((count = reader.GetBytes(ordinal, offset, buffer, 0, blobSize)) > 0)
        {
            mem.Write(buffer, 0, (int)count);
            offset += count;
        }
        mem.Flush();
        return mem.ToArray();
    }
}
