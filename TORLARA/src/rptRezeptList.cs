/*
 * Turns the raw values in the report's page-header fields into display text the first time the
 * header is formatted: today's date and the billing year-month in Japanese era form, a range
 * tilde, and names for three code values. The data-source-changed and page-footer handlers are
 * empty.
 */
namespace TORLARA
{
    public partial class rptRezeptList : GrapeCity.ActiveReports.SectionReport
	{
		private void PageHeader_Format(object sender, System.EventArgs e)
		{
			// Each field is overwritten with its display text, so the flag stops later pages from
			// converting already converted names or dates again.
			if (! pageHeaderFlg) {
				this.sysdate.Text = Publics.Share.Util.Common.GetWareki_JDISP_YMD_S(Microsoft.VisualBasic.DateAndTime.Now.ToString("yyyyMMdd"));

                string seikYm = this.txtSeikyuYm.Text;
				if (! Publics.Share.Util.Common.isEmpty(seikYm)) {
					this.txtSeikyuYm.Text = Publics.Share.Util.Common.GetDISP_GYYMM(seikYm);
				}
                
				// The tilde shows only when both ends of the insurer number range are filled in.
				this.Tilde1.Text = "";
				if (! Publics.Share.Util.Common.isEmpty(this.txtHokenNoFrom.Text) & ! Publics.Share.Util.Common.isEmpty(this.txtHokenNoTo.Text)) {
					this.Tilde1.Text = "～";
				}
				
				string teishutsusaki = this.txtTeisyutsusaki.Text;
				// Empty codes keep their text; only filled ones are swapped for the name looked up
				// in their code table.
				if (! Publics.Share.Util.Common.isEmpty(teishutsusaki)) {
					string teishutsusakiNm = Publics.Share.Util.Common.getCodeName("CWBA009", teishutsusaki, "1", "1");
					this.txtTeisyutsusaki.Text = teishutsusakiNm;
				}
				
				string seidoKbn = this.txtSeidoKbn.Text;
				if (! Publics.Share.Util.Common.isEmpty(seidoKbn)) {
					string seidoKbnNm = Publics.Share.Util.Common.getCodeName("CWBA004", seidoKbn, "1", "2");
					this.txtSeidoKbn.Text = seidoKbnNm;
				}
				
				string bunbenkbn = this.txtBunbenKbn.Text;
				if (! Publics.Share.Util.Common.isEmpty(bunbenkbn)) {
					string bundenKbnNm = Publics.Share.Util.Common.getCodeName("CWBA003", bunbenkbn, "0", "1");
					this.txtBunbenKbn.Text = bundenKbnNm;
				}
				
				this.pageHeaderFlg = true;
			}
		}
		
		private void UserReport_DataSourceChanged(System.Object sender, System.EventArgs e)
        {
			
		}
		
		private void PageFooter_Format(System.Object sender, System.EventArgs e)
		{
		}
        
    }
}
