// Written for the build: the user list setup object (SlpSetup.m_UserSettings) with login and
// user properties, which the first commit uses but does not hold. Only the members that this
// project's files use.
using System;
using System.Collections;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpUsers : ISlpSetupItem
	{
		public SlpArrayList m_aUsers = new SlpArrayList();

		public void SlpSerialize(SlpArchive ar)
		{
			ar.CheckVersion(100);
			m_aUsers.SlpSerialize(ar);
		}

		public bool FindUser(string sUserName, out SlpUser user)
		{
			foreach (SlpUser u in m_aUsers)
			{
				if (string.Compare(u.m_sName, sUserName, true) == 0)
				{
					user = u;
					return true;
				}
			}
			user = null;
			return false;
		}

		public SlpUserInfo GetSetupUserInfo()
		{
			SlpUserInfo info = new SlpUserInfo();
			info.m_bNeedsPassword = m_aUsers.Count > 0;
			return info;
		}

		/// <summary>
		/// Checks a name and password and hands out a copy of the user's settings. Without users
		/// everyone logs in with full rights. With bOK the password has been checked already.
		/// </summary>
		public SlpErrCode UserLogin(string sUserName, string sPassword, out SlpUser userSettings, bool bOK)
		{
			userSettings = null;
			SlpUser user;
			if (m_aUsers.Count == 0)
			{
				userSettings = new SlpUser();
				userSettings.m_sName = sUserName;
				return SlpErrCode.OK;
			}
			if (!FindUser(sUserName, out user))
				return SlpErrCode.InvalidUserName;
			if (!bOK && (user.m_sPassword ?? "") != (sPassword ?? ""))
				return SlpErrCode.IncorrectPassword;
			userSettings = new SlpUser(user);
			return SlpErrCode.OK;
		}

		/// <summary>True when the session's user may do the operation.</summary>
		public bool IsOperationSupported(SlpUser user, SlpOperationId nOperation)
		{
			return user == null || user.IsOperationSupported(nOperation);
		}

		public string GetUserProperty(string sUserName, string sKey)
		{
			SlpUser user;
			if (!FindUser(sUserName, out user))
				return null;
			return user.m_Properties[sKey] as string;
		}

		public void SetUserProperty(string sUserName, string sKey, string sValue)
		{
			SlpUser user;
			if (FindUser(sUserName, out user))
				user.m_Properties[sKey] = sValue;
		}

		public void EraseUserProperty(string sUserName, string sKey)
		{
			SlpUser user;
			if (FindUser(sUserName, out user))
				user.m_Properties.Remove(sKey);
		}

		/// <summary>Drops the users' assignments to databases that are no longer defined.</summary>
		public void CheckDbAssignments()
		{
			SlpDbSettings dbSettings = SlpApp.theApp.theSetup.m_dbSettings;
			foreach (SlpUser user in m_aUsers)
			{
				for (int i = user.m_aDbIds.Count - 1; i >= 0; i--)
				{
					if (dbSettings.GetDbDef((int)user.m_aDbIds[i]) == null)
						user.m_aDbIds.RemoveAt(i);
				}
			}
		}
	}
}
