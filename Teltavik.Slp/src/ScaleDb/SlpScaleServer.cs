using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Management;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	///  This is the server object that the slp apps use to access SLP scale commands.
	///  The server is called by clients using .NET Remoting
	/// </summary>
	/// 
	public class SlpScaleServer : MarshalByRefObject
	{
		//==========
		// METHODS
		//==========
		#region General methods

		public SlpScaleServer()
		{
		}

		public override Object InitializeLifetimeService()
		{
			return null;
		}

		#endregion
		#region Methods for XXX


		public SlpErrCode ApplySetupToScales(int nSessionId)
		{
			SlpErrCode nErrCode;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId, SlpOperationId.ModifySetup);
				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				// check the scale settings are not locked
				if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
				{
					return SlpErrCode.DataIsLocked;
				}
				SlpApp.theApp.m_EventLog.LogMessage(ResourceManage.GetString("LogNewScaleSetup"));
                if (!SlpApp.theApp.theScales.RestartComms(SlpApp.theApp.theSetup.m_ScaleSettings, SlpApp.theApp.m_sWorkDirectory, SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize, SlpApp.theApp.theSetup.m_dbSettings.m_nMode))
                {
                    SlpApp.theApp.m_EventLog.LogError(SlpErrCode.CommsNotRunning);
                    nErrCode = SlpErrCode.CommsNotRunning;
                }
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::RequestScaleOp();
		 * 
		 *  Request a scale command to execute.
		 * Parameters:
		 *   aScaleIds          - the ids of scale to execute the command on
		 *   aScaleCmds         - the command to execute
		 *   nRequestId         - the unique ID of the request assigned by the server
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode RequestScaleOp(int nSessionId,
										ArrayList aScaleIds, 
										ArrayList aScaleCmds, 
										out int nRequestId)
		{
			return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::CancelScaleOp();
		 * 
		 *  Cancel an in-progress command on a scale.
		 * Parameters:
		 *   nRequestId         - the unique ID of the request, assigned
		 *                          by the server in the RequestScaleOp call.
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode CancelScaleOp(int nSessionId, int nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					SlpApp.theApp.theScales.CancelScaleOp(nRequestId);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleOpStatus();
		 * 
		 *  Check the status of a scale op.
		 * Parameters:
		 *   nRequestId         - the unique ID of the request, assigned
		 *                          by the server in the RequestScaleOp call.
		 *   o nStatus          - the scale command status    
		 *   o nErrorCode       - a scale command error
		 *   oaNumSendRecs      - A hash table that indicates the number of records sent for each scale.
		 *   oaNumReceiveRecs   - A hash table that indicates the number of records received for each scale.
		 *   oaNumSendTotal     - A hash table that indicates the number of send records total for each scale.
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleOpStatus(int nSessionId, 
										int nRequestId, 
										out SlpScaleCmdStatus nStatus,
										out SlpErrCode nErrorCode,
										out Int32 nScaleErrorCode,
										out Hashtable aNumSendRecs,
										out Hashtable aNumReceiveRecs,
										out Hashtable aNumSendTotal)
		{
			nStatus = SlpScaleCmdStatus.None;
			nErrorCode = SlpErrCode.OK;
			nScaleErrorCode = 0;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nStatus = SlpApp.theApp.theScales.GetScaleOpStatus(nRequestId, out nErrorCode, out nScaleErrorCode, out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal);
				}
				else
				{
					// return no hash tables
					aNumSendRecs = null;
					aNumReceiveRecs = null;
					aNumSendTotal = null;
				}
			}
			catch (Exception exception)
			{
				aNumSendRecs = null;
				aNumReceiveRecs = null;
				aNumSendTotal = null;
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleOpStatus();
		 * 
		 *  Check the status of a scale op.
		 * Parameters:
		 *   nRequestId         - the unique ID of the request, assigned
		 *                          by the server in the RequestScaleOp call.
		 *   o nStatus          - the scale command status    
		 *   o nErrorCode       - a scale command error
		 *   oaNumSendRecs      - A hash table that indicates the number of records sent for each scale.
		 *   oaNumReceiveRecs   - A hash table that indicates the number of records received for each scale.
		 *   oaNumSendTotal     - A hash table that indicates the number of send records total for each scale.
		 *   oaScaleErrorCodes  - A hash table that indicates the individual scale errors for each scale.
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleOpStatus(int nSessionId, 
			int nRequestId, 
			out SlpScaleCmdStatus nStatus,
			out SlpErrCode nErrorCode,
			out Int32 nScaleErrorCode,
			out Hashtable aNumSendRecs,
			out Hashtable aNumReceiveRecs,
			out Hashtable aNumSendTotal,
			out Hashtable aScaleErrorCodes)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nStatus = SlpScaleCmdStatus.None;
			nErrorCode = SlpErrCode.OK;
			nScaleErrorCode = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nStatus = SlpApp.theApp.theScales.GetScaleOpStatus(nRequestId, out nErrorCode, out nScaleErrorCode, out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal, out aScaleErrorCodes);
				}
				else
				{
					// return no hash tables
					aNumSendRecs = null;
					aNumReceiveRecs = null;
					aNumSendTotal = null;
					aScaleErrorCodes = null;
				}
			}
			catch (Exception exception)
			{
				aNumSendRecs = null;
				aNumReceiveRecs = null;
				aNumSendTotal = null;
				aScaleErrorCodes = null;
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetCompareResults();
		 * 
		 *  Get the results for a compare operation for the named scales.
		 * Parameters:
		 *   aScaleIds      - the ids of scales to get the compare results
		 *   
		 *   oaResults      - the compare results read from the named scales
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode GetCompareResults(int nSessionId, ArrayList aScaleIds, out ArrayList aResults)
		{
			return SlpApp.theApp.GetCompareResults(nSessionId, aScaleIds, out aResults);
		}


		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleStatusList();
		 * 
		 *  Get the curent scale status information.
		 * Parameters:
		 *              
		 *   o scaleStsList - array list of SlpScaleStatus objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleStatusList(int nSessionId, out SlpArrayList scaleStsList)
		{
			scaleStsList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;
			
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theScales.GetScaleStatusList(out scaleStsList);
				}       

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleStatusList();
		 * 
		 *  Get the curent specified model scale status information.
		 * Parameters:
		 *              
		 *   o scaleStsList - array list of SlpScaleStatus objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleStatusList(int nSessionId, Int32 nModel, out SlpArrayList scaleStsList)
		{
			scaleStsList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theScales.GetScaleStatusList(nModel, out scaleStsList);
				}       

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

        /*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleStatusList();
		 * 
		 *  Get the curent specified scaleId scale status information.
		 * Parameters:
		 *              
		 *   o scaleStsList - array list of SlpScaleStatus objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
        public SlpErrCode GetScaleStatusList(int nSessionId, SlpArrayList scaleIDList, out SlpArrayList scaleStsList)
		{
            scaleStsList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theScales.GetScaleStatusList(scaleIDList, out scaleStsList);
				}       

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}        


        /*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleStatusList();
		 * 
		 *  Get the curent specified scaleId scale status information.
		 * Parameters:
		 *              
		 *   o scaleStsList - array list of SlpScaleStatus objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleStatusList(int nSessionId, Int32 nModel, SlpArrayList scaleIDList, out SlpArrayList scaleStsList)
		{
            scaleStsList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theScales.GetScaleStatusList(nModel, scaleIDList, out scaleStsList);
				}       

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}		


        /*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleInfoList();
		 * 
		 *  Get the scale information when login screen.
		 * Parameters:
		 *              
		 *   o aScaleInfoList - the scale information for the named scales
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleInfoList(int nSessionId, ArrayList aScaleIds, out SlpArrayList aScaleInfoList)
		{
			aScaleInfoList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theScales.GetScaleInfoList(aScaleIds, out aScaleInfoList);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleStatusListNoLogin();
		 * 
		 *  Get the curent scale status information.
		 * Parameters:
		 *              
		 *   o scaleStsList - array list of SlpScaleStatus objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleStatusListNoLogin(out SlpArrayList scaleStsList)
		{
			scaleStsList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
                nErrCode = SlpApp.theApp.theScales.GetScaleStatusList(out scaleStsList);

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}


		/*-------------------------------------------------------------
		 * n SlpScaleServer::GetScaleElogList();
		 * 
		 *  Get the curent scale elog information.
		 * Parameters:
		 *              
		 *   o scaleElogList - array list of SlpScaleElog objects for the scales in the setup
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode GetScaleElogList(int nSessionId, out SlpArrayList aScaleElogList)
		{
			aScaleElogList = null;
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theScales.GetScaleElogList(out aScaleElogList);
				}

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::ClearScaleElog();
		 * 
		 *  Clear the elog information.
		 * Parameters:
		 *   nScaleId           - the id of scale
		 *   bClearComms        - If true, clear comms log
		 *   bClearScales       - If true, clear scales log
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode ClearScaleElog(int nSessionId, int nScaleId, bool bClearComms, bool bClearScales, bool bClearAlarmOnly)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theScales.ClearScaleElog(nScaleId, bClearComms, bClearScales, bClearAlarmOnly);
				}

			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::EnableScales();
		 * 
		 *  Use to enable or disable scales.  When a scale is disabled,
		 *  commands will not be sent to the scale, and scale status
		 *  in the client logon screen will show as unavailable.
		 *  Command requests targeting disabled scales will return
		 *  an error status.
		 *  
		 * Parameters:
		 * 
		 *   aScales        - array of scale ids to enable or disable
		 *   
		 *   bEnable        - if true, enable the associated scale
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode EnableScales(int nSessionId, ArrayList aScales, bool bEnable)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						return SlpErrCode.DataIsLocked;
					}

					nErrCode = SlpApp.theApp.theScales.EnableScales(aScales, SlpApp.theApp.theSetup.m_ScaleSettings, bEnable);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

        /*-------------------------------------------------------------
        * n SlpScaleServer::ClearWaitingData();
        * 
        *  Clear the waiting data for target scale.
        * Parameters:
        *   aScales        - array of scale ids to clear the waiting data
        *   
        * Returns the operation status to the caller:
        *   SlpErrCode.OK
        *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
        *   SlpErrCode.InternalSoftError     - unexpected internal condition
        *   
        *-------------------------------------------------------------*/
        public SlpErrCode ClearWaitingData(int nSessionId, ArrayList aScales)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    SlpApp.theApp.theScales.PurgeCommands(aScales);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * n SlpScaleServer::AssignKeyboardToScale();
		 * 
		 *  Assign a keyboard macro to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nMachineId     - the machine id to assign to the scale or zero to remove the association
		 *   
		 *   nKeyboardId    - the keyboard id to assign to the scale or zero to remove the association
		 *   
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 *   bSendToScales  - send also to scale
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignKeyboardToScale(int nSessionId, int nScaleId, Int32 nMachineId, Int32 nKeyboardId, bool bSendToScales, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignKeyboardToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nMachineId, nKeyboardId);

						if (bSendToScales && (nErrCode == SlpErrCode.OK))
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd;
                            SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (nKeyboardId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.MSCU4)
								{
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 104, nMachineId, nMachineId);
								}
								else
								{
									if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
									{
										cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 102, 0, 0);
									}
									else if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
									{
										cmd = new SlpScaleCmd();
									}
									else
									{
										cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 104, 0, 0);
									}
								}
							}
							else
							{
								// send new - machine id not supported on CUB command so send CUB
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 102, nKeyboardId, nKeyboardId);
								}
								else if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
								{
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 149, nKeyboardId, nKeyboardId);
								}
								else
								{
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 104, nKeyboardId, nKeyboardId);
								}
							}
							aScaleCmds.Add(cmd);

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
						}
					}
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}


		/*-------------------------------------------------------------
		 * n SlpScaleServer::AssignIndexToScale();
		 * 
		 *  Assign an index setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the index id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignIndexToScale(int nSessionId, int nScaleId, Int32 nIndexId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignIndexToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;
							
							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);

							if (nIndexId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 103, nIndexId, nIndexId);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 103, nIndexId, nIndexId);
								}
							} // end if

							if (cmd != null)
							{
								aScaleCmds.Add(cmd);
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignIndexToScale

        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignCategoryToScale();
		 * 
		 *  Assign an category setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nCategoryId    - the Category id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignCategoryToScale(int nSessionId, int nScaleId, Int32 nCategoryId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;
			
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignCategoryToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nCategoryId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);

							if (nCategoryId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 121, nCategoryId, nCategoryId);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 121, nCategoryId, nCategoryId);
								}
							} // end if

							if (cmd != null)
							{
								aScaleCmds.Add(cmd);
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignCategoryToScale


        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignScrollToScale();
		 * 
		 *  Assign an scroll setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nScrollId    - the scroll id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignScrollToScale(int nSessionId, int nScaleId, Int32 nScrollId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignScrollToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nScrollId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);

							if (nScrollId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
								if (scaleDef != null && scaleDef.m_nModel != Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 108, nScrollId, nScrollId);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
								if (scaleDef != null && scaleDef.m_nModel != Teltavik.Slp.Setup.SlpScaleModel.IPEMZ)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 108, nScrollId, nScrollId);
								}
							} // end if

							if (cmd != null)
							{
								aScaleCmds.Add(cmd);
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignScrollToScale


        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignUni7PresetToScale();
		 * 
		 *  Assign an Preset setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the Preset id to assign to the scale or zero to remove the association
		 * 
		 *   nRecNo      - the current Preset record Rec No
		  *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignUni7PresetToScale(int nSessionId, int nScaleId, Int32 nIndexId, long nRecNo, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;
			
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignUni7PresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7)
							{
							    //Deleting all SEL and SET commands before sending is not necessary in firmware version of higher than v/v037_001_01, has been Lowered the number of commands processed by the feed UNI firmware v.37.
								if (nIndexId != 0)
								{
                                    if (SlpUtils.GetSetting(SlpSettingId.SendDeleteCommsForUni7Presets) && !scaleDef.m_bUNI_3)
                                    {
                                        cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 122, nRecNo, nRecNo);
                                        aScaleCmds.Add(cmd);
                                        cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 125, nRecNo, nRecNo);
                                        aScaleCmds.Add(cmd);
                                    }

                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 122, nRecNo, nRecNo);
                                    aScaleCmds.Add(cmd);
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 125, nRecNo, nRecNo);
                                    aScaleCmds.Add(cmd);
								}
                                else
                                {
                                    if (!SlpUtils.GetSetting(SlpSettingId.SendDeleteCommsForUni7Presets) || scaleDef.m_bUNI_3)
                                    {
                                        cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 122, nRecNo, nRecNo);
                                        aScaleCmds.Add(cmd);
                                        cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 125, nRecNo, nRecNo);
                                        aScaleCmds.Add(cmd);
                                    }
                                }
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
						} // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignUni7PresetToScale


        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignUni3PresetToScale();
		 * 
		 *  Assign an Preset setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the Preset id to assign to the scale or zero to remove the association
		 * 
		 *   nRecNo      - the current Preset record Rec No
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
        public SlpErrCode AssignUni3PresetToScale(int nSessionId, int nScaleId, Int32 nIndexId, long nRecNo, bool bSendToScales, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
                        nErrCode = SlpApp.theApp.theScales.AssignUni3PresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

                        // Not send command to scales when drag and drop on the preset list of a classic label setup
                        if (bSendToScales && nErrCode == SlpErrCode.OK)
                        {
                            ArrayList aScaleIds = new ArrayList();
                            ArrayList aScaleCmds = new ArrayList();
                            aScaleIds.Add(nScaleId);

                            SlpScaleCmd cmd = null;

                            SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
                            if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7 && scaleDef.m_bUNI_3)
                            {
                                if (nIndexId != 0)
                                {
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 152, nRecNo, nRecNo);
                                    aScaleCmds.Add(cmd);
                                }
                                else
                                {
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 152, nRecNo, nRecNo);
                                    aScaleCmds.Add(cmd);
                                }
                            } // end if

                            return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
                        } // end if 
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;
		} // end of AssignUni3PresetToScale

        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignNet4PresetToScale();
		 * 
		 *  Assign an Preset setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the Preset id to assign to the scale or zero to remove the association
		 * 
		 *   nRecNo      - the current Preset record Rec No
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignNet4PresetToScale(int nSessionId, int nScaleId, Int32 nIndexId, long nRecNo, int nScaleType, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignNet4PresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI9 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI8 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI10 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
							{
								if (nIndexId != 0)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 150, nRecNo, nRecNo);
									aScaleCmds.Add(cmd);
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 151, nRecNo, nRecNo);
									aScaleCmds.Add(cmd);
									cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 150, nRecNo, nRecNo);
									aScaleCmds.Add(cmd);
								}
							}

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
						} // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;
		}

        /*-------------------------------------------------------------
		 * n SlpScaleServer::SetNet4ScaleErrorsToScale();
		 * 
		 *  Set the NET4 scale error settings to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   aScaleErrors   - the NET4 scale error setting list
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
        public SlpErrCode SetNet4ScaleErrorsToScale(int nSessionId, int nScaleId, SlpArrayList aScaleErrors)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.SetNet4ScaleErrorsToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, aScaleErrors);
					}
				} // end if
			} // end try
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;
		} // end SetNet4ScaleErrorsToScale


        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignSrPresetToScale();
		 * 
		 *  Assign an SR Preset setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the Preset id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignSrPresetToScale(int nSessionId, int nScaleId, Int32 nIndexId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignSrPresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (nIndexId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
								if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.SR2000)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 113, nIndexId, nIndexId);
									aScaleCmds.Add(cmd);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
                                if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.SR2000)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 113, nIndexId, nIndexId);
									aScaleCmds.Add(cmd);
								}

							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignSrPresetToScale

		/*-------------------------------------------------------------
		 * n SlpScaleServer::AssignLabSpecSettingToScale();
		 * 
		 *  Assign an label spcec id setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the label spec id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignLabSpecSettingToScale(int nSessionId, int nScaleId, Int32 nIndexId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignLabSpecSettingToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (nIndexId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
                                if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI9 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI8 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI10 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 128, 0, 0);
									aScaleCmds.Add(cmd);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
                                if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI9 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI8 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI10 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 128, 1, 99);
									aScaleCmds.Add(cmd);
								}
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignLabSpecSettingToScale

        /*-------------------------------------------------------------
		 * n SlpScaleServer::AssignCasetteSettingToScale();
		 * 
		 *  Assign an cassette id setting to the scale.
		 * Parameters:
		 *   
		 *   nScaleId       - the id of scale
		 *   
		 *   nIndexId    - the cassette id to assign to the scale or zero to remove the association
		 * 
		 *   nRequestId     - the scale request id assigned for this command
		 *   
		 * Returns the operation status to the caller:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *   
		*-------------------------------------------------------------*/
		public SlpErrCode AssignCasetteSettingToScale(int nSessionId, int nScaleId, Int32 nIndexId, out Int32 nRequestId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRequestId = 0;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					// check the scale settings are not locked
					if (SlpApp.theApp.theSetup.IsSetupLocked(SlpSetupType.ScaleSettings))
					{
						nErrCode = SlpErrCode.DataIsLocked;
					}
					else
					{
						nErrCode = SlpApp.theApp.theScales.AssignCasetteSettingToScale(SlpApp.theApp.theSetup.m_ScaleSettings, nScaleId, nIndexId);

						if (nErrCode == SlpErrCode.OK)
						{
							ArrayList aScaleIds = new ArrayList();
							ArrayList aScaleCmds = new ArrayList();
							aScaleIds.Add(nScaleId);

							SlpScaleCmd cmd = null;

							SlpScaleDef scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
							if (nIndexId == 0)
							{
								// delete existing - machine id not supported on CUB command so send CUB  
                                if (scaleDef != null && scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7)
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 127, 0, 0);
									aScaleCmds.Add(cmd);
								}
							}
							else
							{
			                    // send new - machine id not supported on CUB command so send CUB
                                if (scaleDef != null && (scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI9 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI8 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI10 || scaleDef.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO))
								{
                                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 127, 1, 99);
									aScaleCmds.Add(cmd);
								}
							} // end if

							return SlpApp.theApp.RequestScaleOp(nSessionId, aScaleIds, aScaleCmds, out nRequestId);
				        } // end if
					} // end if
				} // end if
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			} // end catch

			return nErrCode;

		} // end of AssignCasetteSettingToScale

		#endregion

		#region Work files

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::AddWorkFile();
		 * 
		 *  Add a new work file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode AddWorkFile(int nSessionId, string sFileName, out int nFileId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nFileId = -1;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    if (sFileName != "")
                    {
                        if (System.IO.File.Exists(sFileName))
                        {
							nFileId = SlpApp.theApp.theWorkFiles.AddWorkFile(sFileName);
                        }
                        else
                        {
                            return SlpErrCode.FileNotExist;
                        }
                    }
                    else
                    {
						nFileId = SlpApp.theApp.theWorkFiles.AddWorkFile();
					}
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::WriteToWorkFile();
		 * 
		 *  Write data to a work file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode WriteToWorkFile(int nSessionId, int nFileId, byte[] aData)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theWorkFiles.WriteToWorkFile(nFileId, aData);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ReadFromWorkFile();
		 * 
		 *  Read data from a work file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode ReadFromWorkFile(int nSessionId, int nFileId, ref int nOffset, out byte[] aData, out bool bEof)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			aData = null;
			bEof = false;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theWorkFiles.ReadFromWorkFile(nFileId, ref nOffset, out aData, out bEof);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::RemoveWorkFile();
		 * 
		 *  Remove a work file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode RemoveWorkFile(int nSessionId, int nFileId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
					nErrCode = SlpApp.theApp.theWorkFiles.RemoveWorkFile(nFileId);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}
		#endregion

		#region PLU Distribution methods

		public void SetNet4ImageDirPath(SlpDbDef slpDbDef)
		{
			string sNet4ImageDir = String.Empty;
			string sNet4ImagePath = String.Empty;
			string sNet4ImageDirNamePrefix = SlpApp.theApp.m_sNet4ImageDirNamePrefix;
			string sNet4ImageSqlDirNamePrefix = SlpApp.theApp.m_sNet4ImageSqlDirNamePrefix;

			if (slpDbDef.m_nDbEngine == SlpDbEngine.Jet)
			{
				//('InstallDir\LabelDBs\'+DBName).jpgs
				sNet4ImageDir = sNet4ImageDirNamePrefix + Path.GetFileNameWithoutExtension(slpDbDef.m_sDbName);
				sNet4ImagePath = Path.Combine(Path.GetDirectoryName(slpDbDef.m_sDbName), sNet4ImageDir);
			}
			else
			{
				//(WorkDir＋DBName).jpgs
				sNet4ImageDir = sNet4ImageSqlDirNamePrefix + slpDbDef.m_sDbName;
				sNet4ImagePath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sNet4ImageDir);
			}

			SlpApp.theApp.m_sNet4ImageDirectory = sNet4ImagePath;
		}


		public void SetUni8ImageDirPath(SlpDbDef slpDbDef)
		{
			string sUni8ImageDir = String.Empty;
			string sUni8ImagePath = String.Empty;
			string sUni8ImageDirNamePrefix = SlpApp.theApp.m_sUni8ImageDirNamePrefix;
			string sUni8ImageSqlDirNamePrefix = SlpApp.theApp.m_sUni8ImageSqlDirNamePrefix;

			if (slpDbDef.m_nDbEngine == SlpDbEngine.Jet)
			{
				//('InstallDir\LabelDBs\'+DBName).jpgs
				sUni8ImageDir = sUni8ImageDirNamePrefix + Path.GetFileNameWithoutExtension(slpDbDef.m_sDbName);
				sUni8ImagePath = Path.Combine(Path.GetDirectoryName(slpDbDef.m_sDbName), sUni8ImageDir);
			}
			else
			{
				//(WorkDir＋DBName).jpgs
				sUni8ImageDir = sUni8ImageSqlDirNamePrefix + slpDbDef.m_sDbName;
				sUni8ImagePath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sUni8ImageDir);
			}

			SlpApp.theApp.m_sUni8ImageDirectory = sUni8ImagePath;
		}

		
		public void SetUni10ImageDirPath(SlpDbDef slpDbDef)
		{
			string sUni10ImageDir = String.Empty;
			string sUni10ImagePath = String.Empty;
			string sUni10ImageDirNamePrefix = SlpApp.theApp.m_sUni10ImageDirNamePrefix;
			string sUni10ImageSqlDirNamePrefix = SlpApp.theApp.m_sUni10ImageSqlDirNamePrefix;

			if (slpDbDef.m_nDbEngine == SlpDbEngine.Jet)
			{
				//('InstallDir\LabelDBs\'+DBName).jpgs
				sUni10ImageDir = sUni10ImageDirNamePrefix + Path.GetFileNameWithoutExtension(slpDbDef.m_sDbName);
				sUni10ImagePath = Path.Combine(Path.GetDirectoryName(slpDbDef.m_sDbName), sUni10ImageDir);
			}
			else
			{
				//(WorkDir＋DBName).jpgs
				sUni10ImageDir = sUni10ImageSqlDirNamePrefix + slpDbDef.m_sDbName;
				sUni10ImagePath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sUni10ImageDir);
			}

			SlpApp.theApp.m_sUni10ImageDirectory = sUni10ImagePath;
		}

        /*-------------------------------------------------------------
         * SlpErrCode SlpScaleServer::ExportPlusToServer()
         * Parameters:
         *  tablePlus             ->  PLU table object
         *  tableNet4Images       ->  picture file table object
         *  datatablePlu          ->  PLU datatable object of the change target
         *  datatableNet4Image    ->  picture file datatable object of the change target
         *  nRecNo                ->  PLU RecNo of the change target
         *  aPluFIeldList         ->  Displayed fields of PLUs screen
         *  bDelFlag              ->  Whether the change target is deleted
         *  
         * Description:
         *  PLU files upload (server only)
         *  
         * Returns:
         *  tSlpErrCode
         *   SlpErrCode.OK
         *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
         *   SlpErrCode.InternalSoftError     - unexpected internal condition
         *-------------------------------------------------------------*/
        public SlpErrCode ExportPlusToServer(  
            SlpDbTable tablePlus, 
            SlpDbTable tableNet4Images, 
            DataTable datatablePlu, 
            DataTable datatableNet4Image, 
            long nRecNo,
            SlpFieldList aPluFields, 
            bool bDelFlag
        )
        {

            SlpErrCode nErrCode = SlpErrCode.OK;

            string sRecNo = nRecNo.ToString(new String('0',tablePlus.MaxRecNo.ToString().Length));
            string sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.txt", sRecNo));
            string sTmp;
            string sTmp2;

            string comma = ",";

            try
            {
                if (!Directory.Exists(SlpApp.theApp.m_sUnsentDir))
                {
                    Directory.CreateDirectory(SlpApp.theApp.m_sUnsentDir);
                }

				System.Text.Encoding encode = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encode = System.Text.Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encode = System.Text.Encoding.Unicode;
				}
				else
				{
					encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

                // delivery target field list
                List<SlpDbField> PluDistributeFieldList = new List<SlpDbField>();
                PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_PLUNO));         // KEY_PLU
                PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_RECNO));         // RecNo
                PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_NET4IMAGEFILE)); // LABEL_NET4IMAGE_FILENAME

                foreach (SlpField aSlpField in aPluFields.m_aFields)
                {
                    if (aSlpField.m_bIsDisplay &&
                        aSlpField.m_nId >= 0 &&   // Excludes ID_DYNAMIC_FIELD
                        aSlpField.m_nId != (int)SlpFieldId.LDS_F_RECNO &&
                        aSlpField.m_nId != (int)SlpFieldId.LDS_F_PLUNO &&
                        aSlpField.m_nId != (int)SlpFieldId.LDS_F_NET4IMAGEFILE)
                    {
                        PluDistributeFieldList.Add(tablePlus.GetField(aSlpField.m_nId));
                    }
                }

                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.ACCESSORY2_OPTIONS_ENABLED))
                {
                    if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM)))
                    {
                        PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM));
                    }
                    if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)))
                    {
                        PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)); 
                    }
                }


                // PLUs file output
                using (FileStream fsWriteTo = new FileStream(sTmpCsvDistFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
					using (StreamWriter sw = new StreamWriter(fsWriteTo, encode))
                    {
                        sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag);

                        foreach (SlpDbField field in PluDistributeFieldList)
                        {
                            if (field.m_nColumnIdx >= 0)
                            {
                                sw.Write(comma + field.m_sName);
                            }
                        }
                        sw.WriteLine("");

                        if (!bDelFlag)
                        {
                            sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd);
                        }
                        else
                        {
                            sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel);
                        }
                        foreach (SlpDbField field in PluDistributeFieldList)
                        {
                            if (field.m_nColumnIdx >= 0)
                            {
                                sTmpCsvDistFile = comma;
                                sTmp2 = "";

                                // char column => add ("")
                                if (field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbText)
                                {
                                    sTmpCsvDistFile += "\"";
                                    sTmp2 += "\"";
                                }

                                // dec column => edit string
                                if (field.m_nType == dbType.dbDecimal)
                                {
                                    object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
                                    string sTmpVal = "";

                                    if (!tmpValue.Equals(DBNull.Value))
                                    {
                                        sTmpVal = SlpConvert.GetDecString(tmpValue.ToString());
                                    }
                                    sw.Write(sTmpCsvDistFile + sTmpVal + sTmp2);
                                }
                                else
                                {
                                    object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
                                    sw.Write(sTmpCsvDistFile + tmpValue.ToString() + sTmp2);
                                }
                            }
                        }
                        sw.WriteLine("");
                    }
                }

                // delete the other files of the record
                foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.*", sRecNo)))
                {
                    if (Path.GetExtension(file) != ".txt")
                    {
                        SlpUtils.DeleteFile(file);
                    }
                }


                // picture file output
                if (!bDelFlag && datatableNet4Image != null && datatableNet4Image.Rows.Count > 0)
                {
                    DataRow row = datatableNet4Image.Rows[0];
                    long lId = tableNet4Images.GetNumericValue(row, (int)SlpFieldId.LDS_F_RECNO);
                    string sType = tableNet4Images.GetStringValue(row, (int)SlpFieldId.LDS_F_IMAGE_TYPE);

                    string sNet4ImageFileName = string.Format("{0}.{1}", lId.ToString(), sType);
                    string sSrcNet4ImagePath = Path.Combine(SlpApp.theApp.m_sNet4ImageDirectory, sNet4ImageFileName);

                    sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.{1}", sRecNo, sType));
                    if (File.Exists(sSrcNet4ImagePath))
                    {
                        SlpUtils.CopyFile(sSrcNet4ImagePath, sTmpCsvDistFile, true);
                    }
                }
            }
            catch (System.Exception exception)
            {
                nErrCode = SlpErrCode.InternalSoftError;
                SlpApp.theApp.m_EventLog.LogException(exception);
            }
            return nErrCode;
        }

		public SlpErrCode ExportPlusToServerUni8(
			SlpDbTable tablePlus,
			SlpDbTable tableUni8Images,
			DataTable datatablePlu,
			DataTable datatableUni8Image,
			long nRecNo,
			SlpFieldList aPluFields,
			bool bDelFlag
			)
		{

			SlpErrCode nErrCode = SlpErrCode.OK;

			string sRecNo = nRecNo.ToString(new String('0', tablePlus.MaxRecNo.ToString().Length));
			string sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.txt", sRecNo));
			string sTmp;
			string sTmp2;

			string comma = ",";

			try
			{
				if (!Directory.Exists(SlpApp.theApp.m_sUnsentDir))
				{
					Directory.CreateDirectory(SlpApp.theApp.m_sUnsentDir);
				}

				System.Text.Encoding encode = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encode = System.Text.Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encode = System.Text.Encoding.Unicode;
				}
				else
				{
					encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				// delivery target field list
				List<SlpDbField> PluDistributeFieldList = new List<SlpDbField>();
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_PLUNO));         // KEY_PLU
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_RECNO));         // RecNo
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_NET4IMAGEFILE)); // LABEL_NET4IMAGE_FILENAME

				foreach (SlpField aSlpField in aPluFields.m_aFields)
				{
					if (aSlpField.m_bIsDisplay &&
						aSlpField.m_nId >= 0 &&   // Excludes ID_DYNAMIC_FIELD
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_RECNO &&
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_PLUNO &&
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_NET4IMAGEFILE)
					{
						PluDistributeFieldList.Add(tablePlus.GetField(aSlpField.m_nId));
					}
				}

				if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.ACCESSORY2_OPTIONS_ENABLED))
				{
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM));
					}
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT));
					}
				}


				// PLUs file output
				using (FileStream fsWriteTo = new FileStream(sTmpCsvDistFile, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					using (StreamWriter sw = new StreamWriter(fsWriteTo, encode))
					{
						sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag);

						foreach (SlpDbField field in PluDistributeFieldList)
						{
							if (field.m_nColumnIdx >= 0)
							{
								sw.Write(comma + field.m_sName);
							}
						}
						sw.WriteLine("");

						if (!bDelFlag)
						{
							sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd);
						}
						else
						{
							sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel);
						}
						foreach (SlpDbField field in PluDistributeFieldList)
						{
							if (field.m_nColumnIdx >= 0)
							{
								sTmpCsvDistFile = comma;
								sTmp2 = "";

								// char column => add ("")
								if (field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbText)
								{
									sTmpCsvDistFile += "\"";
									sTmp2 += "\"";
								}

								// dec column => edit string
								if (field.m_nType == dbType.dbDecimal)
								{
									object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
									string sTmpVal = "";

									if (!tmpValue.Equals(DBNull.Value))
									{
										sTmpVal = SlpConvert.GetDecString(tmpValue.ToString());
									}
									sw.Write(sTmpCsvDistFile + sTmpVal + sTmp2);
								}
								else
								{
									object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
									sw.Write(sTmpCsvDistFile + tmpValue.ToString() + sTmp2);
								}
							}
						}
						sw.WriteLine("");
					}
				}

				// delete the other files of the record
				foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.*", sRecNo)))
				{
					if (Path.GetExtension(file) != ".txt")
					{
						SlpUtils.DeleteFile(file);
					}
				}


				// picture file output
				if (!bDelFlag && datatableUni8Image != null && datatableUni8Image.Rows.Count > 0)
				{
					DataRow row = datatableUni8Image.Rows[0];
					long lId = tableUni8Images.GetNumericValue(row, (int)SlpFieldId.LDS_F_RECNO);
					string sType = tableUni8Images.GetStringValue(row, (int)SlpFieldId.LDS_F_IMAGE_TYPE);

					string sUni8ImageFileName = string.Format("{0}.{1}", lId.ToString(), sType);
					string sSrcUni8ImagePath = Path.Combine(SlpApp.theApp.m_sUni8ImageDirectory, sUni8ImageFileName);

					sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.{1}", sRecNo, sType));
					if (File.Exists(sSrcUni8ImagePath))
					{
						SlpUtils.CopyFile(sSrcUni8ImagePath, sTmpCsvDistFile, true);
					}
				}
			}
			catch (System.Exception exception)
			{
				nErrCode = SlpErrCode.InternalSoftError;
				SlpApp.theApp.m_EventLog.LogException(exception);
			}
			return nErrCode;
		}


		public SlpErrCode ExportPlusToServerUni10(
			SlpDbTable tablePlus, 
			SlpDbTable tableUni10Images, 
			DataTable datatablePlu, 
			DataTable datatableUni10Image, 
			long nRecNo,
			SlpFieldList aPluFields, 
			bool bDelFlag
		)
		{

			SlpErrCode nErrCode = SlpErrCode.OK;

			string sRecNo = nRecNo.ToString(new String('0',tablePlus.MaxRecNo.ToString().Length));
			string sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.txt", sRecNo));
			string sTmp;
			string sTmp2;

			string comma = ",";

			try
			{
				if (!Directory.Exists(SlpApp.theApp.m_sUnsentDir))
				{
					Directory.CreateDirectory(SlpApp.theApp.m_sUnsentDir);
				}

				System.Text.Encoding encode = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encode = System.Text.Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encode = System.Text.Encoding.Unicode;
				}
				else
				{
					encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				// delivery target field list
				List<SlpDbField> PluDistributeFieldList = new List<SlpDbField>();
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_PLUNO));         // KEY_PLU
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_RECNO));         // RecNo
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_NET4IMAGEFILE)); // LABEL_NET4IMAGE_FILENAME

				foreach (SlpField aSlpField in aPluFields.m_aFields)
				{
					if (aSlpField.m_bIsDisplay &&
						aSlpField.m_nId >= 0 &&   // Excludes ID_DYNAMIC_FIELD
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_RECNO &&
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_PLUNO &&
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_NET4IMAGEFILE)
					{
						PluDistributeFieldList.Add(tablePlus.GetField(aSlpField.m_nId));
					}
				}

				if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.ACCESSORY2_OPTIONS_ENABLED))
				{
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM));
					}
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)); 
					}
				}

				
					// PLUs file output
				using (FileStream fsWriteTo = new FileStream(sTmpCsvDistFile, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					using (StreamWriter sw = new StreamWriter(fsWriteTo, encode))
					{
						sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag);

						foreach (SlpDbField field in PluDistributeFieldList)
						{
							if (field.m_nColumnIdx >= 0)
							{
								sw.Write(comma + field.m_sName);
							}
						}
						sw.WriteLine("");

						if (!bDelFlag)
						{
							sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd);
						}
						else
						{
							sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel);
						}
						foreach (SlpDbField field in PluDistributeFieldList)
						{
							if(field.m_nColumnIdx >= 0)
							{
								sTmpCsvDistFile = comma;
								sTmp2 = "";

								// char column => add ("")
								if (field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbText)
								{
									sTmpCsvDistFile += "\"";
									sTmp2 += "\"";
								}

								// dec column => edit string
								if (field.m_nType == dbType.dbDecimal)
								{
									object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
									string sTmpVal = "";

									if (!tmpValue.Equals(DBNull.Value))
									{
										sTmpVal = SlpConvert.GetDecString(tmpValue.ToString());
									}
									sw.Write(sTmpCsvDistFile + sTmpVal + sTmp2);
								}
								else
								{
									object tmpValue = datatablePlu.Rows[0].ItemArray[field.m_nColumnIdx];
									sw.Write(sTmpCsvDistFile + tmpValue.ToString() + sTmp2);
								}
							}
						}
						sw.WriteLine("");
					}
				}

				// delete the other files of the record
				foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.*", sRecNo)))
				{
					if (Path.GetExtension(file) != ".txt")
					{
						SlpUtils.DeleteFile(file);
					}
				}


				// picture file output
				if (!bDelFlag && datatableUni10Image != null && datatableUni10Image.Rows.Count > 0)
				{
					DataRow row = datatableUni10Image.Rows[0];
					long lId = tableUni10Images.GetNumericValue(row, (int)SlpFieldId.LDS_F_RECNO);
					string sType = tableUni10Images.GetStringValue(row, (int)SlpFieldId.LDS_F_IMAGE_TYPE);

					string sUni10ImageFileName = string.Format("{0}.{1}", lId.ToString(), sType);
					string sSrcUni10ImagePath = Path.Combine(SlpApp.theApp.m_sUni10ImageDirectory, sUni10ImageFileName);

					sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sUnsentDir, string.Format("{0}.{1}", sRecNo, sType));
					if (File.Exists(sSrcUni10ImagePath))
					{
						SlpUtils.CopyFile(sSrcUni10ImagePath, sTmpCsvDistFile, true);
					}
				}
			}
			catch (System.Exception exception)
			{
				nErrCode = SlpErrCode.InternalSoftError;
				SlpApp.theApp.m_EventLog.LogException(exception);
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::AllDistribution()
		 * Parameters:
		 *  tablePlus          ->  PLU table object
		 *  tableNet4Images    ->  picture file table object
		 *  datatablePlus      ->  PLU datatable object of the change target
		 *  datatableNet4Image ->  picture file datatable object of the change target
		 *  aPluFields      ->  Displayed fields of PLUs screen
		 *  
		 * Description:
		 *  Batch distribution of PLU records (server side only)
		 *  
		 * Returns:
		 *  SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode AllDistribution(int nSessionId,
            SlpDbTable tablePlus,
            SlpDbTable tableNet4Images,
            DataTable datatablePlus,
            DataTable datatableNet4Images,
            SlpFieldList aPluFields
        )
        {

			SlpErrCode nErrCode = SlpErrCode.OK;
			string sExpNowDateTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

			// work directory
			string sWorkDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, @"Transfer\" + "Work_" + sExpNowDateTime);
			string sTmpCsvDistFile = Path.Combine(SlpApp.theApp.m_sSendDir, string.Format("HoPlus_{0}.txt", sExpNowDateTime));
			string sTmp;
			string sTmp2;

			string comma = ",";

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
				System.Text.Encoding encode = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encode = System.Text.Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encode = System.Text.Encoding.Unicode;
				}
				else
				{
					encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				if (!Directory.Exists(sWorkDir))
				{
					Directory.CreateDirectory(sWorkDir);
				}

				// move unsent files to work directory
				foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sUnsentDir))
				{
					string fileName = Path.Combine(sWorkDir, Path.GetFileName(file));
					File.Move(file, fileName);
				}

                // delivery target field list
				List<SlpDbField> PluDistributeFieldList = new List<SlpDbField>();
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_PLUNO));			// KEY_PLU
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_RECNO));         	// RecNo
				PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_NET4IMAGEFILE)); // LABEL_NET4IMAGE_FILENAME

				foreach (SlpField aSlpField in aPluFields.m_aFields)
				{
					if (aSlpField.m_bIsDisplay && 
						aSlpField.m_nId >= 0 && 	// Excludes ID_DYNAMIC_FIELD
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_RECNO && 
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_PLUNO && 
						aSlpField.m_nId != (int)SlpFieldId.LDS_F_NET4IMAGEFILE)
					{
						PluDistributeFieldList.Add(tablePlus.GetField(aSlpField.m_nId));
					}
				}
				if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.ACCESSORY2_OPTIONS_ENABLED))
				{
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELALTFORM));
					}
					if (!PluDistributeFieldList.Contains(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT)))
					{
						PluDistributeFieldList.Add(tablePlus.GetField((int)SlpFieldId.LDS_F_LABELTEMPLATETEXT));
					}
				}

                // PLUs file output
                using (FileStream fsWriteTo = new FileStream(sTmpCsvDistFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (StreamWriter sw = new StreamWriter(fsWriteTo, encode))
                    {
                        sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag);

                        foreach (SlpDbField field in PluDistributeFieldList)
                        {
                            if(field.m_nColumnIdx >= 0)
                            {
                                sw.Write(comma + field.m_sName);
                            }
                        }
						sw.WriteLine("");

						foreach (DataRow row in datatablePlus.Rows)
                        {
                            if (tablePlus.GetNumericValue((System.Data.DataRow)row, (int)SlpFieldId.DELETE_FLAG) == 1)
                            {
                                sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel);
                            }
                            else
                            {
                                sw.Write(SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd);
                            }


                            foreach (SlpDbField field in PluDistributeFieldList)
                            {
                                if (field.m_nColumnIdx >= 0)
                                {
                                    sTmp = comma;
                                    sTmp2 = "";

                                    // char column => add ("")
                                    if (field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbText)
                                    {
                                        sTmp += "\"";
                                        sTmp2 += "\"";
                                    }

                                    // dec column => edit string
                                    if (field.m_nType == dbType.dbDecimal)
                                    {
										object tmpValue = row.ItemArray[field.m_nColumnIdx];
										string sTmpVal = "";

										if (!tmpValue.Equals(DBNull.Value))
										{
											sTmpVal = SlpConvert.GetDecString(tmpValue.ToString());
										}
										sw.Write(sTmp + sTmpVal + sTmp2);
                                    }
                                    else
                                    {
										object tmpValue = row.ItemArray[field.m_nColumnIdx];
										sw.Write(sTmp + tmpValue.ToString() + sTmp2);
                                    }
                                }
                            }
                            sw.WriteLine("");
                        }
                    }
                }

                SlpApp.theApp.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("Distribute a PLUs file.({0})"), Path.GetFileName(sTmpCsvDistFile)));

                // Picture file output
                if (nErrCode == SlpErrCode.OK && nErrCode == SlpErrCode.OK && datatableNet4Images.Rows.Count > 0)
                {
                    foreach (DataRow row in datatableNet4Images.Rows)
                    {
                        long lId = tableNet4Images.GetNumericValue(row, (int)SlpFieldId.LDS_F_RECNO);
                        string sType = tableNet4Images.GetStringValue(row, (int)SlpFieldId.LDS_F_IMAGE_TYPE);
                        string sNet4ImageFileName = string.Format("{0}.{1}", lId.ToString(), sType);
                        string sSrcNet4ImagePath = Path.Combine(SlpApp.theApp.m_sNet4ImageDirectory, sNet4ImageFileName);

                        string sLabelid = lId.ToString(new String('0',tableNet4Images.MaxRecNo.ToString().Length));
                        string sTmpDistNet4ImagePath = Path.Combine(SlpApp.theApp.m_sSendDir, string.Format("HoNet4Images_{0}.{1}", sLabelid, sType));
                        if (File.Exists(sSrcNet4ImagePath))
                        {
                            SlpUtils.CopyFile(sSrcNet4ImagePath, sTmpDistNet4ImagePath, true);
                        }
                    }
                }

                // output file in Send directory
                if(nErrCode==SlpErrCode.OK)
                {
                    FileInfo fi=new System.IO.FileInfo(SlpApp.theApp.m_sNowExportFile);
                    fi.MoveTo(SlpApp.theApp.m_sTriggerFile);
                }
                else
                {
                    foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sSendDir))
                    {
                        SlpUtils.DeleteFile(file);
                    }
                    RecoveryUnsentFile(sWorkDir);
                }
            }
            catch (System.Exception exception)
            {
                nErrCode = SlpErrCode.InternalSoftError;

                foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sSendDir))
                {
                    SlpUtils.DeleteFile(file);
                }
                RecoveryUnsentFile(sWorkDir);
                throw exception;
            }
            finally
            {
	            // delete the work directory
				SlpUtils.DeleteDirectory(sWorkDir);

                // delete the export lock file
                SlpUtils.DeleteFile(SlpApp.theApp.m_sNowExportFile);
            }

			return nErrCode;
		}


        /*-------------------------------------------------------------
        * SlpErrCode SlpScaleServer::PartDistribution()
        * Parameters:
        *   bNotUnsentData  ->   Whether the export target record exists
        * 
        * Description:
        *  Individual delivery of PLU record (server side only)
        *  
        * Returns:
        *  SlpErrCode
        *   SlpErrCode.OK
        *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
        *   SlpErrCode.InternalSoftError     - unexpected internal condition
        *-------------------------------------------------------------*/
        public SlpErrCode PartDistribution(int nSessionId,out bool bNotUnsentData)
        {

			SlpErrCode nErrCode = SlpErrCode.OK;
            string sExpNowDateTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

			// work directory
			string sWorkDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, @"Transfer\" + "Work_" + sExpNowDateTime);

            bNotUnsentData = false;
            bool bTriggerCreated = false;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }

                bTriggerCreated = CreateTrigger();
                if(!bTriggerCreated)
                {
                    return SlpErrCode.DataIsLocked;
                }

                FileInfo fi = new System.IO.FileInfo(SlpApp.theApp.m_sNowExportFile);

                if (!Directory.Exists(sWorkDir))
                {
                    Directory.CreateDirectory(sWorkDir);
                }

                // move unsent files to work directory
                foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sUnsentDir))
                {
                    string fileName = Path.Combine(sWorkDir, Path.GetFileName(file));
                    File.Move(file, fileName);
                }


                List<string> fileList = new List<string>();
                fileList.AddRange(Directory.GetFiles(sWorkDir));
                fileList.Sort();

                if (fileList.Count == 0)
                {
                    bNotUnsentData = true;
                    return nErrCode;
                }

                string filePath = Path.Combine(SlpApp.theApp.m_sSendDir, string.Format("HoPlus_{0}.txt", sExpNowDateTime));

				System.Text.Encoding encode = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encode = System.Text.Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encode = System.Text.Encoding.Unicode;
				}
				else
				{
					encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				// file distribution
                using (StreamWriter sw = new StreamWriter(filePath, true, encode))
                {
                    bool isFirstCopyExcludedCase = true;
                    foreach (string file in fileList)
                    {
                        if (System.IO.Path.GetExtension(file).ToUpper() == ".TXT")
                        {
                            using (StreamReader sr = new StreamReader(file, encode))
                            {
                                // keep the header line of the first file only
                                if (!isFirstCopyExcludedCase)
                                {
                                    sr.ReadLine();
                                }
                                while (sr.Peek() >= 0)
                                {
                                    sw.WriteLine(sr.ReadLine());

                                }
                                isFirstCopyExcludedCase = false;
                            }
                        }
                        else
                        {
                            string sTmpDistNet4ImagePath = string.Format("HoNet4Images_{0}", System.IO.Path.GetFileName(file));
                            sTmpDistNet4ImagePath = string.Format("HoNet4Images_{0}", System.IO.Path.GetFileName(file));
                            string sDistNet4ImagePath = System.IO.Path.Combine(SlpApp.theApp.m_sSendDir, sTmpDistNet4ImagePath);
                            SlpUtils.CopyFile(file, sDistNet4ImagePath, true);
                        }
                    }
                }
                if(nErrCode==SlpErrCode.OK)
                {
                    SlpApp.theApp.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("Distribute a PLUs file.({0})"), Path.GetFileName(filePath)));
                    fi.MoveTo(SlpApp.theApp.m_sTriggerFile);
                }
                else
                {
                    foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sSendDir))
                    {
                        SlpUtils.DeleteFile(file);
                    }
                    RecoveryUnsentFile(sWorkDir);
                    SlpUtils.DeleteFile(SlpApp.theApp.m_sNowExportFile);
                }
            }
            catch (Exception exception)
            {
                nErrCode = SlpErrCode.InternalSoftError;
				SlpApp.theApp.m_EventLog.LogException(exception);
                foreach (string file in Directory.GetFiles(SlpApp.theApp.m_sSendDir))
                {
                    SlpUtils.DeleteFile(file);
                }
                RecoveryUnsentFile(sWorkDir);
            }
            finally
            {
				// delete the work directory
				SlpUtils.DeleteDirectory(sWorkDir);

                // delete the export lock file
                if (bTriggerCreated)
                {
                    SlpUtils.DeleteFile(SlpApp.theApp.m_sNowExportFile);
                }
            }

			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * bool SlpScaleServer::CreateTrigger()
		 * Parameters:
		 *  
		 * Description:
		 *  Create an export trigger file.
		 *  
		 * Returns:
		 *  true if the export file was created,
		 *  false if an export is already in progress
		*-------------------------------------------------------------*/
        public bool CreateTrigger()
        {
            bool bResult=false;

            if (!Directory.Exists(SlpApp.theApp.m_sSendDir))
            {
                Directory.CreateDirectory(SlpApp.theApp.m_sSendDir);
            }

            if (!Directory.Exists(SlpApp.theApp.m_sUnsentDir))
            {
                Directory.CreateDirectory(SlpApp.theApp.m_sUnsentDir);
            }

            if (File.Exists(SlpApp.theApp.m_sTriggerFile)||File.Exists(SlpApp.theApp.m_sNowExportFile))
            {
                bResult=false;
            }
            else
            {
                System.IO.FileInfo fi=new System.IO.FileInfo(SlpApp.theApp.m_sNowExportFile);
                using (FileStream fsWriteTo = fi.Create())
                {
                }
                bResult = true;
            }
            return bResult;
        }

		/*-------------------------------------------------------------
		 * void SlpScaleServer::RecoveryUnsentFile()
		 * Parameters:
		 *   sWorkDir  ->  PLUs file work directory path
		 * 
		 * Description:
		 *   Return PLUs file to unsent file directory."
		 *   
		 * Returns:
		 *   none
		*-------------------------------------------------------------*/
        private void RecoveryUnsentFile(string sWorkDir)
        {
            foreach (string file in Directory.GetFiles(sWorkDir))
            {
                string fileName = Path.Combine(SlpApp.theApp.m_sUnsentDir, Path.GetFileName(file));

                try
                {
                    File.Move(file, fileName);
                }
                catch (System.IO.IOException)
                {
					SlpUtils.DeleteFile(file);
                }
            }
        }

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ReadFromResourceFile();
		 * 
		 *  Read data from a resource file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode ReadFromResourceFile(int nSessionId, out byte[] aData, out string fileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			aData = null;
            fileName = null;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theResourceFiles.ReadFromResourceFile(out aData, out fileName);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
        }

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ReadFromMenuXmlFile();
		 * 
		 *  Read data from a menu xml file.
		 * Parameters:
		 * 
		 * Returns:
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn/SlpErrorCode.ClientNameConflict   - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode ReadFromMenuXmlFile(int nSessionId, out byte[] aData, out string fileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			aData = null;
            fileName = null;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);
				if ((nErrCode == SlpErrCode.OK))
				{
                    nErrCode = SlpApp.theApp.theMenuXmlFile.ReadFromMenuXmlFile(out aData, out fileName);
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}
		#endregion

		#region Picture file management methods
        /*-------------------------------------------------------------
		 * string SlpScaleServer::GetImagePath()
		 * Parameters:
		 *   srcFileName     ->   Name of target picture file
		 *   
		 * Description:
		 *   Acquire the storage path of the specified picture file			
		 * Returns:
		 *   Storage path of specified picture file
		*-------------------------------------------------------------*/
        public string GetImagePath(string srcFileName)
        {
            return CombineInDirectory(SlpApp.theApp.m_sNet4ImageDirectory, srcFileName);
        }

		/*-------------------------------------------------------------
		 * string SlpScaleServer::CombineInDirectory()
		 * Parameters:
		 *   sBaseDir     ->   Picture file storage directory
		 *   sFileName    ->   Name of target picture file
		 *   
		 * Description:
		 *   Combine the directory and file name, requiring the result
		 *   to lie within the directory
		 * Returns:
		 *   Combined path
		*-------------------------------------------------------------*/
		private static string CombineInDirectory(string sBaseDir, string sFileName)
		{
			string sPath = Path.Combine(sBaseDir, sFileName);
			string sBaseFull = Path.GetFullPath(string.IsNullOrEmpty(sBaseDir) ? "." : sBaseDir);
			if (!sBaseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				sBaseFull += Path.DirectorySeparatorChar;
			}
			string sFull = Path.GetFullPath(sPath);
			if (!sFull.StartsWith(sBaseFull, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("File name is outside the picture directory.", "sFileName");
			}
			return sPath;
		}

		private static bool IsInImageDirectory(string sFilePath)
		{
			foreach (string sDir in new string[] { SlpApp.theApp.m_sNet4ImageDirectory, SlpApp.theApp.m_sUni8ImageDirectory, SlpApp.theApp.m_sUni10ImageDirectory })
			{
				if (string.IsNullOrEmpty(sDir))
				{
					continue;
				}
				try
				{
					CombineInDirectory(sDir, Path.GetFullPath(sFilePath));
					return true;
				}
				catch (ArgumentException)
				{
				}
			}
			return false;
		}


        /*-------------------------------------------------------------
        * SlpErrCode SlpScaleServer::ExistsNet4ImageFile()
        * Parameters:
        *   sFileName   ->   Name of picture file to check the existence of
        *   bExists     ->   Whether the specified picture file exists
        * 
        * Description:
        *   Check if specified picture file exists
        *   
        * Returns:
        *  SlpErrCode
        *   SlpErrCode.OK
        *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
        *   SlpErrCode.InternalSoftError     - unexpected internal condition
        *-------------------------------------------------------------*/
        public SlpErrCode ExistsNet4ImageFile(int nSessionId, string sFileName,out bool bExists)
        {
            SlpErrCode nErrCode=SlpErrCode.OK;

            bExists = false;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if(nErrCode!=SlpErrCode.OK)
                {
                    return nErrCode;
                }

                if (File.Exists(GetImagePath(sFileName)))
                {
                    bExists=true;
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode=SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ExistsImageDirectory()
		 * Parameters:
		 *   sFileName    ->   Path of the picture file storage directory to confirm
		 *   bExists      ->   Whether the storage directory of the specified picture file to confirm exists
		 * 
		 * Description:
		 *   Confirm whether the picture file storage directory to confirm of the specified exists			
		 *   
		 * Returns:
		 *   
         *  SlpErrCode
         *   SlpErrCode.OK
         *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
         *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode ExistsImageDirectory(int nSessionId, out string sImageDirPath, out bool bExists)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            sImageDirPath = SlpApp.theApp.m_sNet4ImageDirectory;
            bExists = false;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                // Create a directory in the SQL Server and check if it exists
                System.IO.Directory.CreateDirectory(SlpApp.theApp.m_sNet4ImageDirectory);
                bExists = System.IO.Directory.Exists(SlpApp.theApp.m_sNet4ImageDirectory);
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }


		/*-------------------------------------------------------------
		 * string SlpScaleServer::GetUni8ImagePath()
		 * Parameters:	srcFileName			->	Name of target picture file
		 *   
		 * Description:
		 *   Acquire the storage path of the specified picture file			
		 * Returns:
		 *   Storage path of specified picture file
		 *------------------------------------------------------------*/
		public string GetUni8ImagePath(string srcFileName)
		{
			return CombineInDirectory(SlpApp.theApp.m_sUni8ImageDirectory, srcFileName);
		}

		/*-------------------------------------------------------------
		* SlpErrCode SlpScaleServer::ExistsUni8ImageFile()
		* Parameters:
		*   sFileName   ->   Name of picture file to check the existence of
		*   bExists     ->	 Whether the specified picture file exists
		* 
		* Description:
		*   Check if specified picture file exists
		*   
		* Returns:
		*  SlpErrCode
		*   SlpErrCode.OK
		*   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		*   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode ExistsUni8ImageFile(int nSessionId, string sFileName, out bool bExists)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			bExists = false;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				if (File.Exists(GetUni8ImagePath(sFileName)))
				{
					bExists = true;
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}
		
		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ExistsUni8ImageDirectory()
		 * Parameters:
		 *   sFileName    ->   Path of the picture file storage directory to confirm
		 *   bExists      ->   Whether the storage directory of the specified picture file to confirm exists
		 * 
		 * Description:
		 *   Confirm whether the picture file storage directory to confirm of the specified exists			
		 *   
		 * Returns:
		 *   
		 *  SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode ExistsUni8ImageDirectory(int nSessionId, out string sImageDirPath, out bool bExists)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			sImageDirPath = SlpApp.theApp.m_sUni8ImageDirectory;
			bExists = false;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				// Create a directory in the SQL Server and check if it exists
				System.IO.Directory.CreateDirectory(SlpApp.theApp.m_sUni8ImageDirectory);
				bExists = System.IO.Directory.Exists(SlpApp.theApp.m_sUni8ImageDirectory);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * string SlpScaleServer::GetUni10ImagePath()
		 * Parameters:	srcFileName			->	Name of target picture file
		 *   
		 * Description:
		 *   Acquire the storage path of the specified picture file			
		 * Returns:
		 *   Storage path of specified picture file
		 *------------------------------------------------------------*/
		public string GetUni10ImagePath(string srcFileName)
		{
			return CombineInDirectory(SlpApp.theApp.m_sUni10ImageDirectory, srcFileName);
		}

		/*-------------------------------------------------------------
		* SlpErrCode SlpScaleServer::ExistsUni10ImageFile()
		* Parameters:
		*   sFileName   ->   Name of picture file to check the existence of
		*   bExists     ->	 Whether the specified picture file exists
		* 
		* Description:
		*   Check if specified picture file exists
		*   
		* Returns:
		*  SlpErrCode
		*   SlpErrCode.OK
		*   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		*   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode ExistsUni10ImageFile(int nSessionId, string sFileName, out bool bExists)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			bExists = false;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				if (File.Exists(GetUni10ImagePath(sFileName)))
				{
					bExists = true;
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::ExistsUni10ImageDirectory()
		 * Parameters:
		 *   sFileName    ->   Path of the picture file storage directory to confirm
		 *   bExists      ->   Whether the storage directory of the specified picture file to confirm exists
		 * 
		 * Description:
		 *   Confirm whether the picture file storage directory to confirm of the specified exists			
		 *   
		 * Returns:
		 *   
		 *  SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode ExistsUni10ImageDirectory(int nSessionId, out string sImageDirPath, out bool bExists)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			sImageDirPath = SlpApp.theApp.m_sUni10ImageDirectory;
			bExists = false;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				// Create a directory in the SQL Server and check if it exists
				System.IO.Directory.CreateDirectory(SlpApp.theApp.m_sUni10ImageDirectory);
				bExists = System.IO.Directory.Exists(SlpApp.theApp.m_sUni10ImageDirectory);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::DeleteResultOfSendStore()
		 * Parameters:
		 * 
		 * Description:
		 *   Delete the result temporary file output at the time to send picture file of another server from server			
		 *   
		 * Returns:
		 *   
		 *  SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/

        public SlpErrCode DeleteResultOfSendStore(int nSessionId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                SlpUtils.DeleteFile(SlpApp.theApp.m_sSendStoreResultFile);
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetResultOfSendStore()
		 * Parameters:
		 *   bExists     ->  Determine the presence or absence of the temporary file after reading the result of the transmission to another server
		 *   bResult     ->  Read the result of transmission to another server
		 * 
		 * Description:
		 *   Read the result of sending picture file to another server from server.&& 
		 *   Read the result temporary file output at the time to send picture file of another server			
		 *   
		 * Returns:
		 *   
		 *  SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *------------------------------------------------------------*/
        public SlpErrCode GetResultOfSendStore(int nSessionId, out bool bExists, out bool bResult)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            bExists = false;
            bResult = false;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }

                if (File.Exists(SlpApp.theApp.m_sSendStoreResultFile))
                {
                    bExists = true;
                }
                if (bExists)
                {
					System.Text.Encoding encode = null;
                    // Read from file passed by label engine
					if (SlpUtils.IsExportImportByUTF8())
					{
						encode = System.Text.Encoding.UTF8;
					}
					else if (SlpUtils.IsExportImportByUniCode())
					{
						encode = System.Text.Encoding.Unicode;
					}
					else
					{
						encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
					}

                    string strResult = string.Empty;
                    using (StreamReader sr = new StreamReader(SlpApp.theApp.m_sSendStoreResultFile, encode))
                    {
                        strResult = sr.ReadToEnd();
                    }

                    SlpUtils.DeleteFile(SlpApp.theApp.m_sSendStoreResultFile);

                    if (@strResult.ToUpper() == "TRUE")
                    {
                        bResult=true;
                    }
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

 
        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::SaveNet4Image()
		 * Parameters:
		 *   bytImage     ->   Byte array of the picture file image
		 *   nRecNo       ->   The RecNo of the target PLUs record for saving the picture file
		 *   sType        ->   Extenstion of the target picture file
		 * 
		 * Description:
		 *   Store the picture file
		 *   
		 * Returns:
		 *   
         * SlpErrCode
         *   SlpErrCode.OK
         *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
         *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
        public SlpErrCode SaveNet4Image(int nSessionId, byte[] bytImage, long nRecNo,string sType)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                // Delete target PLU record pictures file
                foreach( string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sNet4ImageDirectory, nRecNo.ToString()+".*"))
                {
                    SlpUtils.DeleteFile(fi);
                }
                // Save picture file
                using (FileStream fs = new FileStream(GetImagePath(nRecNo.ToString()+"."+sType), FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(bytImage, 0, bytImage.Length);
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::DeleteNet4Image()
		 * Parameters:
		 *   nRecNo   ->   RecNo of the target PLU record whose picture file will be deleted (if 0-clear the picture folder)
		 * 
		 * Description:
		 *   Delete the picture file			
		 *   
		 * Returns:
		 *   
         * SlpErrCode
         *   SlpErrCode.OK
         *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
         *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
        public SlpErrCode DeleteNet4Image(int nSessionId,long nRecNo)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                
                string sSearch = "*.*";

                if (nRecNo > 0)
                {
                    sSearch = string.Format("{0}.*", nRecNo.ToString());
                }

                // Delete picture file
                foreach( string fi in System.IO.Directory.GetFiles( SlpApp.theApp.m_sNet4ImageDirectory, sSearch))
                {
                    SlpUtils.DeleteFile(fi);
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::CopyNet4Image()
		 * Parameters:
		 *   sSrcFileName    ->   Stored picture file name (source)
		 *   sDestFileName   ->   Picture file name to be stored (destination)
		 * 
		 * Description:
		 *   Copy the picture file			
		 *   
		 * Returns:
		 *   
         * SlpErrCode
         *   SlpErrCode.OK
         *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
         *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode CopyNet4Image(int nSessionId,string sSrcFileName,string sDestFileName)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                string sDelFileName=string.Format("{0}.*",Path.GetFileNameWithoutExtension(sDestFileName));
                // Delete destination picture file
                foreach( string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sNet4ImageDirectory, sDelFileName))
                {
                    SlpUtils.DeleteFile(fi);
                }
                // Copy picture file
                string sSrcPath=GetImagePath(sSrcFileName);
                string sDestPath=GetImagePath(sDestFileName);
                SlpUtils.CopyFile(sSrcPath,sDestPath,true);
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }


        public SlpErrCode GetNet4ImageInfo(int nSessionId, string sFileName, bool bSizeShowFlg,out string sImageInfo)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            sImageInfo = string.Empty;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }

                // Get the picture file
                string sFilePath=GetImagePath(sFileName);

                if (System.IO.File.Exists(sFilePath))
                {
                    // 09 When changing the other file size calculation display, also fix GetBinaryData()

                    // When picture file is other than .mp4, get the size
                    if (bSizeShowFlg && Path.GetExtension(sFilePath).Substring(1).ToUpper() != "MP4")
                    {
                        // File open
                        using (FileStream fs = System.IO.File.OpenRead(sFilePath))
                        {
                            // Retrieve the value from a picture file
                            using (System.Drawing.Image drawImage = System.Drawing.Image.FromStream(fs))
                            {
                                sImageInfo=drawImage.Width.ToString()+"(W) x "+drawImage.Height.ToString()+"(H) dots - ";
                            }
                        }
                    }
                    // Get the file size
                    FileInfo fileInfo = new FileInfo(sFilePath);

                    if (fileInfo.Length > (1024 * 1024))
                    {
                        sImageInfo = sImageInfo + Math.Round(fileInfo.Length / (1024.0 * 1024.0), 2).ToString() + "MB";
                    }
                    else
                    {
                        sImageInfo = sImageInfo + Math.Round(fileInfo.Length / 1024.0, 2).ToString() + "KB";
                    }
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }


        /*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetNet4ImageBinaryData()
		 * Parameters:
		 *   sFileName   ->   Picture file name to get
		 *   ms          ->   Memory stream of the picture file obtained
		 * 
		 * Description:
		 *   Obtain a byte array of picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode GetNet4ImageBinaryData(int nSessionId,string sFileName,out MemoryStream ms)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                string sFilePath = GetImagePath(sFileName);
                nErrCode = GetBinaryData(nSessionId, sFilePath, out ms);
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;

        }


		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::SaveUni8Image()
		 * Parameters:
		 *   bytImage     ->   Byte array of the picture file image
		 *   nRecNo       ->   The RecNo of the target PLUs record for saving the picture file
		 *   sType        ->   Extenstion of the target picture file
		 * 
		 * Description:
		 *   Store the picture file
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
		public SlpErrCode SaveUni8Image(int nSessionId, byte[] bytImage, long nRecNo, string sType)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				// Delete target PLU record pictures file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni8ImageDirectory, nRecNo.ToString() + ".*"))
				{
					SlpUtils.DeleteFile(fi);
				}
				// Save picture file
				using (FileStream fs = new FileStream(GetUni8ImagePath(nRecNo.ToString() + "." + sType), FileMode.Create, System.IO.FileAccess.Write))
				{
					fs.Write(bytImage, 0, bytImage.Length);
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::DeleteUni8Image()
		 * Parameters:
		 *   nRecNo   ->   RecNo of the target PLU record whose picture file will be deleted (if 0-clear the picture folder)
		 * 
		 * Description:
		 *   Delete the picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
		public SlpErrCode DeleteUni8Image(int nSessionId, long nRecNo)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				string sSearch = "*.*";

				if (nRecNo > 0)
				{
					sSearch = string.Format("{0}.*", nRecNo.ToString());
				}

				// Delete picture file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni8ImageDirectory, sSearch))
				{
					SlpUtils.DeleteFile(fi);
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::CopyUni8Image()
		 * Parameters:
		 *   sSrcFileName    ->   Stored picture file name (source)
		 *   sDestFileName   ->   Picture file name to be stored (destination)
		 * 
		 * Description:
		 *   Copy the picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode CopyUni8Image(int nSessionId, string sSrcFileName, string sDestFileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				string sDelFileName = string.Format("{0}.*", Path.GetFileNameWithoutExtension(sDestFileName));
				// Delete destination picture file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni8ImageDirectory, sDelFileName))
				{
					SlpUtils.DeleteFile(fi);
				}
				// Copy picture file
				string sSrcPath = GetUni8ImagePath(sSrcFileName);
				string sDestPath = GetUni8ImagePath(sDestFileName);
				SlpUtils.CopyFile(sSrcPath, sDestPath, true);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}


		public SlpErrCode GetUni8ImageInfo(int nSessionId, string sFileName, bool bSizeShowFlg, out string sImageInfo)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			sImageInfo = string.Empty;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				// Get the picture file
				string sFilePath = GetUni8ImagePath(sFileName);

				if (System.IO.File.Exists(sFilePath))
				{
					// 09 When changing the other file size calculation display, also fix GetBinaryData()

					// When picture file is other than .mp4, get the size
					if (bSizeShowFlg && Path.GetExtension(sFilePath).Substring(1).ToUpper() != "MP4")
					{
						// File open
						using (FileStream fs = System.IO.File.OpenRead(sFilePath))
						{
							// Retrieve the value from a picture file
							using (System.Drawing.Image drawImage = System.Drawing.Image.FromStream(fs))
							{
								sImageInfo = drawImage.Width.ToString() + "(W) x " + drawImage.Height.ToString() + "(H) dots - ";
							}
						}
					}
					// Get the file size
					FileInfo fileInfo = new FileInfo(sFilePath);

					if (fileInfo.Length > (1024 * 1024))
					{
						sImageInfo = sImageInfo + Math.Round(fileInfo.Length / (1024.0 * 1024.0), 2).ToString() + "MB";
					}
					else
					{
						sImageInfo = sImageInfo + Math.Round(fileInfo.Length / 1024.0, 2).ToString() + "KB";
					}
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}


		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetUni8ImageBinaryData()
		 * Parameters:
		 *   sFileName   ->   Picture file name to get
		 *   ms          ->   Memory stream of the picture file obtained
		 * 
		 * Description:
		 *   Obtain a byte array of picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode GetUni8ImageBinaryData(int nSessionId, string sFileName, out MemoryStream ms)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			ms = null;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				string sFilePath = GetUni8ImagePath(sFileName);
				nErrCode = GetBinaryData(nSessionId, sFilePath, out ms);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;

		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::SaveUni10Image()
		 * Parameters:
		 *   bytImage     ->   Byte array of the picture file image
		 *   nRecNo       ->   The RecNo of the target PLUs record for saving the picture file
		 *   sType        ->   Extenstion of the target picture file
		 * 
		 * Description:
		 *   Store the picture file
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
		public SlpErrCode SaveUni10Image(int nSessionId, byte[] bytImage, long nRecNo, string sType)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				// Delete target PLU record pictures file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni10ImageDirectory, nRecNo.ToString() + ".*"))
				{
					SlpUtils.DeleteFile(fi);
				}
				// Save picture file
				using (FileStream fs = new FileStream(GetUni10ImagePath(nRecNo.ToString() + "." + sType), FileMode.Create, System.IO.FileAccess.Write))
				{
					fs.Write(bytImage, 0, bytImage.Length);
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::DeleteUni10Image()
		 * Parameters:
		 *   nRecNo   ->   RecNo of the target PLU record whose picture file will be deleted (if 0-clear the picture folder)
		 * 
		 * Description:
		 *   Delete the picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		 *-------------------------------------------------------------*/
		public SlpErrCode DeleteUni10Image(int nSessionId, long nRecNo)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				string sSearch = "*.*";

				if (nRecNo > 0)
				{
					sSearch = string.Format("{0}.*", nRecNo.ToString());
				}

				// Delete picture file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni10ImageDirectory, sSearch))
				{
					SlpUtils.DeleteFile(fi);
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::CopyUni10Image()
		 * Parameters:
		 *   sSrcFileName    ->   Stored picture file name (source)
		 *   sDestFileName   ->   Picture file name to be stored (destination)
		 * 
		 * Description:
		 *   Copy the picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode CopyUni10Image(int nSessionId, string sSrcFileName, string sDestFileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				string sDelFileName = string.Format("{0}.*", Path.GetFileNameWithoutExtension(sDestFileName));
				// Delete destination picture file
				foreach (string fi in System.IO.Directory.GetFiles(SlpApp.theApp.m_sUni10ImageDirectory, sDelFileName))
				{
					SlpUtils.DeleteFile(fi);
				}
				// Copy picture file
				string sSrcPath = GetUni10ImagePath(sSrcFileName);
				string sDestPath = GetUni10ImagePath(sDestFileName);
				SlpUtils.CopyFile(sSrcPath, sDestPath, true);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}


		public SlpErrCode GetUni10ImageInfo(int nSessionId, string sFileName, bool bSizeShowFlg, out string sImageInfo)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			sImageInfo = string.Empty;

			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				// Get the picture file
				string sFilePath = GetUni10ImagePath(sFileName);

				if (System.IO.File.Exists(sFilePath))
				{
					// 09 When changing the other file size calculation display, also fix GetBinaryData()

					// When picture file is other than .mp4, get the size
					if (bSizeShowFlg && Path.GetExtension(sFilePath).Substring(1).ToUpper() != "MP4")
					{
						// File open
						using (FileStream fs = System.IO.File.OpenRead(sFilePath))
						{
							// Retrieve the value from a picture file
							using (System.Drawing.Image drawImage = System.Drawing.Image.FromStream(fs))
							{
								sImageInfo = drawImage.Width.ToString() + "(W) x " + drawImage.Height.ToString() + "(H) dots - ";
							}
						}
					}
					// Get the file size
					FileInfo fileInfo = new FileInfo(sFilePath);

					if (fileInfo.Length > (1024 * 1024))
					{
						sImageInfo = sImageInfo + Math.Round(fileInfo.Length / (1024.0 * 1024.0), 2).ToString() + "MB";
					}
					else
					{
						sImageInfo = sImageInfo + Math.Round(fileInfo.Length / 1024.0, 2).ToString() + "KB";
					}
				}
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}


		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetUni10ImageBinaryData()
		 * Parameters:
		 *   sFileName   ->   Picture file name to get
		 *   ms          ->   Memory stream of the picture file obtained
		 * 
		 * Description:
		 *   Obtain a byte array of picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
		public SlpErrCode GetUni10ImageBinaryData(int nSessionId, string sFileName, out MemoryStream ms)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			ms = null;
			try
			{
				nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
				string sFilePath = GetUni10ImagePath(sFileName);
				nErrCode = GetBinaryData(nSessionId, sFilePath, out ms);
			}
			catch (System.Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;

		}

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetBinaryData()
		 * Parameters:
		 *   sFilePath   ->   Picture file path to get
		 *   ms          ->   Memory stream of the picture file obtained
		 * 
		 * Description:
		 *   Obtain a byte array of picture file			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode GetBinaryData(int nSessionId, string sFilePath, out MemoryStream ms)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                if (!IsInImageDirectory(sFilePath))
                {
                    return SlpErrCode.FileNotExist;
                }
                // File existence check
                if (System.IO.File.Exists(sFilePath))
                {
                    // File open
                    using (FileStream infStream = System.IO.File.OpenRead(sFilePath))
                    {
                        // If the file size is greater than 0 byte process the read memory stream
                        if (infStream.Length > 0)
                        {
                            ms = new MemoryStream();
                            ms.SetLength(infStream.Length);
                            infStream.Read(ms.GetBuffer(), 0, (int)infStream.Length);
                            ms.Flush();
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;

        }

        /*-------------------------------------------------------------
        * SlpErrCode SlpScaleServer::SetConnectToEslLicense()
        * Parameters:
        *   bIsAllow    ->   Flag whether ESL connection is permitted (true - permitted)
        * 
        * Description:
        *   Set the flag whether ESL connection is permitted or not
        *   
        * Returns:
        * SlpErrCode
        *   SlpErrCode.OK
        *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
        *   SlpErrCode.InternalSoftError     - unexpected internal condition
        *-------------------------------------------------------------*/
        public SlpErrCode SetConnectToEslLicense(int nSessionId, bool bIsAllow)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode == SlpErrCode.OK)
                {
                    SlpApp.theApp.m_bConnectToEslLicense = bIsAllow;
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /*-------------------------------------------------------------
        * SlpErrCode SlpScaleServer::GetConnectToEslLicense()
        * Parameters:
        *   bIsAllow    ->   Flag whether ESL connection is permitted (true - permitted)
        * 
        * Description:
        *   Acquires the flag whether ESL connection is permitted
        *   
        * Returns:
        * SlpErrCode
        *   SlpErrCode.OK
        *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
        *   SlpErrCode.InternalSoftError     - unexpected internal condition
        *-------------------------------------------------------------*/
        public SlpErrCode GetConnectToEslLicense(int nSessionId, out bool bIsAllow)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            bIsAllow = false;

            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode == SlpErrCode.OK)
                {
                    bIsAllow=SlpApp.theApp.m_bConnectToEslLicense;
                }
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

		/*-------------------------------------------------------------
		 * SlpErrCode SlpScaleServer::GetRemoteOperationResult()
		 * Parameters:
		 *   nScaleId   ->   scale whose result is to be acquired
		 *   nResult    ->   result set here
		 * 
		 * Description:
		 *   Get result of remote operation			
		 *   
		 * Returns:
		 *   
		 * SlpErrCode
		 *   SlpErrCode.OK
		 *   SlpErrCode.NotLoggedIn           - client has not logged on to the server
		 *   SlpErrCode.InternalSoftError     - unexpected internal condition
		*-------------------------------------------------------------*/
        public SlpErrCode GetRemoteOperationResult(int nSessionId,int nScaleId,out int nResult)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            nResult = -1;
            try
            {
                nErrCode = SlpApp.theApp.CheckSessionId(nSessionId);

                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                nErrCode = SlpApp.theApp.theScales.GetRemoteOperationResult(nScaleId,out nResult);
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

		#endregion

	}
}
