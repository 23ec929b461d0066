/*
 * Picture copy formats: Bitmap is 0 and Picture is 1.
 */
namespace GrapeCity.SharpCells 
{
    internal enum CopyPictureFormat
    {
        Bitmap = 0,
        Picture = 1
    }
}
