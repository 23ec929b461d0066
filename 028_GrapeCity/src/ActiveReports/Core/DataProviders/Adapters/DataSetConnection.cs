/*
 * Supplies the data a DataSetCommand reads: a DataSet or DataView set by the caller, or a DataSet
 * loaded from the XML file named by the connection string. CreateDbCommand calls Open when neither
 * is set, and Open reads the file only while no DataSet exists. dataSetCreated records that the
 * DataSet came from the file, and Close disposes the connection only in that case.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Core.DataProviders;
using System.Data.Common;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	/// <exclude/>
	internal sealed class DataSetConnection : TextDbConnection
	{
		// Fields
		private DataSet dataSet;
		private DataView dataView;
		private bool dataSetCreated;

		// Methods
		public DataSetConnection()
		{
		}

        public DataSet DataSet
        {
            get { return dataSet; }
            set
            {
                dataSet = value;
                if (dataSet != null)
                {
                    // A non-null DataSet is treated as caller-supplied, so Close will not dispose;
                    // assigning null leaves the flag unchanged.
                    dataSetCreated = false;
                }
            }
        }

        public DataView DataView
        {
            get { return dataView; }
            set { dataView = value; }
        }

        private void OpenXmlFile(string fullPath)
		{
			if (!File.Exists(fullPath))
			{
				throw new FileNotFoundException("Cannot find file", fullPath);
			}
			dataSet = new DataSet();
			dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
			using (FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    // With DTD processing prohibited, a file containing a DTD makes ReadXml throw.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    dataSet.ReadXml(reader);
                }
			}
			dataSetCreated = true;
		}

		protected override DbCommand CreateDbCommand()
		{
            if (DataSet == null)
            {
                if (DataView == null)
                {
                    Open();
                }
            }
			return new DataSetCommand(this);
		}

        public override void Open()
        {
            // An empty connection string leaves the DataSet null, which sends commands to the
            // LocateDataSource callback.
            if (this.dataSet == null && !string.IsNullOrEmpty(this.ConnectionString))
            {
                this.OpenXmlFile(this.ConnectionString);
            }
        }

        public override void Close()
        {
            if (dataSetCreated)
            {
                base.Dispose();
            }
        }

        public override int ConnectionTimeout
		{
			get
			{
				return 0;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (dataSet != null)
				{
					dataSet.Dispose();
					dataSet = null;
				}
				if (dataView != null)
				{
					dataView.Dispose();
					dataView = null;
				}
				GC.SuppressFinalize(this);
			}
		}
	}
}
