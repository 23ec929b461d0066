/*
 * Stores e-mail notification definitions and a filter list, archives them, and sends a
 * notification for a trigger. SendNotifyMail finds the first enabled definition bound to the
 * trigger, checks today's time window and, if sending is allowed, hands the definition to
 * SendMail. SendMail assembles an HTML body from three text files and the caller's text, then
 * passes everything to SlpMailSend. Results come back as strings rather than exceptions.
 */
using System;
using System.IO;
using System.Text;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Summary description for SlpSetupEmails.
	/// </summary>
	[Serializable]
	public class SlpSetupEmails : ISlpSetupItem
	{
		private const int nCurrentVerson = 105; // 上一版本兼容
		public SlpArrayList m_aEmailDefList = new SlpArrayList();
		public SlpArrayList m_aFilterList = new SlpArrayList();

		public void SlpSerialize( SlpArchive ar )
		{
			// The filter list is archived only when the version is above 104; older archives carry
			// only the definitions.
			int nver = ar.CheckVersion( nCurrentVerson);
			m_aEmailDefList.SlpSerialize( ar );

			if (nver > 104)
			{
				m_aFilterList.SlpSerialize( ar );
			}
		}

		/// <summary>
		/// Ids start at 1 and go one above the highest present, so ids 2 and 5 give 6. The passed
		/// object itself is given the id and stored.
		/// </summary>
		public int AddEmailDef( SlpEmailDef emailDef )
		{
			int nMax = 0;
			foreach( SlpEmailDef ed1 in m_aEmailDefList )
			{
				if ( ed1.m_nId > nMax )
					nMax = ed1.m_nId;
			}
			emailDef.m_nId = nMax + 1;
			m_aEmailDefList.Add(emailDef);

			return emailDef.m_nId ;
		}

		/// <summary>
		/// Send a Notify email for the trigger event
		/// </summary>
		public string SendNotifyMail( SlpEmailTrigger nTrigger, string sSubject, string sBodyText)
		{
			System.DateTime currtime = System.DateTime.Now;
			// The possible returns are this localized error text, an exception message, the
			// sender's result, "1" when the time window blocks sending, and "" when no enabled
			// definition has the trigger.
			if ( m_aEmailDefList.Count == 0 )
				return ResourceManage.GetString("Mail Setting Error"); //"Mail setting error(no any emails setting).";
			try
			{
				foreach ( SlpEmailDef ed in m_aEmailDefList )
				{
					// Only the first enabled definition with this trigger is used, and every
					// branch returns, so later matching definitions are never reached.
					if( ed.m_nTrigger == (int)nTrigger && ed.m_bEnabled)
					{
						// Begin and end keep only their time of day and are placed on today's
						// date. With a window of 08:00 to 18:00 at 12:00, include mode sends and
						// exclude mode returns "1"; at 19:00 the results swap.
						System.DateTime begintime = new System.DateTime(currtime.Year,currtime.Month,currtime.Day,ed.m_beginTime.Hour,ed.m_beginTime.Minute,ed.m_beginTime.Second);
						System.DateTime endtime	  = new System.DateTime(currtime.Year,currtime.Month,currtime.Day,ed.m_endTime.Hour,ed.m_endTime.Minute,ed.m_endTime.Second);
						if (ed.m_bExclude==true)//排除模式
						{
							if (currtime<begintime || currtime>endtime)
							{
								return SendMail(ed,sSubject,sBodyText);
							}
							else
								return "1"; //"Mail time is in excluding range, no email send！ "; 20100809 don't disturb user
						}
						else
						{
							if (currtime>=begintime && currtime<=endtime)
							{
								return SendMail(ed,sSubject,sBodyText);
							}
							else
								return "1"; //"Mail time is not in include range, no email send！ "; 20100809 don't disturb user
						}

					}
				}
				return "";
			}
			catch( System.Exception e )
			{
				return ResourceManage.GetString("Mail sent Error.") + "  [Exception Message]= " + e.Message;
			}
		}


		private string SendMail( SlpEmailDef emailDef, string sSubject, string sBodyText )
		{
			string signatureinfo = "";
			signatureinfo = string.Format("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset={0}\"></head><body><p>",GetHtmlCharSet(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion));
			// Split treats \r and \n as separate separators, so each CRLF yields an empty item and
			// one line becomes two <br> tags. Body file 1 comes first, then the caller's text, two
			// blank breaks, then files 2 and 3.
			string[] ssignalinfolines = GetTextBody(emailDef.m_sBodyText1).Split( "\r\n".ToCharArray() );	
			foreach( string sline in ssignalinfolines )
			{
				signatureinfo += sline;
				signatureinfo += "<br>";
			}

			string[] sLines = sBodyText.Split( "\r\n".ToCharArray() );	
			foreach( string sLine in sLines )
			{
				signatureinfo += sLine;
				signatureinfo += "<br>";
			}

			signatureinfo += "<br>";
			signatureinfo += "<br>";
			string[] ssignalinfolines1 = GetTextBody(emailDef.m_sBodyText2).Split( "\r\n".ToCharArray() );	
			foreach( string sline in ssignalinfolines1 )
			{
				signatureinfo += sline;
				signatureinfo += "<br>";
			}
			string[] ssignalinfolines2 = GetTextBody(emailDef.m_sBodyText3).Split( "\r\n".ToCharArray() );	
			foreach( string sline in ssignalinfolines2 )
			{
				signatureinfo += sline;
				signatureinfo += "<br>";
			}

			Utils.SlpMailSend send = new Utils.SlpMailSend();
			// A blank configured subject falls back to the caller's. With a '<', it becomes the
			// part before it, " - ", the definition name, " <" and the text up to the next '<', so
			// "Alarm <S1>" gives "Alarm  - Name <S1>". Without a '<' it becomes "Name : subject".
			if (emailDef.m_sSubject.Trim() == "")
			{
				string[] subjectlines = sSubject.Split( "<".ToCharArray() );	
				if (subjectlines.Length>1)
					send.MailSubject = subjectlines[0] + " - " + emailDef.m_sName + " <" + subjectlines[1];
				else
					send.MailSubject = emailDef.m_sName + " : " + sSubject;
			}
			else
			{
				send.MailSubject = emailDef.m_sSubject;
			}
			send.MailHtmlBody = signatureinfo;
			send.ToMailAddress = emailDef.m_sTo;
			if (emailDef.m_sCC != "")
				send.CC = emailDef.m_sCC;
			send.FromMailAddress = emailDef.m_sFrom;
			send.SendPassword = emailDef.m_sSmtpPassword;
			send.SendUserName = emailDef.m_sSmtpUser;
			send.SMTPServer = emailDef.m_sSmtpServer;
			send.bSSL = emailDef.m_bSSL;
			send.OfflineTime = emailDef.m_nOfflineTime;
			return send.SendMail();
		}


		private string GetTextBody( string sFileName )
		{
			// A missing file gives an empty string. Read errors are swallowed and whatever was
			// read so far is returned, each line ending in CRLF, using the encoding of the country
			// version.
			if (!File.Exists(sFileName))
			{
				return "";
			}
			string strbody = "";
			FileStream fstream = null; 
			StreamReader sreader = null;
			string line = "";
			try
			{
				fstream = new FileStream( sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				#region GET ENCODING
				Encoding encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				#endregion
				sreader = new StreamReader( fstream, encode );
				while( (line = sreader.ReadLine()) != null )
				{
					strbody += line + "\r\n";
				}
			}
			catch
			{
			}
			finally
			{
				if (sreader != null)
				{
					sreader.Close();
				}
				if ( fstream != null )
				{
					fstream.Close();
				}
			}
			return strbody;
		}

		private string GetHtmlCharSet( SlpCountryVersion country )
		{
			// Only China maps to gb2312; other countries leave the meta charset empty.
			if ( country == SlpCountryVersion.China)
			{
				return "gb2312";
			}
			return "";
		}

	}

	[Serializable]
	public class SlpEmailDef : ISlpSetupItem
	{
		public bool m_bEnabled = true;
		public int m_nId;
		public string m_sName;
		public int m_nTrigger;
		public string m_sTo;
		public string m_sFrom;
		public string m_sCC;
		public string m_sSubject;
		public string m_sSmtpServer;
		public string m_sSmtpUser;
		public string m_sSmtpPassword;
		public string m_sBodyText1;
		public string m_sBodyText2;
		public string m_sBodyText3;
		public int m_nOfflineTime;
		public bool m_bSSL;
		public System.DateTime m_beginTime;
		public System.DateTime m_endTime;
		public bool m_bExclude;

		public void SlpSerialize(SlpArchive ar)
		{
			int nVersion = 105;
			// Field order must match between writing and reading, and the last five fields exist
			// only above version 104. m_nId is not part of the archive.
			int nver = ar.CheckVersion(nVersion);
			ar.SerializeBoolean( ref m_bEnabled );
			ar.SerializeInt32( ref m_nTrigger );
			ar.SerializeString( ref m_sName );
			ar.SerializeString( ref m_sTo );
			ar.SerializeString( ref m_sFrom );
			ar.SerializeString( ref m_sCC );
			ar.SerializeString( ref m_sSubject );
			ar.SerializeString( ref m_sSmtpServer );
			ar.SerializeString( ref m_sSmtpUser );
			ar.SerializeString( ref m_sSmtpPassword );
			ar.SerializeString( ref m_sBodyText1 );
			ar.SerializeString( ref m_sBodyText2 );
			ar.SerializeString( ref m_sBodyText3 );
			if (nver > 104)
			{
				ar.SerializeInt32( ref m_nOfflineTime );
				ar.SerializeBoolean( ref m_bSSL );
				ar.SerializeDate( ref m_beginTime );
				ar.SerializeDate( ref m_endTime );
				ar.SerializeBoolean( ref m_bExclude );
			}

		}

	}
}
