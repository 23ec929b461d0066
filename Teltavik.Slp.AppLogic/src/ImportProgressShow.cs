/*
 * Submits imported text-file records to the database server in batches while showing a progress
 * bar with a Cancel button. The caller fills the public fields before showing the form. On
 * activation a one-shot timer starts the work, so it runs only once the form is on screen. Each
 * batch goes through SubmitRecordUpdates, and the returned modified and deleted ids and counts are
 * gathered into the public result fields.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Import（Text File）のSUBMIT時の進捗状況を表示するプログレスバー
	/// </summary>
	public class ImportProgressShow : Form
	{
		#region フィールド

		// SlpDbServerへの参照
		public int m_nSessionId;
		/// <summary>
		/// Inputs set by the caller before the form is shown; zones, price zone flags, price
		/// masters and ops may be null, and each then goes to the server as null or unsplit.
		/// </summary>
		public SlpDbServer m_DbServer;
		public SlpDataTableId m_TableId;
		public ArrayList m_aFields;		// ArrayList(FieldId)
		public ArrayList m_aRecords;	// ArrayList(ArrayList(string, short, short, byte, int))
		public ArrayList m_aZones;
		public ArrayList m_aPriceZoneFlags;
		public ArrayList m_aPriceMasters;	// ArrayList(PriceFormat, FieldId, PriceId, int, int, int, int, int)
		public ArrayList m_aOps;			// ArrayList(string, int)

		public int m_nModifiedRecCount;	// dbserversetでModifyされたレコード数
		public int m_nDeletedRecCount;	// dbserverdelでDeleteされたレコード数

		/// <summary>
		/// Ids collected across all batches, each id kept only once; the counts above are plain
		/// sums of what each batch reports.
		/// </summary>
		public ArrayList m_aModified = new ArrayList();		// ArrayList(id)
		public ArrayList m_aDeleted = new ArrayList();		// ArrayList(id)

		public SlpErrCode m_Result;
		#endregion

		#region フィールド（プログレスバー用）
		private bool m_bRun = false;
		private bool m_bCancel = false;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		#endregion

		#region コンストラクタ


		public ImportProgressShow()
		{
			//
			// Windows フォーム デザイナ	のサポートに必要です。
			//

			InitializeComponent();
		}
		#endregion

		#region プログレスバー表示用メソッド

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(10, 22);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(426, 23);
			this.progressBar1.TabIndex = 0;
			//
			// buttonCancel
			//
			this.buttonCancel.Location = new System.Drawing.Point(188, 69);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(71, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			//
			// timer1
			//
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			//
			// ImportProgressShow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(448, 116);
			this.ControlBox = false;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportProgressShow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import";
			this.Activated += new System.EventHandler(this.ProgressShow_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		#region プログレスバー表示イベントメソッド
		private void ProgressShow_Activated(object sender, EventArgs e)
		{
			// Activated can fire again while the loop is running, because DoEvents lets it
			// through, so m_bRun stops the timer from starting the work a second time.
			if (! m_bRun)
			{
				this.timer1.Enabled = true;
			}

			this.Text = ResourceManage.GetString("Import from Text File") + " - " + SlpUtils.GetSlpDataTableName(m_TableId);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			m_bRun = true;
			// Turning the timer off at once makes this handler run only one time.
			this.timer1.Enabled = false;

			ArrayList[] aChildRecords = ByteSplitter.Split(m_aRecords, 20);
			ArrayList[] aChildZones = null;
			if (m_aZones != null)
			{
				aChildZones = ByteSplitter.Split(m_aZones, 20);
			}
			ArrayList[] aChildPriceZoneFlags = null;
			if (m_aPriceZoneFlags != null)
			{
				aChildPriceZoneFlags = ByteSplitter.Split(m_aPriceZoneFlags, 20);
			}
			ArrayList[] aChildPriceMasters = null;
			if (m_aPriceMasters != null)
			{
				aChildPriceMasters = ByteSplitter.Split(m_aPriceMasters, 20);
			}
			ArrayList[] aChildOps = null;
			if ( m_aOps != null && m_aOps.Count != 0 )
			{
				aChildOps = ByteSplitter.Split(m_aOps, 20);
			}
			// One extra step beyond the chunk count: with 3 chunks the maximum is 4 and the bar
			// stops at 3.
			this.progressBar1.Maximum = aChildRecords.Length + 1;
			this.progressBar1.Minimum = 0;
			this.progressBar1.Value = 0;

			int nChildRecordNum = aChildRecords.Length;
			for (int i = 0; i < nChildRecordNum; i++)
			{
				// Lets the Cancel click and repaints be handled between batches; a cancel only
				// stops the batches not yet sent.
				System.Windows.Forms.Application.DoEvents();

				if (m_bCancel)
				{
					break;
				}

				// 20個ずつのレコードを送信する
				if (aChildRecords[i] != null)
				{
					ArrayList aModified = null;
					ArrayList aDeleted = null;
					int nModifiedRecCount = 0;
					int nDeletedRecCount = 0;

					// Only one list is split to match the record chunks. With zones, zone chunk i
					// and flag chunk i go with record chunk i, and the full price master list is
					// sent. Otherwise price master chunks are used if present, else every list is
					// sent whole.
					if (m_aZones != null)
					{
						m_DbServer.SubmitRecordUpdates(m_nSessionId, m_TableId, m_aFields, aChildRecords[i],
							aChildZones[i], aChildPriceZoneFlags == null ? null : aChildPriceZoneFlags[i],
							m_aPriceMasters, aChildOps == null ? null : aChildOps[i], out aModified, out aDeleted,
							out nModifiedRecCount, out nDeletedRecCount);
					}
					else if (m_aPriceMasters != null)
					{
						m_DbServer.SubmitRecordUpdates(m_nSessionId, m_TableId, m_aFields, aChildRecords[i],
							m_aZones, m_aPriceZoneFlags, aChildPriceMasters[i], aChildOps == null ? null : aChildOps[i], 
							out aModified, out aDeleted,
							out nModifiedRecCount, out nDeletedRecCount);
					}
					else
					{
						m_DbServer.SubmitRecordUpdates(m_nSessionId, m_TableId, m_aFields, aChildRecords[i],
							m_aZones, m_aPriceZoneFlags, m_aPriceMasters, aChildOps == null ? null : aChildOps[i], 
							out aModified, out aDeleted,
							out nModifiedRecCount, out nDeletedRecCount);
					}
					// Contains is a linear search, so an id returned by several batches is added
					// only once.
					for (int j = 0; j < aModified.Count; j++)
					{
						// 未登録の場合登録する
						if (! m_aModified.Contains(aModified[j]))
						{
							m_aModified.Add(aModified[j]);
						}
					}
					for (int j = 0; j < aDeleted.Count; j++)
					{
						// 未登録の場合登録する
						if (! m_aDeleted.Contains(aDeleted[j]))
						{
							m_aDeleted.Add(aDeleted[j]);
						}
					}
					m_nModifiedRecCount += nModifiedRecCount;
					m_nDeletedRecCount += nDeletedRecCount;

					this.progressBar1.Value ++;
				}
			}

			// The result is OK even after a cancel, so the caller cannot tell a full import from a
			// cancelled one by the result alone.
			this.DialogResult = DialogResult.OK;
			this.Close();
			m_bRun = false;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			m_bCancel = true;
		}
		#endregion
	}
}
