/*
 * Smart-tag action list and edit command handlers for text input designers. Delete, copy, cut,
 * paste and select all act on the in-place text editor only while it is active, and each handler
 * returns NoError whether or not it did anything. The status methods named in the attributes
 * compute whether each command is enabled from the editor's state, its selection and the
 * clipboard. GetSortedActionItems builds three category headers, one item for each matching shadow
 * property, the general actions and inferred commands, and JustifyCommandStatusCheck shows which
 * alignment command is checked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal class TextActionList : ComponentActionList2
	{
		/// <summary>
		/// Null when the designer does not implement ITextEditorDesigner; otherwise the designer's
		/// shared editor controller.
		/// </summary>
		private TextEditorController TextEditor
		{
			get
			{
				var editorDesigner = _designer as ITextEditorDesigner;
				if (editorDesigner == null)
				{
					return null;
				}
				return editorDesigner.TextEditor;
			}
		}

		public TextActionList(BaseTextInputFieldDesigner designer, Type componentType) : base(designer.ReportItem)
		{
			_designer = designer;
			_componentType = componentType;
			// The designer must have a report item; without one the constructor throws
			// ArgumentException.
			if (designer.ReportItem == null)
			{
				throw new ArgumentException("component");
			}
		}

		/// <summary>
		/// The attribute binds this handler to the command it names and names UpdateDeleteStatus as
		/// the method that reports its state.
		/// </summary>
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
		private CommandStatus OnDelete(ICollection args, out ICollection returnValues)
		{
			returnValues = null;
			// Deletes the selection only when the editor is both active and focused; otherwise
			// nothing changes.
			if (TextEditor.Active)
			{
				if (TextEditor.Focused)
				{
					TextEditor.DeleteSelection();
				}
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
		private CommandStatus OnCopy(ICollection args, out ICollection returnValues)
		{
			returnValues = null;
			// An inactive editor or an empty selection leaves the clipboard untouched.
			if (!TextEditor.Active || ((TextBoxBase)TextEditor.Editor).SelectedText.Length == 0)
			{
				return CommandStatus.NoError;
			}
			((TextBoxBase)TextEditor.Editor).Copy();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
		private CommandStatus OnCut(ICollection args, out ICollection returnValues)
		{
			returnValues = null;
			// Same guard as copy, and both use UpdateCopyCutStatus for their state.
			if (!TextEditor.Active || ((TextBoxBase)TextEditor.Editor).SelectedText.Length == 0)
			{
				return CommandStatus.NoError;
			}
			((TextBoxBase)TextEditor.Editor).Cut();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
		private CommandStatus OnPaste(ICollection args, out ICollection returnValues)
		{
			returnValues = null;
			// Pasting needs only an active editor here, while UpdatePasteStatus enables the
			// command only when the editor is also focused.
			if (!TextEditor.Active)
			{
				return CommandStatus.NoError;
			}
			((TextBoxBase)TextEditor.Editor).Paste();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
		private CommandStatus OnSelectAll(ICollection args, out ICollection returnValues)
		{
			returnValues = null;
			// Select all works only on an active, focused editor, like delete.
			if (TextEditor.Active)
			{
				if (TextEditor.Focused)
				{
					((TextBoxBase)TextEditor.Editor).SelectAll();
				}
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Actions.BaseActionList.GetSortedActionItems" />
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// The three category headers come before every property item.
			var designerActionItemCollection = new DesignerActionItemCollection
			{
				new ActionHeaderItem("Appearance"),
				new ActionHeaderItem("Data"),
				new ActionHeaderItem("International")
			};
			foreach (PropertyDescriptor propertyDescriptor in _designer.ShadowProperties.PropertyDescriptors)
			{
				// A property is kept when it belongs to the concrete component type or to
				// CustomReportItem, and skipped only when it belongs to neither.
				if (!ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, _componentType)
					&& !ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(GrapeCity.ActiveReports.PageReportModel.CustomReportItem)))
				{
					continue;
				}
				var actionCollection = designerActionItemCollection;
				var descriptor = propertyDescriptor;
				IComponent component;
				// Only properties whose component type is exactly BaseTextInputFieldDesigner edit
				// the designer; every other property edits the report item.
				if (!(propertyDescriptor.ComponentType == typeof(BaseTextInputFieldDesigner)))
				{
					component = _designer.ReportItem;
				}
				else
				{
					component = _designer;
				}
				actionCollection.Add(new PropertyActionItem(descriptor, component));
			}
			foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
			{
				designerActionItemCollection.Add(item);
			}
			InferCommandItems(this, designerActionItemCollection);
			return designerActionItemCollection;
		}

		private CommandState UpdateCopyCutStatus(int cmdID)
		{
			// Copy and cut are enabled only for an active editor with at least one selected
			// character.
			bool flag = TextEditor.Active && ((TextBoxBase)TextEditor.Editor).SelectionLength > 0;
			return new CommandState(true, flag, false);
		}

		private CommandState UpdateDeleteStatus(int cmdID)
		{
			// Delete is enabled only while the editor is active and focused.
			bool flag = TextEditor.Active && TextEditor.Focused;
			return new CommandState(true, flag, false);
		}

		private CommandState UpdatePasteStatus(int cmdID)
		{
			// Paste is enabled only when the editor is active and focused, the clipboard holds a
			// data object, and the editor can paste at least one of its formats.
			bool flag = false;
			if (TextEditor.Active)
			{
				if (TextEditor.Focused)
				{
					IDataObject dataObject;
					if ((dataObject = Clipboard.GetDataObject()) != null)
					{
						var formats = dataObject.GetFormats();
						if (formats != null)
						{
							try
							{
								// A Win32Exception raised while checking formats is swallowed, so
								// the paste command stays disabled.
								if (formats.Any((string format) => TextEditor.Editor.CanPaste(DataFormats.GetFormat(format))))
								{
									flag = true;
								}
							}
							catch (Win32Exception)
							{
							}
						}
					}
				}
			}
			return new CommandState(true, flag, false);
		}

		/// <summary>
		/// Commands 71, 73 and 74 are checked when the alignment is Center, Left or Right; with
		/// Left alignment, 73 is checked and 71 is not. Command 30 is disabled, and any other
		/// command is enabled and unchecked.
		/// </summary>
		protected override CommandState JustifyCommandStatusCheck(int cmd)
		{
			bool enabled = true;
			var alignment = GetAlignment();
			bool check = false;
			switch (cmd)
			{
				case 71:
					check = (alignment == ComponentAlignment.Center);
					break;
				case 73:
					check = (alignment == ComponentAlignment.Left);
					break;
				case 74:
					check = (alignment == ComponentAlignment.Right);
					break;
				default:
					if (cmd == 30)
					{
						enabled = false;
					}
					break;
			}
			return new CommandState(true, enabled, check);
		}
	}
}
