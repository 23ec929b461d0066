/*
 * Holds one page margin: a double value plus the record ID that says which edge it belongs to.
 */
using System;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Resources = GrapeCity.SpreadBuilder.Resources;
	internal class MarginRecord
	{
		private BiffRecordID recordId;

		private double marginValue;

		public MarginRecord(BiffRecordID marginRecordID)
		{
			RecordID = marginRecordID;
		}

		public BiffRecordID RecordID
		{
			get
			{
				return recordId;
			}
			set
			{
				// Only the four margin IDs are accepted. Any other ID throws ArgumentException, so
				// the constructor fails too, and a rejected set leaves the old ID in place.
				switch (value)
				{
				default:
					throw new ArgumentException(Resources.InvalidMarginRecord, "marginRecordID");
				case BiffRecordID.BottomMargin:
				case BiffRecordID.LeftMargin:
				case BiffRecordID.RightMargin:
				case BiffRecordID.TopMargin:
					recordId = value;
					break;
				}
			}
		}

		public double Value
		{
			get
			{
				return marginValue;
			}
			set
			{
				marginValue = value;
			}
		}
	}
}
