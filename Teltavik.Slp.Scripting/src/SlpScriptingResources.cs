/*
 * Looks up localized strings by key through one shared ResourceManager that reads the
 * SlpScripting.SlpScriptingStrings resources embedded in this class's assembly.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Teltavik.Slp.Scripting
{
	[Guid("B2B2888D-A856-3062-8816-AD07D33A0B75")]
	public class SlpScriptingResources
	{
		public static string GetString(string sKey)
		{
			// Uses the current UI culture and returns null for an unknown key.
			return m_stringRM.GetString(sKey);
		} // public GetString
		#region RESOURCEMANAGER
		//
		// Instanzieren des ResourceManagers.
		//
		public static ResourceManager m_stringRM = new ResourceManager( "SlpScripting.SlpScriptingStrings", typeof(SlpScriptingResources).Assembly );
		#endregion
	}
}
