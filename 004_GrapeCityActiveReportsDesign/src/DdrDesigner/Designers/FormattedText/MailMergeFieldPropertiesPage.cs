/*
 * Edits the name and value of the mail-merge field currently selected in the owning list page,
 * shown as a heading above two stacked editors. The constructor subscribes to the owner's
 * ItemChanged event. Each time that event fires, UpdateUI rebinds both editors to the owner's
 * SelectedProperty, and the page disables itself when that property is null. Name edits are
 * checked on Validating: "html" and names already in the owner's entries are rejected, and the
 * result is posted to the user message provider. Layout is computed once and cached until the next
 * OnLayout, and GetDesiredSize returns that cached size.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	internal sealed class MailMergeFieldPropertiesPage : DesignerActionPage, ILayoutElement
	{
		public MailMergeFieldPropertiesPage(IServiceProvider sp, MailMergeFieldsListPage owner) : base(sp, string.Empty)
		{
			// An empty size means "not yet measured"; DoLayout recomputes only while the cache is
			// empty.
			_cachedLayoutSize = System.Drawing.Size.Empty;
			_owner = owner;
			_owner.ItemChanged += OnOwnerSelectedItemChanged;
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			InitializeComponents();
		}

		private void OnOwnerSelectedItemChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void InitializeComponents()
		{
			Controls.Clear();
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, FormattedTextSmartPanel.MailMergeField, new CustomPropertyWrapper(), "Name");
			// nameof(_valueEditor.Value) evaluates to "Value"; the editors get their real bindings
			// later through ComponentProperty in UpdateUI or ClearControls.
			_valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, new CustomPropertyWrapper(), nameof(_valueEditor.Value));

			// Children are added while layout is suspended, and _isInitialized is still false
			// here, so DoLayout would return the empty cache anyway.
			using (new SuspendLayoutTransaction(this))
			{
				// _headingLabel
				_headingLabel.Dock = System.Windows.Forms.DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = FormattedTextSmartPanel.MailMergeFieldSmartPanelTitle;
				Controls.Add(_headingLabel);
				// _nameEditor
				_nameEditor.Validating += OnNameValidating;
				Controls.Add(_nameEditor);
				// _valueEditor
				Controls.Add(_valueEditor);
			}

			// From here on DoLayout measures and caches instead of returning an empty size.
			_isInitialized = true;
		}

		private bool CustomPropertyNameValid
		{
			get
			{
				// These defaults make a valid name clear any earlier message, because the finally
				// block posts a message on every path: kind None with empty text when both checks
				// pass.
				MessageKind messageKind = MessageKind.None;
				string errorMessage = string.Empty;
				string proprtyName = _nameEditor.Value.ToString();
				try
				{
					// The third argument ignores case, so "HTML" or "Html" is rejected as reserved
					// too.
					if (string.Compare(proprtyName, "html", true) == 0)
					{
						messageKind = MessageKind.Error;
						errorMessage = string.Format(CommonResources.ErrorReservedMailMergeFieldName, proprtyName);
						return false;
					}
					else if ((_owner.GetEntries() as DesignMailMergeFields).NameExist(proprtyName))
					{
						messageKind = MessageKind.Error;
						errorMessage = string.Format(CommonResources.ErrorDuplicateMailMergeName, proprtyName);
						return false;
					}
					return true;
				}
				finally
				{
					// Runs on each return, so the shown message always matches the latest check
					// and is anchored to the name editor.
					UserMessage message = new UserMessage(messageKind, errorMessage, _nameEditor);
					_userMessageProvider.SetMessage(message);
				}
			}
		}

		private void OnNameValidating(object sender, CancelEventArgs e)
		{
			// Cancelling the Validating event keeps focus in the name editor until the name
			// passes.
			e.Cancel = !CustomPropertyNameValid;
		}

		private void UpdateUI()
		{
			// The owner returns its first field when the list has entries but no selection, and
			// null when it has none.
			_activeField = _owner.SelectedProperty;

			if (_activeField != null)
			{
				Enabled = true;
				SuspendLayout();
				// Binding to the live field means edits in the editors write directly to that
				// DesignMailMergeField.
				_nameEditor.ComponentProperty = ComponentProperty.Create(_activeField, nameof(_activeField.Name));
				_valueEditor.ComponentProperty = ComponentProperty.Create(_activeField, nameof(_activeField.Value));
				ResumeLayout(false);
			}
			else
			{
				// Rebinds both editors to ActiveFieldName, which yields an empty string while
				// _activeField is null.
				ClearControls();
				Enabled = false;
			}
		}

		public string ActiveFieldName
		{
			get
			{
				if (_activeField != null)
				{
					return _activeField.Name;
				}
				else
					return string.Empty;
			}
		}

		private void ClearControls()
		{
			SuspendLayout();
			_nameEditor.ComponentProperty = ComponentProperty.Create(this, nameof(ActiveFieldName));
			_valueEditor.ComponentProperty = ComponentProperty.Create(this, nameof(ActiveFieldName));
			ResumeLayout();
		}

		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Dropping the cache forces DoLayout to measure again against the new client size.
			_cachedLayoutSize = System.Drawing.Size.Empty;
			DoLayout();
		}

		private System.Drawing.Size DoLayout()
		{
			if (!_isInitialized || !_cachedLayoutSize.IsEmpty)
				return _cachedLayoutSize;

			using (new SuspendLayoutTransaction(this, true))
			{
				// The heading is docked to the top; the name editor sits at the heading's bottom
				// plus the rendering gap, indented, filling the rest of the width. For example,
				// width 300 and indention 12 give X 12 and width 288.
				int gap = LayoutUtils.GetGap(ControlRendering, _headingLabel, _nameEditor);
				int top = _headingLabel.Bottom + gap;
				int indention = LayoutUtils.GetIndention(ControlRendering, _nameEditor);
				//
				// _nameEditor
				//
				int width = ClientSize.Width - indention;
				// Height 0 is ignored because BoundsSpecified omits Height, so each editor keeps
				// its own height.
				_nameEditor.SetBounds(indention, top, width, 0,
					System.Windows.Forms.BoundsSpecified.X | System.Windows.Forms.BoundsSpecified.Y | System.Windows.Forms.BoundsSpecified.Width);
				//
				// _valueEditor
				//
				gap = LayoutUtils.GetGap(ControlRendering, _nameEditor, _valueEditor);
				top = _nameEditor.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _valueEditor);
				width = ClientSize.Width - indention;
				_valueEditor.SetBounds(indention, top, width, 0,
					System.Windows.Forms.BoundsSpecified.X | System.Windows.Forms.BoundsSpecified.Y | System.Windows.Forms.BoundsSpecified.Width);

				// The height is the value editor's bottom, so the reported size includes the
				// value editor's own height.
				_cachedLayoutSize = new System.Drawing.Size(Width, _valueEditor.Bottom);
			}
			return _cachedLayoutSize;
		}

		/// <summary>
		/// constrainingSize is ignored; the width reported is the page's current Width.
		/// </summary>
		public System.Drawing.Size GetDesiredSize(System.Drawing.Size constrainingSize)
		{
			return DoLayout();
		}

		private System.Drawing.Size _cachedLayoutSize;
		private MailMergeFieldsListPage _owner;
		private IUserMessageProvider _userMessageProvider;
		private ChildPanelHeadingLabel _headingLabel;
		private TypedValueEditor _nameEditor;
		private TypedValueEditor _valueEditor;
		private bool _isInitialized;
		private DesignMailMergeField _activeField;
	}
}
