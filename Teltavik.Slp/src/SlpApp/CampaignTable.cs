using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Campaign schedule table (SlpDataTableId.Campaigns, fields CAMP_FIELDS); its items are the
	/// CampaignPlus rows (CAMP_PLU_FIELDS), whose SALEMODE holds the id of a campaign flag of the
	/// campaign settings. The methods turn that id into the value a scale model is sent, using
	/// the per-model values of the flag.
	/// </summary>
	[Serializable]
	public class CampaignTable : SlpDbTable
	{
		public CampaignTable()
		{}

		public override int FieldCnt
		{
			get { return (int)CAMP_FIELDS.CAMP_FIELDS_END; }
		}

		public override long MaxRecNo
		{
			get { return 9999; }
		}

		public override void AddTableFields()
		{
			AddField("Camp_No", dbType.dbInteger, (int)CAMP_FIELDS.CAMP_NO);
			AddField("Camp_Name", dbType.dbText, (int)CAMP_FIELDS.CAMP_NAME, 40);
			AddField("StartTime", dbType.dbDate, (int)CAMP_FIELDS.START_TIME);
			AddField("EndTime", dbType.dbDate, (int)CAMP_FIELDS.END_TIME);
			AddField("DayOfWeek", dbType.dbByte, (int)CAMP_FIELDS.DAY_OF_WEEK);
			AddField("PriceKind", dbType.dbByte, (int)CAMP_FIELDS.PRICEKIND);
			AddField("GroupPrice", dbType.dbInteger, (int)CAMP_FIELDS.GROUPPRICE);
			AddField("Sunday", dbType.dbByte, (int)CAMP_FIELDS.SUNDAY);
			AddField("Monday", dbType.dbByte, (int)CAMP_FIELDS.MONDAY);
			AddField("Tuesday", dbType.dbByte, (int)CAMP_FIELDS.TUESDAY);
			AddField("Wednesday", dbType.dbByte, (int)CAMP_FIELDS.WEDNESDAY);
			AddField("Thursday", dbType.dbByte, (int)CAMP_FIELDS.THURSDAY);
			AddField("Friday", dbType.dbByte, (int)CAMP_FIELDS.FRIDAY);
			AddField("Saturday", dbType.dbByte, (int)CAMP_FIELDS.SATURDAY);
			AddField("ScheduleType", dbType.dbByte, (int)CAMP_FIELDS.SCHEDULETYPE);
		}

		/// <summary>
		/// The value of a campaign flag for a scale model: the model's own value where the flag
		/// keeps one, the UNI7 value for the UNI formats and the models without one. -1 means the
		/// model has no such campaign.
		/// </summary>
		private static int GetModelFlag(SlpCampaignFlag flag, SlpScaleModel model)
		{
			switch (model)
			{
				case SlpScaleModel.AC3000: return flag.m_nAc3000Flag;
				case SlpScaleModel.AC4000: return flag.m_nAc4000Flag;
				case SlpScaleModel.SR2000: return flag.m_nSr2000Flag;
				case SlpScaleModel.IPEMZ: return flag.m_nWm4000Flag;
				case SlpScaleModel.AC4000XT: return flag.m_nAc4000XtFlag;
				case SlpScaleModel.BC4000: return flag.m_nBc4000Flag;
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI10: return flag.m_nNET4Flag;
				default: return flag.m_nUni7Flag;
			}
		}

		/// <summary>
		/// The sale mode sent to a scale of the model for the campaign flag id stored in an item
		/// (CAMP_PLU_FIELDS.SALEMODE); -1 for an unknown or disabled flag.
		/// </summary>
		public int RefreshSaleMode2(SlpScaleModel model, int nCampaignIdx)
		{
			SlpCampaignFlag flag = SlpApp.theApp.theSetup.m_CampaignSettings.GetFlagById(nCampaignIdx);
			if (flag == null || !flag.m_bIsEnabled)
			{
				return -1;
			}
			return GetModelFlag(flag, model);
		}

		/// <summary>
		/// True when the campaign price of the sale mode (a UNI value, as RefreshSaleMode2 gives
		/// it) is a number of times: the enabled flag sent with that value is neither a price nor
		/// a weight.
		/// </summary>
		public bool IsCampainFlag2(int nSaleMode)
		{
			if (nSaleMode < 0)
			{
				return false;
			}
			foreach (SlpCampaignFlag flag in SlpApp.theApp.theSetup.m_CampaignSettings.m_aCampaignFlags)
			{
				if (flag.m_bIsEnabled && flag.m_nUni7Flag == nSaleMode)
				{
					return !flag.m_bPrice && !flag.m_bWeight;
				}
			}
			return false;
		}

		/// <summary>
		/// The campaign items (rows of the CampaignPlus table) whose campaign flag the scale model
		/// has; null when none is left.
		/// </summary>
		public ArrayList GetValidCampaigns(SlpScaleModel model, DataTable campaignPlus, ArrayList aRows)
		{
			if (campaignPlus == null || aRows == null)
			{
				return null;
			}
			int nSaleModeCol = campaignPlus.Columns.Count > (int)CAMP_PLU_FIELDS.SALEMODE ? (int)CAMP_PLU_FIELDS.SALEMODE : -1;
			ArrayList aValid = new ArrayList();
			foreach (DataRow row in aRows)
			{
				if (nSaleModeCol >= 0 && !(row[nSaleModeCol] is DBNull)
					&& RefreshSaleMode2(model, Convert.ToInt32(row[nSaleModeCol])) >= 0)
				{
					aValid.Add(row);
				}
			}
			return aValid.Count > 0 ? aValid : null;
		}
	}
}
