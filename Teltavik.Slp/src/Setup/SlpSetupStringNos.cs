// Written for the build: the string-number list setup object that SlpSetup holds and serializes; no member of it is used in this project.
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupStringNos : ISlpSetupItem
	{
		public void SlpSerialize(SlpArchive ar)
		{
		}
	}
}
