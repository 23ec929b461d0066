using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// The colour editor that the ribbon's colour pop-up panels hold (written from its callers,
    /// ColorEditorPopUpPanel and 078's ColorEditorPopUpPanel): the designer's colour palette
    /// (CustomColorsPalette) filling the control; ColorChanged is raised when the user picks a colour.
    /// </summary>
    internal class ColorEditorControl : UserControl
    {
        private readonly CustomColorsPalette _palette;

        public ColorEditorControl()
        {
            _palette = new CustomColorsPalette { Dock = DockStyle.Fill };
            _palette.SelectedColorChanged += (s, e) => ColorChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(_palette);
        }

        public event EventHandler ColorChanged;

        public Color Color
        {
            get { return _palette.SelectedColor; }
            set { _palette.SelectedColor = value; }
        }

        public void ShowEditor()
        {
            _palette.Visible = true;
            _palette.Focus();
        }

        public void CloseEditor()
        {
            _palette.Visible = false;
        }
    }
}
