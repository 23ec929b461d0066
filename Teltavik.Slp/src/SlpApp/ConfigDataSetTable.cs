using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Configuration data sets: one row per scale model and country version. Label formats, scale
    /// configs, logos and field titles carry the DataSet_No of the set they belong to.
    /// </summary>
    [Serializable]
    public class ConfigDataSetTable : SlpDbTable
    {
        public const int nMaxNameLength = 40;

        /// <summary>
        /// Column order of CONFIG_DATASET_FIELDS.
        /// </summary>
        public enum DataFields
        {
            DataSet_No = 0,
            Name,
            Model,
            CountryVersion,
            Version,
            DataFields_End
        }

        public ConfigDataSetTable() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                return (int)DataFields.DataFields_End;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return Int32.MaxValue;
            }
        }

        public override void AddTableFields()
        {
            AddField("DataSet_No",     dbType.dbInteger, (int)DataFields.DataSet_No);
            AddField("Name",           dbType.dbText,    (int)DataFields.Name, nMaxNameLength);
            AddField("Model",          dbType.dbInteger, (int)DataFields.Model);
            AddField("CountryVersion", dbType.dbInteger, (int)DataFields.CountryVersion);
            AddField("Version",        dbType.dbInteger, (int)DataFields.Version);
        }

        /// <summary>
        /// Returns the row of the data set, or null.
        /// </summary>
        public DataRow GetDataRowByDataSetId(int nDataSetId)
        {
            if (m_serverTable == null)
                return null;

            DataTable dataTable = m_serverTable.GetDataTable();
            if (dataTable == null)
                return null;

            return m_serverTable.FindRow(dataTable, nDataSetId);
        }

        /// <summary>
        /// Returns the id of the data set for the scale's model and the current country version.
        /// When there is none, a new one is added if bCreateIfMissing is set; otherwise -1.
        /// </summary>
        public int GetDataSetId(SlpScale scale, bool bCreateIfMissing)
        {
            if (m_serverTable == null || scale == null)
                return -1;

            int nCountryVersion = (int)theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
            int nModel = (int)scale.m_nModel;

            lock (m_serverTable.m_slpDb)
            {
                DataTable dataTable = m_serverTable.GetDataTable();
                if (dataTable == null)
                    return -1;

                int nMaxId = 0;
                foreach (DataRow row in dataTable.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;

                    int nId = GetNumericValue(row, (int)DataFields.DataSet_No);
                    if (GetNumericValue(row, (int)DataFields.Model) == nModel &&
                        GetNumericValue(row, (int)DataFields.CountryVersion) == nCountryVersion)
                    {
                        return nId;
                    }
                    nMaxId = Math.Max(nMaxId, nId);
                }

                if (!bCreateIfMissing)
                    return -1;

                DataRow newRow = dataTable.NewRow();
                SetDefaults(newRow, nMaxId + 1);
                SetValue(newRow, (int)DataFields.Name, SlpUtils.GetScaleModelName(scale.m_nModel));
                SetValue(newRow, (int)DataFields.Model, nModel);
                SetValue(newRow, (int)DataFields.CountryVersion, nCountryVersion);
                dataTable.Rows.Add(newRow);

                if (m_serverTable.UpdateChanges() != SlpErrCode.OK)
                    return -1;

                return nMaxId + 1;
            }
        }
    }
}
