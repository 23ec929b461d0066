/*
 * Exposes the setup service to remote clients. Each public method checks the caller's session
 * through the shared SlpApp.theApp singleton, then reads or changes the in-memory setup held in
 * theApp.theSetup. Methods return an SlpErrCode instead of throwing and log any exception to
 * theApp.m_EventLog. Editing a section follows a fixed order: GetSetupObject with LockData takes
 * that section's SlpLock, LockSetupObject keeps the lock alive, and PutSetupObject stores the
 * object, saves the whole setup, raises SlpSetupEvent and releases the lock. PutSetupImage
 * replaces the entire setup file by stopping and restarting the app, keeping a backup copy to fall
 * back on.
 */
using System;
using System.Resources;
using System.Data;
using System.Windows.Forms ;
using System.Collections ;
using System.ServiceProcess ;
using System.IO ;
using Teltavik.Slp;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using ICSharpCode.SharpZipLib.Zip ;


namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Class wrapper for making .NET Remoting calls for SLP Setup Application.
	/// </summary>
	public class SetupServer : MarshalByRefObject
	{
		/// <summary>
		/// Raised with SlpSetupEventId.Refresh by OnUpdateSetup after each save, unless the
		/// NoServerEvents setting is on. Handlers run synchronously on the calling thread, after
		/// the setup monitor has been released.
		/// </summary>
		public event SlpSetupEventHandler SlpSetupEvent ;
	
		/// <summary>
		/// Values for the bLock argument of GetSetupObject: LockData claims the section's edit
		/// lock, and DoNotLock only reads the section.
		/// </summary>
		public const bool LockData = true;
		public const bool DoNotLock = false;

		//*******************************************************
		//* The following methods override the MarshalByRefObject
		//* so that InitializeLifetimerService is unnecessary
		//*  
		//********************************************************		
		public override Object InitializeLifetimeService()
		{
			// A null lease makes .NET Remoting keep this object alive for the life of the
			// application domain, so clients do not lose it between calls.
			return null;
		}
		
		public string GetServerWorkDirectory()
		{
			// Returns an empty string whenever the app is not running.
			if( !SlpApp.theApp.m_bIsRunning )
			{
				return "" ;
			}

			return SlpApp.theApp.m_sWorkDirectory ;
		}

		public SlpErrCode RefreshSetup(int nSessionId, out SlpSetup theSetup)
		{
			SlpErrCode nCode = SlpErrCode.OK;
			theSetup = null;

			try
			{
				if( ( nCode = SlpApp.theApp.CheckSessionId(nSessionId) ) == SlpErrCode.OK )
				{
					// Hands back the shared theApp.theSetup reference; no section lock is taken.
					theSetup = SlpApp.theApp.theSetup;	
				}
			}
			catch(Exception x) 
			{
				// Any exception becomes InternalSoftError for the caller; the details go only to
				// the event log.
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				nCode = SlpErrCode.InternalSoftError ;
			}
			return nCode;
		}

		public SlpErrCode GetSetupObject(int nSessionId, SlpSetupType nSetupType, bool bLock, out Object setupObject)
		{
			SlpErrCode nCode = SlpErrCode.OK;
			setupObject = null;

			try
			{
				if( ( nCode = SlpApp.theApp.CheckSessionId(nSessionId) ) != SlpErrCode.OK )
				{
					return nCode;
				}
				// Locks are indexed by the SlpSetupType value. With bLock false, SetLock returns
				// true at once, so a read-only fetch always passes. With bLock true, it succeeds
				// only if the last stamp plus the timeout is already past, and then it stamps the
				// current time. The lock records no owner. Example: with a 5-minute timeout and a
				// stamp at 10:00, any caller asking at 10:03 gets DataIsLocked, the same session
				// included; a caller at 10:06 gets the lock.
				if( !((SlpLock)SlpApp.theApp.theSetup.m_aSetupLocks[(int)nSetupType]).SetLock(bLock) )
				{
					return SlpErrCode.DataIsLocked;
				}
				
				// The object comes from the array slot for the same SlpSetupType index as its
				// lock.
				setupObject = SlpApp.theApp.theSetup.m_aSetupObjects[(int)nSetupType];
			}
			catch(Exception x) 
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				nCode = SlpErrCode.InternalSoftError ;
			}
			return nCode;
		}

		public SlpErrCode LockSetupObject(int nSessionId, SlpSetupType nSetupType, bool bLock)
		{
			// CheckSessionId runs outside the try, so an exception from it reaches the caller
			// instead of becoming InternalSoftError.
			SlpErrCode nCode = SlpApp.theApp.CheckSessionId(nSessionId);

			try
			{
				// RefreshLock(true) restamps the lock with the current time, extending the hold by
				// a full timeout. RefreshLock(false) sets it to DateTime.MinValue, which frees it
				// at once.
				if( nCode == SlpErrCode.OK )
				{
					((SlpLock)SlpApp.theApp.theSetup.m_aSetupLocks[(int)nSetupType]).RefreshLock(bLock);	
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x );
				nCode = SlpErrCode.InternalSoftError ;
			}
			return nCode;
		}
		
		public SlpErrCode PutSetupObject(int nSessionId, SlpSetupType nSetupType, Object setupObject, bool bAdminFlag)
		{
			SlpErrCode nCode = SlpErrCode.OK;
			
			try
			{
				SlpOperationId oper = SlpOperationId.ModifySetup ;
				
				// Scheduled operations are guarded by the Scheduler permission instead of
				// ModifySetup; bAdminFlag is passed through to the session check.
				if( nSetupType == SlpSetupType.ScheduledOps )
				{
					oper = SlpOperationId.Scheduler ;
				}
				if( ( nCode = SlpApp.theApp.CheckSessionId(nSessionId, oper, bAdminFlag) ) != SlpErrCode.OK )
				{
					return nCode;
				}
				
				// Replacing a section is serialized on the shared setup object, the same monitor
				// OnUpdateSetup takes while saving.
				lock( SlpApp.theApp.theSetup )
				{
					nCode = SlpApp.theApp.theSetup.UpdateSetupObject(nSetupType, setupObject);
				}
				if( nCode == SlpErrCode.OK )
				{
					// The log line needs the user's name. If the session has no user, the update
					// still stands and only the message is skipped.
					SlpUser sl = SlpApp.theApp.GetUser(nSessionId);
					if( sl != null )
					{
						string sMsg = string.Format( ResourceManage.GetString("LogUpdatedSetup"), SlpUtils.GetSlpSetupTypeName( nSetupType ), sl.m_sName ) ;
	                    SlpApp.theApp.m_EventLog.LogMessage(sMsg);
					}
				}				
                // Runs whatever UpdateSetupObject returned, so the setup is saved, the event
                // raised and the section lock released even when nCode is an error. Releasing sets
                // the lock to MinValue, so the next GetSetupObject with LockData succeeds at once.
                OnUpdateSetup(nSetupType);
                ((SlpLock)SlpApp.theApp.theSetup.m_aSetupLocks[(int)nSetupType]).RefreshLock(false) ;
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				nCode = SlpErrCode.InternalSoftError ;
			}
            return nCode;
		}

		public SlpUserInfo GetSetupUserInfo()
		{
			if( !SlpApp.theApp.m_bIsRunning )
			{
				return null;
			}
			// No session check is made here; the method returns null only while the app is
			// stopped.
			return SlpApp.theApp.theSetup.m_UserSettings.GetSetupUserInfo() ;
		}

		public SlpErrCode UserLogin(string sUserName, string sPassword, out int nSessionId, out SlpUser userSettings, bool bOK)
		{
			SlpErrCode nCode = SlpErrCode.OK;
			// nSessionId stays -1 unless the credentials pass and a session is added.
			nSessionId = -1;
			userSettings = null;
			
			try
			{
				if( !SlpApp.theApp.m_bIsRunning )
				{
					return SlpErrCode.ServerNotRunning;
				}
				if( ( nCode = SlpApp.theApp.theSetup.m_UserSettings.UserLogin(sUserName, sPassword, out userSettings, bOK) ) == SlpErrCode.OK )
				{
					// Only a successful credential check creates a session.
					nSessionId = SlpApp.theApp.AddSession(sUserName, userSettings, !bOK);
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				nCode = SlpErrCode.InternalSoftError ;
			}
			return nCode;
		}

		public SlpErrCode UserLogout(int nSessionId)
		{
			SlpErrCode nCode = SlpErrCode.OK;
			
			try
			{
				// An unknown session id is reported through EndSession's own return code.
				nCode = SlpApp.theApp.EndSession(nSessionId);
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				nCode = SlpErrCode.InternalSoftError ;
			}
			return nCode;
		}

		public string GetUserProperty(int nSessionId, string sKey)
		{
			try
			{
				// These property methods look the session up with FindSession rather than
				// CheckSessionId and key values by the session's user name. All sessions of one
				// user therefore share the same properties. An unknown session gives null here and
				// a silent no-op in the setters.
				SlpApp.SlpSession sn = SlpApp.theApp.FindSession(nSessionId) ;
				if( sn != null )
				{
					return SlpApp.theApp.theSetup.m_UserSettings.GetUserProperty(sn.m_sUserName, sKey) ;
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
			}
			return null;
		}

		public void SetUserProperty(int nSessionId, string sKey, string sValue)
		{
			try
			{
				SlpApp.SlpSession sn = SlpApp.theApp.FindSession(nSessionId) ;
				if( sn != null )
				{
					SlpApp.theApp.theSetup.m_UserSettings.SetUserProperty(sn.m_sUserName, sKey, sValue) ;
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
			}
		}

		public void EraseUserProperty(int nSessionId, string sKey)
		{
			try
			{
				SlpApp.SlpSession sn = SlpApp.theApp.FindSession(nSessionId) ;
				if( sn != null )
				{
					SlpApp.theApp.theSetup.m_UserSettings.EraseUserProperty(sn.m_sUserName, sKey) ;
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
			}
		}

		public void WriteServerLog( int nSessionId, string sMsg )
		{
			try
			{
				// Messages from a session that fails the check are dropped without any error to
				// the caller.
				SlpErrCode nCode = SlpApp.theApp.CheckSessionId( nSessionId ) ;
				if( nCode != SlpErrCode.OK )
				{
					return ;
				}
				if( SlpApp.theApp.m_EventLog != null )
				{
					SlpApp.theApp.m_EventLog.LogMessage( sMsg ) ;
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
			}
		}

		public SlpErrCode GetSetupImage(int nSessionId, out byte[] aSetupImage)
		{
			aSetupImage = null;
			// Requires the ModifySetup permission even though this method only reads.
			SlpErrCode nCode = SlpApp.theApp.CheckSessionId(nSessionId, SlpOperationId.ModifySetup);
			if( nCode != SlpErrCode.OK )
			{
				return nCode;
			}
			// Saving first makes the file on disk match the in-memory setup before it is read back
			// as the image.
			if( !SaveSetup() )
			{
				return SlpErrCode.SetupSaveError;
			}
			
			try
			{
				// The whole file is read into one array sized from the stream length.
				FileStream fs = new FileStream(SlpApp.theApp.m_sSetupFileName, FileMode.Open, FileAccess.Read);
				aSetupImage = new byte[fs.Length];
				fs.Read(aSetupImage, 0, (int)fs.Length);
				fs.Close();
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode PutSetupImage(int nSessionId, byte[] aSetupImage)
		{
			SlpErrCode nCode = SlpApp.theApp.CheckSessionId(nSessionId, SlpOperationId.ModifySetup);
			// Backup of the current setup file, kept in the work directory while the new image is
			// tried.
			String sOldSetup = SlpApp.theApp.m_sWorkDirectory + "\\oldsetup.slp.set" ;
			if( nCode != SlpErrCode.OK )
			{
				return nCode;
			}
			
			// The session list is copied before Stop, so ResurectUserSessions can rebuild those
			// sessions after the restart.
			ArrayList aOldSessions = new ArrayList(SlpApp.theApp.theSessions);
			try
			{
				// The app is stopped before the file is overwritten. If Stop throws, the method
				// returns before any file is touched.
				SlpApp.theApp.Stop();
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				return SlpErrCode.InternalSoftError ;
			}

			try
			{
				// The current file, if one exists, is copied over any backup left from before.
				if( File.Exists(SlpApp.theApp.m_sSetupFileName) )
				{
					File.Copy( SlpApp.theApp.m_sSetupFileName, sOldSetup, true ) ;
				}
				// FileMode.Create truncates the existing setup file, so the image fully replaces
				// it.
				using( FileStream fs = new FileStream(SlpApp.theApp.m_sSetupFileName, FileMode.Create, FileAccess.Write) )
				{
					fs.Write(aSetupImage, 0, aSetupImage.Length);
					fs.Close();
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
				return SlpErrCode.InternalSoftError ;
			}
			finally
			{
				// The finally block always tries to restart, whether or not the write succeeded.
				// When the write failed, the catch above has already fixed the return value as
				// InternalSoftError, so the nCode changes below do not reach the caller.
				bool bIsStarted = false ;
				try
				{
					bIsStarted = SlpApp.theApp.Start() ;
				}
				catch(Exception x)
				{
					SlpApp.theApp.m_EventLog.LogException( x ) ;
					bIsStarted = false ;
				}
				// A failed start, meaning false or an exception, puts the backup back and calls
				// Start once more. The result of that second Start is not used; the method reports
				// SetupLoadError either way.
				if( !bIsStarted )
				{
					if( File.Exists(sOldSetup) )
					{
						File.Copy( sOldSetup, SlpApp.theApp.m_sSetupFileName, true ) ;
						SlpApp.theApp.Start() ;
					}
					nCode = SlpErrCode.SetupLoadError;
				}
                
				// Sessions are restored in every case, passing the caller's session id. The
				// returned code replaces nCode only when the start succeeded, and only then is
				// GeneralSettings told that the whole setup changed.
				SlpErrCode nCode2 = SlpApp.theApp.ResurectUserSessions(aOldSessions, nSessionId);
				if( nCode == SlpErrCode.OK )
				{
					nCode = nCode2;

					// Update entire setup object...
					SlpApp.theApp.theSetup.m_GeneralSettings.OnUpdateSetup();
				}
			}
			
			try
			{
				// Reached only after a successful write. The backup is then removed whether or not
				// the restart worked, and a failed delete is only logged.
				if( File.Exists(sOldSetup) )
				{
					File.Delete( sOldSetup ) ;
				}
			}
			catch(Exception x)
			{
				SlpApp.theApp.m_EventLog.LogException( x ) ;
			}
			
			return nCode;
		}

		
		private void OnUpdateSetup(SlpSetupType nSetupType)
		{
            // The whole setup is written, not just the changed section. The save and the follow-up
            // updates share one monitor with PutSetupObject, so an update through PutSetupObject
            // cannot interleave with them.
            lock( SlpApp.theApp.theSetup )
			{
				SlpApp.theApp.theSetup.Save(SlpApp.theApp.m_sSetupFileName);

				// Update supported functions...
                SlpApp.theApp.theSetup.UpdateSupportedFunctions();

				// Scheduled Operations has its own registry and database...
				switch(nSetupType)
				{
					// Only ScheduledOps and GeneralSettings have extra refresh work; every other
					// section is just saved.
					case SlpSetupType.ScheduledOps :
                        SlpApp.theApp.theSetup.m_ScheduledOps.OnUpdateSetup();
						break;
                    case SlpSetupType.GeneralSettings :
                        SlpApp.theApp.theSetup.m_GeneralSettings.OnUpdateSetup();
						break;
					default :
						break;
				}
			}
			// The event is raised after the monitor is released, and only when NoServerEvents is
			// off and a handler is attached.
			if( ! SlpUtils.GetSetting( SlpSettingId.NoServerEvents ) )
			{
				if( SlpSetupEvent != null )
				{
					SlpSetupEvent( SlpSetupEventId.Refresh ) ;
				}
			}
		}

		//********************************************
		//* This method is just to add ftp sendfolder UNI3/NI5/UNI7
		//********************************************
		public void DoAddScaleFirmware()
		{
			SlpScaleSettings scaleSetting = SlpApp.theApp.theSetup.m_ScaleSettings;
			for(int i = 0; i < scaleSetting.m_aScaleDefs.Count; i++)
			{
				SlpScaleDef scaleDef = (SlpScaleDef)scaleSetting.m_aScaleDefs[i];
				// Only the first scale definition whose model is UNI7 is handled, because both the
				// break and the return below leave the method.
				if(scaleDef.m_nModel == SlpScaleModel.UNI7 )  // is not UNI-3,5   for only NI0-55,45 because NI6-15,21 is used at UNI-3,5
				{
					// The cast assumes every UNI7 definition is an SlpStreamScaleDef; any other
					// type throws InvalidCastException out of this method.
					SlpStreamScaleDef localScaleDef = (SlpStreamScaleDef)scaleDef;
					string str = localScaleDef.m_sFtpSendFolder;
					if(!Directory.Exists(str))
					{
						Directory.CreateDirectory(str);
					}
					//===================================
					//  Customize FtpSendFolder for SYS06011
					// for UNI-3 NI5-10,15,21
					if( !SlpApp.theApp.m_bIsSilkVersion )
					{
						// Three model subfolders are created under the send folder unless
						// m_bIsSilkVersion is set; their names come from resources.
						str = Path.Combine(localScaleDef.m_sFtpSendFolder, ResourceManage.GetString("FtpDir_UNI-3") );  
						if(!Directory.Exists(str))
						{
							Directory.CreateDirectory(str);
						}
						// UNI-5
						str = Path.Combine(localScaleDef.m_sFtpSendFolder, ResourceManage.GetString("FtpDir_UNI-5") );
						if(!Directory.Exists(str))
						{
							Directory.CreateDirectory(str);
						}
						// UNI-7
						str = Path.Combine(localScaleDef.m_sFtpSendFolder, ResourceManage.GetString("FtpDir_UNI-7") );
						if(!Directory.Exists(str))
						{
							Directory.CreateDirectory(str);
						}
					}
					// WM-NANO
					str = Path.Combine(localScaleDef.m_sFtpSendFolder, ResourceManage.GetString("FtpDir_WM-NANO")); 
					// If the FtpDir_WM-NANO subfolder already exists, the loop ends without
					// creating anything; otherwise the folder is created and the method returns.
					if(Directory.Exists(str))
					{
						break;
					}
					Directory.CreateDirectory(str);
					return;
				}
			}
		}

		public bool LoadSetup()
		{
            // Both LoadSetup and SaveSetup return false when no setup object exists; otherwise
            // they return the result of Load or Save against m_sSetupFileName.
            if( SlpApp.theApp.theSetup == null )
			{
				return false;
			}
			return ( SlpApp.theApp.theSetup.Load( SlpApp.theApp.m_sSetupFileName ) == true ) ;
		}

		public bool SaveSetup()
		{
            if( SlpApp.theApp.theSetup == null )
			{
				return false;
			}
			return ( SlpApp.theApp.theSetup.Save( SlpApp.theApp.m_sSetupFileName ) == true ) ;
		}

		public bool IsLogoSizeTooLarge()
		{
			// Each of these checks reports whether the matching counter in theApp is above zero,
			// so a single unsaved item makes it true.
			return ( SlpApp.theApp.m_nLogoNoSaveCount > 0 ) ;
		}

		public bool IsImageSizeTooLargeSr2000()
		{
			return ( SlpApp.theApp.m_nImageNoSaveCountSr2000 > 0 ) ;
		}

		public bool IsImageSizeTooLargeUni7()
		{
			return ( SlpApp.theApp.m_nImageNoSaveCountUni7 > 0 ) ;
		}

		public bool IsLogoBad()
		{
			return ( SlpApp.theApp.m_bLogoBad == true ) ;
		}

		public bool IsLiteVersion()
		{
			return SlpApp.theApp.IsLiteVersion();
		}

		public string GetSiteName()
		{
			// No session or running check is made here.
			return SlpApp.theApp.theSetup.m_GeneralSettings.m_sTitleName;
		}

        /// <summary>
        /// Dialog起動前、Client側からServerに対してライセンス認証を行います
        /// </summary>
        /// <param name="nSessionId"></param>
        /// <returns></returns>
        public SlpErrCode CheckPricerEslLicense(int nSessionId, bool bLocalHost, bool bAllowTrial )
		{
			// The session is checked before any network work.
			SlpErrCode nCode = SlpApp.theApp.CheckSessionId(nSessionId);
			if( nCode != SlpErrCode.OK )
			{
				return nCode;
			}
			System.Net.Sockets.TcpClient oPricerEslLicenseClient = null;
			try
			{
				// Connects to a listener on the local machine at a fixed port; a refused
				// connection surfaces as the SocketException handled below.
				oPricerEslLicenseClient = new System.Net.Sockets.TcpClient("localhost", 50202);
				SlpApp.theApp.m_EventLog.LogMessage( string.Format("Connected to TCP server for PricerESL Lisence({0}:{1})",
                    ( ( System.Net.IPEndPoint )oPricerEslLicenseClient.Client.RemoteEndPoint ).Address.ToString(),
                    ( ( System.Net.IPEndPoint )oPricerEslLicenseClient.Client.RemoteEndPoint ).Port.ToString() ));

				using (System.Net.Sockets.NetworkStream ns = oPricerEslLicenseClient.GetStream())
                {
					// 1st byte indecates query to server Client = 1(This device) or 2(The other device)
					// 2nd byte indecates whether you allow PT-SsC eternal trial =1 other=not allow.
					// then, send above
					string sParam = string.Empty;
					// Example: a query for this device with trial allowed sends "11", the UTF-8
					// bytes 0x31 0x31; a query for the other device without trial sends "20".
					if( bLocalHost )
					{
						sParam = "1";
					}
					else
					{
						sParam = "2"; 
					}
					if (bAllowTrial)
					{
						sParam += "1";
					}
					else
					{
						sParam += "0"; 
					}

					System.Text.Encoding enc = System.Text.Encoding.UTF8;
					byte[] sendBytes = enc.GetBytes(sParam);
					ns.Write(sendBytes, 0, sendBytes.Length);

					// Get back request from server
					string sResult = string.Empty;
					using (var ms = new System.IO.MemoryStream())
					{
						byte[] agg = new byte[0x100];
						// Reads in 256-byte chunks until a read returns 0 because the peer closed,
						// or until no more bytes are waiting at that moment.
						do
						{
							int n = ns.Read(agg, 0, agg.Length);
							if (n == 0) break;
							ms.Write(agg, 0, n);
						} while (ns.DataAvailable);

						sResult = enc.GetString(ms.ToArray());
					}

					// Only an exact reply of "1" passes; any other text, empty included, becomes
					// InvalidParameter.
					if(sResult != "1")
					{
						nCode = SlpErrCode.InvalidParameter ;
					}
				}
			}
            catch (System.Net.Sockets.SocketException se)
			{
				nCode = SlpErrCode.InternalSoftError ;
				// Socket failures log the numeric socket error code rather than the exception
				// details.
				SlpApp.theApp.m_EventLog.LogError( string.Format("Socket server connected error (Error code = {0})",(se.ErrorCode).ToString()));
			}
			catch (System.Exception x)
			{
				nCode = SlpErrCode.InternalSoftError ;
				SlpApp.theApp.m_EventLog.LogException( x );
			}
			finally
			{
				if (oPricerEslLicenseClient != null)
				{
					// This runs on every path once the client object exists.
					oPricerEslLicenseClient.Close();
					Console.WriteLine( "Disconnect to socket server.");
				}
			}
            return nCode;
		}
		
	}
}
