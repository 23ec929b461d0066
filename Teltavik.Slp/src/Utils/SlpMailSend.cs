/*
 * Sends one HTML e-mail over SMTP. Callers set the server, credentials, addresses, subject and
 * body through write-only properties and register attachment paths with AddAttachment before
 * calling SendMail. SendMail builds a MailMessage with a UTF-8 subject and body, configures an
 * SmtpClient and sends synchronously. It returns an empty string on success and a message prefixed
 * with "MailSend:" on failure instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Net.Mail;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

namespace Teltavik.Slp.Utils
{
	/// <summary>
	///邮箱发送
	/// </summary>
	public class SlpMailSend
	{
		private string smtpServer;
		private string sendUserName;
		private string sendPassword;
		private string toMailAddress;
		private string ccAddress;
		private string fromMailAddress;
		private string mailSubject;
		private string mailHtmlBody;
		/// <summary>
		/// Holds file paths; each path is checked for existence only when it is added, and the file
		/// is opened when SendMail builds the attachments.
		/// </summary>
		private ArrayList attachmentList = new ArrayList();
		private string errorDesc;
		/// <summary>
		/// Set only when a COMException is caught; other failures leave the previous value.
		/// </summary>
		private int errorCode;
		private bool bssl;
		private int nofflinetime = 0; //脱机时间

		public string SMTPServer
		{
			set { smtpServer = value; }
		}

		public string SendUserName
		{
			set { sendUserName = value; }
		}

		public string SendPassword
		{
			set { sendPassword = value; }
		}

		public string ToMailAddress
		{
			set { toMailAddress = value; }
		}

		public string CC
		{
			set { ccAddress = value; }
		}

		public string FromMailAddress
		{
			set { fromMailAddress = value; }
		}

		public string MailSubject
		{
			set { mailSubject = value; }
		}

		public string MailHtmlBody
		{
			set { mailHtmlBody = value; }
		}

		public bool bSSL
		{
			set { bssl = value; }
		}

        public int OfflineTime
        {
            set { nofflinetime = value; }
        }

		public SlpMailSend()
		{
		}

		public string SendMail()
		{
			try
			{
                MailMessage myMail = new MailMessage(fromMailAddress, toMailAddress);
                if (ccAddress != null && ccAddress != "")
                {
                    // The CC collection's Add accepts a comma-separated list, so semicolons are
                    // converted; the field keeps the converted value for later sends.
                    ccAddress = ccAddress.Replace(";", ",");
                    myMail.CC.Add(ccAddress);
                }
                myMail.SubjectEncoding = Encoding.UTF8;
                myMail.BodyEncoding = System.Text.Encoding.UTF8;
                myMail.Subject = mailSubject;
                myMail.IsBodyHtml = true;
                myMail.Body = mailHtmlBody;
                foreach (string attachmentName in attachmentList)
                {
                    myMail.Attachments.Add(new Attachment(attachmentName));
                }

                string server = smtpServer;
                int port = 0;
                // A value of "mailhost:465" splits into server "mailhost" and port 465, while a
                // non-numeric port falls back to the whole string and the client's default port. A
                // null server throws here and is reported through the generic catch.
                if (smtpServer.IndexOf(":") > -1)
                {
                    try
                    {
                        server = smtpServer.Split(':')[0];
                        port = int.Parse(smtpServer.Split(':')[1]);

                    }
                    catch
                    {
                        server = smtpServer;
                        port = 0;
                    }
                }
                SmtpClient client = new SmtpClient(server);
                client.Credentials = new NetworkCredential(sendUserName, sendPassword);
                client.EnableSsl = bssl;
                if (port != 0) client.Port = port;

                client.Send(myMail);

				return "";
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				errorDesc = "MailSend:" + e.Message;
				errorCode = e.ErrorCode;
				return errorDesc;
			}
			catch (Exception e)
			{
				errorDesc = "MailSend:" + e.Message;
				return errorDesc;
			}
		}

        /// <summary>
        /// IsValidEmail：验证email地址是否合法
        /// </summary>
        /// <param name="sEmailAddress">待验证的email地址</param>
        /// <returns>合法地返回true，否则返回false</returns>
        private bool IsValidEmail(string sEmailAddress)
        {
            // Accepts a local part of word characters, dots and hyphens, then either a bracketed
            // start of a numeric dotted address or dot-terminated domain labels, then a final part
            // of 2 to 4 letters or 1 to 3 digits, optionally followed by a closing bracket.
            return Regex.IsMatch(sEmailAddress,
                @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

        }


		public void AddAttachment(string attachment_name)
		{
			// Empty or nonexistent paths are ignored without error, and a null path fails
			// File.Exists and is ignored too.
			if (attachment_name != "" && File.Exists(attachment_name))
			{
				this.attachmentList.Add(attachment_name);
			}
		}
    }
}
