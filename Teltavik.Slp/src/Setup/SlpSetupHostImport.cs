/*
 * Describes a scheduled host import that needs only a file path, archived after a version check of
 * 100 and copied from another host import.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupHostImport : Teltavik.Slp.SlpApp.ISlpScheduleOperation
	{
		public string m_sFilePath				= "";

        public  Teltavik.Slp.SlpApp.ScheduleOpType OpType
        {
            get { return Teltavik.Slp.SlpApp.ScheduleOpType.HostImport; }
        }

        // Constructor
		public SlpSetupHostImport(){}

        // Serialize
		public void SlpSerialize( SlpArchive ar )
		{
			int	nVersion = 100;
			ar.CheckVersion( nVersion );
			ar.SerializeString( ref m_sFilePath );
		}

		public void Copy( Teltavik.Slp.SlpApp.ISlpScheduleOperation src )
		{
			// Copies only when the given operation is a SlpSetupHostImport; any other type throws
			// a plain Exception.
			if( src is SlpSetupHostImport ) {
				  Copy( (SlpSetupHostImport)src );
			}
			else
				throw new System.Exception("SlpSetupImport exception : Attempted to copy a ISlpScheduleOperation object that use not a SlpSetupImport");
		}

		public void Copy( SlpSetupHostImport src )
		{

			m_sFilePath =	src.m_sFilePath;
		}
	}
}
