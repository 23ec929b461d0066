/*
 * Shows a progress window while table data is exported as text to a stream the caller supplies,
 * and runs the whole export on the UI thread. The caller fills the public fields (writer, data
 * table, field lists, settings, client and mode flags) before showing the form.
 * ExportProgressShow_Activated then enables one of three timers, and that timer's tick does the
 * export in one pass and closes the form. timer1_Tick writes delimited rows, timer2_Tick writes
 * fixed-width records, and timerUni3Format_Tick writes per-scale files. Application.DoEvents
 * between records keeps Cancel responsive, and m_bCancel ends the loops.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
  /// <summary>
  /// Form with a progress bar and a Cancel button. The form writes to m_StreamWriter but never
  /// opens, flushes or closes it, so the caller owns the writer's lifetime.
  /// </summary>
  public class ExportProgressShow : System.Windows.Forms.Form
  {
    /// <summary>
    /// Sets m_bCancel only; the running tick handler checks that flag between records.
    /// </summary>
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Each tick handler sets Maximum to its own expected record count and advances Value once per
    /// record written.
    /// </summary>
    private System.Windows.Forms.ProgressBar progressBar1;
    /// <summary>
    /// Drives the delimited export in timer1_Tick; it is enabled by Activated and disabled on its
    /// first tick so the export runs once.
    /// </summary>
    private System.Windows.Forms.Timer timer1;
    /// <summary>
    /// Drives the fixed-width export in timer2_Tick when m_bIsSeAsiaExport is set.
    /// </summary>
    private System.Windows.Forms.Timer timer2;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Supplies the export settings, sort key indexes, zone data and line-by-line output that
    /// timer1_Tick relies on.
    /// </summary>
    public TextExport m_TextExport;
    /// <summary>
    /// Table definition for the data being exported; timer1_Tick reads its table index and hands it
    /// to TextExport for sort keys.
    /// </summary>
    public SlpDbTable m_slpTable;
    /// <summary>
    /// Rows for the delimited export. timer1_Tick copies them into a list before writing, and
    /// PriceMasterDataTableSet later reassigns this field to its own lookup tables.
    /// </summary>
    public DataTable m_DataTable;
    /// <summary>
    /// Used only for the window title in the delimited mode.
    /// </summary>
    public SlpDataTableId m_TableId;
    /// <summary>
    /// Ordered output columns. Entries with m_nColumnIdx below zero are skipped. timer1_Tick reads
    /// them as SlpDbField and timer2_Tick casts them to SlpDbFieldExtend.
    /// </summary>
    public ArrayList m_aDbFieldList;
    /// <summary>
    /// Extra columns appended per PLU from the message, extra message, nutrition and ingredients
    /// tables by PriceMasterDataTableSet.
    /// </summary>
    public ArrayList m_aDbFieldListPriceMaster;
    public SlpSetupExport m_ExportSettings;
    /// <summary>
    /// Source for timer2_Tick. If table2 is also set, it replaces the rows from table1 in the first
    /// PLU pass.
    /// </summary>
    public SlpDbTable table1;
    public SlpDbTable table2;
    public SlpClient m_SlpClient;
    /// <summary>
    /// Destination for all text except the Uni3 mode, which writes its own files.
    /// </summary>
    public StreamWriter m_StreamWriter;

    /// <summary>
    /// True while a tick handler is exporting. Activated checks it so that refocusing the window
    /// does not start a second export.
    /// </summary>
    private bool m_bRun = false;
    /// <summary>
    /// Set by the Cancel button. It is never reset, so a form instance exports at most once after a
    /// cancel.
    /// </summary>
    private bool m_bCancel = false;
    /// <summary>
    /// Selects the fixed-width export in timer2_Tick; it is checked after the Uni3 flag, which
    /// takes precedence.
    /// </summary>
    public bool m_bIsSeAsiaExport;
    public bool m_bIsUni3TextExport;
    /// <summary>
    /// One entry per scale to export in Uni3 mode; it also sets the progress range at 11 steps per
    /// scale.
    /// </summary>
    public List<SlpScaleSts> m_Uni3ScaleStsList;

    /// <summary>
    /// Column separator for the delimited export. When it is exactly a comma, text columns are also
    /// wrapped in double quotes.
    /// </summary>
    public string m_sDelim = "";
    private System.Windows.Forms.Timer timerUni3Format;
    /// <summary>
    /// Folder under which each scale's Uni3 files go, combined with the scale's name.
    /// </summary>
    public string m_sUni3TextExportPath = string.Empty;
    #region Constructor
    public ExportProgressShow()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    #endregion

    #region Clean up any resources being used.
    /// <summary>
    /// Disposes the component container, which owns the three timers created in
    /// InitializeComponent.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.progressBar1 = new System.Windows.Forms.ProgressBar();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.timer2 = new System.Windows.Forms.Timer(this.components);
      this.timerUni3Format = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(144, 66);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(71, 24);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "&Cancel";
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // progressBar1
      // 
      this.progressBar1.Location = new System.Drawing.Point(10, 21);
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new System.Drawing.Size(353, 22);
      this.progressBar1.TabIndex = 3;
      // 
      // timer1
      // 
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // timer2
      // 
      this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
      // 
      // timerUni3Format
      // 
      this.timerUni3Format.Tick += new System.EventHandler(this.timerUni3Format_Tick);
      // 
      // ExportProgressShow
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ClientSize = new System.Drawing.Size(373, 107);
      this.ControlBox = false;
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.progressBar1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ExportProgressShow";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Export";
      this.Activated += new System.EventHandler(this.ExportProgressShow_Activated);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Activated fires every time the window gains focus, so work is only started through a timer
    /// when m_bRun is false. The export therefore begins after the form is on screen instead of
    /// inside the event. The title shows the table being exported.
    /// </summary>
    private void ExportProgressShow_Activated(object sender, System.EventArgs e)
    {
      // Uni3 mode returns early, so neither the SE Asia nor the delimited path runs for it.
      if (m_bIsUni3TextExport)
      {
        if (!m_bRun)
        {
          timerUni3Format.Enabled = true;
          this.Text = ResourceManage.GetString("Export to Text File");
        }
        return;
      }

      if (m_bIsSeAsiaExport) 
      {
        if (!m_bRun)
          timer2.Enabled = true;

        // A PLU export with price zones on is titled with the PriceZone table name; every other
        // export uses the name of the selected table.
        if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
        {
          if (m_ExportSettings.m_bPriceZone)
            this.Text = ResourceManage.GetString("Export to Text File")
              + " - " + SlpUtils.GetSlpDataTableName(SlpDataTableId.PriceZone);
          else
            this.Text = ResourceManage.GetString("Export to Text File")
              + " - " + SlpUtils.GetSlpDataTableName(SlpDataTableId.PLU);
        }
        else
          this.Text = ResourceManage.GetString("Export to Text File")
            + " - " + SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData);
      }
      else 
      {
        // The default path exports m_DataTable as delimited text.
        if (!m_bRun)
          timer1.Enabled = true;

        this.Text = ResourceManage.GetString("Export to Text File")
            + " - " + SlpUtils.GetSlpDataTableName(m_TableId);
      }
    }


    /// <summary>
    /// Writes one delimited line per row, or per row and price zone, then closes the form. Rows are
    /// first copied into an ArrayList and sorted with a comparer chosen by export type. Each column
    /// is optionally quoted and written with the delimiter in front, except the first written
    /// column. With Cancel pressed, the zone loop breaks for each remaining row, so no further
    /// lines are written although the progress bar still advances.
    /// </summary>
    private void timer1_Tick(object sender, System.EventArgs e)
    {
      System.Object data;
      bool bIsFirstColumn;
      string delim, perig;

      m_bRun = true;
      timer1.Enabled = false;

      // One more than the row count, so the bar never reaches its end before Close.
      progressBar1.Maximum = m_DataTable.Rows.Count + 1;
      progressBar1.Minimum = 0;
      progressBar1.Value = 0;

      ArrayList aDataTable = new ArrayList();
      foreach (DataRow dr in m_DataTable.Rows) {
          aDataTable.Add(dr);
      }

      // The eIzKanjiTranTable export uses its own row comparer; IzBlend, IzInstruction and
      // Traceability sort on key indexes supplied by TextExport; all others use the default
      // DataRowComparer.
      if ((m_TextExport.m_ExportSettings.m_nExportData > (int)SlpDataTableId.eUser3TranTable)
          && (m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.eIzKanjiTranTable))
      {
          aDataTable.Sort(new DataIzTranRowComparer());
      }else if(m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzBlend )
      {
          aDataTable.Sort(new DataRowComparerEx(m_TextExport.GetKeyIndexsIzBlend(m_slpTable)));
      }
      else if (m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzInstruction)
      {
          aDataTable.Sort(new DataRowComparerEx(m_TextExport.GetKeyIndexsIzInstruction(m_slpTable)));
      }
      else if (m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.Traceability)
      {
          aDataTable.Sort(new DataRowComparerEx2(m_TextExport.GetKeyIndexsTraceabilityData()));
      }
      else
      {
          aDataTable.Sort(new Utils.DataRowComparer());
      }

      SlpDbTable tb = null; ;                     //価格ゾーンデーターテーブル
      Hashtable hash = null; ;                    //価格ゾーンハシュ
      Hashtable hash2 = null; ;                   //価格ゾーンハシュ2
      ArrayList nPriceZoneNo = new ArrayList();   //価格ゾーン番号

      // Zone expansion applies only when price zones are on and the export data id is 1. hash maps
      // a PLU record number to its zone rows, and hash2 maps it to the list of zone numbers to
      // write.
      if (m_TextExport.m_ExportSettings.m_bPriceZone && m_TextExport.m_ExportSettings.m_nExportData == 1)
      {
          m_TextExport.GetZoneData(out hash, out hash2);
          // The PLU table turns each row into its record number for the hash lookups and reads
          // per-zone numeric values.
          tb = m_SlpClient.GetTable(SlpDataTableId.PLU);
      }
      else
      {
          //If no need for price zone, set 0.
          nPriceZoneNo.Add(0);
      }

      // Without zone expansion the zone list holds the single value 0, so each row is written
      // exactly once.
      foreach (DataRow row in aDataTable)
      {
          ArrayList arrPriceZoneRow = null;
          if (hash != null)
          {
              // A PLU with no entry in hash2 is written once with the configured default zone
              // m_nPriceZone; one with entries is written once per listed zone number.
              long nRecordNoPlu = tb.GetRecordNo(row);
              if (hash.ContainsKey(nRecordNoPlu))
              {
                  arrPriceZoneRow = (ArrayList) hash[nRecordNoPlu];
              }
              nPriceZoneNo.Clear();
              if (hash2.ContainsKey(nRecordNoPlu))
              {
                  nPriceZoneNo = (ArrayList)hash2[nRecordNoPlu];
              }
              else
              {
                  nPriceZoneNo.Add(m_TextExport.m_ExportSettings.m_nPriceZone);
              }
          }
          foreach (int nPriceZone in nPriceZoneNo)
          {
              // Lets the Cancel click be processed between lines, because the export runs on the
              // UI thread.
              Application.DoEvents();
              if (m_bCancel == true)
                  break;

              bIsFirstColumn = true;
              foreach (SlpDbField field in m_aDbFieldList)
              {
                  if (field.m_nColumnIdx < 0)
                  continue;

                  if (bIsFirstColumn)
                  {
                      delim = "";
                  }
                  else
                  {
                      delim = m_sDelim;
                  }

                  perig = "";
                  // With a comma delimiter, a text column is written as delimiter, quote, value,
                  // quote; for example ABC becomes ,"ABC" or just "ABC" when it is the first
                  // column.
                  if (m_sDelim == ",")
                  {
                      if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
                      {
                          delim += "\"";
                          perig += "\"";
                      }
                  }

                  // The zone column holds the zone number currently being written, so a PLU with
                  // zones 1 and 2 produces two lines that differ in this column and in zone
                  // values.
                  if (field.m_nFieldId == TextExport.nZoneFieldIdx)
                  {
                      this.m_StreamWriter.Write(delim + nPriceZone.ToString() + perig);
                      bIsFirstColumn = false;
                      continue;
                  }

                  //NLIC
                  if (field.m_nType == dbType.dbText &&
                      m_TextExport.m_ExportSettings.IsLineByLine && this.m_slpTable.m_nTableIdx != (int)SlpDataTableId.eMessageTable)
                  {
                      if ((m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
                          && (SlpUtils.EnabledPriceMaster()))
                                  PriceMasterDataTableSet((int)row[0]);

                      data = row.ItemArray[field.m_nColumnIdx];
                      // A null text cell is written as an empty string.
                      if (data.Equals(DBNull.Value))
                          data = String.Empty;

                      m_TextExport.OutputLineByLineValue(bIsFirstColumn, this.m_sDelim, this.m_StreamWriter, (string)data);
                      bIsFirstColumn = false;
                      continue;
                  }

                  if (arrPriceZoneRow != null)
                  {
                      // When the PLU has zone rows, integer columns take the value for the current
                      // zone from GetNumericZoneValue instead of the row's own value.
                      if (field.m_nType == dbType.dbShortInt || field.m_nType == dbType.dbInteger || field.m_nType == dbType.dbInteger)
                      {
                          int nValue = tb.GetNumericZoneValue(row, arrPriceZoneRow, field.m_nFieldId, nPriceZone);
                          this.m_StreamWriter.Write(delim + nValue.ToString() + perig);
                          bIsFirstColumn = false;
                          continue;
                      }
                  }

                  // Decimal columns are formatted by SlpConvert.GetDecString, and a null decimal
                  // is written as an empty field.
                  if (field.m_nType == dbType.dbDecimal)
                  {
                      data = row.ItemArray[field.m_nColumnIdx];
                      string strData = "";
                      if (!(data.Equals(DBNull.Value)))
                      {
                          strData = SlpConvert.GetDecString(data.ToString());
                      }
                      this.m_StreamWriter.Write(delim + strData + perig);
                      bIsFirstColumn = false;
                      continue;
                  }

                  data = row.ItemArray[field.m_nColumnIdx];

                  DateTime dtRanking;
                  // For the QuaraLia macro start time export, a value that parses as a date and
                  // time is split into a date and an hour range. A time of 14:25, for example,
                  // gives the range 14:00~14:59.
                  if (SlpUtils.IsQuaraLia && m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.MacroStartTimeTable && DateTime.TryParse(data.ToString(), out dtRanking))
                  {
                      string strDate = dtRanking.ToString("yyyy/MM/dd");
                      string strTime = string.Format(dtRanking.ToString("HH") + ":00~" + dtRanking.ToString("HH") + ":59");
                      // Between date and range, the first column uses a literal comma while later
                      // columns repeat delim, which includes any opening quote.
                      if (bIsFirstColumn == true)
                      {
                          this.m_StreamWriter.Write(delim + strDate + "," + strTime + perig);
                      }else
                      {
                          this.m_StreamWriter.Write(delim + strDate + delim + strTime + perig);
                      } 
                  }
                  else
                  {
                      this.m_StreamWriter.Write(delim + data.ToString() + perig);
                  }
                  bIsFirstColumn = false;
              }

              // Outside line-by-line mode, the price-master columns are appended once at the end
              // of each PLU line, after all regular columns.
              if ((m_TextExport.m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU) 
                  && (SlpUtils.EnabledPriceMaster())
                  && !m_TextExport.m_ExportSettings.IsLineByLine)
              {
                  PriceMasterDataTableSet((int)row[0]);
              }
              // Ends the line for this row and zone; the progress bar advances once per row, not
              // per zone line.
              this.m_StreamWriter.WriteLine("");
          }
          progressBar1.Value += 1;
      }

      // The form closes itself when the export ends or is cancelled, which returns control to
      // whoever showed it.
      Close();
      m_bRun = false;
    }

    private void buttonCancel_Click(object sender, System.EventArgs e)
    {
      m_bCancel = true;
    }

    /// <summary>
    /// Writes fixed-width records with no delimiters, in up to three passes chosen by
    /// m_nExportData. Any exception from the passes is logged, reported with a message box and
    /// stops the export; the form then closes. Every column not matched by a field-id rule writes
    /// an empty string, so only listed ids reach the file.
    /// </summary>
    private void timer2_Tick(object sender, System.EventArgs e)
    {
      m_bRun = true;
      timer2.Enabled = false;

      progressBar1.Minimum = 0;
      progressBar1.Value = 0;

      try {
        // First PLU pass: rows sorted by Plu_No. When table2 is set, its Get replaces the table
        // from table1.
        if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
        {
          DataTable table = null;
          if (table1 != null)
            table1.Get(out table);
          if (table2 != null)
            table2.Get(out table);
          DataRow[] foundRows = table.Select("", "Plu_No");

          progressBar1.Maximum = table.Rows.Count + 1;
          object data;
          foreach (DataRow sourceRow in foundRows)
          {
            Application.DoEvents();
            if (m_bCancel == true)
              break;

            // Only when price zones are on, this pass skips rows whose third column is not the
            // UNITPRICE field number. Otherwise every row is written.
            if ((!m_ExportSettings.m_bPriceZone) || (Convert.ToInt32(sourceRow.ItemArray[2]) == (int)SlpApp.PLU_FIELDS.UNITPRICE))
            {         //マルチゾーンの場合、地域ゾーンのみ出力する。
              foreach (SlpDbFieldExtend field in m_aDbFieldList)
              {
                if (field.m_nColumnIdx < 0)
                  continue;

                data = sourceRow.ItemArray[field.m_nColumnIdx];
                string strdata = "";

                // Field ids 0, 3 and 62, and 1 are zero-padded to 6, 8 and 3 digits; for example,
                // 42 in field 0 becomes 000042.
                if (field.m_nFieldId == 0)
                {
                  strdata = data.ToString().PadLeft(6, '0');
                }

                if ((field.m_nFieldId == 62) ||
                    (field.m_nFieldId == 3))
                {
                  strdata = data.ToString().PadLeft(8, '0');
                }

                if (field.m_nFieldId == 1)
                {
                  strdata = data.ToString().PadLeft(3, '0');
                }

                this.m_StreamWriter.Write(strdata);
              }
              progressBar1.Value += 1;
              this.m_StreamWriter.WriteLine("");
            }
          }
        }

        // Ingredient and nutrition messages are sorted by Message_No, and each message becomes one
        // record.
        if ((m_ExportSettings.m_nExportData == (int)SlpDataTableId.Ingredients) ||
            (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Nutrition))
        {
          DataTable table = null;
          if (table1 != null)
            table1.Get(out table);
          DataRow[] foundRows = table.Select("", "Message_No");
          progressBar1.Maximum = table.Rows.Count + 1;
          foreach (DataRow sourceRow in foundRows)
          {
            Application.DoEvents();

            if (m_bCancel == true)
              break;

            foreach (SlpDbFieldExtend field in m_aDbFieldList)
            {
              if (field.m_nColumnIdx < 0)
                continue;
              object data = sourceRow.ItemArray[field.m_nColumnIdx];
              string strdata = "";
              if (field.m_nFieldId == 0)
              {
                // The id is padded to 4 digits and then to 44 characters with spaces; 7 becomes
                // 0007 followed by 40 spaces.
                strdata = data.ToString().PadLeft(4, '0').PadRight(44, ' ');
              }

              if (field.m_nFieldId == 1)
              {
                strdata = data.ToString().PadLeft(4, '0');
              }

              // Field 4 is a multi-line description. Empty text becomes 57 spaces, the width of
              // one encoded line whose prefix is followed by plain text (50 + 7). Otherwise each
              // line is encoded by GetDescString and the results are concatenated.
              if (field.m_nFieldId == 4)
              {
                strdata = data.ToString();
                if (strdata == "")
                {
                  strdata = strdata.PadRight(57, ' ');
                }
                else
                {
                  ArrayList aStr = GetDescArray(strdata);
                  strdata = "";
                  for (int i = 0; i < aStr.Count; i++)
                  {
                    // GetDescArray drops the separator from each line, so it is put back in front
                    // here; GetDescString removes it again before reading the prefix.
                    strdata += GetDescString("\\x0d" + aStr[i].ToString());
                  }
                }
              }
              this.m_StreamWriter.Write(strdata);
            }
            progressBar1.Value += 1;
            this.m_StreamWriter.WriteLine("");
          }
        }

        // Second PLU pass, which also runs for a PLU export after the first pass. The
        // extra-message field width comes from the general settings.
        if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
        {
          DataTable table = null;
          object data;
          int nExMsgDigits = SlpApp.theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits;
          SlpDbTable tb = null;
          DataTable childtable = null;
          ArrayList aPriceZoneRow = null;
          long lTareCode = 0;

          if (table1 != null)
            table1.Get(out table);

          // With price zones on, the PriceZone table supplies child rows for each PLU.
          if (m_ExportSettings.m_bPriceZone)
            tb = m_SlpClient.GetTable(SlpDataTableId.PriceZone);

          DataRow[] foundRows = table.Select("", "Plu_No");
          // With zones, the progress total is one record per PLU plus one per UNITPRICE zone row.
          // Two PLUs, one with three such zone rows and one with none, give 5, so Maximum is 6.
          if (m_ExportSettings.m_bPriceZone)
          {
            int rowcount = 0;
            //価格ゾーン対応の場合は、総行数を計算し直す。
            foreach (DataRow row in foundRows)
            {
              long lPluId = Convert.ToInt64(row.ItemArray[(int)SlpApp.PLU_FIELDS.PLUNO]);
              if (tb != null)
                tb.GetChildRows(lPluId, out childtable);

              foreach (DataRow row2 in childtable.Rows)
              {
                if (Convert.ToInt32(row2.ItemArray[(int)SlpApp.PRICEZONE_FIELDS.FIELD_ID]) == (int)SlpApp.PLU_FIELDS.UNITPRICE)
                {
                  rowcount++;
                }
              }
              rowcount++;
            }
            progressBar1.Maximum = rowcount + 1;
          }
          else
          {
            progressBar1.Maximum = table.Rows.Count + 1;
          }

          foreach (DataRow sourceRow in foundRows)
          {
            Application.DoEvents();
            if (m_bCancel == true)
              break;

            // Gathers this PLU's UNITPRICE zone rows; each one adds a zone record after the PLU's
            // base record.
            aPriceZoneRow = new ArrayList();
            if (m_ExportSettings.m_bPriceZone)
            {          //価格ゾーンの場合は
              long lPluId = Convert.ToInt64(sourceRow.ItemArray[(int)SlpApp.PLU_FIELDS.PLUNO]);
              if (tb != null)
                tb.GetChildRows(lPluId, out childtable);
              if (childtable != null)
              {
                foreach (DataRow row2 in childtable.Rows)
                {
                  if (Convert.ToInt32(row2.ItemArray[(int)SlpApp.PRICEZONE_FIELDS.FIELD_ID]) == (int)SlpApp.PLU_FIELDS.UNITPRICE)
                  {
                    aPriceZoneRow.Add(row2);        //地域ゾーンを格納
                  }
                }
              }
              if (aPriceZoneRow.Count == 0)
              {   //地域ゾーンがない場合
                foreach (SlpDbFieldExtend field in m_aDbFieldList)
                {
                  if (field.m_nColumnIdx < 0)
                    continue;

                  data = sourceRow.ItemArray[field.m_nColumnIdx];
                  string strdata = "";

                  // With zones on, the PLU number is padded to 6 digits and then right-filled with
                  // zeros to 9; 123 becomes 000123000.
                  if (field.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
                  {
                    strdata = data.ToString().PadLeft(6, '0').PadRight(9, '0');
                  }

                  if ((field.m_nFieldId == 62) ||
                    (field.m_nFieldId == 64) ||
                    (field.m_nFieldId == 65) ||
                    (field.m_nFieldId == 66) ||
                    (field.m_nFieldId == 5))
                  {
                    strdata = data.ToString().PadLeft(6, '0');
                  }

                  if ((field.m_nFieldId == 2) ||
                    (field.m_nFieldId == 3) ||
                    (field.m_nFieldId == 4) ||
                    (field.m_nFieldId == 8) ||
                    (field.m_nFieldId == 6) ||
                    (field.m_nFieldId == 47) ||
                    (field.m_nFieldId == 72) ||
                    (field.m_nFieldId == 89) ||
                    (field.m_nFieldId == 77))
                  {
                    strdata = data.ToString().PadLeft(2, '0');
                  }

                  if ((field.m_nFieldId == 42) ||
                    (field.m_nFieldId == 43) ||
                    (field.m_nFieldId == 44) ||
                    (field.m_nFieldId == 46) ||
                    (field.m_nFieldId == 91) ||
                    (field.m_nFieldId == 48))
                  {
                    strdata = data.ToString().PadLeft(4, '0');
                  }

                  // Field 62 is written as 6 digits by the rule above and also saved as lTareCode.
                  // long.Parse throws on a non-numeric value, which ends the export through the
                  // catch below.
                  if (field.m_nFieldId == 62)
                  {
                    lTareCode = long.Parse(data.ToString());
                  }

                  // Field 63 writes the value saved from field 62 as 8 digits. It needs field 62
                  // earlier in the field list, and lTareCode persists between rows, so without
                  // that it repeats the last saved value or 0.
                  if (field.m_nFieldId == 63)
                  {
                    strdata = lTareCode.ToString().PadLeft(8, '0');
                  }

                  if (field.m_nFieldId == 92)
                  {
                    strdata = data.ToString().PadLeft(10, '0');
                  }

                  if (field.m_nFieldId == 67)
                  {
                    strdata = data.ToString().PadLeft(5, '0');
                  }

                  // Field 7 is padded to 2 digits and then right-filled with zeros to 12; 5
                  // becomes 050000000000.
                  if (field.m_nFieldId == 7)
                  {
                    strdata = data.ToString().PadLeft(2, '0');
                    strdata = strdata.PadRight(12, '0');
                  }

                  if (field.m_nFieldId == 74)
                  {
                    strdata = data.ToString().PadLeft(nExMsgDigits, '0');
                  }
                  //Mem
                  if (field.m_nFieldId == 71)
                  {
                    strdata = data.ToString();
                  }

                  // Memo
                  if (field.m_nFieldId == 94)
                  {
                    // The memo is encoded like the ingredient description but filled to at least
                    // 171 characters and not truncated. Two encoded lines of 57 characters give
                    // 114, padded to 171.
                    strdata = data.ToString();
                    if (strdata == "")
                    {
                      strdata = strdata.PadRight(171, ' ');
                    }
                    else
                    {
                      ArrayList aStr = GetDescArray(strdata);
                      strdata = "";
                      for (int i = 0; i < aStr.Count; i++)
                      {
                        strdata += GetDescString("\\x0d" + aStr[i].ToString());
                      }
                      if (strdata.Length < 171)
                      {
                        strdata = strdata.PadRight(171, ' ');
                      }
                    }
                  }
                  this.m_StreamWriter.Write(strdata);
                }
                progressBar1.Value += 1;
                this.m_StreamWriter.WriteLine("");
              }
              else
              {          //地域ゾーンがある場合
                // The base record with zones uses the same rules as the no-zone record above; the
                // zone records follow it.
                foreach (SlpDbFieldExtend field in m_aDbFieldList)
                {
                  if (field.m_nColumnIdx < 0)
                    continue;

                  data = sourceRow.ItemArray[field.m_nColumnIdx];
                  string strdata = "";

                  if (field.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
                  {
                    strdata = data.ToString().PadLeft(6, '0').PadRight(9, '0');
                  }

                  if ((field.m_nFieldId == 62) ||
                    (field.m_nFieldId == 64) ||
                    (field.m_nFieldId == 65) ||
                    (field.m_nFieldId == 66) ||
                    (field.m_nFieldId == 5))
                  {
                    strdata = data.ToString().PadLeft(6, '0');
                  }

                  if ((field.m_nFieldId == 2) ||
                    (field.m_nFieldId == 3) ||
                    (field.m_nFieldId == 4) ||
                    (field.m_nFieldId == 8) ||
                    (field.m_nFieldId == 6) ||
                    (field.m_nFieldId == 47) ||
                    (field.m_nFieldId == 72) ||
                    (field.m_nFieldId == 89) ||
                    (field.m_nFieldId == 77))
                  {
                    strdata = data.ToString().PadLeft(2, '0');
                  }

                  if ((field.m_nFieldId == 42) ||
                    (field.m_nFieldId == 43) ||
                    (field.m_nFieldId == 44) ||
                    (field.m_nFieldId == 46) ||
                    (field.m_nFieldId == 91) ||
                    (field.m_nFieldId == 48))
                  {
                    strdata = data.ToString().PadLeft(4, '0');
                  }

                  if (field.m_nFieldId == 62)
                  {
                    lTareCode = long.Parse(data.ToString());
                  }

                  if (field.m_nFieldId == 63)
                  {
                    strdata = lTareCode.ToString().PadLeft(8, '0');
                  }

                  if (field.m_nFieldId == 92)
                  {
                    strdata = data.ToString().PadLeft(10, '0');
                  }

                  if (field.m_nFieldId == 67)
                  {
                    strdata = data.ToString().PadLeft(5, '0');
                  }

                  if (field.m_nFieldId == 7)
                  {
                    strdata = data.ToString().PadLeft(2, '0');
                    strdata = strdata.PadRight(12, '0');
                  }

                  if (field.m_nFieldId == 74)
                  {
                    strdata = data.ToString().PadLeft(nExMsgDigits, '0');
                  }

                  //Mem
                  if (field.m_nFieldId == 71)
                  {
                    strdata = data.ToString();
                  }
                  // Memo
                  if (field.m_nFieldId == 94)
                  {
                    strdata = data.ToString();
                    if (strdata == "")
                    {
                      strdata = strdata.PadRight(171, ' ');
                    }
                    else
                    {
                      ArrayList aStr = GetDescArray(strdata);
                      strdata = "";
                      for (int i = 0; i < aStr.Count; i++)
                      {
                        strdata += GetDescString("\\x0d" + aStr[i].ToString());
                      }
                      if (strdata.Length < 171)
                      {
                        strdata = strdata.PadRight(171, ' ');
                      }
                    }
                  }
                  this.m_StreamWriter.Write(strdata);
                }
                progressBar1.Value += 1;
                this.m_StreamWriter.WriteLine("");
                // One record per zone row. The PLU field carries the 6-digit PLU plus the 3-digit
                // zone number, so PLU 123 in zone 5 becomes 000123005.
                foreach (DataRow row2 in aPriceZoneRow)
                {
                  foreach (SlpDbFieldExtend field in m_aDbFieldList)
                  {
                    if (field.m_nColumnIdx < 0)
                      continue;

                    data = sourceRow.ItemArray[field.m_nColumnIdx];
                    string strdata = "";

                    if (field.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
                    {
                      strdata = data.ToString().PadLeft(6, '0') + row2.ItemArray[(int)SlpApp.PRICEZONE_FIELDS.ZONE].ToString().PadLeft(3, '0');
                    }
                    if ((field.m_nFieldId == 64) ||
                      (field.m_nFieldId == 65) ||
                      (field.m_nFieldId == 66) ||
                      (field.m_nFieldId == 5))
                    {
                      strdata = data.ToString().PadLeft(6, '0');
                    }

                    // In zone records, fields 62 and 63 both take the zone row's VALUE, padded to
                    // 6 and 8 digits, instead of the tare code.
                    if (field.m_nFieldId == 62)
                    {
                      strdata = row2.ItemArray[(int)SlpApp.PRICEZONE_FIELDS.VALUE].ToString().PadLeft(6, '0');
                    }

                    if ((field.m_nFieldId == 2) ||
                      (field.m_nFieldId == 3) ||
                      (field.m_nFieldId == 4) ||
                      (field.m_nFieldId == 8) ||
                      (field.m_nFieldId == 6) ||
                      (field.m_nFieldId == 47) ||
                      (field.m_nFieldId == 72) ||
                      (field.m_nFieldId == 89) ||
                      (field.m_nFieldId == 77))
                    {
                      strdata = data.ToString().PadLeft(2, '0');
                    }

                    if ((field.m_nFieldId == 42) ||
                      (field.m_nFieldId == 43) ||
                      (field.m_nFieldId == 44) ||
                      (field.m_nFieldId == 46) ||
                      (field.m_nFieldId == 91) ||
                      (field.m_nFieldId == 48))
                    {
                      strdata = data.ToString().PadLeft(4, '0');
                    }

                    if (field.m_nFieldId == 63)
                    {
                      strdata = row2.ItemArray[(int)SlpApp.PRICEZONE_FIELDS.VALUE].ToString().PadLeft(8, '0');
                    }

                    if (field.m_nFieldId == 92)
                    {
                      strdata = data.ToString().PadLeft(10, '0');
                    }

                    if (field.m_nFieldId == 67)
                    {
                      strdata = data.ToString().PadLeft(5, '0');
                    }

                    if (field.m_nFieldId == 7)
                    {
                      strdata = data.ToString().PadLeft(2, '0');
                      strdata = strdata.PadRight(12, '0');
                    }

                    if (field.m_nFieldId == 74)
                    {
                      strdata = data.ToString().PadLeft(nExMsgDigits, '0');
                    }
                    //Mem 

                    if (field.m_nFieldId == 71)
                    {
                      strdata = data.ToString();
                    }

                    if (field.m_nFieldId == 94)
                    {
                      strdata = data.ToString();
                      if (strdata == "")
                      {
                        strdata = strdata.PadRight(171, ' ');
                      }
                      else
                      {
                        ArrayList aStr = GetDescArray(strdata);
                        strdata = "";
                        for (int i = 0; i < aStr.Count; i++)
                        {
                          strdata += GetDescString("\\x0d" + aStr[i].ToString());
                        }
                        if (strdata.Length < 171)
                        {
                          strdata = strdata.PadRight(171, ' ');
                        }
                      }

                    }
                    this.m_StreamWriter.Write(strdata);
                  }
                  progressBar1.Value += 1;
                  this.m_StreamWriter.WriteLine("");
                }
              }
            }
            else
            {                //マルチゾーンでない場合
              // Without price zones the PLU number is only padded to 6 digits, with no 3-digit
              // suffix; the other fields follow the same rules.
              foreach (SlpDbFieldExtend field in m_aDbFieldList)
              {
                if (field.m_nColumnIdx < 0)
                  continue;

                data = sourceRow.ItemArray[field.m_nColumnIdx];
                string strdata = "";

                if (field.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
                {
                  strdata = data.ToString().PadLeft(6, '0');
                }

                if ((field.m_nFieldId == 62) ||
                  (field.m_nFieldId == 64) ||
                  (field.m_nFieldId == 65) ||
                  (field.m_nFieldId == 66) ||
                  (field.m_nFieldId == 5))
                {
                  strdata = data.ToString().PadLeft(6, '0');
                }

                if ((field.m_nFieldId == 2) ||
                  (field.m_nFieldId == 3) ||
                  (field.m_nFieldId == 4) ||
                  (field.m_nFieldId == 8) ||
                  (field.m_nFieldId == 6) ||
                  (field.m_nFieldId == 47) ||
                  (field.m_nFieldId == 72) ||
                  (field.m_nFieldId == 89) ||
                  (field.m_nFieldId == 77))
                {
                  strdata = data.ToString().PadLeft(2, '0');
                }

                if ((field.m_nFieldId == 42) ||
                  (field.m_nFieldId == 43) ||
                  (field.m_nFieldId == 44) ||
                  (field.m_nFieldId == 46) ||
                  (field.m_nFieldId == 91) ||
                  (field.m_nFieldId == 48))
                {
                  strdata = data.ToString().PadLeft(4, '0');
                }

                if (field.m_nFieldId == 62)
                {
                  lTareCode = long.Parse(data.ToString());
                }

                if (field.m_nFieldId == 63)
                {
                  strdata = lTareCode.ToString().PadLeft(8, '0');
                }

                if (field.m_nFieldId == 92)
                {
                  strdata = data.ToString().PadLeft(10, '0');
                }

                if (field.m_nFieldId == 67)
                {
                  strdata = data.ToString().PadLeft(5, '0');
                }

                if (field.m_nFieldId == 7)
                {
                  strdata = data.ToString().PadLeft(2, '0');
                  strdata = strdata.PadRight(12, '0');
                }

                if (field.m_nFieldId == 74)
                {
                  strdata = data.ToString().PadLeft(nExMsgDigits, '0');
                }
                //Mem
                if (field.m_nFieldId == 71)
                {
                  strdata = data.ToString();
                }
                // Memo
                if (field.m_nFieldId == 94)
                {
                  strdata = data.ToString();
                  if (strdata == "")
                  {
                    strdata = strdata.PadRight(171, ' ');
                  }
                  else
                  {
                    ArrayList aStr = GetDescArray(strdata);
                    strdata = "";
                    for (int i = 0; i < aStr.Count; i++)
                    {
                      strdata += GetDescString("\\x0d" + aStr[i].ToString());
                    }
                    if (strdata.Length < 171)
                    {
                      strdata = strdata.PadRight(171, ' ');
                    }
                  }
                }
                this.m_StreamWriter.Write(strdata);
              }
              progressBar1.Value += 1;
              this.m_StreamWriter.WriteLine("");
            }
          }
        }

      }
      catch (Exception error) {
        // The error is logged and the user sees a resource message; the lines written so far stay
        // in the stream.
        SlpClient.m_EventLog.LogException(error);
        MessageBox.Show(ResourceManage.GetString("Log1011"), SlpApp.theApp.sSoftName);
      }
      Close();
      m_bRun = false;
    }

    /// <summary>
    /// Splits a description into lines at each literal separator sequence of backslash, x, 0, d,
    /// dropping the separators. Only text that starts with a separator is read, so text before a
    /// first separator yields an empty list. For example, "\x0dAAAA\x0dBB" gives AAAA and BB.
    /// </summary>
    private System.Collections.ArrayList GetDescArray( string sDescString )
    {
      //１０進数文字コードで渡される改行コード
      const string SepaLineString = "\\x0d";
      ArrayList aStr = new ArrayList();
      // 先頭から１０進数文字列を検索して指定文字列を取り出す
      while (sDescString.IndexOf(SepaLineString) == 0)
      {
        string strtmp = "";
        // 改行コードの後を取り出す
        sDescString = sDescString.Substring(SepaLineString.Length, sDescString.Length - SepaLineString.Length);
        // 改行コードがあるか
        if (sDescString.IndexOf(SepaLineString) < 0)
        {
          // なかったら残りを取り出してリストに加える
          aStr.Add(sDescString);
        }
        else
        {
          // あったら次の改行コードまでを取り出してリストに加える
          strtmp = sDescString.Substring(0, sDescString.IndexOf(SepaLineString));
          // Keeps the next separator at the front of the remainder so the while condition matches
          // it on the next pass.
          sDescString = sDescString.Substring(strtmp.Length, sDescString.Length - strtmp.Length);
          aStr.Add(strtmp);
        }
      }
      return aStr;
    }

    /// <summary>
    /// Encodes one description line as its text padded to 50 characters, followed by flag digits
    /// derived from the four-character prefix and any following four-character tags. The line must
    /// have at least 4 characters after separators are removed, or Substring throws. A line with
    /// prefix P and text ABC yields 000, then the three digits mapped from P (000 when P is not in
    /// the table), then 0, after ABC padded to 50.
    /// </summary>
    private string GetDescString(string sDescString)
    {
      // Digit string built up by the branches below; it starts with a single 0.
      string strOutput = "0";
      const int DESC_MAX_SIZE = 50;

      sDescString = sDescString.Replace("\\x0d", "");

      string strTemp = sDescString.Substring(0, 4);
      // Replace removes every occurrence of the prefix, including any later in the text, not just
      // the leading one.
      sDescString = sDescString.Replace(strTemp, "");
      if (sDescString != "")
      {
        // Plain text right after the prefix adds 00, for a total of three digits.
        if (sDescString.Substring(0, 1) != "\\")
        {
          strOutput += "00";
        }
        else
        {
          string strTagCode = sDescString.Substring(0, 4);
          // An existing comment marks the \x02 tag; it sets the second digit to 1. The \x07 tag is
          // left in place here so that the next check can see it and add a 1.
          if (strTagCode == "\\x02")          //太文字
          {
            strOutput += "1";
          }
          else
          {
            strOutput += "0";
          }
          // Each later tag is removed after being checked, and \x07 adds a 1 wherever it appears.
          // The length checks add 0 only until the digit string is three long.
          if (strTagCode != "\\x07") {
            sDescString = sDescString.Replace(strTagCode, "");
          }
          if (sDescString != "")
          {
            if (sDescString.Substring(0, 1) != "\\")
            {
              strOutput += "0";
            }
            else
            {
              strTagCode = sDescString.Substring(0, 4);
              if (strTagCode == "\\x07")
              {
                strOutput += "1";
              }
              sDescString = sDescString.Replace(strTagCode, "");
            }
            if (sDescString != "")
            {
              if (sDescString.Substring(0, 1) != "\\")
              {
                if (strOutput.Length < 3)
                {
                  strOutput += "0";
                }
              }
              else
              {
                strTagCode = sDescString.Substring(0, 4);
                if (strTagCode == "\\x07")
                {
                  strOutput += "1";
                }
                sDescString = sDescString.Replace(strTagCode, "");
              }
              if (sDescString != "")
              {
                if (sDescString.Substring(0, 1) != "\\")
                {
                  if (strOutput.Length < 3)
                  {
                    strOutput += "0";
                  }
                }
                else
                {
                  strTagCode = sDescString.Substring(0, 4);
                  sDescString = sDescString.Replace(strTagCode, "");
                }
              }
              else
              {
                if (strOutput.Length < 3) 
                {
                  strOutput += "0";
                }
              }
            }
            else
            {
              if (strOutput.Length < 3)
              {
                strOutput += "0";
              }
            }
          }
          else
          {
            strOutput += "0";
          }
        }
      }
      else
      {
        strOutput += "00";
      }
      // The prefix selects a fixed three-digit pattern, and any prefix not listed falls back to
      // 000.
      if (strTemp == "\\xe3")
      {
        strOutput += "000";
      }
      else if (strTemp == "\\xe8")
      {
        strOutput += "100";
      }
      else if (strTemp == "\\xe6")
      {
        strOutput += "010";
      }
      else if (strTemp == "\\xe9")
      {
        strOutput += "110";
      }
      else if (strTemp == "\\xe1")
      {
        strOutput += "001";
      }
      else if (strTemp == "\\xe7")
      {
        strOutput += "101";
      }
      else if (strTemp == "\\xe5")
      {
        strOutput += "011";
      }
      else
      {
        strOutput += "000";
      }

      strOutput += "0";

      // Text longer than 50 characters is not truncated, so the record grows wider.
      strOutput = sDescString.PadRight(DESC_MAX_SIZE, ' ') + strOutput;

      return strOutput;
    }

    /// <summary>
    /// Exports every listed scale through TextExportUni3Format into a folder named after the scale,
    /// running export steps from EXPORT_PLU up to the value 10 for each scale. A step advances the
    /// bar only when DoExport returns OK and reports that it wrote data, so the bar can stop short
    /// of its 11-per-scale maximum. Cancel breaks only the step loop, so each remaining scale still
    /// gets an exporter but runs no steps.
    /// </summary>
    private void timerUni3Format_Tick(object sender, EventArgs e)
    {
      m_bRun = true;
      timerUni3Format.Enabled = false;

      progressBar1.Maximum = 11 * m_Uni3ScaleStsList.Count;
      progressBar1.Minimum = 0;
      progressBar1.Value = 0;
      
      foreach (SlpScaleSts stsTemp in m_Uni3ScaleStsList)
      {
        TextExportUni3Format textExport = new TextExportUni3Format(m_SlpClient,Path.Combine(m_sUni3TextExportPath, stsTemp.m_sName));
        textExport.m_MyScaleSts = stsTemp;
        // The exporter's scale status is the list entry just assigned, so a null entry in the list
        // is skipped.
        if (textExport.m_MyScaleSts != null)
        {
          for (UNI3_CSVEXPORT_NUM numCSVExportTime = UNI3_CSVEXPORT_NUM.EXPORT_PLU; (int)numCSVExportTime < 11; numCSVExportTime++)
          {
            Application.DoEvents();
            if (m_bCancel == true)
              break;

            bool bIsNoData = true;
            if (textExport.DoExport(numCSVExportTime, ref bIsNoData) == SlpErrCode.OK)
            {
              if (!bIsNoData) // no export data don't add value
              {
                progressBar1.Value ++;
              }
            }
            // Repaints the bar after each step, since a step can block the UI for its whole run.
            this.progressBar1.Refresh();
          }
        }
      }
      Close();
      m_bRun = false;
    }

    /// <summary>
    /// Appends the price-master columns for one PLU to the current line, in a fixed order: PLU
    /// message, ExtraMsg1, Nutrition and Ingredients. Each column always gets the delimiter in
    /// front, so the output never starts a line. After the call, m_DataTable holds the Ingredients
    /// table loaded for this PLU, which may be null.
    /// </summary>
    private void PriceMasterDataTableSet(int plu_No)
    {
      string delim;
      string perig;
      object data;
      SlpDbTable tb = null;

      SlpDbTable table2 = null;
      SlpDbTable table3 = null;
      SlpDbTable table4 = null;
      SlpDbTable table5 = null;
      DataTable datatable2 = null;
      DataTable datatable3 = null;
      DataTable datatable4 = null;
      DataTable datatable5 = null;

      table2 = m_SlpClient.GetTable(SlpDataTableId.ePluMessageTable);
      table2.Get((Int64)plu_No, out datatable2);

      table3 = m_SlpClient.GetTable(SlpDataTableId.ExtraMsg1);
      table3.Get((Int64)plu_No, out datatable3);

      table4 = m_SlpClient.GetTable(SlpDataTableId.Nutrition);
      table4.Get((Int64)plu_No, out datatable4);

      table5 = m_SlpClient.GetTable(SlpDataTableId.Ingredients);
      table5.Get((Int64)plu_No, out datatable5);

      for (int i = 2; i <= 5; i++)
      {
        switch (i)
        {
          case 2:
            this.m_DataTable = datatable2;
            tb = table2;
            break;
          case 3:
            this.m_DataTable = datatable3;
            tb = table3;
            break;
          case 4:
            this.m_DataTable = datatable4;
            tb = table4;
            break;
          case 5:
            this.m_DataTable = datatable5;
            tb = table5;
            break;
        }

        DataRow row = null;
        // The first row for the PLU is used. When there is none, a new row built from the table
        // schema gets default values for this PLU number, so every column is still written.
        if (this.m_DataTable != null && this.m_DataTable.Rows.Count > 0)
        {
          row = this.m_DataTable.Rows[0];
        }
        else
        {
          DataTable dtSchema = this.m_DataTable;
          // When Get returned no table, the whole table is loaded only to provide the schema for
          // NewRow.
          if (dtSchema == null)
            tb.Get(out dtSchema);
          row = dtSchema.NewRow();
          tb.SetDefaults(row, (Int64)plu_No);
        }
        foreach (SlpField field in m_aDbFieldListPriceMaster)
        {
          if (field.m_nId >= 0)
          {
            delim = this.m_sDelim;
            perig = "";
            if (this.m_sDelim == ",")
            {
              if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
              {
                delim += "\"";
                perig += "\"";
              }
            }
            if (field.m_nType == dbType.dbShortInt || field.m_nType == dbType.dbInteger || field.m_nType == dbType.dbInteger)
            {
              // Integer columns come from GetNumericValue; a decimal column goes through the same
              // call and is then formatted by GetDecString.
              int nValue = tb.GetNumericValue(row, field.m_nId);
              this.m_StreamWriter.Write(delim + nValue.ToString() + perig);
              continue;
            }

            if (field.m_nType == dbType.dbDecimal)
            {
              data = tb.GetNumericValue(row, field.m_nId);

              string strFieldValue = "";
              if (!(data.Equals(DBNull.Value)))
              {
                strFieldValue = SlpConvert.GetDecString(data.ToString());
              }
              this.m_StreamWriter.Write(delim + strFieldValue + perig);
              continue;

            }
            // Every other type is written as the table's string value, quoted when the delimiter
            // is a comma.
            data = tb.GetStringValue(row, field.m_nId);
            this.m_StreamWriter.Write(delim + data.ToString() + perig);
          }
        }
      }
    }
  }
}
