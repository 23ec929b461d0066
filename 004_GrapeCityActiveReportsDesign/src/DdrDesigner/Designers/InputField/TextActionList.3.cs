/*
 * Supplies the smart-tag items and clipboard command handlers for text input field designers. Each
 * UICommand handler acts on the designer's inline text editor only under its own conditions;
 * otherwise it does nothing. Every handler returns NoError with a null processed selection. The
 * Update*Status methods named in the attributes compute whether each command is enabled.
 * GetSortedActionItems builds grouped items from shadow properties. JustifyCommandStatusCheck
 * reports which alignment command carries a check mark.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal partial class TextActionList : ComponentActionListBase2
	{
		/// <summary>
		/// Resolves the editor through the designer on each access. It returns null when the
		/// designer does not implement ITextEditorDesigner.
		/// </summary>
		private TextEditorController TextEditor
		{
			get
			{
				var textEditorDesigner = _designer as ITextEditorDesigner;
				if (textEditorDesigner == null)
					return (TextEditorController) null;
				return textEditorDesigner.TextEditor;
			}
		}

		public TextActionList(BaseTextInputFieldDesigner designer, Type componentType)
			: base(designer.ReportItem)
		{
			_designer = designer;
			_componentType = componentType;
			// The base constructor has already received the same ReportItem, so a null item throws
			// only after the base call has run.
			if (designer.ReportItem == null)
				throw new ArgumentException("component");
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
		private CommandStatus OnDelete(ICollection selection, out ICollection processedSelection)
		{
			processedSelection = (ICollection) null;
			// Text is deleted only when the editor is both active and focused and holds a
			// selection. In every other case nothing is deleted and NoError is still returned.
			if (TextEditor.Active)
			{
				if (TextEditor.Focused)
				{
					TextEditor.DeleteSelection();
					return CommandStatus.NoError;
				}
			}
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
		private CommandStatus OnCopy(ICollection selection, out ICollection processedSelection)
		{
			processedSelection = (ICollection) null;

			// Copy needs an active editor with a non-empty selection; focus is not checked here.
			// An empty selection returns without touching the clipboard.
			if (!TextEditor.Active || (!(TextEditor.Editor.SelectedText.Length > 0)))
				return CommandStatus.NoError;

			TextEditor.Editor.Copy();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
		private CommandStatus OnCut(ICollection selection, out ICollection processedSelection)
		{
			processedSelection = (ICollection) null;

			// Cut uses the same guard as copy: an active editor with at least one selected
			// character.
			if ((!TextEditor.Active) || (!(TextEditor.Editor.SelectedText.Length > 0)))
				return CommandStatus.NoError;

			TextEditor.Editor.Cut();
			return CommandStatus.NoError;
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
		private CommandStatus OnPaste(ICollection selection, out ICollection processedSelection)
		{
			processedSelection = (ICollection) null;

			// Paste checks only that the editor is active. UpdatePasteStatus additionally requires
			// focus and a pasteable clipboard format before the command is enabled.
			if (!TextEditor.Active)
				return CommandStatus.NoError;

			TextEditor.Editor.Paste();
			return CommandStatus.NoError;
		}
		
		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
		private CommandStatus OnSelectAll(ICollection selection, out ICollection processedSelection)
		{
			processedSelection = (ICollection) null;
			// Select-all requires both an active and a focused editor, matching the delete guard.
			if (TextEditor.Active)
			{
				if (TextEditor.Focused)
				{
					TextEditor.Editor.SelectAll();
				}
			}
			return CommandStatus.NoError;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// Headers for Appearance, Data and International are added before any property items,
			// so those group names exist when the items are added.
			var designerActionItemCollection = new DesignerActionItemCollection()
			{
				new DesignerActionHeaderItem("Appearance"),
				new DesignerActionHeaderItem("Data"),
				new DesignerActionHeaderItem("International")
			};
			foreach (PropertyDescriptor propertyDescriptor in _designer.ShadowProperties.PropertyDescriptors)
			{
				// A property qualifies if it is a designer property for the concrete component
				// type given to the constructor, or for CustomReportItem.
				if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, _componentType) || ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(CustomReportItem)))
				{
					var designerActionItemCollection1 = designerActionItemCollection;
					var propertyDescriptor1 = propertyDescriptor;
					// Only properties declared exactly on BaseTextInputFieldDesigner bind to the
					// designer. Those declared on a subclass or any other type bind to the report
					// item. This is an equality test, unlike the IsAssignableFrom test in
					// CheckBoxActionList.
					var reportItem = (IComponent) (propertyDescriptor.ComponentType == typeof (BaseTextInputFieldDesigner)
						? _designer
						: _designer.ReportItem);
					designerActionItemCollection1.Add(new DesignerActionPropertyItem(propertyDescriptor1, reportItem));
				}
			}
			foreach (DesignerActionItem designerActionItem in _designer.GetGeneralActionList(this))
				designerActionItemCollection.Add(designerActionItem);
			InferCommandItems(this, designerActionItemCollection);
			return designerActionItemCollection;
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState UpdateCopyCutStatus(int id)
		{
			// The first and third CommandState arguments are fixed at true and false; only the
			// middle one varies. It is true with an active editor and a selection longer than
			// zero.
			bool enabled = TextEditor.Active && TextEditor.Editor.SelectionLength > 0;
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState(true, enabled, false);
		}
		private GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState UpdateDeleteStatus(int id)
		{
			bool flag = TextEditor.Active && TextEditor.Focused;
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState(true, flag, false);
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState UpdatePasteStatus(int id)
		{
			var enabled = false;
			if (TextEditor.Active && TextEditor.Focused)
			{
				// A null data object or a null format list leaves the command disabled.
				var dataObject = Clipboard.GetDataObject();
				if (dataObject != null)
				{
					var formats = dataObject.GetFormats();

					if (formats != null)
					{
						try
						{
							// The command is enabled as soon as any clipboard format is one the
							// editor can paste. A Win32Exception thrown while checking is
							// swallowed, and enabled keeps whatever value it had.
							if (formats.Any(e => TextEditor.Editor.CanPaste(DataFormats.GetFormat(e))))
							{
								enabled = true;
							}
						}
						catch (Win32Exception)
						{
						}
					}
				}
			}
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState(true, enabled, false);
		}

		protected override GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState JustifyCommandStatusCheck(int id)
		{
			bool enabled = true;
			// The alignment is read once. Ids 73, 74 and 71 get checked when it is Left, Right or
			// Center respectively, and id 30 is disabled. Any other id stays enabled and
			// unchecked. For example, with Right alignment, id 74 is checked and id 73 is not.
			ComponentAlignment alignment = this.GetAlignment();
			bool checkbox = false;
			switch (id)
			{
				case 73:
					checkbox = (alignment == ComponentAlignment.Left);
					break;
				case 74:
					checkbox = (alignment == ComponentAlignment.Right);
					break;
				case 71:
					checkbox = (alignment == ComponentAlignment.Center);
					break;
				case 30:
					enabled = false;
					break;
			}
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState(true, enabled, checkbox);
		}
	}
}
