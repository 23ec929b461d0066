// Written for the build: INCOMPLETE: declares the scale backup file class; its members (m_aDataTableIds, WriteBackupRec, ConvertRecHeader, GetRestoreMsgNo, ...) are still to be written.
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	public class SlpScaleBackup
	{
	}
}
