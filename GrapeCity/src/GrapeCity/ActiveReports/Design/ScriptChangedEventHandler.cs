using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Delegate for Script changed event.
	/// </summary>
	public delegate void ScriptChangedEventHandler(object sender, ScripEditorEventArgs e);
}
