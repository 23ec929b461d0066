/*
 * Supplies the smart-tag items and the standard edit commands for text input field designers. The
 * Delete, Copy, Cut, Paste and Select All handlers act on the designer's inline text editor only
 * while it is active. The matching Update methods report whether each command is enabled; for
 * example, Copy and Cut need a non-empty selection. GetSortedActionItems groups designer-relevant
 * shadow properties under the Appearance, Data and International headings. The justify status
 * check marks the alignment command that matches the current alignment.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using Clipboard = System.Windows.Forms.Clipboard;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal class TextActionList : TextFormatCommandsBase
	{
		/// <summary>
		/// These constants identify the standard commands that the UICommand attributes below bind
		/// to the handlers.
		/// </summary>
		private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
		private const int CopyCommandId = 15;
		private const int CutCommandId = 16;
		private const int DeleteCommandId = 17;
		private const int PasteCommandId = 26;
		private const int InsertPageBreakCommandId = 30;
		private const int SelectAllCommandId = 31;
		private const int JustifyCenterCommandId = 71;
		private const int JustifyLeftCommandId = 73;
		private const int JustifyRightCommandId = 74;

		private readonly BaseTextInputFieldDesigner _designer;
        private readonly System.Type _componentType;

		/// <summary>
		/// Resolved on every access, so it follows the designer's lazily created editor controller.
		/// </summary>
		private TextEditorController TextEditor => _designer?.TextEditor;

		public TextActionList(BaseTextInputFieldDesigner designer, System.Type componentType) : base(designer.ReportItem)
		{
			_designer = designer;
            _componentType = componentType;
            
            // Checked after the base constructor has already received the report item; a designer
            // without one is rejected here.
            if (designer.ReportItem == null)
            {
                throw new System.ArgumentException("component");
            }
		}

		[UICommand(StandardCommandSet, DeleteCommandId, "UpdateDeleteStatus")]
		private CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
        {
			paramsOut = null;
			// Delete reaches the editor only when the editor is active and focused; in every case
			// the command reports NoError.
			if (TextEditor.Active && TextEditor.Focused)
			{
				TextEditor.DeleteSelection();
				
				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand(StandardCommandSet, CopyCommandId, "UpdateCopyCutStatus")]
		private CommandStatus OnCopy(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			if (TextEditor.Active && TextEditor.Editor.SelectedText.Length != 0)
			{
				TextEditor.Editor.Copy();

				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand(StandardCommandSet, CutCommandId, "UpdateCopyCutStatus")]
		private CommandStatus OnCut(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			if (TextEditor.Active && TextEditor.Editor.SelectedText.Length != 0)
			{
				TextEditor.Editor.Cut();

				return CommandStatus.NoError;
			}
			return CommandStatus.NoError;
		}

		[UICommand(StandardCommandSet, PasteCommandId, "UpdatePasteStatus")]
		private CommandStatus OnPaste(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			// Paste needs only an active editor here, while UpdatePasteStatus also requires focus
			// and pasteable clipboard content.
			if (!TextEditor.Active)
			{
				return CommandStatus.NoError;
			}

			TextEditor.Editor.Paste();
			return CommandStatus.NoError;
		}

		[UICommand(StandardCommandSet, SelectAllCommandId)]
		private CommandStatus OnSelectAll(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			if (TextEditor.Active && TextEditor.Focused)
			{
				TextEditor.Editor.SelectAll();
			}
			return CommandStatus.NoError;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection actionItems = new DesignerActionItemCollection
			{
				new PlainActionItem("Appearance"),
				new PlainActionItem("Data"),
				new PlainActionItem("International")
			};

			foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
			{
				// A property is listed when it is a designer property for the concrete component
				// type or for CustomReportItem.
				if (ReportComponentDesigner.IsDesignerProperty(pd, _componentType) || ReportComponentDesigner.IsDesignerProperty(pd, typeof(CustomReportItem)))
				{
					// Only properties declared exactly on BaseTextInputFieldDesigner are edited on
					// the designer; all others, including those declared on subclasses, target the
					// report item.
					actionItems.Add(new PropertyDescriptorActionItem(pd, pd.ComponentType == typeof(BaseTextInputFieldDesigner)
						? _designer
						: _designer.ReportItem));
				}
			}

			foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
			{
				actionItems.Add(item);
			}

			// find any verbs that match a command and go with that heading.
			InferCommandItems(this, actionItems);

			return actionItems;
		}

		private CommandState UpdateCopyCutStatus(int cookie)
		{
			// The command stays visible but is enabled only with an active editor and a non-empty
			// selection.
			bool active = (TextEditor.Active && TextEditor.Editor.SelectionLength > 0);
			return new CommandState(true, active);
		}

		private CommandState UpdateDeleteStatus(int cookie)
		{
			bool active = (TextEditor.Active && TextEditor.Focused);
			return new CommandState(true, active);
		}

		private CommandState UpdatePasteStatus(int cookie)
		{
			bool isPasteEnabled = false;
			if (TextEditor.Active && TextEditor.Focused)
			{
				// Paste is enabled when any clipboard format, mapped through
				// DataFormats.GetFormat, is one the editor can paste; a Win32Exception leaves it
				// disabled.
				var d = Clipboard.GetDataObject();
				if (d != null)
				{
					var formats = d.GetFormats();
					if (formats != null)
					{
						try
						{
							if (formats.Any(format => TextEditor.Editor.CanPaste(DataFormats.GetFormat(format))))
                                isPasteEnabled = true;
						}
						catch (Win32Exception)
						{
							// clipboard doesn't have any string data
						}
					}
				}
			}
			return new CommandState(true, isPasteEnabled);
		}

		protected override CommandState JustifyCommandStatusCheck(int justifyCommandID)
		{
			var enabled = true;
			// Left, right and center are checked when they match the current alignment, insert
			// page break is disabled, and any other ID stays enabled and unchecked.
			var alignment = GetAlignment();
			var checkedState = false;
			switch (justifyCommandID)
			{
				case JustifyLeftCommandId:
					checkedState = alignment == ComponentAlignment.Left;
					break;
				case JustifyRightCommandId:
					checkedState = alignment == ComponentAlignment.Right;
					break;
				case JustifyCenterCommandId:
					checkedState = alignment == ComponentAlignment.Center;
					break;
				case InsertPageBreakCommandId:
					enabled = false;
					break;
			}
			return new CommandState(true, enabled, checkedState);
		}
	}
}
