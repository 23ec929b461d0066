/*
 * Public script-editor contract for setup, selection and text-change subscriptions, navigation to
 * an object's event, clipboard actions each paired with a capability check, and lists of names.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IScriptEditor
	{
		void SetupEditor();
		void SubscribeToSelectionChanged(System.EventHandler handler);
		void SubscribeToTextChanged(System.EventHandler handler);
		void SetComboBoxesVisibility(bool visible);
		void Navigate(string objectName, string eventName);
		void CopySelected();
		void CutSelected();
		void Paste();
		bool CanPaste();
		bool CanCopy();
		bool CanCut();
		string[] DEFAULT_OBJECTS { get; }
		string[] REPORT_EVENTS { get; }
		string[] SECTION_EVENTS { get; }
	}

	/// <summary>
	/// Two script languages; CSharp has value zero, so it is the default.
	/// </summary>
	internal enum ScriptEditorLanguage
	{
		CSharp,
		VbNet
	}
}
