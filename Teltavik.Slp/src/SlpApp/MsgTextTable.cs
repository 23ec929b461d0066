using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Data;

using System.Data.OleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
   /// <summary>
   /// Rows have the six columns declared in AddTableFields; the serializers also address columns by
   /// the literal indexes 0 and 4, used in the same places as MSG_FIELDS.MESSAGE_NO and
   /// MSG_FIELDS.DESCRIPTION.
   /// </summary>
   [Serializable()]
   public class MsgTextTable : SlpDbTable
   {
      //----------------------------------------------------------------------
      public const int nMaxMsgLength = 2300;
      //extended message changes
      public const int nMaxExMsgLength = 4096;
      /// <summary>
      /// The generic limits in this group are what GetMaxDataLength returns when no scale model is
      /// involved; the per-model groups below are picked by MaxScaleDataLength.
      /// </summary>
      public const int nMaxFreeMsgLength = 1300;
      public const int nMaxFreeMsgNameLength = 32;

      public const int nMaxShortMsgLength = 300;
      /// <summary>
      /// GetMaxDataLength returns nMaxPopMsgLength for both PopMsg and Origin, so both generic
      /// limits are 128.
      /// </summary>
      public const int nMaxPopMsgLength = 128;
      public const int nMaxOriginMsgLength = 128;
      public const int nMaxDeptNameLength = 64;

      //AC4000 AstraXt
      public const int nMaxPopMsgLengthAstraXt = 15;  
      /// <summary>
      /// SerializeScaleDataAstraXt caps every AstraXT description at this value, whatever the table
      /// type.
      /// </summary>
      public const int nMaxMsgLengthAstraXt = 1026;
      //AC4000
      public const int nMaxMsgLengthAc4000 = 2000;
      /// <summary>
      /// nMaxMsgLengthAc4000Emz (1026) is the catch-all of several MaxScaleDataLength branches and
      /// also its default for any model not listed there.
      /// </summary>
      public const int nMaxMsgLengthAc4000Emz = 1026;
      /// <summary>
      /// Coupon limit on AC4000, IPEMZ and BC4000 outside NZ and on AstraXT; IsTextLengthOk also
      /// uses it as the plain-text ceiling for UNI7 pop messages.
      /// </summary>
      public const int nMaxCouponLengthAc4000AstraXt = 511;

      
      //EMZ
      public const int nMaxFreeMsgNameLengthEmz = 19;
      /// <summary>
      /// EMZ limits used by the AC4000/IPEMZ/BC4000 branch of MaxScaleDataLength for free message
      /// names, StoreTemp and StoreInstruct, pop and origin messages, and department or group names
      /// outside NZ.
      /// </summary>
      public const int nMaxShortMsgLengthEmz = 241;
      public const int nMaxPopMsgLengthEmz = 81;
      public const int nMaxOriginMsgLengthEmz = 81;
      public const int nMaxDeptNameLengthEmz = 29;
      
      //AC3000
      public const int nMaxNzIngredAc3000 = 1200;
      /// <summary>
      /// For AC3000 and MSCU4 on NZ/Aust setups, ExtraMsg2 gets 1200, other types 2000 in Australia
      /// and 150 otherwise; on any other setup 1000, except Taiwan pop messages at 16.
      /// </summary>
      public const int nMaxNzExMsgAc3000 = 150;
      public const int nMaxAusExMsgAc3000 = 2000;
      public const int nMaxTaiwanPopMsgAc3000 = 16;
      public const int nMaxExMsgAc3000 = 1000;

      // Nz Bc4000
      public const int nMaxDeptNameLengthNzBC4000 = 42;

      //SR2000
      public const int nMaxExMsg12LengthSr2000 = 2048;
      /// <summary>
      /// SR2000 limits, chosen per type in the SR2000 branch of MaxScaleDataLength;
      /// nMaxMsgLengthSr2000 is the fallback for any type not named there.
      /// </summary>
      public const int nMaxExMsg3LengthSr2000 = 1025;
      public const int nMaxCouponLengthSr2000 = 1025;
      public const int nMaxFreeMsgLengthSr2000 = 1025;
      public const int nMaxPopMsgLengthSr2000 = 81;
      public const int nMaxCommentLengthSr2000 = 1025;
      public const int nMaxOriginMsgLengthSr2000 = 81;
      public const int nMaxDeptGroupLengthSr2000 = 30;
      public const int nMaxFreeMsgNameLengthSr2000 = 19;
      //used to send ingredients, comment...
      public const int nMaxMsgLengthSr2000 = 2048;

      //UNI7
      public const int nMaxDeptGroupLengthUni7 = 29;
      /// <summary>
      /// nMaxAusExMsg12Length (2049) is shared by the Australian AC4000, BC4000, IPEMZ and UNI7
      /// branches.
      /// </summary>
      public const int nMaxPopMsgLengthUni7 = 1025; 
      public const int nMaxMsgLengthUni7 = 2049;
      public const int nMaxExMsg3LengthUni7 = 1023;
      public const int nMaxAusExMsg12Length = 2049;

      //UNI9
      public const int nMaxExMsg3LengthUni9 = 1022;
      /// <summary>
      /// Limits for the Net4 family (WMAI, UNI8, UNI9, UNI10, WMMICRO); nMaxFreeMsgNameLengthUni9
      /// is also the padded record size of the Taiwan pop serializers.
      /// </summary>
      public const int nMaxFreeMsgNameLengthUni9 = 18;
      public const int nMaxPopMsgLengthUni9 = 80;
      public const int nMaxGroupNameLengthUni9 = 28;
      public const int nMaxAusElletorFreeMsg1234 = 1025;
      /// <summary>
      /// IsTextLengthOk allocates its scratch encoding buffer at this size on every call.
      /// </summary>
      public const int nMaxDescLengthDB = 8000; //for desc text, 840 TextParts and maximum 6 fonts...
      /// <summary>
      /// Largest limit: GetMaxDataLength returns it for ExtraMsg1 and ExtraMsg2, so their DescText
      /// column is 13000 wide, and MaxScaleDataLength returns it for UNI8, UNI9 and UNI10 when
      /// general setting 59 is on.
      /// </summary>
      public const int nMaxExMsg12LengthUni9EnableFlag = 6500;
      /// <summary>
      /// Returned for BC4000 when IsUseByte2048ForBC4k holds, that is the expansion setting is on,
      /// the type is ExtraMsg1 and a BC4000 exists in the system.
      /// </summary>
      public const int nMaxExMsg1LengthBC4kEnableGSettingFlag = 2049;

      // Wpl5000

      public const int nMaxFreeMsgLengthWpl5000 = 519;
      /// <summary>
      /// WPL5000 limits; every type without its own entry falls back to nMaxFreeMsgLengthWpl5000
      /// (519).
      /// </summary>
      public const int nMaxFreeMsgNameLengthWpl5000 = 24;
      public const int nMaxPopMsgLengthWpl5000 = 47;
      public const int nMaxStoreTempMsgLengthWpl5000 = 127;

      /// <summary>
      /// The message type this table holds; size, range and comms lookups start from it, mostly
      /// through GetMappedTableId rather than directly.
      /// </summary>
      public MsgTextType m_nTableId;

      /// <summary>
      /// Binds the instance to one message type; the value is kept as given and never changed by
      /// the code below.
      /// </summary>
      public MsgTextTable(MsgTextType nTableId)
      {
        m_nTableId = nTableId;
      }

      /// <summary>
      /// Matches the six AddField calls in AddTableFields; the two must change together.
      /// </summary>
      public override int FieldCnt
      {
        get
        {
          return 6;
        }
      }
      //----------------------------------------------------------------------
      public override bool IsActive(DataRow row)
      {
        // Only ExtraMsg2 on NZ/Aust setups has a special rule; every other type and setup counts
        // each record as active.
        if ((this.m_nTableId == MsgTextType.ExtraMsg2) && SlpUtils.IsNzAust)
        {
          // Without a server table the PLU cannot be looked up, so the record counts as active.
          if (this.m_serverTable == null) return true;

          SlpDbServerTable plutable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.Plu);
          DataTable plutbl = plutable.GetDataTable();
          // The PLU is looked up by this message's own record number, so ExtraMsg2 record n is
          // tied to PLU n.
          DataRow plurow = plutable.FindRow(plutbl, GetRecordNo(row));
          if (plurow != null)
          {
            // Activity is taken from the PLU table's client table, so an inactive PLU also makes
            // its ExtraMsg2 message inactive.
            return plutable.m_clientTable.IsActive(plurow);
          }
          // No PLU with the same number means the message is not active.
          return false;
        }
        return true;
      }
      //----------------------------------------------------------------------
      public override long MaxRecNo
      {
         // Highest record number allowed in the database, chosen from the default scale model, the
         // country and which scale types exist in the system; MaxScaleRecNo gives the tighter
         // per-scale limit applied when sending and deleting.
         get
         {
            int i, nMax;
            SlpScaleModel  nScaleModel = theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel;
            SlpCountryVersion nCountryVersion = theApp.theSetup.m_GeneralSettings.m_nCountryVersion;

            switch (m_nTableId)
            {
               case MsgTextType.ExtraMsg1:
                  // Zero configured digits means no width is set, which gives the eight-digit
                  // maximum.
                  if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits == 0)
                  {
                    return 99999999;
                  }
                  // Builds 10 to the power of the digit count and subtracts one: with 4 digits the
                  // loop reaches 10000, so the maximum is 9999.
                  nMax = 1;
                  for (i=0; i<theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits; i++)
                  {
                    nMax*=10;
                  }
                  return nMax-1;
               //----------------------------------------------------------------------
               case MsgTextType.Coupon:
                  // Every default model other than AC3000 and MSCU4 returns 99999999 here; only
                  // those two go on to the checks below.
                  if (nScaleModel != SlpScaleModel.AC3000)
                  {
                    if (nScaleModel != SlpScaleModel.MSCU4)
                    {
                      return 99999999;
                    }
                  }
                  if (nScaleModel == SlpScaleModel.UNI7)
                  {
                    return 999999;
                  }
                  if (SlpUtils.IsNet4Scale(nScaleModel))
                  {
                    return 999999;
                  }
                  return 99;
               //----------------------------------------------------------------------
               case MsgTextType.ExtraMsg2:
                  return 99999999;
               //----------------------------------------------------------------------
               case MsgTextType.ExtraMsg3:
                  // NZ/Aust setups allow no ExtraMsg3 records: the maximum is 0, so any positive
                  // record number is out of range.
                  if (SlpUtils.IsNzAust)
                  {
                    return 0;
                  }
                  else return 99999999;
               //----------------------------------------------------------------------
               case MsgTextType.Comment:
               case MsgTextType.StoreTemp:
               case MsgTextType.StoreInstruct:
                  // These three types allow six digits when the default model is SR2000, UNI7 or a
                  // Net4 scale, or whenever an IPEMZ or WPL5000 exists anywhere in the system, and
                  // two digits otherwise.
                  if (nScaleModel == SlpScaleModel.SR2000)
                  {
                    return 999999;
                  }
                  if ((theApp.theSetup.SysTypeExist(SlpScaleModel.IPEMZ)) || (theApp.theSetup.SysTypeExist(SlpScaleModel.WPL5000)))
                  {
                    return  999999;
                  }
                  if (nScaleModel == SlpScaleModel.UNI7)
                  {
                    return 999999;
                  }
                  if (SlpUtils.IsNet4Scale(nScaleModel))
                  {
                    return 999999;
                  }
                  return 99;
               //----------------------------------------------------------------------
               case MsgTextType.FreeMsg1:
               case MsgTextType.FreeMsg2:
               case MsgTextType.FreeMsg3:
               case MsgTextType.FreeMsg4:
               case MsgTextType.FreeMsg5:
               case MsgTextType.FreeMsg6:
               case MsgTextType.FreeMsg7:
               case MsgTextType.FreeMsg8:
               case MsgTextType.FreeMsg9:
               case MsgTextType.FreeMsg10:
               case MsgTextType.FreeMsg11:
               case MsgTextType.FreeMsg12:
               case MsgTextType.FreeMsg13:
               case MsgTextType.FreeMsg14:
               case MsgTextType.FreeMsg15:
                  // WPL5000 as default model is tested first, so it gets four digits even though
                  // the later check for a WPL5000 in the system would give six.
                  if (nScaleModel == SlpScaleModel.WPL5000)
                  {
                    return 9999;
                  }
                  if (nScaleModel == SlpScaleModel.SR2000)
                  {
                    return 999999;
                  }
                  // If IPE-MZ or WPL5000 exists use larger message to enable compatibility.
                  if ((theApp.theSetup.SysTypeExist(SlpScaleModel.IPEMZ)) || (theApp.theSetup.SysTypeExist(SlpScaleModel.WPL5000)))
                  {
                    return 999999;
                  }
                  if (nScaleModel == SlpScaleModel.UNI7)
                  {
                    return 999999;
                  }
                  if (SlpUtils.IsNet4Scale(nScaleModel))
                  {
                    return 999999;
                  }
                  return 99;

               //----------------------------------------------------------------------
               case MsgTextType.Ingredients:
                  // Hong Kong with an IPEMZ in the system allows eight-digit ingredient numbers;
                  // every other setup allows four.
                  if (theApp.theSetup.SysTypeExist(SlpScaleModel.IPEMZ) &&  (nCountryVersion == SlpCountryVersion.HongKong))
                  {
                    return 99999999;
                  }
                  return 9999;
               //----------------------------------------------------------------------
               case MsgTextType.FreeMsgName:
                  // Free message names are few: 20 on UNI7 and Net4 default models, 15 on WPL5000
                  // and 5 otherwise.
                  if (nScaleModel == SlpScaleModel.UNI7)
                  {
                    return 20;
                  }
                  if (nScaleModel == SlpScaleModel.WPL5000)
                  {
                    return 15;
                  }
                  if (SlpUtils.IsNet4Scale(nScaleModel))
                  {
                    return 20;
                  }
                  return 5;
               //----------------------------------------------------------------------
               case MsgTextType.PopMsg:
               case MsgTextType.Origin:
                  // Origin stays at three digits on every model; only PopMsg widens to six on UNI7
                  // and Net4 default models.
                  if (nScaleModel == SlpScaleModel.WPL5000)
                  {
                    return 999;
                  }
                  if ((nScaleModel == SlpScaleModel.UNI7) && (m_nTableId == MsgTextType.PopMsg))
                  {
                    return 999999;
                  }
                  if ((SlpUtils.IsNet4Scale(nScaleModel)) && (m_nTableId == MsgTextType.PopMsg))
                  {
                    return 999999;
                  }
                  return 999;
               //----------------------------------------------------------------------
               case MsgTextType.DeptName:
                  // The configured edit width of the department field decides the range, e.g.
                  // width 2 gives 10 x 10 - 1 = 99; if that field is not found, 9999 is used.
                  SlpField @field = theApp.theSetup.m_aPluFields.GetSlpField((int)PLU_FIELDS.DEPT);
                  if (@field!=null)
                  {
                     nMax = 1;
                     for (i=0; i < @field.m_nEditWidth; i++)
                     {
                        nMax *= 10;
                     }
                     return nMax-1;
                  }
                  return 9999;
               //----------------------------------------------------------------------
               case MsgTextType.GroupName:
                  // Same rule as DeptName, using the edit width of the group field.
                  SlpField fieldGroup = theApp.theSetup.m_aPluFields.GetSlpField((int)PLU_FIELDS.GROUP);
                  if (fieldGroup!=null)
                  {
                     nMax = 1;
                     for (i=0; i < fieldGroup.m_nEditWidth; i++)
                     {
                        nMax *= 10;
                     }
                     return nMax-1;
                  }
                  return 9999;
               //----------------------------------------------------------------------
               default:
                  // Any type not listed above falls back to two digits.
                  return 99;
            } 
         }
      }

      //----------------------------------------------------------------------
      // Scale specific limitations
      //----------------------------------------------------------------------
      public int MaxScaleRecNo(SlpScaleModel nModel, SlpCountryVersion nCountryVersion, MsgTextType nTableId)
      {
         // Highest record number the given scale accepts for a type; GetScaleSendData and
         // GetScaleDeleteData skip any record above it, so a result of 0 means no record of that
         // type reaches that model.
         switch (nTableId)
         {
            case MsgTextType.ExtraMsg1:
              // On Taiwan, IPEMZ and WPL5000 accept no ExtraMsg1; this reads the global country
              // setting, not the nCountryVersion argument.
              if ((nModel == SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
              {
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                {
                  return 0;
                }
              }
              if ((nModel == SlpScaleModel.AC3000) || (nModel == SlpScaleModel.MSCU4))
              {
                // AC3000 and MSCU4 use the configured digit count, e.g. 3 digits give 999; zero
                // digits gives 99 here, while MaxRecNo allows eight digits in that case.
                if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits == 0)
                {
                  return 99;
                }
                int nMax = 1;
                for (int i = 0; i < theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits; i++)
                {
                  nMax *= 10;
                }
                return nMax - 1;
              }
              if (nModel == SlpScaleModel.UNI7)
              {
                return 999999;
              }
              return 99999999;

            case MsgTextType.Coupon:
               // Coupons: none for IPEMZ and WPL5000 on Taiwan, two digits on AC3000 and MSCU4,
               // six on UNI7 and eight on any other model.
               if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
               {
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                {
                  return 0;
                }
               }
               if (nModel==SlpScaleModel.AC3000)
               {
                  return 99;
               }
               if (nModel==SlpScaleModel.MSCU4)
               {
                  return 99;
               }
               if (nModel == SlpScaleModel.UNI7)
               {
                 return 999999;
               }
               return 99999999;
               // AC4000 supports 8 digits, so no need to specify a MaxScaleRecNo.

            case MsgTextType.ExtraMsg2:
              // AC3000 and MSCU4 take six-digit ExtraMsg2 numbers on NZ/Aust setups and none
              // elsewhere; Taiwan IPEMZ and WPL5000 also take none; all others take eight digits.
              if (nModel == SlpScaleModel.AC3000 || nModel == SlpScaleModel.MSCU4)
              {
                if (SlpUtils.IsNzAust)
                {
                  return 999999;
                }
              }
               if ((nModel==SlpScaleModel.AC3000) || (nModel==SlpScaleModel.MSCU4))
               {
                  return 0;
               }
               if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
               {
                 if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                 {
                   return 0;
                 }
               }
               return 99999999;
               // AC4000 supports 8 digits, so no need to specify a MaxScaleRecNo.

            case MsgTextType.ExtraMsg3:
               // ExtraMsg3 is refused on AC3000, MSCU4, any model on NZ/Aust setups, and IPEMZ or
               // WPL5000 on Taiwan; all other cases allow eight digits.
               if ((nModel==SlpScaleModel.AC3000) || (nModel==SlpScaleModel.MSCU4) || SlpUtils.IsNzAust)
               {
                  return 0;
               }
               if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
               {
                 if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                 {
                   return 0;
                 }
               }
               return 99999999;
               // AC4000 supports 8 digits, so no need to specify a MaxScaleRecNo.

            case MsgTextType.Comment:
            case MsgTextType.StoreTemp:
            case MsgTextType.StoreInstruct:
              if (nTableId >= MsgTextType.FreeMsg1 && nTableId <= MsgTextType.FreeMsg4)
              {
                if (nModel == SlpScaleModel.AC4000 && SlpUtils.IsAusAlreza)
                {
                  return 99999999;
                }
              }
              // SR2000 and UNI7 allow six digits; IPEMZ allows six only when IsWm4000 reports true
              // and two otherwise, WPL5000 two; every other model gets 0 and receives none of
              // these types.
              if (nModel == SlpScaleModel.SR2000)
              {
                return 999999;
              }

              if (nModel == SlpScaleModel.UNI7)
              {
                return 999999;
              }

              if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
              {
                if (nModel == SlpScaleModel.IPEMZ && SlpUtils.IsWm4000(nModel))
                {
                  return 999999;
                }
                else return 99; 
              }

               return 0;

            case MsgTextType.FreeMsg1:
            case MsgTextType.FreeMsg2:
            case MsgTextType.FreeMsg3:
            case MsgTextType.FreeMsg4:
            case MsgTextType.FreeMsg5:
            case MsgTextType.FreeMsg6:
            case MsgTextType.FreeMsg7:
            case MsgTextType.FreeMsg8:
            case MsgTextType.FreeMsg9:
            case MsgTextType.FreeMsg10:
            case MsgTextType.FreeMsg11:
            case MsgTextType.FreeMsg12:
            case MsgTextType.FreeMsg13:
            case MsgTextType.FreeMsg14:
            case MsgTextType.FreeMsg15:
              // Overrides that open eight digits are checked first: FreeMsg1 to FreeMsg3 on BC4000
              // when IsHKChina, FreeMsg1 on AC4000 or BC4000 when IsSurefire or IsCyvoZa, and
              // FreeMsg1 to FreeMsg4 on AC4000 when IsAusAlreza.
              if (nTableId >= MsgTextType.FreeMsg1 && nTableId <= MsgTextType.FreeMsg3)
              {
                if (nModel == SlpScaleModel.BC4000)
                {
                  if (SlpUtils.IsHKChina)
                  {
                    return 99999999;
                  }
                }
              }
              if (SlpUtils.IsSurefire || SlpUtils.IsCyvoZa)
              {
                if (nModel == SlpScaleModel.AC4000 || nModel == SlpScaleModel.BC4000)
                {
                  if (nTableId == MsgTextType.FreeMsg1)
                  {
                    return 99999999;
                  }
                }
              }
              if (nTableId >= MsgTextType.FreeMsg1 && nTableId <= MsgTextType.FreeMsg4)
              {
                if (nModel == SlpScaleModel.AC4000 && SlpUtils.IsAusAlreza)
                {
                  return 99999999;
                }
              }
              // Without an override, SR2000 and UNI7 take six-digit free message numbers.
              if (nModel == SlpScaleModel.SR2000)
              {
                return 999999;
              }

              if (nModel == SlpScaleModel.UNI7)
              {
                return 999999;
              }
              // WPL5000 and IPEMZ for which IsWm4000 holds take six digits, other IPEMZ two; any
              // model not named gets 0.
              if ((nModel == SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
              {
                if (nModel == SlpScaleModel.IPEMZ && SlpUtils.IsWm4000(nModel))
                {
                  return 999999;
                }
                else if (nModel == SlpScaleModel.WPL5000)
                {
                  return 999999;
                }
                return 99;
              }

               return 0;

            case MsgTextType.Ingredients:
               // Ingredients: IPEMZ allows eight digits in Hong Kong and four elsewhere, SR2000
               // and WPL5000 four, all other models none.
               if (nModel==SlpScaleModel.IPEMZ)
               {
                  if (nCountryVersion==SlpCountryVersion.HongKong)
                  {
                     return 99999999;
                  }
                  else
                  {
                     return 9999;
                  }
               }
              else if ((nModel==SlpScaleModel.SR2000) || (nModel == SlpScaleModel.WPL5000))
              {
                return 9999;
              }
               return 0;


            case MsgTextType.FreeMsgName:
              // Free message names: 5 on SR2000 and IPEMZ, 20 on UNI7, 15 on WPL5000 (caught by
              // its own test first), none on other models.
              if (nModel==SlpScaleModel.SR2000)
              {
                return 5;
              }
              if (nModel == SlpScaleModel.UNI7)
              {
                return 20;
              }
              if (nModel == SlpScaleModel.WPL5000)
              {
                return 15;
              }
              if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
              {
                return 5;
              }
              return 0;

            case MsgTextType.PopMsg:
              // SR2000, IPEMZ and WPL5000 take three-digit pop numbers and UNI7 six; any other
              // model takes two digits on Taiwan and none elsewhere.
              if (nModel==SlpScaleModel.SR2000)
              {
                return 999;
              }
              if (nModel == SlpScaleModel.UNI7)
              {
                return 999999;
              }
              if ((nModel==SlpScaleModel.IPEMZ) || (nModel == SlpScaleModel.WPL5000))
              {
                return 999;
              }
               if (nCountryVersion == SlpCountryVersion.Taiwan)
               {
                  return 99;
               }
               return 0;

            case MsgTextType.Origin:
              // Origin messages go only to IPEMZ, SR2000 and WPL5000, with three digits.
              if ((nModel==SlpScaleModel.IPEMZ) || (nModel==SlpScaleModel.SR2000) || (nModel == SlpScaleModel.WPL5000))
               {
                  return 999;
               }
               return 0;

            case MsgTextType.DeptName:
            case MsgTextType.GroupName:
              // SR2000 and UNI7 always take four digits, BC4000 too outside China; after that only
              // IPEMZ and AC4000 reach the final 9999, and all other models get 0.
              if (nModel == SlpScaleModel.SR2000 || nModel == SlpScaleModel.UNI7)
              {
                return 9999;
              }
              if (nModel == SlpScaleModel.BC4000)
              {
                if (nCountryVersion != SlpCountryVersion.China)
                {
                  return 9999;
                }
              }
              if ((nModel != SlpScaleModel.IPEMZ) && (nModel != SlpScaleModel.AC4000))
              {
                return 0;
              }
              if (nModel == SlpScaleModel.WPL5000)
              {
                return 0;
              }
              return 9999;

               default:
                  return 0;
         }
      }

      //----------------------------------------------------------------------
      public int MaxDataLength
      {
         get 
         {
            // Instance shortcut for the generic limit of this table's type; AddTableFields doubles
            // it to size the DescText column.
            return GetMaxDataLength(m_nTableId);
         }
      }

      //----------------------------------------------------------------------
      public static int GetMaxDataLength(MsgTextType nTableId)
      {
         // Model-independent limit that relies on the MsgTextType order, each test catching what
         // earlier ones left: ExtraMsg1 and ExtraMsg2 get 6500, and every later type up to
         // FreeMsg5 (ExtraMsg3, Coupon, Comment, FreeMsg1 to FreeMsg5) gets 1300.
         if (nTableId <= MsgTextType.ExtraMsg2)
            return nMaxExMsg12LengthUni9EnableFlag;

         if (nTableId <= MsgTextType.FreeMsg5)
            return nMaxFreeMsgLength;
         if (nTableId == MsgTextType.FreeMsgName)
            return nMaxFreeMsgNameLength;

         // StoreTemp to StoreInstruct is tested as a range, so any type placed between them in the
         // enum would also get 300.
         if (nTableId >= MsgTextType.StoreTemp && nTableId <= MsgTextType.StoreInstruct)
            return nMaxShortMsgLength;

         if (nTableId == MsgTextType.PopMsg)
            return nMaxPopMsgLength;
         if (nTableId == MsgTextType.Origin)
            return nMaxPopMsgLength;

         if (nTableId >= MsgTextType.DeptName && nTableId <= MsgTextType.GroupName)
            return nMaxDeptNameLength;
            
         // Types matched by none of the tests, such as FreeMsg6 to FreeMsg15, fall back to 2300.
         return nMaxMsgLength;
      }

      public static int MaxScaleDataLength(SlpScale scale, SlpCountryVersion nCountryVersion, MsgTextType nTableId)
      {
        // Convenience overload that passes on only the scale's model.
        return MaxScaleDataLength(scale.m_nModel, nCountryVersion, nTableId);
      }

      public static int MaxScaleDataLength(SlpScaleModel nModel, SlpCountryVersion nCountryVersion, MsgTextType nTableId)
      {
        // When IsChinaBc4000 reports true for the model, it is replaced by AC4000XT, so the
        // AstraXT/AC4000XT branch supplies the limits.
        if (SlpUtils.IsChinaBc4000(nModel))
        {
          nModel = SlpScaleModel.AC4000XT;
        }
         // Per-model byte limit for a type, used both to validate text in IsTextLengthOk and to
         // cap descriptions in every serializer; inside each branch the order of the tests decides
         // which rule wins.
         switch (nModel)
         {
            case SlpScaleModel.AC4000:
            case SlpScaleModel.IPEMZ:
            case SlpScaleModel.BC4000:
              //for enable extend message ExtraMsg1 up to 2049 byte
              if (nModel == SlpScaleModel.BC4000 && MsgTextTable.IsUseByte2048ForBC4k(nTableId))
              {
                return nMaxExMsg1LengthBC4kEnableGSettingFlag;
              }


              // Coupons on AC4000, IPEMZ and BC4000 are 511 bytes, or 514 in NZ; this comes before
              // the Australian and free-message rules, so those never change coupon limits.
              if (nTableId == MsgTextType.Coupon && nCountryVersion != SlpCountryVersion.NZ)
              {
                return nMaxCouponLengthAc4000AstraXt;
              }
              else if (nTableId == MsgTextType.Coupon && nCountryVersion == SlpCountryVersion.NZ)
              { 
                return 514;
              }
              // AC4000 with IsAusAlreza raises FreeMsg1 to FreeMsg4 to 1025 bytes.
              if (nTableId >= MsgTextType.FreeMsg1 && nTableId <= MsgTextType.FreeMsg4)
              {
                if (nModel == SlpScaleModel.AC4000 && SlpUtils.IsAusAlreza)
                {
                  return nMaxAusElletorFreeMsg1234;
                }
              }
              // Australian ExtraMsg1 and ExtraMsg2 get 2049 on all three models of this branch.
              if (nTableId <= MsgTextType.ExtraMsg2)
              {
                if (nCountryVersion == SlpCountryVersion.Australia)
                {
                  switch (nModel)
                  {
                    case SlpScaleModel.AC4000:
                      return nMaxAusExMsg12Length;
                    case SlpScaleModel.BC4000:
                      return nMaxAusExMsg12Length;
                    case SlpScaleModel.IPEMZ:
                        return nMaxAusExMsg12Length;
                    default:
                      break;
                  }
                }
              }
              if (nTableId <= MsgTextType.ExtraMsg2)
              {
                if ((nCountryVersion == SlpCountryVersion.NotConnected) || (nCountryVersion == SlpCountryVersion.NotConnected))
                {
                  return nMaxMsgLengthAc4000;
                }
              }
              // Remaining types up to FreeMsg5 get 1026. Example: AC4000 in NZ with ExtraMsg3 is
              // not a coupon, not an Australian extra message, and ends here.
              if (nTableId <= MsgTextType.FreeMsg5)
              {
                return nMaxMsgLengthAc4000Emz;
              }
              if (nTableId == MsgTextType.FreeMsgName)
              {
                return nMaxFreeMsgNameLengthEmz;
              }
              if ((nTableId >= MsgTextType.StoreTemp) && (nTableId <= MsgTextType.StoreInstruct))
              {
                return nMaxShortMsgLengthEmz;
              }
              if (nTableId == MsgTextType.PopMsg)
              {
                return nMaxPopMsgLengthEmz;
              }
              if (nTableId == MsgTextType.Origin)
              {
                return nMaxOriginMsgLengthEmz;
              }
              // Department and group names are 29 bytes, or 42 in NZ.
              if ((nTableId >= MsgTextType.DeptName) && (nTableId <= MsgTextType.GroupName) && nCountryVersion != SlpCountryVersion.NZ)
              {
                return nMaxDeptNameLengthEmz;
              }
              else if ((nTableId >= MsgTextType.DeptName) && (nTableId <= MsgTextType.GroupName) && nCountryVersion == SlpCountryVersion.NZ)
              {
                return nMaxDeptNameLengthNzBC4000;
              }
              // Types after the name range and FreeMsg6 to FreeMsg15 also get 1026.
              return nMaxMsgLengthAc4000Emz;

            case SlpScaleModel.WPL5000:
              // Everything other than names, pop and origin messages and the store texts,
              // including extra messages and coupons, uses the 519-byte free-message limit.
              if (nTableId == MsgTextType.FreeMsgName)
              {
                return nMaxFreeMsgNameLengthWpl5000;
              }
              if (nTableId == MsgTextType.PopMsg || nTableId == MsgTextType.Origin)
              {
                return nMaxPopMsgLengthWpl5000;
              }
              if (nTableId == MsgTextType.StoreInstruct || nTableId == MsgTextType.StoreTemp)
              {
                return nMaxStoreTempMsgLengthWpl5000;
              }

              return nMaxFreeMsgLengthWpl5000;

            case SlpScaleModel.SR2000:
               // SR2000 gives ExtraMsg1 and ExtraMsg2 2048, ExtraMsg3 1025, coupons 1025, free
               // messages 1025, names 19, pop messages 81, departments and groups 30.
               if ((nTableId == MsgTextType.ExtraMsg1) || (nTableId==MsgTextType.ExtraMsg2))
               {
                  return nMaxExMsg12LengthSr2000;
               }
               if (nTableId == MsgTextType.ExtraMsg3)
               {
                  return nMaxExMsg3LengthSr2000;
               }
              // Ingredients share the 1025 coupon limit only on Taiwan; elsewhere they fall
              // through to the 2048 default.
              if ((nTableId == MsgTextType.Coupon) || (nTableId == MsgTextType.Ingredients && (nCountryVersion == SlpCountryVersion.Taiwan)))
                {
                  return nMaxCouponLengthSr2000;
                }
               if ((nTableId >= MsgTextType.FreeMsg1) && (nTableId <= MsgTextType.FreeMsg5))
               {
                  return nMaxFreeMsgLengthSr2000;
               }               
               if (nTableId == MsgTextType.FreeMsgName)
               {
                  return nMaxFreeMsgNameLengthSr2000;
               }
               if (nTableId == MsgTextType.PopMsg)
               {
                  return nMaxPopMsgLengthSr2000;
               }
               if ((nTableId == MsgTextType.DeptName) || (nTableId == MsgTextType.GroupName))
               {
                  return nMaxDeptGroupLengthSr2000;
               }
               // Comments are 1025 on Taiwan; elsewhere they also reach the 2048 default.
               if (nTableId == MsgTextType.Comment && nCountryVersion == SlpCountryVersion.Taiwan)
               {
                  return nMaxCommentLengthSr2000;
               }
               if (nTableId == MsgTextType.Origin)
               {
                 return nMaxOriginMsgLengthSr2000; 
               }
               return nMaxMsgLengthSr2000;

            case SlpScaleModel.UNI7:
              // UNI7: department and group names come first at 29; in Australia ExtraMsg1,
              // ExtraMsg2, FreeMsg14 and FreeMsg15 get 2049; ExtraMsg3 is 1023 and everything else
              // 2049.
              if (nTableId == MsgTextType.DeptName || nTableId == MsgTextType.GroupName)
              {
                return nMaxDeptGroupLengthUni7;
              }
              if (((nTableId <= MsgTextType.ExtraMsg2) || (nTableId == MsgTextType.FreeMsg14) || (nTableId == MsgTextType.FreeMsg15)) && nCountryVersion == SlpCountryVersion.Australia)
                {
                  return nMaxAusExMsg12Length;
                }
               if (nTableId == MsgTextType.ExtraMsg3)
               {
                  return nMaxExMsg3LengthUni7;
               }
               return nMaxMsgLengthUni7;

            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
              // Types before Coupon, i.e. the extra messages, get 1026, Coupon 511 and PopMsg 15;
              // anything else 1026.
              if (nTableId < MsgTextType.Coupon)
              {
                return nMaxMsgLengthAc4000Emz;
              }
              if (nTableId == MsgTextType.Coupon)
              {
                return nMaxCouponLengthAc4000AstraXt;
              }
               if (nTableId == MsgTextType.PopMsg)
               {
                  return nMaxPopMsgLengthAstraXt;
               }
               return nMaxMsgLengthAc4000Emz;

            case SlpScaleModel.AC3000:
            case SlpScaleModel.MSCU4:
              // On NZ/Aust setups ExtraMsg2 gets 1200 and every other type 2000 in Australia or
              // 150 otherwise; outside NZ/Aust all types get 1000, except Taiwan pop messages at
              // 16.
              if (SlpUtils.IsNzAust)
              {
                if (nTableId == MsgTextType.ExtraMsg2)
                {
                  return nMaxNzIngredAc3000;
                }
                if (nCountryVersion == SlpCountryVersion.Australia)
                {
                  return nMaxAusExMsgAc3000;
                }
                return nMaxNzExMsgAc3000;
              }
               if (nCountryVersion == SlpCountryVersion.Taiwan)
               {
                  if (nTableId == MsgTextType.PopMsg)
                  {
                     return nMaxTaiwanPopMsgAc3000;
                  }
                  return nMaxExMsgAc3000;
               }
               return nMaxExMsgAc3000;

            case SlpScaleModel.WMAI:
            case SlpScaleModel.UNI9:
            case SlpScaleModel.UNI8:
            case SlpScaleModel.UNI10:
            case SlpScaleModel.WMMICRO:
              // UNI8, UNI9 and UNI10 raise ExtraMsg1 and ExtraMsg2 to 6500 when general setting 59
              // is on; WMAI and WMMICRO never do.
              if (nModel == SlpScaleModel.UNI10 || nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.UNI8)
              {
                if (nTableId <= MsgTextType.ExtraMsg2 && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(59))
                {
                  return nMaxExMsg12LengthUni9EnableFlag;
                }
              }
               // ExtraMsg3, Coupon and all fifteen free messages are 1022 bytes; names 18, pop
               // messages and department names 80, group names 28, and anything left, including
               // ExtraMsg1 and ExtraMsg2 without the setting, 4096.
               if (nTableId == MsgTextType.ExtraMsg3 || nTableId == MsgTextType.Coupon)
               {
                  return nMaxExMsg3LengthUni9;
               }
               if (nTableId >= MsgTextType.FreeMsg1 && nTableId <= MsgTextType.FreeMsg15)
               {
                  return nMaxExMsg3LengthUni9;
               }
               if (nTableId == MsgTextType.FreeMsgName)
               {
                  return nMaxFreeMsgNameLengthUni9;
               }
               if (nTableId == MsgTextType.PopMsg || nTableId == MsgTextType.DeptName)
               {
                  return nMaxPopMsgLengthUni9;
               } 
               if (nTableId == MsgTextType.GroupName)
               {
                  return nMaxGroupNameLengthUni9;
               }
               return nMaxExMsgLength;

            default:
               // Models not listed get 1026.
               return nMaxMsgLengthAc4000Emz;
         }
      }

      //----------------------------------------------------------------------
      public static bool IsTextLengthOk(MsgTextType nTableId, string sDescText, out int nMaxLen)
      {
         //--- Test frame text length for all EMZ scales ----------------------
         bool bLessData;
         // Tests the text against every scale type present in the system and returns false at the
         // first one it does not fit. nMaxLen holds the limit of the last check run, so after
         // false it is the limit that failed; with no matching scale type it stays 0.
         int nOffset=0;
         // Scratch buffer the Write*Description calls encode into; its contents are never read,
         // only the bLessData flag counts. Each block resets nOffset to 0 so every model is
         // measured from the start of the buffer.
         byte[] aData = new byte[nMaxDescLengthDB];
         SlpCountryVersion nVersion = theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
         // Encoding chosen by the configured country; the Net4 block below measures with UTF-8
         // instead.
         Encoding nEncoding = SlpDescTextUtils.GetEncoding(nVersion);
         nMaxLen = 0; 
         
         // AC3000 and MSCU4 share one check, using the AC3000 limit and the ID/ENQ encoding.
         if ((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC3000)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.MSCU4)))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.AC3000, nVersion, nTableId);
            // Cheap guard repeated in every block: text whose character count is at least twice
            // the generic limit is refused before any encoding. Example: PopMsg's generic limit is
            // 128, so 256 characters or more fail.
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            if (nTableId == MsgTextType.PopMsg)
            {
               // Pop messages lose their font codes before measuring; since sDescText itself is
               // reassigned, every later block also sees the stripped text.
               sDescText = SlpDescTextUtils.StripFontTypeCodes(sDescText);
            }
            // The writer sets bLessData when the encoded text did not fit into nMaxLen bytes.
            SlpConvert.WriteIdEnqDescription(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
         nOffset = 0;
         // AC4000XT is measured in the AstraXT encoding with its own limit.
         if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000XT))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.AC4000XT, nVersion, nTableId);
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            SlpConvert.WriteAstraXtDescription(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
         nOffset = 0;
         // If BC4000 attached on China
         if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China)
         {
           if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))
           {
             if (!IsUseByte2048ForBC4k(nTableId))
             {
               nMaxLen = MaxScaleDataLength(SlpScaleModel.BC4000, nVersion, nTableId);
               if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
               {
                 return false;
               }
               SlpConvert.WriteAstraXtDescription(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
               if (bLessData)
               {
                 return false;
               }
             }
           }
         }
         nOffset = 0;
         if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AstraXT))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.AstraXT, nVersion, nTableId);
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            if (nTableId == MsgTextType.PopMsg)
            {
               sDescText = SlpDescTextUtils.StripFontTypeCodes(sDescText);
            }
            SlpConvert.WriteAstraXtDescription(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
         nOffset = 0;
         // AC4000, or a BC4000 outside China when the expanded ExtraMsg1 limit does not apply, is
         // measured in the AC4000 encoding.
         if ((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000)) ||
           ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.China) && ( (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000)) && !IsUseByte2048ForBC4k(nTableId))))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.AC4000, nVersion, nTableId);
            // For extra messages and coupons the length reported by GetScaleDescTextLength must
            // also fit, in addition to the encoded-write test below.
            if (nTableId <= MsgTextType.ExtraMsg3 || nTableId == MsgTextType.Coupon)
            {
               // ID Conversion bytes get lost in round trip
               if (SlpConvert.GetScaleDescTextLength(nEncoding, sDescText, SlpScaleModel.AC4000) > nMaxLen)
               {
                  return false;
               }
            }
            if (sDescText.Length >= GetMaxDataLength(nTableId) *2)
            {
               return false;
            }
            SlpConvert.WriteAc4000Description(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
         nOffset = 0;
         // IPEMZ uses the GetScaleDescTextLength test for extra messages and coupons, then
         // EmzScaleDataLength for every type.
         if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IPEMZ))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.IPEMZ, nVersion, nTableId);
            if (nTableId <= MsgTextType.ExtraMsg3 || nTableId == MsgTextType.Coupon)
            {
               // ID Conversion bytes get lost in round trip
               if (SlpConvert.GetScaleDescTextLength(nEncoding, sDescText, SlpScaleModel.IPEMZ) > nMaxLen)
               {
                  return false;
               }
            }
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            // This test refuses text whose length equals the limit, not only longer text.
            if (SlpConvert.EmzScaleDataLength(nEncoding, sDescText) >=nMaxLen)
            {
               return false;
            }
         }
         nOffset = 0;
         if (theApp.theSetup.SysTypeExist(SlpScaleModel.WPL5000))
         {
           nMaxLen = MaxScaleDataLength(SlpScaleModel.WPL5000, nVersion, nTableId);
           if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
           {
             return false;
           }
           SlpConvert.WriteWPL5000Description(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
           if (bLessData)
           {
             return false;
           }
         }
         nOffset = 0;
         if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.SR2000, nVersion, nTableId);
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            // SR2000 pop messages may hold at most 39 characters of plain text, counted after
            // removing CR LF pairs.
            if (nTableId == MsgTextType.PopMsg && SlpDescTextUtils.GetAsText(sDescText).Replace("\r\n","").Length >39)
            {
               return false;
            }

            SlpConvert.WriteAc4000Description(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
       

         // Any Net4-family model is measured with the UNI9 limit and UTF-8; this block runs no
         // encoded write, only the scale-length and character-count guards.
         if (((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI9)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMAI)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI10)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMMICRO))))
         {
            nMaxLen = MaxScaleDataLength(SlpScaleModel.UNI9, nVersion, nTableId); 
            if (nTableId <= MsgTextType.ExtraMsg3 || nTableId == MsgTextType.Coupon)
            {
               // ID Conversion bytes get lost in round trip
               if (SlpConvert.GetScaleDescTextLength(Encoding.UTF8, sDescText, SlpScaleModel.UNI9) > nMaxLen)
               {
                  return false;
               }
            }
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
         }
         // Runs whenever the expanded BC4000 ExtraMsg1 applies, on any country, and checks against
         // 2049.
         nOffset = 0;
         if (IsUseByte2048ForBC4k(nTableId))
         {
           nMaxLen = MaxScaleDataLength(SlpScaleModel.BC4000, nVersion, nTableId);
           if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
           {
             return false;
           }
           SlpConvert.WriteAc4000Description(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
           if (bLessData)
           {
             return false;
           }
         }

         nOffset = 0;
         if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7))
         {
           nMaxLen = MaxScaleDataLength(SlpScaleModel.UNI7, nVersion, nTableId);
            if (nTableId <= MsgTextType.ExtraMsg3 || nTableId == MsgTextType.Coupon)
            {
               // ID Conversion bytes get lost in round trip
               if (SlpConvert.GetScaleDescTextLength(nEncoding, sDescText, SlpScaleModel.UNI7) > nMaxLen)
               {
                  return false;
               }
            }
            if (sDescText.Length >= GetMaxDataLength(nTableId) * 2)
            {
               return false;
            }
            // UNI7 pop messages may hold at most 511 characters of plain text, CR LF pairs not
            // counted.
            if (nTableId == MsgTextType.PopMsg && SlpDescTextUtils.GetAsText(sDescText).Replace("\r\n","").Length > nMaxCouponLengthAc4000AstraXt)
            {
               return false;
            }
            SlpConvert.WriteAc4000Description(nEncoding, aData, ref nOffset, sDescText, nMaxLen, out bLessData);
            if (bLessData) 
            {
               return false;
            }
         }
         // True when every applicable check passed, or when none of the listed scale types exists.
         return true;
      }

      //----------------------------------------------------------------------
      public static bool IsMsgTable(SlpDataTableId nTableId)
      {
         // Message tables occupy the SlpDataTableId range from ExtraMsg1 up to, but not including,
         // DeptGroupSr2000.
         return ((nTableId >= SlpDataTableId.ExtraMsg1) && (nTableId < SlpDataTableId.DeptGroupSr2000));
      }

      //----------------------------------------------------------------------
      public static MsgTextType GetMsgTextType(SlpDataTableId nTableId)
      {
         if (!IsMsgTable(nTableId))
         {
            return MsgTextType.None;
         }
         // The offset from ExtraMsg1 becomes a MsgTextType value counted from 1, so the ExtraMsg1
         // table gives 1 and the table three places later gives 4; both enums must list the
         // message tables in the same order.
         return (MsgTextType)(1+((int)nTableId-(int)SlpDataTableId.ExtraMsg1));
      }

      //----------------------------------------------------------------------
      public int GetEmzCommsTableIndex(SlpCommsSerialize ar, MsgTextType nTableId)
      {
         // If custom message, no comms
         if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
         {
            // A 0 index tells every caller the type is not sent; the send and request paths detect
            // it as 1000 + 0 or 2000 + 0.
            return 0;
         }

         // Model and country overrides come before the common table, so on AC4000 with IsAusAlreza
         // FreeMsg1 to FreeMsg4 use 42 to 45 instead of the indexes computed below.
         if (ar.Model == SlpScaleModel.AC4000 && SlpUtils.IsAusAlreza)
         {
           switch (nTableId)
           {
             case MsgTextType.FreeMsg1:
               return 42;
             case MsgTextType.FreeMsg2:
               return 43;
             case MsgTextType.FreeMsg3:
               return 44;
             case MsgTextType.FreeMsg4:
               return 45;
           }
         }
         if (ar.Model == SlpScaleModel.BC4000 && SlpUtils.IsHKChina)
         {
           switch (nTableId)
           {
             case MsgTextType.FreeMsg1:
               return 7;
             case MsgTextType.FreeMsg2:
               return 8;
             case MsgTextType.FreeMsg3:
               return 9;
             default:
               break;
           }
         }
         // Fixed indexes for names, pop, origin, ingredients and store texts apply to every model
         // that uses this table.
         switch (nTableId)
         {
           case MsgTextType.FreeMsgName:
             return 9;
           case MsgTextType.PopMsg:
             return 11; 
           case MsgTextType.Origin:
             return 12; 
           case MsgTextType.StoreTemp:
             return 13;
           case MsgTextType.Ingredients:
             return 10;
           case MsgTextType.StoreInstruct:
             return 14;
           default:
             break;
         }
         // With IsSurefire or IsCyvoZa, FreeMsg1 on AC4000 and BC4000 uses index 6 instead of the
         // value the arithmetic below would give.
         if (SlpUtils.IsSurefire || SlpUtils.IsCyvoZa)
         {
           if (ar.Model == SlpScaleModel.AC4000 || ar.Model == SlpScaleModel.BC4000)
           {
             if (nTableId == MsgTextType.FreeMsg1)
             {
               return 6;
             }
           }
         }
         // Mapping by enum distance from ExtraMsg1: ExtraMsg1 gives 3, ExtraMsg2 4, ExtraMsg3 5
         // and Coupon 6, the same numbers GetEUBc4000CommsTableIndex returns.
         if ((nTableId <= MsgTextType.Coupon))
         {
           // ExtraMsg1..3 and Coupon
           return 3 + ((int)nTableId - (int)MsgTextType.ExtraMsg1);
         }
         // Counted from Comment: FreeMsg1 gives 4 up to FreeMsg5 at 8, the same indexes
         // GetSrCommsTableIndex uses for them.
         if ((nTableId <= MsgTextType.FreeMsg5))
         {  
           // Comment and FreeMsg1..5
           return 3 + ((int)nTableId - (int)MsgTextType.Comment); 
         }
         // With the type order listed in m_sTableName, DeptName is 22 places after Comment, so 3 +
         // 22 - 10 = 15 and GroupName 16, matching the EU BC4000 and SR2000 tables.
         if ((nTableId <= MsgTextType.GroupName))
         { 
           // DeptName and GroupName
           return 3 + ((int)nTableId - (int)MsgTextType.Comment) - 10; 
         }
         return 0;
      }

      //----------------------------------------------------------------------
      // EU BC4000 with new firmware support
      //----------------------------------------------------------------------
      public int GetEUBc4000CommsTableIndex(MsgTextType nTableId)
      {
        // Only extra messages, coupon and department or group names have an index here; every
        // other type returns 0 and is skipped by the callers.
        switch (nTableId)
        {
          case MsgTextType.ExtraMsg1:
            return 3;
          case MsgTextType.ExtraMsg2:
            return 4;
          case MsgTextType.ExtraMsg3:
            return 5;
          case MsgTextType.Coupon:
            return 6;
          case MsgTextType.DeptName:
            return 15;
          case MsgTextType.GroupName:
            return 16;
          default:
            return 0; 
        }
      }
      //----------------------------------------------------------------------
      public int GetSrCommsTableIndex(SlpCommsSerialize ar, MsgTextType nTableId)
      {
        // Also used for IPEMZ and AC4000 when IsWm4000 reports true. On NZ/Aust IPEMZ, ExtraMsg2
        // uses 46 and ExtraMsg3 gets 0, so it is not sent.
        if (ar.Model == SlpScaleModel.IPEMZ && SlpUtils.IsNzAust)
        {
          switch (nTableId)
          {
            case MsgTextType.ExtraMsg2:
              return 46;
            case MsgTextType.ExtraMsg3:
              return 0;
          }
        }
        if (ar.Model == SlpScaleModel.SR2000)
        {
          // SR2000 specifics: FreeMsgName and PopMsg break out to the common table below; Comment
          // is 3 when IsSr2000CT holds and 2 otherwise.
          switch (nTableId)
          {
            case MsgTextType.FreeMsgName:
            case MsgTextType.PopMsg:
              break;
            case MsgTextType.Comment:
              if (SlpUtils.IsSr2000CT())
              {
                return 3;
              }
              return 2;
            case MsgTextType.Ingredients:
              return 10;
            case MsgTextType.Origin:
              return 12;
            case MsgTextType.StoreTemp:
              return 13;
            case MsgTextType.StoreInstruct:
              return 14;
          }
        }
        // Common indexes; here ExtraMsg2, ExtraMsg3 and Coupon take 43 to 45 rather than the 4 to
        // 6 of the EMZ arithmetic, and Comment, Ingredients and the store texts get 0 unless the
        // SR2000 switch above returned.
        switch (nTableId)
        {
           case MsgTextType.ExtraMsg1:
              return 3;
           case MsgTextType.FreeMsg1:
              return 4;
           case MsgTextType.FreeMsg2:
              return 5;
           case MsgTextType.FreeMsg3:
              return 6;
           case MsgTextType.FreeMsg4:
              return 7;
           case MsgTextType.FreeMsg5:
              return 8;
           case MsgTextType.FreeMsgName:
              return 9;
           case MsgTextType.PopMsg:
              return 11;
           case MsgTextType.DeptName:
              return 15;
           case MsgTextType.GroupName:
              return 16;
           case MsgTextType.ExtraMsg2:
              return 43;
           case MsgTextType.ExtraMsg3:
              return 44;
           case MsgTextType.Coupon:
              return 45;
           default:
              return 0; 
        }
      }
      //----------------------------------------------------------------------
      public int GetUni7CommsTableIndex(SlpCommsSerialize ar, MsgTextType nTableId)
      {
        // FreeMsg1 to FreeMsg3 use 57 to 59 and FreeMsg6 to FreeMsg15 60 to 69, the same numbers
        // the Net4 paths use; Comment, Ingredients, Origin and the store texts are not listed and
        // return 0.
        switch (nTableId)
        {
          case MsgTextType.ExtraMsg1:
            return 3;
          case MsgTextType.ExtraMsg2:
            return 4;
          case MsgTextType.ExtraMsg3:
            return 5;
          case MsgTextType.Coupon:
            return 6;
          case MsgTextType.FreeMsg4:
            return 7;
          case MsgTextType.FreeMsg5:
            return 8;
          case MsgTextType.FreeMsgName:
            return 9;
          case MsgTextType.PopMsg:
            return 11;
          case MsgTextType.DeptName:
            return 15;
          case MsgTextType.GroupName:
            return 16;
          case MsgTextType.FreeMsg1:
            return 57;
          case MsgTextType.FreeMsg2:
            return 58;
          case MsgTextType.FreeMsg3:
            return 59;
          case MsgTextType.FreeMsg6:
            return 60;
          case MsgTextType.FreeMsg7:
            return 61;
          case MsgTextType.FreeMsg8:
            return 62;
          case MsgTextType.FreeMsg9:
            return 63;
          case MsgTextType.FreeMsg10:
            return 64;
          case MsgTextType.FreeMsg11:
            return 65;
          case MsgTextType.FreeMsg12:
            return 66;
          case MsgTextType.FreeMsg13:
            return 67;
          case MsgTextType.FreeMsg14:
            return 68;
          case MsgTextType.FreeMsg15:
            return 69;
          default:
            return 0; 
        }
      }
      //----------------------------------------------------------------------
      public int GetWpl5000CommsTableIndex(SlpCommsSerialize ar, MsgTextType nTableId)
      {
        // With IsSurefire or IsCyvoZa, ExtraMsg1 uses 53 and ExtraMsg2 3 before the common table;
        // otherwise no extra message and no coupon has an index on WPL5000.
        if (nTableId == MsgTextType.ExtraMsg1 && (SlpUtils.IsSurefire || SlpUtils.IsCyvoZa))
        {
          return 53;
        }
        if (nTableId == MsgTextType.ExtraMsg2 && (SlpUtils.IsSurefire || SlpUtils.IsCyvoZa))
        {
          return 3;
        }


        switch (nTableId)
        {
      
          case MsgTextType.Ingredients:
            return 3;
          case MsgTextType.FreeMsg1:
            return 4;
          case MsgTextType.FreeMsg2:
            return 5;
          case MsgTextType.FreeMsg3:
            return 6;
          case MsgTextType.FreeMsg4:
            return 7;
          case MsgTextType.FreeMsg5:
            return 8;
          case MsgTextType.FreeMsgName:
            return 9;
          case MsgTextType.PopMsg:
            return 11;
          case MsgTextType.Comment:
             return 12;
          case MsgTextType.Origin:
            return 13;
          case MsgTextType.StoreTemp:
            return 43;
          case MsgTextType.StoreInstruct:
             return 44;
          case MsgTextType.FreeMsg6:
            return 46;
          case MsgTextType.FreeMsg7:
            return 47;
          case MsgTextType.FreeMsg8:
            return 48;
          case MsgTextType.FreeMsg9:
            return 49;
          case MsgTextType.FreeMsg10:
            return 50;
          case MsgTextType.FreeMsg11:
            return 51;
          case MsgTextType.FreeMsg12:
            return 52;
          case MsgTextType.FreeMsg13:
            return 53;
          case MsgTextType.FreeMsg14:
            return 54;
          case MsgTextType.FreeMsg15:
            return 55;
          default:
            return 0;
        }
      }
      //----------------------------------------------------------------------
      private MsgTextType GetEMZTableIndex(MsgTextType emz_tableid)
      {
         // Reads the four slot settings; each must stay within 0 to 9 because it indexes the
         // ten-entry aExMsg array below.
         int nNumExMsg1 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg1;
         int nNumExMsg2 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg2;
         int nNumExMsg3 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg3;
         int nNumCoupon = theApp.theSetup.m_GeneralSettings.m_nNumCoupon;

         // Slot 0 means no remapping; slots 1 to 9 pick FreeMsg1 to FreeMsg5, Ingredients,
         // Comment, StoreTemp or StoreInstruct. Example: m_nNumCoupon = 6 turns Coupon into
         // Ingredients.
         int[] aExMsg = new int[10] {0, (int)MsgTextType.FreeMsg1, (int)MsgTextType.FreeMsg2, (int)MsgTextType.FreeMsg3, (int)MsgTextType.FreeMsg4, 
                                           (int)MsgTextType.FreeMsg5, (int)MsgTextType.Ingredients, (int)MsgTextType.Comment, (int)MsgTextType.StoreTemp, (int)MsgTextType.StoreInstruct};
         int msg_idx = 0;

         switch (emz_tableid)
          {
            case MsgTextType.Coupon:
               msg_idx = aExMsg[nNumCoupon];
               break;

            case MsgTextType.ExtraMsg1:
              msg_idx = aExMsg[nNumExMsg1];
               break;

             case MsgTextType.ExtraMsg2:
              msg_idx = aExMsg[nNumExMsg2];
               break;

            case MsgTextType.ExtraMsg3:
              msg_idx = aExMsg[nNumExMsg3];
               break;

            default:
               return emz_tableid;
            }

         // A slot of 0 leaves the type unchanged.
         if (msg_idx>0)
         {
            return (MsgTextType)msg_idx;
         }
         return emz_tableid;
      }

      //----------------------------------------------------------------------
      public MsgTextType GetMappedTableId(SlpScale scale)
      {         
         // Taiwan and Hong Kong on IPEMZ, SR2000 and WPL5000 use only the slot mapping of
         // GetEMZTableIndex; the custom map settings below are not read for them.
         if ((scale.m_nModel==SlpScaleModel.IPEMZ) || (scale.m_nModel==SlpScaleModel.SR2000) || (scale.m_nModel == SlpScaleModel.WPL5000))
         {
            // On Taiwan and Hong Kong, mapping of ExtraMessage and FreeMessage fields must be taken into account
            // Taiwan maps these messages to ID Coupons, MISC Comments and "Product" description instead
            if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion==SlpCountryVersion.Taiwan) ||
              (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong))
            {
               return GetEMZTableIndex(m_nTableId);
            }
         }

         // Custom mapping of ExtraMsg/Comments/Product Description fields
         if (m_nTableId == theApp.theSetup.m_GeneralSettings.m_MapCoupon)
         {
            // The map settings are compared in the order Coupon, ExtraMsg1, ExtraMsg2, ExtraMsg3,
            // so if this table's type is named in more than one, the first match wins.
            return MsgTextType.Coupon;
         }
         else if (m_nTableId == theApp.theSetup.m_GeneralSettings.m_MapExMsg1)
         {
            return MsgTextType.ExtraMsg1;
         }
         else if (m_nTableId == theApp.theSetup.m_GeneralSettings.m_MapExMsg2)
         {
            return MsgTextType.ExtraMsg2;
         }
         else if (m_nTableId == theApp.theSetup.m_GeneralSettings.m_MapExMsg3)
         {
            return MsgTextType.ExtraMsg3;
         }
         // A type named by no map setting is sent as itself.
         return m_nTableId;
      }
      //----------------------------------------------------------------------
      public override void AddTableFields()
      {
         // Each column is registered with an explicit MSG_FIELDS index; Name is 250 wide while
         // DescText gets twice MaxDataLength, e.g. 2 x 6500 = 13000 for ExtraMsg1 and 2 x 128 =
         // 256 for PopMsg.
         AddField("Message_No", dbType.dbInteger, (int)MSG_FIELDS.MESSAGE_NO);
         AddField("LabelNo", dbType.dbShortInt, (int)MSG_FIELDS.LABELNO);
         AddField("DescLen", dbType.dbShortInt, (int)MSG_FIELDS.DESCLEN);
         AddField("Name", dbType.dbText, (int)MSG_FIELDS.NAME, 250);
         AddField("DescText", dbType.dbLongBinary, (int)MSG_FIELDS.DESCRIPTION, 2*MaxDataLength);
         AddField("WindowsFontId", dbType.dbShortInt, (int)MSG_FIELDS.WINDOWSFONTID);
      }



      //---------------------------------------------------------------------
      public override SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale, FileStream outStream)
      {
         // Writes nothing and returns OK unless Digi comms is active, the command sends, and this
         // is the ExtraMsg2 table; in that case the whole output comes from the PLU table's
         // DoDigiPluComms.
         SlpErrCode nErrCode=SlpErrCode.OK;

         if (SlpUtils.IsDigiComms())
         {
            if (cmd.IsSendCmd)
            {
               if (m_nTableIdx == (int)SlpDataTableId.ExtraMsg2)
               {
                  // Only one thread at a time can run the PLU export through this table instance.
                  lock(this)
                  {
                     int nIndex;
                     SlpDb db = theApp.GetDbById(cmd.m_nDbId, out nIndex);
                     SlpDbServerTable serverTable = db.GetServerTable((int)SlpDataTableId.Plu);
                     // If the database has no PLU server table, OK is returned without output.
                     if (serverTable!=null)
                     {
                        nErrCode = ((PluTable)serverTable.m_clientTable).DoDigiPluComms(cmd, scale, outStream);
                     }
                  }
               }
            }
         }
         return nErrCode;
      }
      //----------------------------------------------------------------------
      public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)     
      {
         // Extracts the record number from a received reply; EMZ-style models use the base
         // implementation, the others parse it here and refuse numbers IsValidRecNo rejects.
         int nOffset = 0;
         nRecNo = 0;
         MsgTextType nTableId = GetMappedTableId(scale);
         switch (scale.m_nModel)
         {
            case SlpScaleModel.AC4000:
            case SlpScaleModel.IPEMZ:
            case SlpScaleModel.SR2000:
            case SlpScaleModel.UNI7:
            case SlpScaleModel.WPL5000:
               return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
            case SlpScaleModel.BC4000:
              if (SlpUtils.IsChinaBc4000(scale.m_nModel))
              {
                // China BC4000 replies start with an 8-digit BCD number, read the same way as on
                // AstraXT.
                nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 8);
                if (IsValidRecNo(nRecNo))
                {
                  return SlpErrCode.OK;
                }
                return SlpErrCode.ScaleReceiveDataInvalid;
              }
              return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
               // Taiwan pop messages carry a 2-digit BCD number and all other types 8 digits, the
               // same widths the delete path writes.
               if (nTableId == MsgTextType.PopMsg && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
               }
               else
               {
                  nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 8);
               }
               if (IsValidRecNo(nRecNo))
               {
                  return SlpErrCode.OK;
               }
               return SlpErrCode.ScaleReceiveDataInvalid;
            case SlpScaleModel.AC3000:
            case SlpScaleModel.MSCU4:
               // AC3000 and MSCU4 replies are ASCII: after the skipped header the number is 6
               // digits for ExtraMsg1, ExtraMsg2 and NotConnected coupons, 2 digits for Australian
               // coupons; every other case is refused.
               UTF8Encoding nEncoding = new UTF8Encoding();
               // Extra message nnn
               if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NotConnected)
               {
                  nOffset = 2;    // skip command and code
               }
               else
               {
                  nOffset = 4;    // skip command code and language code
               }

               if (nTableId == MsgTextType.ExtraMsg1)
               {
                  nRecNo = SlpConvert.Ascii2Num(nEncoding, aRcvData, ref nOffset, 6);
               } 
               // Extra message nm
               else if (nTableId == MsgTextType.ExtraMsg2)
               {
                  nRecNo = SlpConvert.Ascii2Num(nEncoding, aRcvData, ref nOffset, 6);
               } 
               // Extra message nc
               else if ((nTableId == MsgTextType.Coupon) && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NotConnected))
               {
                  nRecNo = SlpConvert.Ascii2Num(nEncoding, aRcvData, ref nOffset, 6);
               } 
               else if ((nTableId == MsgTextType.Coupon) && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia))
               {
                 nRecNo = SlpConvert.Ascii2Num(nEncoding, aRcvData, ref nOffset, 2);
               }
               else
               {
                  return SlpErrCode.ScaleReceiveDataInvalid;
               }
               if (IsValidRecNo(nRecNo))
               {
                  return SlpErrCode.OK;
               }
               return SlpErrCode.ScaleReceiveDataInvalid;
         }
         // Models not handled above cannot report a record number.
         return SlpErrCode.ScaleReceiveDataInvalid;
      }

      //----------------------------------------------------------------------
      public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
      {
         // Decides whether a row goes to a scale and with which message number, and serializes it
         // into ar when it does; false means the row is skipped.
         nMsgNo = 0;
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

        // With IsZalviMex, coupons are never sent to AC3000 or MSCU4.
        if (SlpUtils.IsZalviMex && nTableId == MsgTextType.Coupon)
        {
          if (ar.Model == SlpScaleModel.AC3000 || ar.Model == SlpScaleModel.MSCU4)
          {
            return false;
          }
        }

        // Rows numbered above the scale's MaxScaleRecNo are skipped; a limit of 0 skips all of
        // them.
        if (nRecNo > MaxScaleRecNo(ar.m_Scale.m_nModel, ar.m_nCountryVersion, nTableId))
         {
            return false;
         }


         switch (ar.Model)
         {
            case SlpScaleModel.AC4000:
            case SlpScaleModel.IPEMZ:
              // IPEMZ or AC4000 for which IsWm4000 reports true use the SR2000 index table instead
              // of the EMZ one.
              if (SlpUtils.IsWm4000(ar.Model))
              {
                nMsgNo = 1000+GetSrCommsTableIndex(ar, nTableId);
                if (nMsgNo == 1000)
                {
                  return false;
                }
                SerializeScaleDataEmz(ar, row);
                break;
              }
               // Send numbers are 1000 plus the comms index, so exactly 1000 means the index was 0
               // and the type is not supported.
               nMsgNo = 1000 + GetEmzCommsTableIndex(ar, nTableId);
               if (nMsgNo == 1000)
               {
                  return false;
               }
               if ((nTableId == MsgTextType.PopMsg) && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  //EMZ Taiwan expands Pop Message to 80 bytes 
                  SerializePopDataEmz(ar, row);
               }
               else
               {
                  SerializeScaleDataEmz(ar, row);
               }
               break;
         case SlpScaleModel.SR2000:
            nMsgNo = 1000+GetSrCommsTableIndex(ar, nTableId);
            // SR2000 also refuses Comment, Ingredients, Origin, StoreTemp and StoreInstruct unless
            // IsSr2000CT holds.
            if (!IsCTSupportMsg(nTableId))
            {
              return false;
            }
            if (nMsgNo == 1000)
            {
               return false;
            }
            SerializeScaleDataEmz(ar, row);
            break;
         case SlpScaleModel.UNI7:
             nMsgNo = 1000 + GetUni7CommsTableIndex(ar, nTableId);
             if (nMsgNo == 1000)
             {
               return false;
             }
             SerializeScaleDataEmz(ar, row);
             break;
         case SlpScaleModel.WPL5000:
         nMsgNo = 1000 + GetWpl5000CommsTableIndex(ar, nTableId);
         if (nMsgNo == 1000)
         {
           return false;
         }
         SerializeScaleDataWpl5000(ar, row);
         break;
         case SlpScaleModel.BC4000:
              // China BC4000 follows the AstraXT layout with message number 31 plus the type
              // value; FreeMsg6 to FreeMsg15 are not sent.
              if (SlpUtils.IsChinaBc4000(ar.Model))
              {
                //ExtraMessage,FreeMessage:should be changed for BC4000 in china
                if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
                {
                  return false;
                }
                nMsgNo = 31 + (int)nTableId;
                SerializeScaleDataAstraXt(ar, row);
                break;
              }
               // Other BC4000 use the EU index table when IsEUComms holds and the EMZ table
               // otherwise.
               if (ar.Model == SlpScaleModel.BC4000 && SlpUtils.IsEUComms(ar))
               {
                 nMsgNo = 1000 + GetEUBc4000CommsTableIndex(nTableId);
               }
               else
               {
                 nMsgNo = 1000 + GetEmzCommsTableIndex(ar, nTableId);
               }
               if (nMsgNo == 1000)
               {
                 return false;
               }
                 SerializeScaleDataEmz(ar, row);
               break;
            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
               if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
               {
                  return false;
               }
               // AstraXT sends only extra messages and coupons, as 31 plus the type value, and on
               // Taiwan pop messages as 49; anything else is skipped.
               if (nTableId <= MsgTextType.Coupon)
               {
                  // Extra messages 1 to 3 and coupon
                  nMsgNo = 31+(int)nTableId;
                  SerializeScaleDataAstraXt(ar, row);
               }
               else if ((nTableId==MsgTextType.PopMsg) && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  // Product description for Taiwan only
                  nMsgNo = 49; 
                  SerializePopDataAstraXt(ar, row);
               }
               else
               {
                  return false;
               }
               break;
            case SlpScaleModel.AC3000:
            case SlpScaleModel.MSCU4:
               // AC3000 and MSCU4 numbers come from GetAc3000SendMsgNo, where 0 marks a type the
               // country does not send.
               nMsgNo = GetAc3000SendMsgNo(ar.m_nCountryVersion, nTableId);
               if (nMsgNo == 0)
               {
                  return false;
               }
               if ((nTableId == MsgTextType.PopMsg) && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  SerializePopDataAc3000(ar, row, nMsgNo);
               }
               else
               {
                  SerializeScaleDataAc3000(ar, row, nMsgNo, nTableId);
               }
               break;

            default:
               return false;
         }
         return true;
      }

      private bool IsCTSupportMsg(MsgTextType nTableId)
      {
        // Types outside the five listed are always accepted; the five need IsSr2000CT to hold.
        switch (nTableId)
        {
          case MsgTextType.Comment:
          case MsgTextType.Ingredients:
          case MsgTextType.Origin:
          case MsgTextType.StoreTemp:
          case MsgTextType.StoreInstruct:
            if (!SlpUtils.IsSr2000CT())
            {
              return false;
            }
            break;
        }
        return true;
      }
      //----------------------------------------------------------------------
      public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
      {
         // Builds a delete request carrying only the record number; the message number is the bare
         // comms index, without the 1000 offset used when sending.
         nMsgNo = 0;
         // For the specified database, what is the mapped table index?
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

         // Numbers above the scale limit were never sent, so no delete is issued for them.
         if (nSendRecNo > MaxScaleRecNo(ar.m_Scale.m_nModel, ar.m_nCountryVersion, nTableId))
         {
            return false;
         }

         switch (ar.Model)
         {
            case SlpScaleModel.IPEMZ:
              if (SlpUtils.IsWm4000(ar.Model))
              {
                nMsgNo = GetSrCommsTableIndex(ar, nTableId);
                if (nMsgNo == 0)
                {
                  return false;
                }
                SerializeEmzValueDirect(ar, nSendRecNo);
                break;
              }
               nMsgNo = GetEmzCommsTableIndex(ar, nTableId);
               if (nMsgNo == 0)
               {
                  return false;
               }
               SerializeEmzValueDirect(ar, nSendRecNo);
               break;
            case SlpScaleModel.AC4000:
               nMsgNo = GetEmzCommsTableIndex(ar, nTableId);
               if (nMsgNo == 0)
               {
                  return false;
               }
               SerializeEmzValueDirect(ar, nSendRecNo);
               break;
            case SlpScaleModel.SR2000:
               nMsgNo = GetSrCommsTableIndex(ar, nTableId);
               if (!IsCTSupportMsg(nTableId))
               {
                 return false;
               }
               if (nMsgNo == 0)
               {
                  return false;
               }
               SerializeEmzValueDirect(ar, nSendRecNo);
               break;
            case SlpScaleModel.UNI7:
               nMsgNo = GetUni7CommsTableIndex(ar, nTableId);
               if (nMsgNo == 0)
               {
                  return false;
               }
               SerializeEmzValueDirect(ar, nSendRecNo);
               break;
            case SlpScaleModel.WPL5000:
            nMsgNo = GetWpl5000CommsTableIndex(ar, nTableId);
            if (nMsgNo == 0)
            {
              return false;
            }
            SerializeEmzValueDirect(ar, nSendRecNo);
            break;
            case SlpScaleModel.BC4000:
              if (SlpUtils.IsChinaBc4000(ar.Model))
              {
                //ExtraMessage,FreeMessage:should be changed for BC4000 in china
                if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
                {
                  return false;
                }
                // China BC4000 deletes use 1 plus the type value, 30 below the send number,
                // followed by the record number as 8 BCD digits.
                nMsgNo = 1 + (int)nTableId;
                SerializeBcdValueDirect(ar, nSendRecNo, 8);
                break;
              }
               if (ar.Model == SlpScaleModel.BC4000 && SlpUtils.IsEUComms(ar))
               {
                 nMsgNo = (int)GetEUBc4000CommsTableIndex(nTableId);
               }
               else
               {
                 nMsgNo = GetEmzCommsTableIndex(ar, nTableId);
               }
               if (nMsgNo == 0)
               {
                 return false;
               }
               SerializeEmzValueDirect(ar, nSendRecNo);
               break;
            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
               if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
               {
                  return false;
               }
               if (nTableId <= MsgTextType.Coupon)
               {
                  // AstraXT extra messages and coupons are deleted as 1 plus the type value with
                  // an 8-digit BCD record number, again 30 below their send numbers.
                  nMsgNo = 1+(int)nTableId;
                  SerializeBcdValueDirect(ar, nSendRecNo, 8);
               }
               else if ((nTableId==MsgTextType.PopMsg) && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  //EMZ Taiwan expands Pop Message to 80 bytes 
                  nMsgNo = 18;
                  // Taiwan pop deletes carry only 2 BCD digits, the width ReadReceiveRecNo expects
                  // for these records.
                  SerializeBcdValueDirect(ar, nSendRecNo, 2);
               }
               else
               {
                  return false;
               }
               break;

            case SlpScaleModel.AC3000:
            case SlpScaleModel.MSCU4:
               // AC3000 delete numbers differ from the send numbers; GetAc3000DelMsgNo keeps their
               // table per country.
               nMsgNo = GetAc3000DelMsgNo(ar.m_nCountryVersion, nTableId);
               if (nMsgNo == 0)
               {
                  return false;
               }
               SerializeScaleDelAc3000(ar, nSendRecNo, nMsgNo, nTableId);
               break;
            default:
               return false;
         }
         return true;
      }

      //----------------------------------------------------------------------
      // For use with TcpIp only
      //----------------------------------------------------------------------
      public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
      {
         // Requests the records of a type from the scale; EMZ-style models use 2000 plus the comms
         // index and write the value 0, so an index of 0 yields 2000 and the request is refused.
         nMsgNo = 0;
         // For the specified database, what is the mapped table index?
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

         switch (ar.Model)
         {
            case SlpScaleModel.IPEMZ:
              if (SlpUtils.IsWm4000(ar.Model))
              {
                nMsgNo = 2000+GetSrCommsTableIndex(ar, nTableId);
                if (nMsgNo == 2000)
                {
                  return false;
                }
                ar.WriteValue("0,");
                break;
              }
               nMsgNo = 2000 + GetEmzCommsTableIndex(ar, nTableId);
               if (nMsgNo == 2000)
               {
                  return false;
               }
               ar.WriteValue("0,");
               break;
            case SlpScaleModel.AC4000:
               nMsgNo = 2000 + GetEmzCommsTableIndex(ar, nTableId);
               if (nMsgNo == 2000)
               {
                  return false;
               }
               ar.WriteValue("0,");
               break;
            case SlpScaleModel.SR2000:
            nMsgNo = 2000+GetSrCommsTableIndex(ar, nTableId);
            if (!IsCTSupportMsg(nTableId))
            {
              return false;
            }
            if (nMsgNo == 2000)
            {
               return false;
            }
            ar.WriteValue("0,");
            break;

            case SlpScaleModel.UNI7:
            nMsgNo = 2000 + GetUni7CommsTableIndex(ar, nTableId);
            if (nMsgNo == 2000)
            {
               return false;
            }
            ar.WriteValue("0,");
            break;
            case SlpScaleModel.WPL5000:
           nMsgNo = 2000 + GetWpl5000CommsTableIndex(ar, nTableId);
           if (nMsgNo == 2000)
           {
              return false;
           }
           ar.WriteValue("0,");
           break;

            case SlpScaleModel.BC4000:
              if (SlpUtils.IsChinaBc4000(ar.Model))
              {
                //ExtraMessage,FreeMessage:should be changed for BC4000 in china
                if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
                {
                  return false;
                }
                // China BC4000 and AstraXT requests use 51 plus the type value and an 8-digit BCD
                // zero; AstraXT asks for Taiwan pop messages with 69.
                nMsgNo = 51 + (int)nTableId;
                ar.WriteBcdValue(0, 8);
                break;
              }
               if (ar.Model == SlpScaleModel.BC4000 && SlpUtils.IsEUComms(ar))
               {
                 nMsgNo = 2000 + GetEUBc4000CommsTableIndex(nTableId);
               }
               else
               {
                 nMsgNo = 2000 + GetEmzCommsTableIndex(ar, nTableId);
               }
                 if (nMsgNo == 2000)
                 {
                   return false;
                 }
                 ar.WriteValue("0,");
               break;
        
            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
               if ((nTableId >= MsgTextType.FreeMsg6) && (nTableId <= MsgTextType.FreeMsg15))
               {
                  return false;
               }
               if (nTableId <= MsgTextType.Coupon)
               {
                  nMsgNo = 51+(int)nTableId;
               }
               else if ((nTableId==MsgTextType.PopMsg) && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  //EMZ Taiwan expands Pop Message to 80 bytes 
                  nMsgNo = 69;
               }
               else
               {
                  return false;
               }
               ar.WriteBcdValue(0, 8);
               break;

            case SlpScaleModel.AC3000:
               // Only AC3000 is handled, MSCU4 has no case and ends in false; ExtraMsg1 can be
               // requested as 51, and as 52 ExtraMsg2 in NZ or Coupon elsewhere, each written as a
               // fixed string starting with the same two digits.
               switch (ar.m_nCountryVersion)
               {
                  case SlpCountryVersion.NZ:
                     switch (nTableId)
                     {
                        case MsgTextType.ExtraMsg1:
                           nMsgNo = 51;
                           ar.WriteValue("51020000");
                           break;

                        case MsgTextType.ExtraMsg2:
                           nMsgNo = 52;
                           ar.WriteValue("52020000");
                           break;
                        default:
                           return false;
                     }
                     break;

                  default:
                     switch (nTableId)
                     {
                        case MsgTextType.ExtraMsg1:
                           nMsgNo = 51;
                           ar.WriteValue("51020000");
                           break;

                        case MsgTextType.Coupon:
                           nMsgNo = 52;
                           ar.WriteValue("52020000");
                           break;
                        default:
                           return false;
                     }
                     break;
               }
               break;

            case SlpScaleModel.WMAI:
            case SlpScaleModel.UNI9:
            case SlpScaleModel.UNI8:
            case SlpScaleModel.UNI10:
            case SlpScaleModel.WMMICRO:

               // Net4 requests are two text lines: first the name, count and message-number field
               // ids of the type, then the values 0, the scale's department number and 0. The
               // message numbers are the same ones GetScaleSendDataNet4 uses.
               switch (nTableId)
               {
                  case MsgTextType.ExtraMsg1:
                     nMsgNo = 3;
                     ar.WriteValue(":2627,");
                     ar.WriteValue(":3747,");
                     ar.WriteValue(":2628");
                     // Bytes 13 and 10 are CR and LF and end each text line.
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     // The department number is looked up by the id of the scale being addressed.
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.ExtraMsg2:
                     nMsgNo = 4;
                     ar.WriteValue(":2630,");
                     ar.WriteValue(":3748,");
                     ar.WriteValue(":2631");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.ExtraMsg3:
                     nMsgNo = 5;
                     ar.WriteValue(":2633,");
                     ar.WriteValue(":3749,");
                     ar.WriteValue(":2634");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.Coupon:
                     nMsgNo = 6;
                     ar.WriteValue(":2636,");
                     ar.WriteValue(":3750,");
                     ar.WriteValue(":2637");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  // Free messages 1 to 3 use 57 to 59 and 6 to 15 use 60 to 69, while FreeMsg4 and
                  // FreeMsg5 use 7 and 8.
                  case MsgTextType.FreeMsg1:
                     nMsgNo = 57;
                     ar.WriteValue(":0230,");
                     ar.WriteValue(":3751,");
                     ar.WriteValue(":0231");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg2:
                     nMsgNo = 58;
                     ar.WriteValue(":0233,");
                     ar.WriteValue(":3752,");
                     ar.WriteValue(":0234");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg3:
                     nMsgNo = 59;
                     ar.WriteValue(":0236,");
                     ar.WriteValue(":3753,");
                     ar.WriteValue(":0237");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg4:
                     nMsgNo = 7;
                     ar.WriteValue(":0239,");
                     ar.WriteValue(":3754,");
                     ar.WriteValue(":0240");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg5:
                     nMsgNo = 8;
                     ar.WriteValue(":0242,");
                     ar.WriteValue(":3755,");
                     ar.WriteValue(":0243");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg6:
                    nMsgNo = 60;
                     ar.WriteValue(":2597,");
                     ar.WriteValue(":3756,");
                     ar.WriteValue(":2598");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg7:
                    nMsgNo = 61;
                     ar.WriteValue(":2600,");
                     ar.WriteValue(":3757,");
                     ar.WriteValue(":2601");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg8:
                   nMsgNo = 62;
                     ar.WriteValue(":2603,");
                     ar.WriteValue(":3758,");
                     ar.WriteValue(":2604");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg9:
                   nMsgNo = 63;
                     ar.WriteValue(":2606,");
                     ar.WriteValue(":3759,");
                     ar.WriteValue(":2607");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg10:
                    nMsgNo = 64;
                     ar.WriteValue(":2609,");
                     ar.WriteValue(":3760,");
                     ar.WriteValue(":2610");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg11:
                   nMsgNo = 65;
                     ar.WriteValue(":2612,");
                     ar.WriteValue(":3761,");
                     ar.WriteValue(":2613");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg12:
                    nMsgNo = 66;
                     ar.WriteValue(":2615,");
                     ar.WriteValue(":3762,");
                     ar.WriteValue(":2616");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg13:
                  nMsgNo = 67;
                     ar.WriteValue(":2618,");
                     ar.WriteValue(":3763,");
                     ar.WriteValue(":2619");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg14:
                    nMsgNo = 68;
                     ar.WriteValue(":2621,");
                     ar.WriteValue(":3764,");
                     ar.WriteValue(":2622");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsg15:
                    nMsgNo = 69;
                     ar.WriteValue(":2624,");
                     ar.WriteValue(":3765,");
                     ar.WriteValue(":2625");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.FreeMsgName:
                    nMsgNo = 9;
                     ar.WriteValue(":3766,");
                     ar.WriteValue(":3767,");
                     ar.WriteValue(":3768");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.PopMsg:
                   nMsgNo = 11;
                     ar.WriteValue(":2639,");
                     ar.WriteValue(":3770,");
                     ar.WriteValue(":2640");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.DeptName:
                    nMsgNo = 15;
                     ar.WriteValue(":3771,");
                     ar.WriteValue(":3772,");
                     ar.WriteValue(":3773");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  case MsgTextType.GroupName:
                    nMsgNo = 16;
                     ar.WriteValue(":3775,");
                     ar.WriteValue(":3776,");
                     ar.WriteValue(":3777");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     ar.WriteValue("0,");
                     ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                     ar.WriteValue("0");
                     ar.WriteByteValue(13);
                     ar.WriteByteValue(10);
                     break;

                  default:
                     return false;
               }
               break;
            default:
               return false;
         }

         return true;
      }

      //----------------------------------------------------------------------
      // For use with TcpIp only
      //----------------------------------------------------------------------
      public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
      {
         // Same header and value lines as the Net4 branch of GetCommandRequestData, but with sDesc
         // as the third value instead of 0; the scale model is not checked here.
         nMsgNo = 0;

         // For the specified database, what is the mapped table index?
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

         switch (nTableId)
         {
            case MsgTextType.ExtraMsg1:
               nMsgNo = 3;
               ar.WriteValue(":2627,");
               ar.WriteValue(":3747,");
               ar.WriteValue(":2628");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.ExtraMsg2:
               nMsgNo = 4;
               ar.WriteValue(":2630,");
               ar.WriteValue(":3748,");
               ar.WriteValue(":2631");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.ExtraMsg3:
               nMsgNo = 5;
               ar.WriteValue(":2633,");
               ar.WriteValue(":3749,");
               ar.WriteValue(":2634");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.Coupon:
               nMsgNo = 6;
               ar.WriteValue(":2636,");
               ar.WriteValue(":3750,");
               ar.WriteValue(":2637");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg1:
               nMsgNo = 57;
               ar.WriteValue(":0230,");
               ar.WriteValue(":3751,");
               ar.WriteValue(":0231");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg2:
               nMsgNo = 58;
               ar.WriteValue(":0233,");
               ar.WriteValue(":3752,");
               ar.WriteValue(":0234");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg3:
               nMsgNo = 59;
               ar.WriteValue(":0236,");
               ar.WriteValue(":3753,");
               ar.WriteValue(":0237");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg4:
               nMsgNo = 7;
               ar.WriteValue(":0239,");
               ar.WriteValue(":3754,");
               ar.WriteValue(":0240");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg5:
               nMsgNo = 8;
               ar.WriteValue(":0242,");
               ar.WriteValue(":3755,");
               ar.WriteValue(":0243");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg6:
               nMsgNo = 60;
               ar.WriteValue(":2597,");
               ar.WriteValue(":3756,");
               ar.WriteValue(":2598");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg7:
               nMsgNo = 61;
               ar.WriteValue(":2600,");
               ar.WriteValue(":3757,");
               ar.WriteValue(":2601");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg8:
               nMsgNo = 62;
               ar.WriteValue(":2603,");
               ar.WriteValue(":3758,");
               ar.WriteValue(":2604");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg9:
               nMsgNo = 63;
               ar.WriteValue(":2606,");
               ar.WriteValue(":3759,");
               ar.WriteValue(":2607");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg10:
               nMsgNo = 64;
               ar.WriteValue(":2609,");
               ar.WriteValue(":3760,");
               ar.WriteValue(":2610");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg11:
               nMsgNo = 65;
               ar.WriteValue(":2612,");
               ar.WriteValue(":3761,");
               ar.WriteValue(":2613");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg12:
               nMsgNo = 66;
               ar.WriteValue(":2615,");
               ar.WriteValue(":3762,");
               ar.WriteValue(":2616");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg13:
               nMsgNo = 67;
               ar.WriteValue(":2618,");
               ar.WriteValue(":3763,");
               ar.WriteValue(":2619");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg14:
               nMsgNo = 68;
               ar.WriteValue(":2621,");
               ar.WriteValue(":3764,");
               ar.WriteValue(":2622");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsg15:
               nMsgNo = 69;
               ar.WriteValue(":2624,");
               ar.WriteValue(":3765,");
               ar.WriteValue(":2625");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.FreeMsgName:
               nMsgNo = 9;
               ar.WriteValue(":3766,");
               ar.WriteValue(":3767,");
               ar.WriteValue(":3768");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.PopMsg:
               nMsgNo = 11;
               ar.WriteValue(":2639,");
               ar.WriteValue(":3770,");
               ar.WriteValue(":2640");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.DeptName:
               nMsgNo = 15;
               ar.WriteValue(":3771,");
               ar.WriteValue(":3772,");
               ar.WriteValue(":3773");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            case MsgTextType.GroupName:
               nMsgNo = 16;
               ar.WriteValue(":3775,");
               ar.WriteValue(":3776,");
               ar.WriteValue(":3777");
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               ar.WriteValue("0,");
               ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
               ar.WriteValue(sDesc);
               ar.WriteByteValue(13);
               ar.WriteByteValue(10);
               break;

            default:
               return false;
         }

         return true;
      }
      //----------------------------------------------------------------------------
      public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
      {
         // For the specified database, what is the mapped table index?
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

         // Writes the four Net4 field ids of the type in the order name, field count, message
         // number, message; only the last two get the flag set, and those are the ids
         // GetFieldsIdNet4 maps to columns 0 and 4.
         switch (nTableId)
         {
            case MsgTextType.ExtraMsg1:
               SerializeFieldId(ar,"2627",false);// name  
               SerializeFieldId(ar,"3747",false);  // field count consist of message no, name and desc 
               SerializeFieldId(ar,"2628",true);  // Message No
               SerializeFieldId(ar,"2629",true);   // Message
               break;

            case MsgTextType.ExtraMsg2:
               SerializeFieldId(ar,"2630",false);// name  
               SerializeFieldId(ar,"3748",false);  // field count consist of message no, name and desc          
               SerializeFieldId(ar,"2631",true);  // Message No
               SerializeFieldId(ar,"2632",true);   // Message
               break;

            case MsgTextType.ExtraMsg3:
               SerializeFieldId(ar,"2633",false);// name  
               SerializeFieldId(ar,"3749",false);  // field count consist of message no, name and desc            
               SerializeFieldId(ar,"2634",true);  // Message No
               SerializeFieldId(ar,"2635",true);   // Message
               break;

            case MsgTextType.Coupon:
               SerializeFieldId(ar,"2636",false);// name  
               SerializeFieldId(ar,"3750",false);  // field count consist of message no, name and desc                   
               SerializeFieldId(ar,"2637",true);  // Message No
               SerializeFieldId(ar,"2638",true);   // Message
               break;

            case MsgTextType.FreeMsg1:
               SerializeFieldId(ar,"0230",false);// name  
               SerializeFieldId(ar,"3751",false);  // field count consist of message no, name and desc               
               SerializeFieldId(ar,"0231",true);  // Message No
               SerializeFieldId(ar,"0232",true);   // Message
               break;

            case MsgTextType.FreeMsg2:
               SerializeFieldId(ar,"0233",false);// name  
               SerializeFieldId(ar,"3752",false);  // field count consist of message no, name and desc                 
               SerializeFieldId(ar,"0234",true);  // Message No
               SerializeFieldId(ar,"0235",true);   // Message
               break;

            case MsgTextType.FreeMsg3:
               SerializeFieldId(ar,"0236",false);// name  
               SerializeFieldId(ar,"3753",false);  // field count consist of message no, name and desc              
               SerializeFieldId(ar,"0237",true);  // Message No
               SerializeFieldId(ar,"0238",true);   // Message
               break;

            case MsgTextType.FreeMsg4:
               SerializeFieldId(ar,"0239",false);// name  
               SerializeFieldId(ar,"3754",false);  // field count consist of message no, name and desc            
               SerializeFieldId(ar,"0240",true);  // Message No
               SerializeFieldId(ar,"0241",true);   // Message
               break;

            case MsgTextType.FreeMsg5:
               SerializeFieldId(ar,"0242",false);// name  
               SerializeFieldId(ar,"3755",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"0243",true);  // Message No
               SerializeFieldId(ar,"0244",true);   // Message
               break;

            case MsgTextType.FreeMsg6:
               SerializeFieldId(ar,"2597",false);// name  
               SerializeFieldId(ar,"3756",false);  // field count consist of message no, name and desc              
               SerializeFieldId(ar,"2598",true);  // Message No
               SerializeFieldId(ar,"2599",true);   // Message
               break;

            case MsgTextType.FreeMsg7:
               SerializeFieldId(ar,"2600",false);// name  
               SerializeFieldId(ar,"3757",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"2601",true);  // Message No
               SerializeFieldId(ar,"2602",true);   // Message
               break;

            case MsgTextType.FreeMsg8:
               SerializeFieldId(ar,"2603",false);// name  
               SerializeFieldId(ar,"3758",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"2604",true);  // Message No
               SerializeFieldId(ar,"2605",true);   // Message
               break;

            case MsgTextType.FreeMsg9:
               SerializeFieldId(ar,"2606",false);// name  
               SerializeFieldId(ar,"3759",false);  // field count consist of message no, name and desc            
               SerializeFieldId(ar,"2607",true);  // Message No
               SerializeFieldId(ar,"2608",true);   // Message
               break;

            case MsgTextType.FreeMsg10:
               SerializeFieldId(ar,"2609",false);// name  
               SerializeFieldId(ar,"3760",false);  // field count consist of message no, name and desc             
               SerializeFieldId(ar,"2610",true);  // Message No
               SerializeFieldId(ar,"2611",true);   // Message
               break;

            case MsgTextType.FreeMsg11:
               SerializeFieldId(ar,"2612",false);// name  
               SerializeFieldId(ar,"3761",false);  // field count consist of message no, name and desc              
               SerializeFieldId(ar,"2613",true);  // Message No
               SerializeFieldId(ar,"2614",true);   // Message
               break;

            case MsgTextType.FreeMsg12:
               SerializeFieldId(ar,"2615",false);// name  
               SerializeFieldId(ar,"3762",false);  // field count consist of message no, name and desc              
               SerializeFieldId(ar,"2616",true);  // Message No
               SerializeFieldId(ar,"2617",true);   // Message
               break;

            case MsgTextType.FreeMsg13:
               SerializeFieldId(ar,"2618",false);// name  
               SerializeFieldId(ar,"3763",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"2619",true);  // Message No
               SerializeFieldId(ar,"2620",true);   // Message
               break;

            case MsgTextType.FreeMsg14:
               SerializeFieldId(ar,"2621",false);// name  
               SerializeFieldId(ar,"3764",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"2622",true);  // Message No
               SerializeFieldId(ar,"2623",true);   // Message
               break;

            case MsgTextType.FreeMsg15:
               SerializeFieldId(ar,"2624",false);// name  
               SerializeFieldId(ar,"3765",false);  // field count consist of message no, name and desc          
               SerializeFieldId(ar,"2625",true);  // Message No
               SerializeFieldId(ar,"2626",true);   // Message
               break;

            case MsgTextType.FreeMsgName:
               SerializeFieldId(ar,"3766",false);// name  
               SerializeFieldId(ar,"3767",false);  // field count consist of message no, name and desc          
               SerializeFieldId(ar,"3768",true);  // Message No
               SerializeFieldId(ar,"3769",true);   // Message
               break;

            case MsgTextType.PopMsg:
               SerializeFieldId(ar,"2639",false);// name  
               SerializeFieldId(ar,"3770",false);  // field count consist of message no, name and desc          
               SerializeFieldId(ar,"2640",true);  // Message No
               SerializeFieldId(ar,"2641",true);   // Message
               break;

            case MsgTextType.DeptName:
               SerializeFieldId(ar,"3771",false);// name  
               SerializeFieldId(ar,"3772",false);  // field count consist of message no, name and desc           
               SerializeFieldId(ar,"3773",true);  // Message No
               SerializeFieldId(ar,"3774",true);   // Message
               break;

            case MsgTextType.GroupName:
               SerializeFieldId(ar,"3775",false);// name  
               SerializeFieldId(ar,"3776",false);  // field count consist of message no, name and desc          
               SerializeFieldId(ar,"3777",true);  // Message No
               SerializeFieldId(ar,"3778",true);   // Message
               break;

            default:
               return false;
         }

         // The value list must always end with a carriage control character,
         // because the value list was serialized in text mode.
         ar.WriteByteValue(13);
         ar.WriteByteValue(10);

         return true;
      }

      //----------------------------------------------------------
      private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
      {
         // Forwards with 0 as the last argument.
         SerializeFieldsId(ar,sVal,bIncFlag,0);
      }
      
      //----------------------------------------------------------
      private Int32 GetFieldsIdNet4(string sFieldId)
      {
         // Maps a received Net4 field id to a column: message-number ids give 0, message-text ids
         // give 4, and every other id, such as name or count ids, gives -1 and is ignored.
         Int32 res = -1;
         if (  
               (sFieldId == "2628")
            || (sFieldId == "2631")
            || (sFieldId == "2634")
            || (sFieldId == "2637")
            || (sFieldId == "0231")
            || (sFieldId == "0234")
            || (sFieldId == "0237")
            || (sFieldId == "0240")
            || (sFieldId == "0243")
            || (sFieldId == "2598")
            || (sFieldId == "2601")
            || (sFieldId == "2604")
            || (sFieldId == "2607")
            || (sFieldId == "2610")
            || (sFieldId == "2613")
            || (sFieldId == "2616")
            || (sFieldId == "2619")
            || (sFieldId == "2622")
            || (sFieldId == "2625")
            || (sFieldId == "3768")
            || (sFieldId == "2640")
            || (sFieldId == "3773")
            || (sFieldId == "3777")
            )
         {
            res = 0;
         }
         else if (  
                  (sFieldId == "2629")
               || (sFieldId == "2632")
               || (sFieldId == "2635")
               || (sFieldId == "2638")
               || (sFieldId == "0232")
               || (sFieldId == "0235")
               || (sFieldId == "0238")
               || (sFieldId == "0241")
               || (sFieldId == "0244")
               || (sFieldId == "2599")
               || (sFieldId == "2602")
               || (sFieldId == "2605")
               || (sFieldId == "2608")
               || (sFieldId == "2611")
               || (sFieldId == "2614")
               || (sFieldId == "2617")
               || (sFieldId == "2620")
               || (sFieldId == "2623")
               || (sFieldId == "2626")
               || (sFieldId == "3769")
               || (sFieldId == "2641")
               || (sFieldId == "3774")
               || (sFieldId == "3778")
               )
         {
            res = 4;
         }
         return res;
      }
      //----------------------------------------------------------

      public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
      {
         // Turns one received Net4 value line into a row: a first pass finds the record number,
         // the row is looked up or created, and a second pass copies the values into it.
         SlpErrCode nErrCode=SlpErrCode.OK;
         bool bStringValue;
         DataRow[] dataRows;
         Int32 iRes;
         nRecNo = 0;
         row = null;
         string str;
         try
         {
            // Only the first message-number field counts; if none arrives nRecNo stays 0.
            for (int i = 0; i < aFieldIdList.Count; i++)
            {
               iRes = GetFieldsIdNet4(aFieldIdList[i].ToString());
               if (iRes != -1)
               {
                  if (iRes == 0)
                  {  
                     // A value that is not a number throws here and ends as
                     // ScaleReceiveDataInvalid.
                     nRecNo = Convert.ToInt64(aValueList[i].ToString());
                     break;
                  }
               }
            }

            // Looks the number up in the in-memory table; the filter is built from the long value,
            // so it is always numeric.
            dataRows = dt.Select("Message_No = " + nRecNo.ToString());
            if (dataRows.Length > 0)
            {
               // In compare mode the stored row is left untouched: a new row gets defaults and the
               // stored data copied over it, and incoming values go into that copy.
               if (bCompare)
               {
                  DataRow newRow = dt.NewRow();
                  SetDefaults(newRow, nRecNo);
                  SlpDbServerTable.CopyRowData(newRow, dataRows[0]);
                  row = newRow;
               }
               else
               {
                  row = dataRows[0];
               }
            }
            else
            {
               // An unknown number gets a new row with defaults and is flagged as new.
               row = dt.NewRow();
               SetDefaults(row, nRecNo);
               bIsNew = true;
            }

            for (int i = 0; i < aFieldIdList.Count; i++)
            {
               iRes = GetFieldsIdNet4(aFieldIdList[i].ToString());
               if (iRes != -1)
               {
                  // Numeric values have plain and escaped double quotes removed before storing;
                  // descriptions go through ReadNet4Description.
                  bStringValue = IsStringValue(iRes);
                  if (!bStringValue)
                  {
                     str = aValueList[i].ToString();
                     str = str.Replace("\\\"", "");
                     str = str.Replace("\"", "");
                     SetValue(row, iRes, str);
                  }
                  else
                  {
                     str = aValueList[i].ToString();
                     str = SlpConvert.ReadNet4Description(str);
                     SetValue(row, iRes, str);
                  }
               }
            }
            // Expects at least three values; fewer throw and the record is reported as invalid.
            m_sNet4RequestDesc = aValueList[2].ToString(); // desc extracted for comparison
            // New rows join the table only outside compare mode, so a comparison never adds to the
            // stored data.
            if ((bIsNew) && (!bCompare))
            {
                dt.Rows.Add(row);
            }
            bUpdateChildren = false;
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
         }

         return nErrCode;

      }
      
      //----------------------------------------------------------
      private bool IsStringValue(Int32 nfieldId)
      {
          if (nfieldId == 4) return true; // return true to extract text between str tags
          return false;
      }
      //----------------------------------------------------------
      public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
      {
          nMsgNo = 0;
          // Net4 models get the same message numbers as in GetCommandRequestData; any other model,
          // or a type without a number, is skipped.
          MsgTextType eTableId = GetMappedTableId(ar.m_Scale);
          SlpScaleModel scale = ar.Model;

          switch (scale)
          {
              case SlpScaleModel.WMAI:
              case SlpScaleModel.UNI9:
              case SlpScaleModel.UNI8:
              case SlpScaleModel.UNI10:
              case SlpScaleModel.WMMICRO:
                  switch (eTableId)
                  {
                      case MsgTextType.ExtraMsg1:
                          nMsgNo = 3;
                          break;

                      case MsgTextType.ExtraMsg2:
                          nMsgNo = 4;
                          break;

                      case MsgTextType.ExtraMsg3:
                          nMsgNo = 5;
                          break;

                      case MsgTextType.Coupon:
                          nMsgNo = 6;
                          break;

                      case MsgTextType.FreeMsg1:
                          nMsgNo = 57;
                          break;

                      case MsgTextType.FreeMsg2:
                          nMsgNo = 58;
                          break;

                      case MsgTextType.FreeMsg3:
                          nMsgNo = 59;
                          break;

                      case MsgTextType.FreeMsg4:
                          nMsgNo = 7;
                          break;

                      case MsgTextType.FreeMsg5:
                          nMsgNo = 8;
                          break;

                      case MsgTextType.FreeMsg6:
                          nMsgNo = 60;
                          break;

                      case MsgTextType.FreeMsg7:
                          nMsgNo = 61;
                          break;

                      case MsgTextType.FreeMsg8:
                          nMsgNo = 62;
                          break;

                      case MsgTextType.FreeMsg9:
                          nMsgNo = 63;
                          break;

                      case MsgTextType.FreeMsg10:
                          nMsgNo = 64;
                          break;

                      case MsgTextType.FreeMsg11:
                          nMsgNo = 65;
                          break;

                      case MsgTextType.FreeMsg12:
                          nMsgNo = 66;
                          break;

                      case MsgTextType.FreeMsg13:
                          nMsgNo = 67;
                          break;

                      case MsgTextType.FreeMsg14:
                          nMsgNo = 68;
                          break;

                      case MsgTextType.FreeMsg15:
                          nMsgNo = 69;
                          break;

                      case MsgTextType.FreeMsgName:
                          nMsgNo = 9;
                          break;

                      case MsgTextType.PopMsg:
                          nMsgNo = 11;
                          break;

                      case MsgTextType.DeptName:
                          nMsgNo = 15;
                          break;

                      case MsgTextType.GroupName:
                          nMsgNo = 16;
                          break;
                      default:
                          nMsgNo = 0;
                          return false;
                  }
                  // The row is serialized only after a message number was found.
                  SerializeScaleDataNet4(ar, row, nScaleId);
                  break;

              default:
                  nMsgNo = 0;
                  return false;
          }
          return true;
      }

      //----------------------------------------------------------
      public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int  nScaleId)
      {
          SlpErrCode nErrCode = SlpErrCode.OK;
          try
          {
              // Writes one value line: 1, the department number, the message number from column 0,
              // then the quoted description with a trailing comma, and CR LF.
              int nValNet = 1;
              SerializeEmzValueDirect(ar, nValNet);
              int nDeptNo = this.GetNet4DeptNo(nScaleId); 
              SerializeEmzValueDirect(ar, nDeptNo);

              SerializeEmzValue(ar, row, 0);

              int nMaxDataLength = MaxScaleDataLength(ar.Model, ar.m_nCountryVersion, m_nTableId);

              // WriteNet4Description gets the scale's byte limit for m_nTableId as its maximum.
              string str = SlpConvert.WriteNet4Description(GetStringValue(row,4), nMaxDataLength);
              ar.WriteUTF8Value("\"" + str + "\",");
             
              ar.WriteByteValue(13);
              ar.WriteByteValue(10);
          }
          catch (Exception e)
          {
              theApp.m_EventLog.LogException(e);
              // Errors become ScaleReceiveDataInvalid when reading and InternalSoftError when
              // writing; every serializer below handles them the same way.
              if (ar.IsReading)
              {
                  nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
              }
              else
              {
                  nErrCode = SlpErrCode.InternalSoftError;
              }
          }

          return nErrCode;
      }
    
      //---------------------------------------------------------------------
      public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
      {
          // Uses the same number table as the Net4 send path; the delete lines themselves come
          // from SerializeNet4DeleteData.
          nMsgNo = 0;
          // For the specified database, what is the mapped table index?
          MsgTextType eTableId = GetMappedTableId(ar.m_Scale);
          SlpScaleModel scale = ar.Model;

          switch (scale)
          {
              case SlpScaleModel.WMAI:
              case SlpScaleModel.UNI9:
              case SlpScaleModel.UNI8:
              case SlpScaleModel.UNI10:
              case SlpScaleModel.WMMICRO:
                  switch (eTableId)
                  {
                      case MsgTextType.ExtraMsg1:
                          nMsgNo = 3;
                          break;

                      case MsgTextType.ExtraMsg2:
                          nMsgNo = 4;
                          break;

                      case MsgTextType.ExtraMsg3:
                          nMsgNo = 5;
                          break;

                      case MsgTextType.Coupon:
                          nMsgNo = 6;
                          break;

                      case MsgTextType.FreeMsg1:
                          nMsgNo = 57;
                          break;

                      case MsgTextType.FreeMsg2:
                          nMsgNo = 58;
                          break;

                      case MsgTextType.FreeMsg3:
                          nMsgNo = 59;
                          break;

                      case MsgTextType.FreeMsg4:
                          nMsgNo = 7;
                          break;

                      case MsgTextType.FreeMsg5:
                          nMsgNo = 8;
                          break;

                      case MsgTextType.FreeMsg6:
                          nMsgNo = 60;
                          break;

                      case MsgTextType.FreeMsg7:
                          nMsgNo = 61;
                          break;

                      case MsgTextType.FreeMsg8:
                          nMsgNo = 62;
                          break;

                      case MsgTextType.FreeMsg9:
                          nMsgNo = 63;
                          break;

                      case MsgTextType.FreeMsg10:
                          nMsgNo = 64;
                          break;

                      case MsgTextType.FreeMsg11:
                          nMsgNo = 65;
                          break;

                      case MsgTextType.FreeMsg12:
                          nMsgNo = 66;
                          break;

                      case MsgTextType.FreeMsg13:
                          nMsgNo = 67;
                          break;

                      case MsgTextType.FreeMsg14:
                          nMsgNo = 68;
                          break;

                      case MsgTextType.FreeMsg15:
                          nMsgNo = 69;
                          break;

                      case MsgTextType.FreeMsgName:
                          nMsgNo = 9;
                          break;

                      case MsgTextType.PopMsg:
                          nMsgNo = 11;
                          break;

                      case MsgTextType.DeptName:
                          nMsgNo = 15;
                          break;

                      case MsgTextType.GroupName:
                          nMsgNo = 16;
                          break;
                      default:
                          nMsgNo = 0;
                          return false;
                  }
                  SerializeNet4DeleteData(ar, nSendRecNo, eTableId, bFirst);
                  break;
              default:
                  nMsgNo = 0;
                  return false;
          }
          return true;
      }

      //----------------------------------------------------
      public void SerializeNet4DeleteData(SlpCommsSerialize ar, int nSendRecNo, MsgTextType nTableId, bool bFirst)
      {  
          // The header line with the type's three field ids is written only for the first record
          // of a batch, so later deletes add value lines under the same header.
          if (bFirst)
          {
              switch (nTableId)
              {
                  case MsgTextType.ExtraMsg1:
                      ar.WriteValue(":2627,:3747,:2628");
                      break;

                  case MsgTextType.ExtraMsg2:
                      ar.WriteValue(":2630,:3748,:2631");
                      break;

                  case MsgTextType.ExtraMsg3:
                      ar.WriteValue(":2633,:3749,:2634");
                      break;

                  case MsgTextType.Coupon:
                      ar.WriteValue(":2636,:3750,:2637");
                      break;

                  case MsgTextType.FreeMsg1:
                      ar.WriteValue(":0230,:3751,:0231");
                      break;

                  case MsgTextType.FreeMsg2:
                      ar.WriteValue(":0233,:3752,:0234");
                      break;

                  case MsgTextType.FreeMsg3:
                      ar.WriteValue(":0236,:3753,:0237");
                      break;


                  case MsgTextType.FreeMsg4:
                      ar.WriteValue(":0239,:3754,:0240");
                      break;

                  case MsgTextType.FreeMsg5:
                      ar.WriteValue(":0242,:3755,:0243");
                      break;

                  case MsgTextType.FreeMsg6:
                      ar.WriteValue(":2597,:3756,:2598");
                      break;

                  case MsgTextType.FreeMsg7:
                      ar.WriteValue(":2600,:3757,:2601");
                      break;

                  case MsgTextType.FreeMsg8:
                      ar.WriteValue(":2603,:3758,:2604");
                      break;

                  case MsgTextType.FreeMsg9:
                      ar.WriteValue(":2606,:3759,:2607");
                      break;

                  case MsgTextType.FreeMsg10:
                      ar.WriteValue(":2609,:3760,:2610");
                      break;

                  case MsgTextType.FreeMsg11:
                      ar.WriteValue(":2612,:3761,:2613");
                      break;

                  case MsgTextType.FreeMsg12:
                      ar.WriteValue(":2615,:3762,:2616");
                      break;

                  case MsgTextType.FreeMsg13:
                      ar.WriteValue(":2618,:3763,:2619");
                      break;

                  case MsgTextType.FreeMsg14:
                      ar.WriteValue(":2621,:3764,:2622");
                      break;

                  case MsgTextType.FreeMsg15:
                      ar.WriteValue(":2624,:3765,:2625");
                      break;

                  case MsgTextType.FreeMsgName:
                      ar.WriteValue(":3766,:3767,:3768");
                      break;

                  case MsgTextType.PopMsg:
                      ar.WriteValue(":2639,:3770,:2640");
                      break;

                  case MsgTextType.DeptName:
                      ar.WriteValue(":3771,:3772,:3773");
                      break;

                  case MsgTextType.GroupName:
                      ar.WriteValue(":3775,:3776,:3777");
                      break;
              }
              ar.WriteByteValue(13);
              ar.WriteByteValue(10);
          }
          // Each deleted record is one value line: 9, the department number and the record number.
          ar.WriteValue("9,");
          ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
          ar.WriteValue(nSendRecNo.ToString());
          ar.WriteByteValue(13);
          ar.WriteByteValue(10);
      }


      //---------------------------------------------------------------------
      public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
      {
         // For the specified database, what is the mapped table index?
         MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

         // Reads a received record through the same serializers used for sending, chosen by model;
         // ar's direction makes them read rather than write.
         switch (ar.Model)
         {
            case SlpScaleModel.AC4000:
            case SlpScaleModel.IPEMZ:
            case SlpScaleModel.SR2000:
            case SlpScaleModel.UNI7:
              return SerializeScaleDataEmz(ar, row);
            case SlpScaleModel.WPL5000:
            return SerializeScaleDataWpl5000(ar, row);
            case SlpScaleModel.BC4000:
              if (SlpUtils.IsChinaBc4000(ar.Model))
              {
                return SerializeScaleDataAstraXt(ar, row);
              }
              return SerializeScaleDataEmz(ar, row);
            case SlpScaleModel.AstraXT:
            case SlpScaleModel.AC4000XT:
               if ((nTableId == MsgTextType.PopMsg) && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan))
               {
                  return SerializePopDataAstraXt(ar, row);
               }
               return SerializeScaleDataAstraXt(ar, row);
            case SlpScaleModel.AC3000:
               // Only AC3000 is handled here; MSCU4 ends in OperationNotSupported. The record
               // number is passed as the message-number argument.
               return SerializeScaleDataAc3000(ar, row, Convert.ToInt32(nRecNo), GetMappedTableId(ar.m_Scale));
            default:
               return SlpErrCode.OperationNotSupported;
         }
      }


      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public int GetAc3000SendMsgNo(SlpCountryVersion nCountryVersion, MsgTextType nTableId)
      {
         // Send numbers per country: ExtraMsg1 is 35 everywhere; NZ adds ExtraMsg2 as 61, Taiwan
         // ExtraMsg2, ExtraMsg3 and PopMsg as 69, 79 and 61, other countries Coupon as 61.
         // Anything else returns 0 and is skipped.
         int nMsgNo = 0;
         switch (nCountryVersion)
         {
            case SlpCountryVersion.NZ:
               if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 35;
               else if (nTableId == MsgTextType.ExtraMsg2) nMsgNo = 61;     // AU Comment 01
               else return 0;
               break;

            case SlpCountryVersion.Taiwan:
              if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 35;
                else if (nTableId == MsgTextType.ExtraMsg2) nMsgNo = 69;
                else if (nTableId == MsgTextType.ExtraMsg3) nMsgNo = 79;
                else if (nTableId == MsgTextType.PopMsg) nMsgNo = 61;
                else
                {
                  return 0;
                }
               break;

            default:
               if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 35;
               else if (nTableId == MsgTextType.Coupon) nMsgNo = 61;
               else return 0;
               break;
         }

         return nMsgNo;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow row, int nMsgNo, MsgTextType nTableId)
      {
         // Lays out an AC3000 record: message number as two ASCII digits, an optional language
         // code, the record number in a type-dependent width, then the description limited by
         // MaxScaleDataLength.
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // 1-byte Message Number
            SerializeAsciiValueDirect(ar, nMsgNo, 2);

            // Country Version does not exist on AU/NZ
            if ((ar.m_nCountryVersion != SlpCountryVersion.NotConnected) && (ar.m_Scale.m_nModel!=SlpScaleModel.MSCU4))
            {
               // 2-byte language (01=UK, 02=US, 03=DE, 04=FR)
               if (nTableId == MsgTextType.ExtraMsg1)
               {
                  // ExtraMsg1 carries 01 and every other type 02; MSCU4 and NotConnected setups
                  // write no code.
                  ar.WriteValue("01");
               }
               else
               {
                  ar.WriteValue("02");
               }
            }

            // 
            // 6-byte record number only applies to Extra Message 1
            if (nTableId == MsgTextType.ExtraMsg2)
            {
               // ExtraMsg2 numbers are always six digits.
               SerializeAsciiValue(ar, row, 0, 6);
            }
            else if (nTableId == MsgTextType.ExtraMsg1)
            {
               // With fewer than two configured digits the width follows the setup: 4 on NZ/Aust,
               // 6 on China, 2 otherwise; with two or more, the configured count is used, e.g. 3
               // gives a three-digit number.
               if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits < 2)
               {
                  if (SlpUtils.IsNzAust)
                  {
                    SerializeAsciiValue(ar, row, 0, 4);
                  }
                  else if (ar.m_nCountryVersion == SlpCountryVersion.China)
                  {
                    SerializeAsciiValue(ar, row, 0, 6);
                  }
                  else
                  {
                    SerializeAsciiValue(ar, row, 0, 2);
                  }
               }
               else
               {
                  SerializeAsciiValue(ar, row, 0, theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits);
               }
            } 
           else if ((nTableId == MsgTextType.Coupon) && (ar.m_nCountryVersion == SlpCountryVersion.NotConnected))
           {
              SerializeAsciiValue(ar, row, 0, 6);
           } 
           else
           {
              SerializeAsciiValue(ar, row, 0, 2);
           } 
           // When writing the ExtraMsg2 table on IsZalviMex setups, the text of the coupon
           // assigned to the PLU with the same record number is appended to the description.
           if (ar.IsWriting && m_nTableIdx == (int)SlpDataTableId.ExtraMsg2 && SlpUtils.IsZalviMex)
           {
              // Append the coupon text of the PLU to the description
              string sDesc = GetStringValue(row, 4);				//原始為Description
              string sCouponDesc = "";
              int nCouponMsgNo = 0;
              long nRecNo = GetRecordNo(row);
              SlpDbServerTable pvServerTable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.Plu);
              DataTable pvTable = pvServerTable.GetDataTable();
              DataRow pvRow = pvServerTable.FindRow(pvTable, nRecNo);
              if (pvRow != null)
              {
                // No PLU, or a coupon number of 0, leaves the description unchanged.
                nCouponMsgNo = pvServerTable.m_clientTable.GetNumericValue(pvRow, (int)PLU_FIELDS.COUPON);
              }
              if (nCouponMsgNo > 0)
              {
                SlpDbServerTable msgServerTable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.Coupon);
                DataTable msgTable = msgServerTable.GetDataTable();
                DataRow msgRow = msgServerTable.FindRow(msgTable, nCouponMsgNo);
                if (msgRow != null)
                {
                  sCouponDesc = msgServerTable.m_clientTable.GetStringValue(msgRow, (int)MSG_FIELDS.DESCRIPTION);
                  sDesc += sCouponDesc;
                }
              }
              // The combined text is sent only when it starts with a backslash; otherwise an empty
              // description is sent.
              if (sDesc.StartsWith("\\"))
              {
                 ar.WriteIdEnqDescription(sDesc, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
              }
              else
              {
                 ar.WriteIdEnqDescription("", MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
              }
           }
           else
           {
              // Every other case goes through the shared ID/ENQ description serializer, which
              // reads or writes depending on ar.
              SerializeIdEnqDescription(ar, row, 4, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
           }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializePopDataAc3000(SlpCommsSerialize ar, DataRow row, int nMsgNo)
      {
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // 1-byte Message Number
            SerializeAsciiValueDirect(ar, nMsgNo, 2);

            // 2-byte destination/origin
            ar.WriteValue("02");

            // 
            // 2-byte record number
            SerializeAsciiValue(ar, row, 0, 2);

            // On writing, font codes are stripped first, because the description is written
            // directly rather than taken from the row.
            if (ar.IsWriting)
            {
               // Strip off any special control codes
               string sDesc = GetStringValue(row, 4);				//原始為Description
               sDesc = SlpDescTextUtils.StripFontTypeCodes(sDesc);
               ar.WriteIdEnqDescription(sDesc, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, MsgTextType.PopMsg));
            }
            else
            {
               SerializeIdEnqDescription(ar, row, 4, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, MsgTextType.PopMsg));
            }

            // EnqDescTwPop.Enq_DescTw[16];		// エンク記述データ
            if (ar.m_nOffset < MsgTextTable.nMaxFreeMsgNameLengthUni9)
            {
               // Pads with filler bytes until the stream offset reaches 18, e.g. 5 bytes when the
               // offset stands at 13; longer records get no padding.
               SerializeByteFiller(ar, MsgTextTable.nMaxFreeMsgNameLengthUni9 - ar.m_nOffset);
            }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleDeleteData()
      //----------------------------------------------------------------------
      public int GetAc3000DelMsgNo(SlpCountryVersion nCountryVersion, MsgTextType nTableId)
      {
         // Delete numbers: ExtraMsg1 is 13 everywhere; NZ ExtraMsg2 is 21, Taiwan ExtraMsg2,
         // ExtraMsg3 and PopMsg are 11, 12 and 21, other countries' Coupon is 21; anything else 0.
         int nMsgNo = 0;
         switch (nCountryVersion)
         {
            case SlpCountryVersion.NZ:
               if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 13;
               else if (nTableId == MsgTextType.ExtraMsg2) nMsgNo = 21;     // AU Comment 01
               else return 0;
               break;

            case SlpCountryVersion.Taiwan:
               if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 13;
                else if (nTableId == MsgTextType.ExtraMsg2) nMsgNo = 11;
                else if (nTableId == MsgTextType.ExtraMsg3) nMsgNo = 12;
                else if (nTableId == MsgTextType.PopMsg) nMsgNo = 21;
                else
                {
                  return 0;
               }
               break;

            default:
               if (nTableId == MsgTextType.Coupon) nMsgNo = 21;
               else if (nTableId == MsgTextType.ExtraMsg1) nMsgNo = 13;
               else return 0;
               break;
         }
         return nMsgNo;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleDeleteData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializeScaleDelAc3000(SlpCommsSerialize ar, int nRecNo, int nMsgNo, MsgTextType nTableId)
      {
         // Delete record: two-digit message number, optional language code and the record number,
         // with no description.
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // 1-byte Message Number
            SerializeAsciiValueDirect(ar, nMsgNo, 2);

            // Country Version does not exist on AU/NZ
            if ((ar.m_nCountryVersion != SlpCountryVersion.NotConnected) && (ar.m_Scale.m_nModel != SlpScaleModel.MSCU4))
            {
               // 2-byte language (01=UK, 02=US, *03=DE, *04=FR) Origin/Comment/Pop Message
               if ((nTableId == MsgTextType.Coupon) || (nTableId == MsgTextType.ExtraMsg2) || (nTableId == MsgTextType.PopMsg))
               {
                  ar.WriteValue("02");	// comment and pop message
               }
               else
               {
                  ar.WriteValue("01");
               }
            }

            // 1/2/4/6-byte record number
            if (nTableId == MsgTextType.ExtraMsg2)
            {
               // ExtraMsg2 deletes use six digits, as the send path does.
               SerializeAsciiValueDirect(ar, nRecNo, 6);
            }
            else if (nTableId == MsgTextType.ExtraMsg1)
            {
               // The record-number width must match the width used when sending, or the scale will
               // not find the record. As in the send path, China gets a 6-digit case here.
               if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits < 2)
               {
                  if (SlpUtils.IsNzAust)
                  {
                    SerializeAsciiValueDirect(ar, nRecNo, 4);
                  }
                  else if (ar.m_nCountryVersion == SlpCountryVersion.China)
                  {
                    SerializeAsciiValueDirect(ar, nRecNo, 6);
                  }
                  else
                  {
                    SerializeAsciiValueDirect(ar, nRecNo, 2);
                  }
               }
               else
               {
                  SerializeAsciiValueDirect(ar, nRecNo, theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits);
               }
            }    
            // Applies to -ID.-CM.-PD messages
            else
            {
               // Every other type uses two digits.
               SerializeAsciiValueDirect(ar, nRecNo, 2);
            }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow row)
      {
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // 4-byte record number
            SerializeBcdValue(ar, row, (int)MSG_FIELDS.MESSAGE_NO, 8);

            // The description is capped at nMaxMsgLengthAstraXt (1026) whatever the type.
            SerializeAstraXtDescription(ar, row, (int)MSG_FIELDS.DESCRIPTION, MsgTextTable.nMaxMsgLengthAstraXt);
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializePopDataAstraXt(SlpCommsSerialize ar, DataRow row)
      {
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // 1-byte Message Number
            SerializeBcdValue(ar, row, 0, 2);

            if (ar.IsWriting)
            {
               // Strip off any special control codes
               string sDesc = GetStringValue(row, 4);				//原始為Description
               sDesc = SlpDescTextUtils.StripFontTypeCodes(sDesc);
               // Taiwan pop text is capped at 15 bytes after font codes are removed.
               ar.WriteAstraXtDescription(sDesc, MsgTextTable.nMaxPopMsgLengthAstraXt);
            }
            else
            {
               SerializeAstraXtDescription(ar, row, 4, MsgTextTable.nMaxPopMsgLengthAstraXt);
            }

            // Pads to 18 bytes the same way as the AC3000 pop record.
            if (ar.m_nOffset < MsgTextTable.nMaxFreeMsgNameLengthUni9)
            {
               SerializeByteFiller(ar, MsgTextTable.nMaxFreeMsgNameLengthUni9 - ar.m_nOffset);
            }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
      {
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // For the specified database, what is the mapped table index?
            MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

            // 4-byte record number
            SerializeEmzValue(ar, row, (int)MSG_FIELDS.MESSAGE_NO);

            // After the record number, the format depends on model: AC4000 and BC4000 use the
            // AC4000 encoding, free message names a dedicated name format, Taiwan and Hong Kong
            // IPEMZ a plain string, all others the SR2000 format; the limit is MaxScaleDataLength
            // for the mapped type.
            if ((ar.Model == SlpScaleModel.AC4000) || (ar.Model == SlpScaleModel.BC4000))
            {
               // Message AC4000 format
               SerializeAc4000Description(ar, row, (int)MSG_FIELDS.DESCRIPTION, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
            }
            else
            {
               if (nTableId == MsgTextType.FreeMsgName)
               {
                  SerializeSpeDelDptFreeMesName(ar, row, (int)MSG_FIELDS.DESCRIPTION, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
               else if (ar.Model == SlpScaleModel.IPEMZ && (ar.m_nCountryVersion == SlpCountryVersion.Taiwan  || ar.m_nCountryVersion == SlpCountryVersion.HongKong))
               {
                 SerializeEmzStringValue(ar, row, (int)MSG_FIELDS.DESCRIPTION, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
               else
               {
                  SerializeSr2000Description(ar, row, (int)MSG_FIELDS.DESCRIPTION, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
            }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializePopDataEmz(SlpCommsSerialize ar, DataRow row)
      {
         SlpErrCode nErrCode=SlpErrCode.OK;
         try
         {
            // Same record-number layout as SerializeScaleDataEmz, but outgoing pop text is
            // prepared before it is written.
            MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

            // 4-byte record number
            SerializeEmzValue(ar, row, (int)MSG_FIELDS.MESSAGE_NO);

            if (ar.IsWriting)
            {
               // Strip off any special control codes
               string sDesc = GetStringValue(row, 4);				//原始為Description
               // Models other than IPEMZ and WPL5000 lose their font codes; IPEMZ and WPL5000 keep
               // them but get ForceReverse when the default scale model is neither of these two.
               if (ar.m_Scale.m_nModel != SlpScaleModel.IPEMZ && ar.m_Scale.m_nModel != SlpScaleModel.WPL5000)
               {
                  sDesc = SlpDescTextUtils.StripFontTypeCodes(sDesc);
               }
               else if (theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel != SlpScaleModel.IPEMZ && theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel != SlpScaleModel.WPL5000)
               {
                  sDesc = SlpDescTextUtils.ForceReverse(sDesc);
               }

               if ((ar.Model == SlpScaleModel.AC4000) || (ar.Model == SlpScaleModel.BC4000))
               {
                  SerializeAc4000DescriptionDirect(ar, sDesc, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
               else
               {
                  SerializeSr2000DescriptionDirect(ar, sDesc, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
            }
            else
            {
               if ((ar.Model == SlpScaleModel.AC4000) || (ar.Model == SlpScaleModel.BC4000))
               {
                  SerializeAc4000Description(ar, row, 4, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
               else
               {
                  SerializeSr2000Description(ar, row, 4, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));
               }
            }
         }
         catch(Exception e)
         {
            theApp.m_EventLog.LogException(e);
            // when an exception happens while loading scale data, the only
            // valid error code to return is ScaleReceiveDataInvalid because
            // an exception in this context can only be caused through
            // invalid incoming data.
            if (ar.IsReading)
            {
               nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            else
            {
               nErrCode = SlpErrCode.InternalSoftError;
            }
         }

         return nErrCode;
      }

      //----------------------------------------------------------------------
      // Part of GetScaleSendData()
      //----------------------------------------------------------------------
      public SlpErrCode SerializeScaleDataWpl5000(SlpCommsSerialize ar, DataRow row)
      {
        SlpErrCode nErrCode = SlpErrCode.OK;
        try
        {
          // For the specified database, what is the mapped table index?
          MsgTextType nTableId = GetMappedTableId(ar.m_Scale);

          // 4-byte record number
          SerializeEmzValue(ar, row, (int)MSG_FIELDS.MESSAGE_NO);

          // EMZ-style record number followed by the WPL5000 description format, limited for the
          // mapped type.
          SerializeWPL5000Description(ar, row, (int)MSG_FIELDS.DESCRIPTION, MaxScaleDataLength(ar.m_Scale, ar.m_nCountryVersion, nTableId));

        }
        catch (Exception e)
        {
          theApp.m_EventLog.LogException(e);
          // when an exception happens while loading scale data, the only
          // valid error code to return is ScaleReceiveDataInvalid because
          // an exception in this context can only be caused through
          // invalid incoming data.
          if (ar.IsReading)
          {
            nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
          }
          else
          {
            nErrCode = SlpErrCode.InternalSoftError;
          }
        }

        return nErrCode;
      }


      //----------------------------------------------------------------------
      public override void SetDefaults(DataRow dataRow, long nRecNo)
      {
         // Base defaults first, then the description becomes one empty line in the table's default
         // font and the configured default width.
         base.SetDefaults(dataRow, nRecNo);

         // Resize description to first font
         int nDefFont = SlpDescTextUtils.GetDefaultFont((SlpDataTableId) m_nTableIdx, 0, -1);
         int nDefWidth = theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth;
         string sDesc = SlpDescTextUtils.AppendDescLine("", "", nDefFont, null, nDefWidth);
         SetValue(dataRow, (int)MSG_FIELDS.DESCRIPTION, sDesc);
      }

      /// <summary>
      /// Twenty-nine names, the first one empty.
      /// </summary>
      public static string[] m_sTableName = new string[]
	      {
	         "", "ExtraMsg1", "ExtraMsg2", "ExtraMsg3", "Coupon", "Comment",
	         "FreeMsg1", "FreeMsg2", "FreeMsg3", "FreeMsg4", "FreeMsg5",
	         "FreeMsg6", "FreeMsg7", "FreeMsg8", "FreeMsg9", "FreeMsg10",
	         "FreeMsg11", "FreeMsg12", "FreeMsg13", "FreeMsg14", "FreeMsg15",
	         "Ingredients", "FreeMsgName", "StoreTemp", "StoreInstruct",
	         "PopMsg", "Origin", "DeptName", "GroupName"
	      };

    /// <summary>
    /// True only when the expansion setting is on, the type is ExtraMsg1 and a BC4000 exists in the
    /// system; the type is used as passed in, not mapped first.
    /// </summary>
    public static bool IsUseByte2048ForBC4k(MsgTextType nTableId)
    {
      bool bEnable = false;
      if (SlpUtils.GetSetting(SlpSettingId.EnabletoexpandExtraMessage1forBC4k))
      {
        if ((nTableId == MsgTextType.ExtraMsg1) && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))
        {
          bEnable = true;
        }
      }
      return bEnable;
    }
   }
}
