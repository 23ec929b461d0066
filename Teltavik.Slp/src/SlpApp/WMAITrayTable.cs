using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// WM-AI tray settings ("WMAITray"), one row per tray number and scale. Columns follow WMAITRAY_FIELDS;
    /// the column names are the enum names in the spelling the table conversions use
    /// (SlpDb.ConvertTableByRestore).
    /// </summary>
    [Serializable]
    public class WMAITrayTable : SlpDbTable
    {
        public const int nMaxTrayNameLength = 32;

        public WMAITrayTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)WMAITRAY_FIELDS.WMAITRAY_FIELDSEND; }
        }

        public override long MaxRecNo
        {
            get { return 9999; }
        }

        public override void AddTableFields()
        {
            AddField("TrayNo", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYNO);
            AddField("ScaleId", dbType.dbInteger, (int)WMAITRAY_FIELDS.SCALEID);
            AddField("TrayMaterial", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYMATERIAL);
            AddField("TrayShape", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYSHAPE);
            AddField("TrayWeight", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYWEIGHT);
            AddField("FilmWeight", dbType.dbInteger, (int)WMAITRAY_FIELDS.FILMWEIGHT);
            AddField("TrayName", dbType.dbText, (int)WMAITRAY_FIELDS.TRAYNAME, nMaxTrayNameLength);
            AddField("TrayCenter", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYCENTER);
            AddField("Length", dbType.dbInteger, (int)WMAITRAY_FIELDS.LENGTH);
            AddField("Width", dbType.dbInteger, (int)WMAITRAY_FIELDS.WIDTH);
            AddField("Height", dbType.dbInteger, (int)WMAITRAY_FIELDS.HEIGHT);
            AddField("LengthBot", dbType.dbInteger, (int)WMAITRAY_FIELDS.LENGTHBOT);
            AddField("WidthBot", dbType.dbInteger, (int)WMAITRAY_FIELDS.WIDTHBOT);
            AddField("LengthScan", dbType.dbInteger, (int)WMAITRAY_FIELDS.LENGTHSCAN);
            AddField("WidthScan", dbType.dbInteger, (int)WMAITRAY_FIELDS.WIDTHSCAN);
            AddField("HeightScan", dbType.dbInteger, (int)WMAITRAY_FIELDS.HEIGHTSCAN);
            AddField("AutoTrayDetSetComp", dbType.dbInteger, (int)WMAITRAY_FIELDS.AUTOTRAYDETSETCOMP);
            AddField("FilmSelect", dbType.dbInteger, (int)WMAITRAY_FIELDS.FILMSELECT);
            AddField("LiftSelect", dbType.dbInteger, (int)WMAITRAY_FIELDS.LIFTSELECT);
            AddField("WrapSpeed", dbType.dbInteger, (int)WMAITRAY_FIELDS.WRAPSPEED);
            AddField("FeedRate", dbType.dbInteger, (int)WMAITRAY_FIELDS.FEEDRATE);
            AddField("ConvStopPos", dbType.dbInteger, (int)WMAITRAY_FIELDS.CONVSTOPPOS);
            AddField("TrayDetCorrectDirect", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYDETCORRECTDIRECT);
            AddField("TrayDetCorrectVal", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYDETCORRECTVAL);
            AddField("SearchAllTrayFlag", dbType.dbInteger, (int)WMAITRAY_FIELDS.SEARCHALLTRAYFLAG);
            AddField("TraySensor", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYSENSOR);
            AddField("LabelPosBot", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSBOT);
            AddField("PusherStopPos", dbType.dbInteger, (int)WMAITRAY_FIELDS.PUSHERSTOPPOS);
            AddField("TrayTapUnit", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYTAPUNIT);
            AddField("LabelPressure_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPRESSURE_1);
            AddField("LabelPosSel_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSSEL_1);
            AddField("HorizontalLabelPos_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.HORIZONTALLABELPOS_1);
            AddField("VerticalLabelPos_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.VERTICALLABELPOS_1);
            AddField("LabelPos1_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS1_1);
            AddField("LabelPosXValue1_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE1_1);
            AddField("LabelPosYValue1_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE1_1);
            AddField("LabelPosRotaion1_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION1_1);
            AddField("LabelPos2_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS2_1);
            AddField("LabelPosXValue2_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE2_1);
            AddField("LabelPosYValue2_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE2_1);
            AddField("LabelPosRotaion2_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION2_1);
            AddField("LabelPos3_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS3_1);
            AddField("LabelPosXValue3_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE3_1);
            AddField("LabelPosYValue3_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE3_1);
            AddField("LabelPosRotaion3_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION3_1);
            AddField("LabelPos4_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS4_1);
            AddField("LabelPosXValue4_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE4_1);
            AddField("LabelPosYValue4_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE4_1);
            AddField("LabelPosRotaion4_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION4_1);
            AddField("LabelPos5_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS5_1);
            AddField("LabelPosXValue5_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE5_1);
            AddField("LabelPosYValue5_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE5_1);
            AddField("LabelPosRotaion5_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION5_1);
            AddField("LabelPos6_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS6_1);
            AddField("LabelPosXValue6_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE6_1);
            AddField("LabelPosYValue6_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE6_1);
            AddField("LabelPosRotaion6_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION6_1);
            AddField("LabelPos7_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS7_1);
            AddField("LabelPosXValue7_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE7_1);
            AddField("LabelPosYValue7_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE7_1);
            AddField("LabelPosRotaion7_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION7_1);
            AddField("LabelPos8_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS8_1);
            AddField("LabelPosXValue8_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE8_1);
            AddField("LabelPosYValue8_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE8_1);
            AddField("LabelPosRotaion8_1", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION8_1);
            AddField("LabelPressure_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPRESSURE_2);
            AddField("LabelPosSel_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSSEL_2);
            AddField("HorizontalLabelPos_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.HORIZONTALLABELPOS_2);
            AddField("VerticalLabelPos_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.VERTICALLABELPOS_2);
            AddField("LabelPos1_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS1_2);
            AddField("LabelPosXValue1_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE1_2);
            AddField("LabelPosYValue1_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE1_2);
            AddField("LabelPosRotaion1_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION1_2);
            AddField("LabelPos2_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS2_2);
            AddField("LabelPosXValue2_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE2_2);
            AddField("LabelPosYValue2_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE2_2);
            AddField("LabelPosRotaion2_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION2_2);
            AddField("LabelPos3_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS3_2);
            AddField("LabelPosXValue3_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE3_2);
            AddField("LabelPosYValue3_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE3_2);
            AddField("LabelPosRotaion3_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION3_2);
            AddField("LabelPos4_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS4_2);
            AddField("LabelPosXValue4_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE4_2);
            AddField("LabelPosYValue4_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE4_2);
            AddField("LabelPosRotaion4_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION4_2);
            AddField("LabelPos5_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS5_2);
            AddField("LabelPosXValue5_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE5_2);
            AddField("LabelPosYValue5_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE5_2);
            AddField("LabelPosRotaion5_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION5_2);
            AddField("LabelPos6_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS6_2);
            AddField("LabelPosXValue6_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE6_2);
            AddField("LabelPosYValue6_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE6_2);
            AddField("LabelPosRotaion6_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION6_2);
            AddField("LabelPos7_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS7_2);
            AddField("LabelPosXValue7_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE7_2);
            AddField("LabelPosYValue7_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE7_2);
            AddField("LabelPosRotaion7_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION7_2);
            AddField("LabelPos8_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS8_2);
            AddField("LabelPosXValue8_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE8_2);
            AddField("LabelPosYValue8_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE8_2);
            AddField("LabelPosRotaion8_2", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION8_2);
            AddField("LabelPressure_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPRESSURE_3);
            AddField("LabelPosSel_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSSEL_3);
            AddField("HorizontalLabelPos_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.HORIZONTALLABELPOS_3);
            AddField("VerticalLabelPos_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.VERTICALLABELPOS_3);
            AddField("LabelPos1_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS1_3);
            AddField("LabelPosXValue1_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE1_3);
            AddField("LabelPosYValue1_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE1_3);
            AddField("LabelPosRotaion1_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION1_3);
            AddField("LabelPos2_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS2_3);
            AddField("LabelPosXValue2_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE2_3);
            AddField("LabelPosYValue2_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE2_3);
            AddField("LabelPosRotaion2_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION2_3);
            AddField("LabelPos3_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS3_3);
            AddField("LabelPosXValue3_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE3_3);
            AddField("LabelPosYValue3_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE3_3);
            AddField("LabelPosRotaion3_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION3_3);
            AddField("LabelPos4_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS4_3);
            AddField("LabelPosXValue4_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE4_3);
            AddField("LabelPosYValue4_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE4_3);
            AddField("LabelPosRotaion4_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION4_3);
            AddField("LabelPos5_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS5_3);
            AddField("LabelPosXValue5_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE5_3);
            AddField("LabelPosYValue5_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE5_3);
            AddField("LabelPosRotaion5_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION5_3);
            AddField("LabelPos6_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS6_3);
            AddField("LabelPosXValue6_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE6_3);
            AddField("LabelPosYValue6_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE6_3);
            AddField("LabelPosRotaion6_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION6_3);
            AddField("LabelPos7_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS7_3);
            AddField("LabelPosXValue7_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE7_3);
            AddField("LabelPosYValue7_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE7_3);
            AddField("LabelPosRotaion7_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION7_3);
            AddField("LabelPos8_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOS8_3);
            AddField("LabelPosXValue8_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSXVALUE8_3);
            AddField("LabelPosYValue8_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSYVALUE8_3);
            AddField("LabelPosRotaion8_3", dbType.dbInteger, (int)WMAITRAY_FIELDS.LABELPOSROTAION8_3);
            AddField("LiftWaitTime", dbType.dbInteger, (int)WMAITRAY_FIELDS.LIFTWAITTIME);
            AddField("RLAdjustStartTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.RLADJUSTSTARTTIMING);
            AddField("RLAdjustVol", dbType.dbInteger, (int)WMAITRAY_FIELDS.RLADJUSTVOL);
            AddField("BackSideAdjustStartTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.BACKSIDEADJUSTSTARTTIMING);
            AddField("PushStartTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.PUSHSTARTTIMING);
            AddField("FrontCenterClampStopTime", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTCENTERCLAMPSTOPTIME);
            AddField("FrontSideClampStopTime", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTSIDECLAMPSTOPTIME);
            AddField("RearCenterClampStopTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARCENTERCLAMPSTOPTIMING);
            AddField("RearSideClampStopTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARSIDECLAMPSTOPTIMING);
            AddField("FilmLength", dbType.dbInteger, (int)WMAITRAY_FIELDS.FILMLENGTH);
            AddField("FrontFeedShiftVolAfter", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTFEEDSHIFTVOLAFTER);
            AddField("FrontFeedShiftTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTFEEDSHIFTTIMING);
            AddField("FrontFeedShiftVolLink", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTFEEDSHIFTVOLLINK);
            AddField("RearFeedStretchVol", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARFEEDSTRETCHVOL);
            AddField("RearFeedTumBackTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARFEEDTUMBACKTIMING);
            AddField("RearFeedTumBackVol", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARFEEDTUMBACKVOL);
            AddField("FrontFeedTumBackFlag", dbType.dbInteger, (int)WMAITRAY_FIELDS.FRONTFEEDTUMBACKFLAG);
            AddField("RearFeedTumBackFlag", dbType.dbInteger, (int)WMAITRAY_FIELDS.REARFEEDTUMBACKFLAG);
            AddField("TrayTapUnitOnTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYTAPUNITONTIMING);
            AddField("TrayTapUnitOffTiming", dbType.dbInteger, (int)WMAITRAY_FIELDS.TRAYTAPUNITOFFTIMING);
            AddField("FeedStopPos", dbType.dbInteger, (int)WMAITRAY_FIELDS.FEEDSTOPPOS);
            AddField("FeedStopTime", dbType.dbInteger, (int)WMAITRAY_FIELDS.FEEDSTOPTIME);
            AddField("FeedStop", dbType.dbInteger, (int)WMAITRAY_FIELDS.FEEDSTOP);
        }
    }
}
