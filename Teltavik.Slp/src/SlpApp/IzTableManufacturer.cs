// Written for the build: the manufacturer table of the IZ indicators, which the indicator screens of SlpMain and
// the IZ text import use but the first commit does not hold. Laid out like its neighbours (IzTableFreeMsg).
using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// IZ manufacturer table, keyed by its number. Columns follow IZ_MANUFACTURER_FIELDS; the names are the IZ7000 header
    /// names that the transaction table uses.
    /// </summary>
    [Serializable]
    public class IzTableManufacturer : SlpDbTable
    {
        public const int nMaxNameLength = 99;

        public override int FieldCnt
        {
            get { return (int)IZ_MANUFACTURER_FIELDS.FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 99999999; }
        }

        public override void AddTableFields()
        {
            AddField("ManufacturerNo", dbType.dbInteger, (int)IZ_MANUFACTURER_FIELDS.NO);
            AddField("ManufacturerName", dbType.dbText, (int)IZ_MANUFACTURER_FIELDS.DESC, nMaxNameLength);
            AddField("ManufacturerAddress", dbType.dbText, (int)IZ_MANUFACTURER_FIELDS.ADDRESS, nMaxNameLength);
            AddField("FormatNo", dbType.dbInteger, (int)IZ_MANUFACTURER_FIELDS.FORMATNO);
            AddField("BlendFormatNo", dbType.dbInteger, (int)IZ_MANUFACTURER_FIELDS.BLENDFORMATNO);
        }
    }
}
