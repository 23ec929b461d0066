// Written for the build: the SR preset key image table, which SlpMain's SR Images screen and preset image list, and
// the scale receive use but the first commit does not hold. Laid out like its neighbours (Net4ImageTable, Uni8ImageTable).
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// SR preset key image table (SlpDataTableId.SrKeyImage), keyed by its image number. Columns follow IMAGE_FIELDS:
    /// the scale receive reads an image size of -1 (no image data) at IMAGE_SIZE, the client the picture at IMAGE_DATA.
    /// </summary>
    [Serializable]
    public class SrKeyImageTable : SlpDbTable
    {
        public const int nMaxRecNo = 99999999;

        public override int FieldCnt
        {
            get { return (int)IMAGE_FIELDS.IMAGE_FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return nMaxRecNo; }
        }

        public override void AddTableFields()
        {
            AddField("ImageNo", dbType.dbInteger, (int)IMAGE_FIELDS.IMAGE_NO);
            AddField("ImageName", dbType.dbText, (int)IMAGE_FIELDS.IMAGE_NAME, 40);
            AddField("ImageType", dbType.dbText, (int)IMAGE_FIELDS.IMAGE_TYPE, 8);
            AddField("ImageSize", dbType.dbInteger, (int)IMAGE_FIELDS.IMAGE_SIZE);
            AddField("ImageData", dbType.dbBinImage, (int)IMAGE_FIELDS.IMAGE_DATA);
        }

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, (int)IMAGE_FIELDS.IMAGE_NO, nRecNo);
            SetValue(dataRow, (int)IMAGE_FIELDS.IMAGE_NAME, "");
            SetValue(dataRow, (int)IMAGE_FIELDS.IMAGE_SIZE, 0);
        }
    }
}
