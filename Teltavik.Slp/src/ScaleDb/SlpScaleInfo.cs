/*
 * Keeps the latest hardware status of one scale, identified by the id given to the constructor, by
 * parsing raw reply bytes whose layout depends on the scale model. Each Process method takes the
 * model, the received bytes and a size, and picks a layout in a switch or if chain. It writes the
 * decoded values into public fields, logs any exception through the application event log, and
 * returns SlpErrCode.OK in every case. Head status keeps a current and a previous byte list for up
 * to five heads, with per-head sizes in m_aHeadStatusSizeList that persist across calls. Thermal
 * configuration fills up to five SlpScaleThermConfig objects, each created on first use.
 */
using System;
using System.Text;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Callers read the public fields directly after the Process methods have written them; in each
	/// numbered field group (sensor values, head status lists, thermal configs) the unnumbered
	/// field is number 1 and the suffixes 2 to 5 follow.
	/// </summary>
	[Serializable]	
	public class SlpScaleInfo
	{
		/// <summary>
		/// Byte count kept for a head whose reported status size is 448, and the default for models
		/// outside the multi-head parsing.
		/// </summary>
		public const int m_nHeadStatusSize = 56;
		/// <summary>
		/// Byte count kept when the reported status size is 640, and always for SR2000.
		/// </summary>
		public const int m_nUsaSr2000HeadStatusSize = 80;
		public int    m_nId;
		public int    m_nHeadResistance;
		public int    m_nHeadDist;
		public int    m_nHeadPrintDensity;
		/// <summary>
		/// Set by ProcessReceivedHeadStatus from the head it processed last; false when that head's
		/// bytes were all zero or absent.
		/// </summary>
		public bool   m_bIsHeadStsValid;
		
		public int    m_nSensorAD;
		public int    m_nSensorAD2;
		public int    m_nSensorAD3;
		public int    m_nSensorAD4;
		public int    m_nSensorAD5;
		
		public int    m_nTotalMem;
		public int    m_nFreeMem;
		public SlpScaleModel m_nModel;
		public SlpScaleThermConfig m_ThermConfig;
		public SlpScaleThermConfig m_ThermConfig2;
		public SlpScaleThermConfig m_ThermConfig3;
		public SlpScaleThermConfig m_ThermConfig4;
		public SlpScaleThermConfig m_ThermConfig5;
		
		/// <summary>
		/// Current status bytes per head, padded to that head's size with the clear value.
		/// </summary>
		public SlpArrayList m_aHeadSts = new SlpArrayList();
		public SlpArrayList m_aHeadSts2 = new SlpArrayList();
		public SlpArrayList m_aHeadSts3 = new SlpArrayList();
		public SlpArrayList m_aHeadSts4 = new SlpArrayList();
		public SlpArrayList m_aHeadSts5 = new SlpArrayList();
		/// <summary>
		/// Previous status bytes per head; overwritten only when new data differs or when the head
		/// is cleared, so they lag the current list by one change.
		/// </summary>
		public SlpArrayList m_aOldHeadSts = new SlpArrayList();
		public SlpArrayList m_aOldHeadSts2 = new SlpArrayList();
		public SlpArrayList m_aOldHeadSts3 = new SlpArrayList();
		public SlpArrayList m_aOldHeadSts4 = new SlpArrayList();
		public SlpArrayList m_aOldHeadSts5 = new SlpArrayList();
		

		public string m_sProgID = "";
		public string m_sOSVersion = "";
		/// <summary>
		/// Stays Unknown unless a WMAI or WMMICRO ProgID reply is parsed with the Silk flag set and
		/// carries the extra numeric field.
		/// </summary>
		public MachineTypeOf880Auto	m_n880AutoMachineType = MachineTypeOf880Auto.Unknown ;

		public const int m_nNet4HeadStatusSize1 = 56;
		public const int m_nNet4HeadStatusSize2 = 80;
		/// <summary>
		/// Byte count kept for any reported status size other than 448 or 640.
		/// </summary>
		public const int m_nNet4HeadStatusSize3 = 120;
		
		/// <summary>
		/// Byte count to keep per head, slots 0 to 4; zero means the head has never reported a
		/// status. ProcessReceivedHeadStatus sets slots but never resets them, so a head seen once
		/// stays in its processing loop on later calls.
		/// </summary>
		public SlpArrayList m_aHeadStatusSizeList = new SlpArrayList{0,0,0,0,0 };
		
		public SlpScaleInfo(int nId)
		{
			// Only the id is set; every list starts empty and every thermal config stays null
			// until a reply fills it.
			m_nId = nId;
		}
		
		/// <summary>
		/// load head distance
		/// </summary>
		public SlpErrCode ProcessReceivedHeadDist(SlpScaleModel nModel,byte[]  aRcvData,int nDataSize)
		{
			// Returned unchanged even when parsing throws; failures show only in the event log.
			SlpErrCode nRet = SlpErrCode.OK;
			try
			{
				
					int nReceivedOffset = 0;
					
			
					// now save db
					m_nHeadResistance = SlpConvert.As2Num(aRcvData,ref nReceivedOffset);
					// The offset advanced by the first read places this value right after the
					// resistance; the density then comes from fixed byte 6, not from the advanced
					// offset.
					m_nHeadDist = SlpConvert.Al2Num(aRcvData,ref nReceivedOffset);
					m_nHeadPrintDensity = aRcvData[6];
					
				
			}
			catch(Exception ex)
			{
				// A short array makes a read throw; fields written before the failure keep their
				// new values, later ones keep their old values.
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
		
		/// <summary>
		/// Process LabelSensor
		/// </summary>
		public SlpErrCode ProcessReceivedLabelSensor(SlpScaleModel nModel,byte[]  aRcvData,int nDataSize)
		{
			SlpErrCode nRet = SlpErrCode.OK;
			
			try
			{
				
				
				// convert the bci series model to the AC4000XT
				if (SlpUtils.IsChinaBc4000(nModel))
				{
					// nModel itself is replaced, so the switch below treats these scales exactly
					// like AC4000XT.
					nModel = SlpScaleModel.AC4000XT;
				}
								
				// Models matching no case leave all sensor fields unchanged.
				switch(nModel)
				{
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					// A single raw byte at index 0, with no field parsing.
					m_nSensorAD = aRcvData[0];
					break;
				case SlpScaleModel.AC4000:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.BC4000:
				case SlpScaleModel.UNI7:
					// These models send the value as one field read by ReadEmzNumField from offset
					// 0.
					Encoding theEncoder = new UTF8Encoding();
					
					int nOffset = 0;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref m_nSensorAD);
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					UTF8Encoding theEncoder2 = new UTF8Encoding();
					int nOffset2 = 0;
					
					int nTemp = 0;
					// The first field is read only to move the offset past it; its value in nTemp
					// is overwritten later.
					SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref nTemp);

					// Line Sensor
					SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD);
					
					// For WMAI and WMMICRO the value just read into m_nSensorAD is zeroed here, so
					// it survives only if a pair numbered 1 follows; all five reset so sensors
					// absent from this reply read 0.
					if (nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
					{
						m_nSensorAD = 0;
						m_nSensorAD2 = 0;
						m_nSensorAD3 = 0;
						m_nSensorAD4 = 0;
						m_nSensorAD5 = 0;
						
						// sensor number followed by its value
						for(int n=0; n<5 && nOffset2 < aRcvData.Length; n++)
						{
							// The loop stops on a failed read, after five pairs, or at the end of
							// the data, whichever comes first.
							if(!SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref nTemp))
							{
							   break;
							}
							
							// The sensor number picks the target field; for the fields 3 then 210,
							// m_nSensorAD3 becomes 210.
							switch(nTemp)
							{
							case 1:
								SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD);
								break;
							case 2:
								SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD2);
								break;
							case 3:
								SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD3);
								break;
							case 4:
								SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD4);
								break;
							case 5:
								SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nOffset2, ref m_nSensorAD5);
								break;
							}
						}
						
			
					}
					
					break;
			
				}
						
					
				
			}
			catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
		
		/// <summary>
		/// Process ProgID
		/// </summary>
		public SlpErrCode ProcessReceivedProgId(SlpScaleModel nModel,byte[]  aRcvData,int nDataSize)
		{
			SlpErrCode nRet = SlpErrCode.OK;
			
			try
			{
				// One UTF-8 encoder and one offset serve all branches; each read advances nOffset,
				// so fields must be read in their order in the reply.
				Encoding theEncoder = new UTF8Encoding();
				int nOffset = 0;
				
				// convert the bci series model to the AC4000XT
				if (SlpUtils.IsChinaBc4000(nModel))
				{
					nModel = SlpScaleModel.AC4000XT;
				}
				
				switch(nModel)
				{
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					// Fixed width of 8 characters from the start of the data.
					m_sProgID = SlpConvert.Ascii2String(theEncoder, aRcvData, ref nOffset, 8);
					break;
				case SlpScaleModel.AC4000:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.BC4000:
				case SlpScaleModel.UNI7:
					SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sProgID);
					break;
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
					// UNI8, UNI9 and UNI10 follow the program id with an OS version field.
					SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sProgID);
					SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sOSVersion);
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
					SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sProgID);
					SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sOSVersion);
					
					// A global application flag, not a property of this scale, decides whether the
					// extended field list is parsed.
					if (SlpApp.theApp.m_bIsSilkVersion)	// Silk
					{
						// skip the following string fields
						string temp = string.Empty;
						// n runs from 2 to 12, so 11 string fields are read and discarded to reach
						// the numeric field after them.
						for(int n=2; n<13; n++)
						{
							temp = string.Empty;
							SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref temp);
						}
						int nTemp = 0;
						
						// If this read fails the machine type keeps its previous value; a number
						// that is not a member of the enum becomes Unknown.
						if (SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nTemp)) // 880 Auto Flag
						{
							if (Enum.IsDefined(typeof(MachineTypeOf880Auto), nTemp)) 
							{									
								m_n880AutoMachineType = (MachineTypeOf880Auto) Enum.ToObject(typeof(MachineTypeOf880Auto), nTemp);
								
							}
							else
							{
								m_n880AutoMachineType = MachineTypeOf880Auto.Unknown;
							}
						}
					}					
					break;
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.WPL5000:
					// str1 receives the first field only to skip it; the program id is the second
					// field in both layouts.
					string str1 = null;
					// The first byte selects between the string-field reader and the
					// numeric-string reader, and the same reader is used for both fields.
					if (aRcvData[0] == 0x22)
					{
						SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref str1);
						SlpConvert.ReadEmzStringField(theEncoder, aRcvData, ref nOffset, ref m_sProgID);
					}
					else
					{
						SlpConvert.ReadEmzNumStringField(theEncoder, aRcvData, ref nOffset, ref str1);
						SlpConvert.ReadEmzNumStringField(theEncoder, aRcvData, ref nOffset, ref m_sProgID);
					}
					break;
				}
				
			}
			catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
		
		/// <summary>
		/// Process FreeMem
		/// </summary>
		public SlpErrCode ProcessReceivedFreeMem(SlpScaleModel nModel,byte[]  aRcvData,int nDataSize)
		{
			SlpErrCode nRet = SlpErrCode.OK;
			
			try
			{
				
				int nReceivedOffset = 0;
				
				// convert the bci series model to the AC4000XT
				if (SlpUtils.IsChinaBc4000(nModel))
				{
					nModel = SlpScaleModel.AC4000XT;
				}
				
				switch(nModel)
				{
				// Both values are BCD and consecutive; Bcd2Num advances nReceivedOffset, so the
				// second read starts where the first ended.
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					// now save db
					// Byte 0-3
					m_nTotalMem = SlpConvert.Bcd2Num(aRcvData,ref nReceivedOffset,8);

					// Byte 4-7
					m_nFreeMem = SlpConvert.Bcd2Num(aRcvData,ref nReceivedOffset,8);
					break;
				case SlpScaleModel.AC4000:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.BC4000:
				case SlpScaleModel.UNI7:
					// now save db
					Encoding theEncoder = new UTF8Encoding();
					// Total memory, then free memory, each as one field.
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nReceivedOffset, ref m_nTotalMem);
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nReceivedOffset, ref m_nFreeMem);
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					// now save db
					Encoding theEncoder4 = new UTF8Encoding();
					// Same order as above, but read with ReadEmzNumField2, the reader this class
					// uses for the newer models.
					SlpConvert.ReadEmzNumField2(theEncoder4, aRcvData, ref nReceivedOffset, ref m_nTotalMem);
					SlpConvert.ReadEmzNumField2(theEncoder4, aRcvData, ref nReceivedOffset, ref m_nFreeMem);
					break;
					
				}
			}
			catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
		
		/// <summary>
		/// Process HeadStatus
		/// </summary>
		public SlpErrCode ProcessReceivedHeadStatus(SlpScaleModel nModel,byte[]  aRcvData,int nDataSize)
		{
			// Always OK; problems are only logged.
			SlpErrCode nRet = SlpErrCode.OK;
			
			// This is reset for each head before its bytes are checked.
			bool bDataPresent = false;
			int  i;
			byte nNewValue;
			
			int nCopySize = 0;
			
			
			SlpArrayList aTargetHeadSts;
			SlpArrayList aTargetOldHeadSts;
			
			// Data for heads 1 to 5 by slot for this call only; slots left null belong to heads
			// not in this reply.
			ArrayList aHeadStsList = new ArrayList{ null,null,null,null,null  };
			
			byte nClearValue = 0xFF; // value when head not installed
			
			// UNI7 and Net4 scales mark missing heads with 0x00 instead, so their cleared heads
			// get 0x00 bytes.
			if (nModel == SlpScaleModel.UNI7 || SlpUtils.IsNet4Scale(nModel))
			{
				nClearValue = 0x00;
			}
			
			try
			{
				switch (nModel)
				{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
					// now save db
					int nRqHeadStatus = 0;
					int nPort = 0;
					int nSizeHeadStatus = 0;
					
					Encoding theEncoder = new UTF8Encoding();
					
					// nRqHeadStatus serves as the read offset; the port read first is not used
					// afterwards.
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData ,ref nRqHeadStatus ,ref nPort);
					
					// Size of Headstatus
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData ,ref nRqHeadStatus ,ref nSizeHeadStatus);
					
					// now save db					
										
					if(nSizeHeadStatus == 448)
					{ 
						// 448 gives 56 bytes, 640 gives 80 and any other size gives 120; the same
						// mapping is applied per head for WMAI and WMMICRO.
						nCopySize = SlpScaleInfo.m_nHeadStatusSize;		// 56
					}
					else if (nSizeHeadStatus == 640)
					{
						nCopySize = SlpScaleInfo.m_nUsaSr2000HeadStatusSize;	// 80
					}
					else
					{
						nCopySize = m_nNet4HeadStatusSize3;		// 120
					}
					
					// skip the 7 header bytes
					byte[] arFragHS1 = new byte[aRcvData.Length - 8];
					
					// Example: a 100-byte reply yields a 92-byte array holding bytes 7 to 98 of
					// the reply.
					for(int nFRHS = 0; nFRHS < arFragHS1.Length ; nFRHS++)
					{
						arFragHS1[nFRHS] = aRcvData[7 + nFRHS];
					}
					
					m_aHeadStatusSizeList[0] = nCopySize;
					
					// The clone replaces only the local reference, so the caller's array stays
					// unchanged here.
					aRcvData = new byte[arFragHS1.Length];
					aRcvData = (byte[])arFragHS1.Clone();			
					
					// save display headstatus
					aHeadStsList[0] = aRcvData;
					
					break;
				default:
					// WMAI and WMMICRO send up to five records, each made of head number, size and
					// status as a hex string; the loop ends early once the offset reaches the end
					// of the data.
					if (nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
					{
						int nPos = 0;
						int nHeadNo = 0;
						int nHeadSize = 0;
						
						Encoding theEncoder2 = new UTF8Encoding();
						
						
						// size depend on the model
					    for(int n=0; n<5; n++)
					    {
					    	if (nPos >= aRcvData.Length)
						    {
						    	break;
					    	}
					    	
							// Head Number
						    SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nPos, ref nHeadNo);
						    
						    // Size of Headstatus
						    SlpConvert.ReadEmzNumField2(theEncoder2, aRcvData, ref nPos, ref nHeadSize);		    						    						    
						    if(nHeadSize == 448)
						    { 
							    nCopySize = SlpScaleInfo.m_nHeadStatusSize;		// 56
						    }
						    else if (nHeadSize == 640)
						    {
							    nCopySize = SlpScaleInfo.m_nUsaSr2000HeadStatusSize;	// 80
						    }
						    else
						    {
							    nCopySize = m_nNet4HeadStatusSize3;		// 120
						    }
						    
						    // head status as hex string
						    string sTemp = string.Empty;						    
						    SlpConvert.ReadEmzStringField(theEncoder2, aRcvData, ref nPos, ref sTemp, true);
						    int j = 0;
						    // Two hex characters make one byte. The decoded bytes are written
						    // from index 0 into a new array for this head.
						    byte[] aHeadData = new byte[aRcvData.Length];
						    for(i=0; i<sTemp.Length; i+=2)
						    {
							    // An odd-length string makes Substring throw, which ends the whole
							    // call through the catch.
							    aHeadData[j] = Convert.ToByte(sTemp.Substring(i,2),16);
							    j++;
						    }
						    
						    // Head numbers are 1-based. A head missing from this reply keeps the
						    // size its slot already had, but its data slot stays null.
						    m_aHeadStatusSizeList[nHeadNo-1] = nCopySize;
						    
						    aHeadStsList[nHeadNo-1] = aHeadData;
					     }
					}
					else if(nModel == SlpScaleModel.SR2000)
					{
						// SR2000 always uses 80 bytes in slot 0 and passes the caller's array
						// itself, not a copy.
						nCopySize = SlpScaleInfo.m_nUsaSr2000HeadStatusSize;
						m_aHeadStatusSizeList[0] = nCopySize;
						
						aHeadStsList[0] = aRcvData;
					}
					else
					{
						// All remaining models, including UNI7 and AstraXT, use 56 bytes in slot
						// 0.
						nCopySize = SlpScaleInfo.m_nHeadStatusSize;
						m_aHeadStatusSizeList[0] = nCopySize;
						
						aHeadStsList[0] = aRcvData;
					}
					break;
				}
				
			  // Each slot with a nonzero size is processed. A slot sized by an earlier call but
			  // without data now holds null, so the presence check stops at once and that head is
			  // cleared to the clear value.
			  for (int i2 = 0; i2 < m_aHeadStatusSizeList.Count; i2++) 
			  {
					nCopySize = (int)m_aHeadStatusSizeList[i2]; 
					if (nCopySize != 0) 
					{
							aRcvData = (byte[])aHeadStsList[i2];
							bDataPresent = false;
							
							// These fresh lists are always replaced by the switch, since i2 only
							// ranges from 0 to 4.
							aTargetHeadSts = new SlpArrayList();
							aTargetOldHeadSts = new SlpArrayList();
							
							switch(i2)
							{
								case 0:  aTargetHeadSts = m_aHeadSts;    aTargetOldHeadSts = m_aOldHeadSts;   break;
								case 1:  aTargetHeadSts = m_aHeadSts2;   aTargetOldHeadSts = m_aOldHeadSts2;  break;
								case 2:  aTargetHeadSts = m_aHeadSts3;   aTargetOldHeadSts = m_aOldHeadSts3;  break;
								case 3:  aTargetHeadSts = m_aHeadSts4;   aTargetOldHeadSts = m_aOldHeadSts4;  break;
								case 4:  aTargetHeadSts = m_aHeadSts5;   aTargetOldHeadSts = m_aOldHeadSts5;  break;
							 }
							
							// limit the data size to the head status size
							if (nDataSize > nCopySize)
							{
								nDataSize = nCopySize;
							}
							
							
							// check if at least one byte in head status is not 0, else clear the entire status
							for (i = 0; i < nDataSize && !bDataPresent; i++)
							{
								// Null or short data ends the scan without finding a nonzero byte,
								// so such a head is treated as absent.
								if (aRcvData == null || aRcvData.Length < i + 1)
								{
									break;
								}
								if (aRcvData[i] != 0)
								{
									bDataPresent = true;
								}
							}
							

							
							// HeadStatus invalid ?
							if (!bDataPresent)
							{
								// All-zero or missing data fills both the current and the previous
								// list up to nCopySize with the clear value, growing either list
								// if it is shorter.
								m_bIsHeadStsValid = false;
								nNewValue = nClearValue;
								for (i = 0; i < nCopySize; i++)
								{
									if (i < aTargetHeadSts.Count)
									{
										aTargetHeadSts[i] = nNewValue;
									}
									else
									{
										aTargetHeadSts.Add(nNewValue);
									}
									
									if (i < aTargetOldHeadSts.Count)
									{
										aTargetOldHeadSts[i] = nNewValue;
									}
									else
									{
										aTargetOldHeadSts.Add(nNewValue);
									}
								}
							}
							else
							{
								m_bIsHeadStsValid = true;
								
								// Inverts in place before the change check, so stored SR2000 bytes
								// are inverted (0x0F is kept as 0xF0); because slot 0 holds the
								// caller's array, that array is modified too.
								if (nModel == SlpScaleModel.SR2000)
								{
									// invert the bits for SR2000
									for (i = 0; i < nDataSize; i++)
									{
										aRcvData[i] = (byte)(~aRcvData[i]);
									}
								}
								
								
								// check if head status has changed
								bool bHeadStatusChanged = false;
								// Only the first nDataSize bytes are compared; an empty current
								// list counts as changed, so the first reply is always stored.
								for (i = 0; i < nDataSize && !bHeadStatusChanged; i++)
								{
									if (aTargetHeadSts.Count == 0)
									{
										bHeadStatusChanged = true;
									}
									else if (aRcvData[i] != (byte)aTargetHeadSts[i])
									{
										bHeadStatusChanged = true;
									}
								}
								
								// On a change the previous list takes the old current bytes, then
								// the current list takes the new ones, with the clear value as
								// padding past the old length or past nDataSize. Example:
								// nCopySize 56 and nDataSize 40 leave bytes 40 to 55 at the clear
								// value. Unchanged data leaves both lists as they are.
								if (bHeadStatusChanged)
								{
									for (i = 0; i < nCopySize; i++)
									{
										if (i < aTargetHeadSts.Count)
										{
											nNewValue = (byte)aTargetHeadSts[i];
										}
										else
										{
											nNewValue = nClearValue;
										}
										if (i < aTargetOldHeadSts.Count)
										{
											aTargetOldHeadSts[i] = nNewValue;
										}
										else
										{
											aTargetOldHeadSts.Add(nNewValue);
										}
										if (i < nDataSize)
										{
											nNewValue = aRcvData[i];
										}
										else
										{
											nNewValue = nClearValue;
										}
										if (i < aTargetHeadSts.Count)
										{
											aTargetHeadSts[i] = nNewValue;
										}
										else
										{
											aTargetHeadSts.Add(nNewValue);
										}
									}
								}
							}
					}
			 } // for(i2...)
				
				
			}
			catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
		
		/// <summary>
		/// Process Thermal Configuration
		/// </summary>
		public SlpErrCode ProcessReceivedThermConfig(SlpScaleModel nModel, byte[]  aRcvData,int nDataSize)
		{
			SlpErrCode nRet = SlpErrCode.OK;
			
			int nOffset = 0;
			
			
			try
			{
				// Created on first use and reused afterwards, so fields a layout does not read
				// keep earlier values.
				if (m_ThermConfig == null)
				{
					m_ThermConfig = new SlpScaleThermConfig();
				}
				
				// Country version 0 selects this BCD layout for SR2000; SR2000 with any other
				// country version falls through to the binary layout in the final else.
				if (nModel == SlpScaleModel.SR2000 && (int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == 0)
				{
					nOffset = 0;
					m_ThermConfig.m_nHeadResistance = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					m_ThermConfig.m_nHeadDist = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 8);
					m_ThermConfig.m_nDensity = aRcvData[nOffset++];
					// The two bytes after the density are skipped.
					nOffset += 2;
					m_ThermConfig.m_nLabelLen = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					m_ThermConfig.m_nGapLen = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					m_ThermConfig.m_nPeelSensorDist = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					m_ThermConfig.m_nLabelSensorDist = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
				}
				// for UNI7
				else if (nModel == SlpScaleModel.UNI7)
				{
					// The text encoding follows the configured country version rather than fixed
					// UTF-8.
					Encoding theEncoder = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
					nOffset = 0;
					int nDummy = 0;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nHeadResistance = nDummy;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nHeadDist = nDummy;
					// Convert.ToByte throws for values outside 0 to 255; the catch then leaves the
					// remaining fields as they were.
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nDensity = Convert.ToByte(nDummy);
					// One field between density and label length is skipped unread.
					SlpConvert.SkipEmzField(theEncoder, aRcvData, ref nOffset);
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nLabelLen = nDummy;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nGapLen = nDummy;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nPeelSensorDist = nDummy;
					SlpConvert.ReadEmzNumField(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nLabelSensorDist = nDummy;
				}
				else if (nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.UNI8 || nModel == SlpScaleModel.UNI10 || nModel == SlpScaleModel.WMMICRO)
				{
					Encoding theEncoder = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
					nOffset = 0;
					int nDummy = 0;
					// The leading value lands in nDummy and is discarded before the seven values
					// are read.
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy);	// Rq Setting1
					
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nHeadResistance = nDummy;
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nHeadDist = nDummy;
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nDensity = Convert.ToByte(nDummy);
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nLabelLen = nDummy;
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nGapLen = nDummy;
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nPeelSensorDist = nDummy;
					SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig.m_nLabelSensorDist = nDummy;
					
					
					// WMAI and WMMICRO may carry four more blocks of the same shape for heads 2 to
					// 5; each block is read only if bytes remain after the previous one.
					if (nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
					{
						// The object is created even when no block for it follows, so callers see
						// a non-null config holding default or older values.
						if (m_ThermConfig2 == null)
						{
							m_ThermConfig2 = new SlpScaleThermConfig();
						}
						
						if (nOffset < aRcvData.Length)
						{
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy);	// Rq Setting 2
							
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nHeadResistance = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nHeadDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nDensity = Convert.ToByte(nDummy);
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nLabelLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nGapLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nPeelSensorDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig2.m_nLabelSensorDist = nDummy;
						}							
						

						if (m_ThermConfig3 == null)
						{
							m_ThermConfig3 = new SlpScaleThermConfig();
						}
						
						if (nOffset < aRcvData.Length)
						{
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy);	// Rq Setting 3
							
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nHeadResistance = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nHeadDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nDensity = Convert.ToByte(nDummy);
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nLabelLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nGapLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nPeelSensorDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig3.m_nLabelSensorDist = nDummy;
						}							
						

						if (m_ThermConfig4 == null)
						{
							m_ThermConfig4 = new SlpScaleThermConfig();
						}
						
						if (nOffset < aRcvData.Length)
						{
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy);	// Rq Setting 4
							
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nHeadResistance = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nHeadDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nDensity = Convert.ToByte(nDummy);
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nLabelLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nGapLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nPeelSensorDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig4.m_nLabelSensorDist = nDummy;
						}							
						
						if (m_ThermConfig5 == null)
						{
							m_ThermConfig5 = new SlpScaleThermConfig();
						}
						
						if (nOffset < aRcvData.Length)
						{
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy);	// Rq Setting 5
							
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nHeadResistance = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nHeadDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nDensity = Convert.ToByte(nDummy);
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nLabelLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nGapLen = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nPeelSensorDist = nDummy;
							SlpConvert.ReadEmzNumField2(theEncoder, aRcvData, ref nOffset, ref nDummy); m_ThermConfig5.m_nLabelSensorDist = nDummy;
						}							
					}					
				}
				else
				{
					// Binary layout for all other models; Bins2Num and Binl2Num take the model,
					// and the fixed skips below keep later fields at their offsets.
					m_ThermConfig.m_nHeadResistance = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nHeadDist = SlpConvert.Binl2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nFeedLength = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nPrevFeedLength = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nHeadType = aRcvData[nOffset++];
					// The one byte after the head type is skipped.
					nOffset++;
					m_ThermConfig.m_nGapDetectStep = aRcvData[nOffset++];
					m_ThermConfig.m_nGapDetectLevel = aRcvData[nOffset++];
					m_ThermConfig.m_nEdgeCount = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nHeadResist_Ad = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nNmiFlag = aRcvData[nOffset++];
					// for temporary because of ASTRA-XT
					if (nModel == SlpScaleModel.AstraXT)
					{
						// AstraXT gets head error 0, and two bytes are skipped instead of read.
						m_ThermConfig.m_nHeadErr = 0;
						nOffset += 2;
					}
					else
					{
						m_ThermConfig.m_nHeadErr = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					}
					// Four bytes are skipped before the checksum byte.
					nOffset += 4;
					m_ThermConfig.m_nCheckSum = aRcvData[nOffset++];
					m_ThermConfig.m_nPrintConditionNo = aRcvData[nOffset++];
					m_ThermConfig.m_nOption = aRcvData[nOffset++];
					m_ThermConfig.m_nBackFeed = aRcvData[nOffset++];
					m_ThermConfig.m_nBackFeedLen = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					m_ThermConfig.m_nDensity = aRcvData[nOffset++];
					m_ThermConfig.m_nSensorType = aRcvData[nOffset++];
					m_ThermConfig.m_nPrintSpeed = aRcvData[nOffset++];
					m_ThermConfig.m_nPrintDirection = aRcvData[nOffset++];
					m_ThermConfig.m_nLabelLen = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
					// The cast truncates the BCD value to a byte.
					m_ThermConfig.m_nGapLen = (byte)SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
					m_ThermConfig.m_nPeelSensorDist = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nLabelSensorDist = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nMarkSensorDist = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					m_ThermConfig.m_nCutterDist = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
					// Five bytes are skipped before the actual feed length, which is the last
					// field read.
					nOffset += 5;
					m_ThermConfig.m_nActualFeedLen = SlpConvert.Bins2Num(nModel, aRcvData, ref nOffset);
				}
			}
			catch(Exception ex)
			{
				// Reading past the end of aRcvData throws; fields assigned before that point keep
				// their new values.
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			
			return nRet;
		}
	}
}
