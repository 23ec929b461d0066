/*
 * Gives commands either a DataSet or DataView bound by the caller, or a DataSet it loads itself.
 * Open reads the file named by ConnectionString with DataSet.ReadXml, and only when no DataSet is
 * present. CreateDbCommand calls Open first when neither a DataSet nor a view is present. isOwner
 * records whether the DataSet was loaded here, and Close disposes the connection only in that
 * case.
 */
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using System;
using System.Data.Common;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// DataSet または DataView に対する接続を表します。
	/// </summary>
	internal sealed class TextDataSetConnection : TextDbConnection
	{
		private System.Data.DataSet dataSet;
		private System.Data.DataView dataView;
		private bool isOwner;

		/// <summary>初期化。 </summary>
		public TextDataSetConnection()
		{
		}

		/// <summary>
		/// DataSet
		/// </summary>
		/// <seealso cref="System.Data.DataSet" />
		public System.Data.DataSet BoundDataSet
		{
			get { return dataSet; }
			set
			{
				// Binding a DataSet clears ownership, so Close will not dispose it; binding null
				// leaves the flag as it was.
				dataSet = value;
				if(dataSet != null)
				{
					isOwner = false;
				}
			}
		}
		/// <summary>
		/// DataView
		/// </summary>
		/// <seealso cref="System.Data.DataView" />
		public System.Data.DataView BoundDataView
		{
			get { return dataView; }
			set { dataView = value; }
		}
		private void CreateDataSetFromCsv(string fileName)
		{
			if(!File.Exists(fileName))
			{
				throw new FileNotFoundException("指定されたファイルが見つかりません", fileName);
			}

			// The invariant locale keeps comparisons in the loaded tables independent of the
			// current culture.
			dataSet = new System.Data.DataSet
			{
				Locale = CultureInfo.InvariantCulture
			};

			dataSet.ReadXml(fileName);

			isOwner = true;
		}
		/// <summary>接続の開始<br /></summary>
		/// <remarks>IExDbConnectionのIF定義 </remarks>
		public override void Open()
		{
			if(dataSet == null)
			{
				// An empty ConnectionString leaves the connection without data, so a command
				// created then relies on LocateDataSource.
				if(!string.IsNullOrEmpty(ConnectionString))
					this.CreateDataSetFromCsv(ConnectionString);
			}
		}

		/// <summary>
		/// 接続のクローズ
		/// </summary>
		public override void Close()
		{
			if(isOwner)
			{
				this.Dispose();
			}
		}

		/// <summary>
		/// この接続に対するコマンドを作成します。
		/// </summary>
		protected override DbCommand CreateDbCommand()
		{
			// Commands copy the bound objects when they are constructed, so binding must happen
			// before CreateCommand.
			if(dataSet == null && dataView == null)
				Open();
			return new TextDataSetCommand(this);
		}

		/// <summary>
		/// 接続タイムアウト
		/// </summary>
		public override Int32 ConnectionTimeout
		{
			get { return 0; }
		}

		/// <summary>
		/// 解放
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes whichever DataSet and DataView are held at that point.
			if(disposing)
			{
				if(this.dataSet != null)
				{
					dataSet.Dispose();
					dataSet = null;
				}
				if(this.dataView != null)
				{
					dataView.Dispose();
					dataView = null;
				}
				GC.SuppressFinalize(this);
			}
		}
	}
}
