// The name the item command handlers and the explorer call it by.
global using DeletePromptDialog = GrapeCity.ActiveReports.Design.Win.Internal.DeletePrompt;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Asks the user before report items, sections or layers are deleted. The question is asked only while the
	/// designer's "Ask before deleting" setting (<see cref="GridSettings2.PromptUser"/>) is on and no caller has
	/// switched it off for a batch of deletions (<see cref="DontDisplay"/>).
	/// </summary>
	internal static class DeletePrompt
	{
		/// <summary>
		/// Set by callers that delete items as part of a larger command, so one command does not ask once per item.
		/// </summary>
		public static bool DontDisplay { get; set; }

		/// <summary>
		/// Returns true when the user answers No, that is when the items named must not be deleted.
		/// </summary>
		public static bool CheckIfUserCancelledDeletion(params string[] names)
		{
			return CheckIfUserCancelledDeletion(null, names);
		}

		/// <summary>
		/// The same question, shown over the owner window (the explorer, the designer that deletes).
		/// </summary>
		public static bool CheckIfUserCancelledDeletion(IWin32Window owner, params string[] names)
		{
			if (DontDisplay || !GridSettings2.PromptUser || names == null || names.Length == 0)
				return false;
			var text = CommonResources.DeletingControls + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, names);
			return MessageBox.Show(owner, text, CommonResources.ExplorerTreeViewDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
		}
	}
}
