using System;
using Teltavik.Slp;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpLock
	{
		private DateTime		m_bLock;
		private TimeSpan		m_LockTimeout;

		//******************************************************
		//*   constructor
		//******************************************************
		public SlpLock(TimeSpan nLockTimeout)
		{
			m_LockTimeout = nLockTimeout;
			m_bLock = DateTime.Now - nLockTimeout; // So that it will be considered unlocked.
		}

		//********************************************
		//*   property of the setup lock 	
		//********************************************
		public bool IsLocked
		{
			get
			{
				return ( m_bLock + m_LockTimeout < DateTime.Now ) ? false : true;
			}
		}

		//********************************************
		//*   property of the setup lock 	
		//********************************************
		public bool IsUnlocked
		{
			get
			{
				return ( m_bLock + m_LockTimeout < DateTime.Now ) ? true : false;
			}
		}

		//********************************************
		//*   change the setup lock state
		//********************************************
		public bool SetLock(bool bLock)
		{
			if( !bLock )
			{
				return true;
			}
			if( IsUnlocked )
			{
				RefreshLock(bLock);
				return true;
			}
			return false;
		}
		//********************************************
		//*   change the setup lock state
		//********************************************
		public void RefreshLock(bool bLock)
		{
			if( bLock )
			{
				m_bLock = DateTime.Now;
			}
			else
			{
				m_bLock = DateTime.MinValue;
			}
		}

		//********************************************
		//*   change the setup lock state
		//********************************************
		public void ReleaseLock()
		{
			m_bLock = DateTime.MinValue;
		}
	}
}
