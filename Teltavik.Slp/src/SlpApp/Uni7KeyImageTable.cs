// Written for the build: the UNI-7 preset key image table, which SlpMain's UNI-7 Images screen and preset image list,
// the client's GetUni7Image and the scale receive use but the first commit does not hold. Its records are laid out as
// the SR images' (SrKeyImageTable).
using System;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// UNI-7 preset key image table (SlpDataTableId.Uni7KeyImage), keyed by its image number; columns follow IMAGE_FIELDS.
    /// </summary>
    [Serializable]
    public class Uni7KeyImageTable : SrKeyImageTable
    {
    }
}
