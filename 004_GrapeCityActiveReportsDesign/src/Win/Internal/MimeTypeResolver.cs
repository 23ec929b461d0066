/*
 * Maps an image file extension, written with its leading dot and in any letter case, to a MIME
 * type string.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class MimeTypeResolver
    {
      public static string FromExtension(string extension)
      {
          // The extension must not be null, since it is lowercased before matching.
          switch (extension.ToLowerInvariant())
          {
              case ".bmp":
                  return "image/bmp";
              case ".jpg":
              case ".jpeg":
              case ".jpe":
                  return "image/jpeg";
              case ".gif":
                  return "image/gif";
              case ".png":
                  return "image/png";
              case ".emf":
                  return "image/emf";
              case ".wmf":
                  return "image/wmf";
              case ".tif":
              case ".tiff":
                  return "image/tiff";
              case ".svg":
                  return "image/svg+xml";
              default:
                  // Unknown extensions get the same result as .bmp.
                  return "image/bmp";
          }
      }
    }
}
