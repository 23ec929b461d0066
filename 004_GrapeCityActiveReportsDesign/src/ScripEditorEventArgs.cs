using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	#region Events arguments

	/// <summary>
	/// Provides data for the <see cref="Designer.ScriptChanging"/> event.
	/// </summary>
	public class ScripEditorEventArgs : EventArgs
	{
		readonly string oldValue;
		readonly string newValue;

		internal ScripEditorEventArgs(string oldValue, string newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// Leaves both OldValue and NewValue null.
		/// </summary>
		internal ScripEditorEventArgs() { }

		/// <summary>
		/// Value in code editor after change. Not applicable for <see cref="Designer.ScriptChanging"/> event.
		/// </summary>
		public string NewValue
		{
			get
			{
				// Null for ScriptChanging, and whenever the parameterless constructor was used.
				return this.newValue;
			}
		}

		/// <summary>
		/// Value in code editor during before change.
		/// </summary>
		public string OldValue
		{
			get
			{
				return this.oldValue;
			}
		}
	}
	#endregion
}
