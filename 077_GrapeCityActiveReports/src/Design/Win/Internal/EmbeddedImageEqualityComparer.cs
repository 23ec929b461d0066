/*
 * Matches embedded images by name and MIME type only, so two images with the same name and type
 * are equal even if their image data differs.
 */
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Comparer of two embedded image instances.
  /// </summary>
  internal class EmbeddedImageEqualityComparer : IEqualityComparer<PageReportModel.EmbeddedImage>
  {
    public static readonly IEqualityComparer<PageReportModel.EmbeddedImage> Instance = new EmbeddedImageEqualityComparer();

    public bool Equals(PageReportModel.EmbeddedImage x, PageReportModel.EmbeddedImage y)
    {
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      return
        x.Name == y.Name &&
        x.MIMEType == y.MIMEType;
    }

    public int GetHashCode(PageReportModel.EmbeddedImage obj)
    {
      if (obj == null)
      {
        return 0;
      }

      int hashName = obj.Name == null ? 0 : obj.Name.GetHashCode();
      // Unlike the name, MIMEType is hashed without a null check, so callers must supply images
      // whose MIME type is set.
      int hashMIMEType = obj.MIMEType.GetHashCode();

      return hashName ^ hashMIMEType;
    }
  }
}
