/*
 * Keeps the state behind one group row: the member it shows, hover-driven button visibility and
 * selection colors. Setting Member picks the base palette, label text and light or dark button
 * images by whether the member is dynamic, and IsSelected recomputes the palette and applies it
 * through UpdateElements.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using Label = System.Windows.Forms.Label;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	internal partial class GroupEditorItem
	{
		private bool _showButtons;
		private bool _isSelected;
		private TxMemberDesigner _member;

		/// <summary>
		/// Returns early when the same handle is created again; otherwise, outside the designer,
		/// scales the 16-pixel icon size by the control's scale factor, so 1.5 gives 24.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (this.Handle == _lastHandle)
				return;
			_lastHandle = this.Handle;
			if (!this.DesignMode)
				_imageSize = (int)(16 * Scaling.GetScaleFactor(this));
		}

		public bool ShowButtons
		{
			get => _showButtons;
			// The chained assignment keeps all three buttons' visibility equal to the stored flag.
			set => AddButton.Visible = EditButton.Visible = DeleteButton.Visible = _showButtons = value;
		}

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				_isSelected = value;
				// Selected rows move each fill one step along the same sequence, such as
				// WhiteSmoke to Gainsboro for a static member; the unselected branch repeats the
				// Member setter's palette.
				if (_isSelected)
				{
					_fillColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
					_fillSubColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
					_fillSupColor = Member.IsDynamic ? Color.FromArgb(33, 70, 131) : Color.DarkGray;
				}
				else
				{
					_fillColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
					_fillSubColor = Member.IsDynamic ? TxColors.SubAccentColor : Color.White;
					_fillSupColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
				}
				_textColor = Member.IsDynamic ? Color.White : Color.FromArgb(60, 60, 60);
				UpdateElements();
			}
		}

		public TxMemberDesigner Member
		{
			get => _member;
			private set
			{
				// Reads IsDynamic right away, so a null member throws; the colors are only stored
				// here and reach the controls when UpdateElements runs, as the constructor does
				// next.
				_member = value;

				_fillColor = _member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
				_fillSubColor = _member.IsDynamic ? TxColors.SubAccentColor : Color.White;
				_fillSupColor = _member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
				_textColor = _member.IsDynamic ? Color.White : Color.FromArgb(30, 30, 30);

				GroupNameLabel.Text = Member.Label;
				AddButton.Image = _member.IsDynamic ? Design.Resources.GroupEditorResources.AddGroupLight : Design.Resources.GroupEditorResources.AddGroup;
				EditButton.Image = _member.IsDynamic ? Design.Resources.GroupEditorResources.EditGroupLight : Design.Resources.GroupEditorResources.EditGroup;
				DeleteButton.Image = _member.IsDynamic ? Design.Resources.GroupEditorResources.DeleteGroupLight : Design.Resources.GroupEditorResources.DeleteGroup;
			}
		}

		public string Label
		{
			// Write-only: changes the shown text without touching Member.
			set { GroupNameLabel.Text = value; }
		}

		public int Index { get; private set; }
		public int Level { get; private set; }
	}
}
