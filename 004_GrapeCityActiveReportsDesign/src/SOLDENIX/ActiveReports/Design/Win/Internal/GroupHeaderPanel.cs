/*
 * Shows a group member's label with add, edit and delete buttons, colored by whether the member is
 * dynamic. Setting Member picks the starting palette, the button images (light variants for
 * dynamic members) and the label text. Setting IsSelected chooses the selected or unselected
 * palette and applies it through UpdateElements. The mouse handlers show the buttons while the
 * pointer is over the panel and hide them when it leaves.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    using Resources = GrapeCity.ActiveReports.Design.Resources;

    internal partial class GroupHeaderPanel : UserControl {
        public bool ShowButtons {
            get { return _showButtons; }
            set {
                // All three buttons are shown or hidden together, and the stored flag follows the
                // same value.
                DeleteButton.Visible = _showButtons = value;
                EditButton.Visible = AddButton.Visible = value;
            }
        }

        /// <summary>
        /// Member must be set before this setter runs, because every color choice reads
        /// Member.IsDynamic.
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                if (_isSelected) {
                    _fillColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
                    _fillSubColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
                    _fillSupColor = Member.IsDynamic ? Color.FromArgb(33, 70, 131) : Color.DarkGray;
                } else {
                    _fillColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
                    _fillSubColor = Member.IsDynamic ? TxColors.SubAccentColor : Color.White;
                    _fillSupColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
                }

                _textColor = Member.IsDynamic ? Color.White : Color.FromArgb(60, 60, 60);

                UpdateElements();
            }
        }

        public TxMemberDesigner Member {
            get { return _member; }
            private set {
                _member = value;

                // These fields reach the controls only when UpdateElements runs, and only the
                // IsSelected setter calls it.
                _fillColor = (_member.IsDynamic) ? TxColors.AccentColor : Color.WhiteSmoke;
                _fillSubColor = (_member.IsDynamic) ? TxColors.SubAccentColor : Color.White;
                _fillSupColor = (_member.IsDynamic) ? TxColors.SupAccentColor : Color.Gainsboro;
                _textColor = (_member.IsDynamic) ? Color.White : Color.FromArgb(30, 30, 30);

                GroupNameLabel.Text = Member.Label;
                AddButton.Image = _member.IsDynamic ? Resources.GroupEditorResources.AddGroupLight : Resources.GroupEditorResources.AddGroup;
                EditButton.Image = _member.IsDynamic ? Resources.GroupEditorResources.EditGroupLight : Resources.GroupEditorResources.EditGroup;
                DeleteButton.Image = _member.IsDynamic ? Resources.GroupEditorResources.DeleteGroupLight : Resources.GroupEditorResources.DeleteGroup;
            }
        }

        public string Label { set => GroupNameLabel.Text = value; }

        private void UpdateElements() {
            // The buttons use the panel fill as their back and main color, so at rest they blend
            // into the panel; a click shows the darker shade and a hover the lighter one.
            this.BackColor = AddButton.BackColor = AddButton.MainColor = EditButton.MainColor = EditButton.BackColor = DeleteButton.MainColor = DeleteButton.BackColor = _fillColor;
            DeleteButton.MainClickColor = EditButton.MainClickColor = AddButton.MainClickColor = _fillSupColor;
            DeleteButton.MainHoverColor = EditButton.MainHoverColor = AddButton.MainHoverColor = _fillSubColor;

            GroupNameLabel.ForeColor = _textColor;
        }

        private void OnMouseMove(object sender, MouseEventArgs e) {
            ShowButtons = true;
        }

        private void OnMouseEnter(object sender, EventArgs e) {
            ShowButtons = true;
        }

        private void OnMouseLeave(object sender, EventArgs e) {
            ShowButtons = false;
        }

        private void AddButton_Click(object sender, EventArgs e) {
            // The menu opens 20 pixels below the button's top-left corner.
            AddContextMenu.Show(AddButton, new Point(0, 20));
        }

        private void GroupNameLabel_Click(object sender, EventArgs e) {
            // Raises the panel's own Click event, so a click on the label counts as a click on the
            // panel.
            InvokeOnClick(this, e);
        }
    }
}
