/*
 * Carries the old and new script text; both constructors are internal, and the parameterless one
 * leaves both values null.
 */
using System;

namespace GrapeCity.ActiveReports.Design
{
	public class ScripEditorEventArgs : EventArgs
	{
		private readonly string oldValue;
		private readonly string newValue;

		internal ScripEditorEventArgs()
		{
		}

		internal ScripEditorEventArgs(string oldValue, string newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public string NewValue => newValue;

		public string OldValue => oldValue;
	}
}
