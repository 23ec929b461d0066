using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace TORLARA
{
    /// <summary>
    /// 入出明細一覧表のレイアウト: ページヘッダーに作成日・検索条件・医療機関等、明細に検索結果の1行、
    /// ページフッターに件数。明細は検索画面が DataSource に渡した行(DataField で項目を読む)です。
    /// </summary>
    public partial class rptRezeptList
    {
        private PageHeader _PageHeader;
        private Detail _Detail;
        private PageFooter _PageFooter;
        /// <summary>出力した明細の件数(明細の No.)</summary>
        private int cursors;
        /// <summary>ページヘッダーのコードを名称にしたか(最初のページで一度だけ)</summary>
        private bool pageHeaderFlg;

        internal TextBox sysdate;
        internal TextBox txtSeikyuYm;
        internal TextBox txtHospitalName;
        internal TextBox txtIryokikanCD;
        internal TextBox txtBunbenKikanCD;
        internal TextBox txtHokenNoFrom;
        internal Label Tilde1;
        internal TextBox txtHokenNoTo;
        internal TextBox txtBunbenKbn;
        internal TextBox txtSeidoKbn;
        internal TextBox txtTeisyutsusaki;
        internal TextBox txtNo;
        internal TextBox txtKensu;

        private void rptRezeptList_FetchData(object sender, FetchEventArgs eArgs)
        {
            if (!eArgs.EOF)
            {
                cursors += 1;
                txtNo.Text = cursors.ToString();
                txtKensu.Text = cursors.ToString() + " 件";
            }
        }

        private static T Item<T>(T item, string name, float left, float top, float width, string text = null, string dataField = null) where T : ARControl
        {
            item.Name = name;
            item.Location = new PointF(left, top);
            item.Size = new SizeF(width, 0.2f);
            if (item is TextBox box)
            {
                box.Text = text;
                box.DataField = dataField;
                box.Style = "font-family: ＭＳ ゴシック; font-size: 9pt;";
            }
            else if (item is Label label)
            {
                label.Text = text;
                label.Style = "font-family: ＭＳ ゴシック; font-size: 9pt;";
            }
            return item;
        }

        private void InitializeComponent()
        {
            PageHeader = new PageHeader { Name = "PageHeader", Height = 1.5f };
            Detail = new Detail { Name = "Detail", Height = 0.25f };
            PageFooter = new PageFooter { Name = "PageFooter", Height = 0.3f };
            PrintWidth = 10.5f;
            PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;

            sysdate = Item(new TextBox(), "sysdate", 8.5f, 0f, 2f);
            txtSeikyuYm = Item(new TextBox(), "txtSeikyuYm", 1.2f, 0.45f, 1.5f);
            txtHospitalName = Item(new TextBox(), "txtHospitalName", 4.4f, 0.45f, 3f);
            txtIryokikanCD = Item(new TextBox(), "txtIryokikanCD", 4.4f, 0.7f, 1.5f);
            txtBunbenKikanCD = Item(new TextBox(), "txtBunbenKikanCD", 7.9f, 0.7f, 1.5f);
            txtHokenNoFrom = Item(new TextBox(), "txtHokenNoFrom", 1.2f, 0.7f, 0.9f);
            Tilde1 = Item(new Label(), "Tilde1", 2.1f, 0.7f, 0.2f);
            txtHokenNoTo = Item(new TextBox(), "txtHokenNoTo", 2.3f, 0.7f, 0.9f);
            txtBunbenKbn = Item(new TextBox(), "txtBunbenKbn", 1.2f, 0.95f, 1.5f);
            txtSeidoKbn = Item(new TextBox(), "txtSeidoKbn", 4.4f, 0.95f, 1.5f);
            txtTeisyutsusaki = Item(new TextBox(), "txtTeisyutsusaki", 7.9f, 0.95f, 2.5f);
            PageHeader.Controls.AddRange(new ARControl[]
            {
                Item(new Label(), "lblTitle", 0f, 0f, 4f, "入出明細一覧表"),
                sysdate,
                Item(new Label(), "lblSeikyuYm", 0f, 0.45f, 1.2f, "請求年月"), txtSeikyuYm,
                Item(new Label(), "lblHospitalName", 3.2f, 0.45f, 1.2f, "医療機関等名称"), txtHospitalName,
                Item(new Label(), "lblHokenNo", 0f, 0.7f, 1.2f, "保険者番号"), txtHokenNoFrom, Tilde1, txtHokenNoTo,
                Item(new Label(), "lblIryokikanCD", 3.2f, 0.7f, 1.2f, "医療機関等コード"), txtIryokikanCD,
                Item(new Label(), "lblBunbenKikanCD", 6.7f, 0.7f, 1.2f, "分娩機関コード"), txtBunbenKikanCD,
                Item(new Label(), "lblBunbenKbn", 0f, 0.95f, 1.2f, "分娩区分"), txtBunbenKbn,
                Item(new Label(), "lblSeidoKbn", 3.2f, 0.95f, 1.2f, "制度区分"), txtSeidoKbn,
                Item(new Label(), "lblTeisyutsusaki", 6.7f, 0.95f, 1.2f, "提出先"), txtTeisyutsusaki,
                Item(new Label(), "lblNo", 0f, 1.25f, 0.4f, "No."),
                Item(new Label(), "lblColTeisyutsusaki", 0.4f, 1.25f, 1.3f, "提出先"),
                Item(new Label(), "lblColHokenNo", 1.7f, 1.25f, 0.9f, "保険者番号"),
                Item(new Label(), "lblColKigo", 2.6f, 1.25f, 1.4f, "記号・番号"),
                Item(new Label(), "lblColSimei", 4f, 1.25f, 1.6f, "妊婦氏名"),
                Item(new Label(), "lblColSeinen", 5.6f, 1.25f, 1.1f, "生年月日"),
                Item(new Label(), "lblColShusan", 6.7f, 1.25f, 1.1f, "出産年月日"),
                Item(new Label(), "lblColBunben", 7.8f, 1.25f, 0.8f, "分娩区分"),
                Item(new Label(), "lblColGokei", 8.6f, 1.25f, 0.9f, "合計負担額"),
                Item(new Label(), "lblColDairi", 9.5f, 1.25f, 0.9f, "代理受取額"),
            });

            txtNo = Item(new TextBox(), "txtNo", 0f, 0f, 0.4f);
            Detail.Controls.AddRange(new ARControl[]
            {
                txtNo,
                Item(new TextBox(), "txtTeisyutsusakiDisp", 0.4f, 0f, 1.3f, null, "TEISYUTSUSAKI_DISP"),
                Item(new TextBox(), "txtHokenshaNo", 1.7f, 0f, 0.9f, null, "HOKENSHA_NO"),
                Item(new TextBox(), "txtKigo", 2.6f, 0f, 0.7f, null, "HIHOKENSYA_KIGO"),
                Item(new TextBox(), "txtBango", 3.3f, 0f, 0.7f, null, "HIHOKENSYA_BNGO"),
                Item(new TextBox(), "txtSimei", 4f, 0f, 1.6f, null, "NINPU_SIMEI"),
                Item(new TextBox(), "txtSeinen", 5.6f, 0f, 1.1f, null, "SEINEN_YMD_DISP"),
                Item(new TextBox(), "txtShusan", 6.7f, 0f, 1.1f, null, "SHUSAN_YMD_DISP"),
                Item(new TextBox(), "txtBunbenKbnDisp", 7.8f, 0f, 0.8f, null, "BUNBEN_KBN_DISP"),
                Item(new TextBox(), "txtGokei", 8.6f, 0f, 0.9f, null, "NINPU_GOKEIKIN"),
                Item(new TextBox(), "txtDairi", 9.5f, 0f, 0.9f, null, "DAIRI_UKETORIGAK"),
            });

            txtKensu = Item(new TextBox(), "txtKensu", 0f, 0.05f, 1.5f);
            PageFooter.Controls.Add(txtKensu);

            Sections.Add(PageHeader);
            Sections.Add(Detail);
            Sections.Add(PageFooter);
        }
    }
}
