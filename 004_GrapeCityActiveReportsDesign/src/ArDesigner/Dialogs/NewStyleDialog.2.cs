/*
 * Dialog that collects a name and an optional base style for a new style in a given style sheet.
 * On load, the base style list is filled with "(None)" plus every style that has no parent. OK
 * stores the typed name and the chosen base, then closes. Callers read StyleName and
 * ParentStyleName after the dialog closes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal partial class NewStyleDialog : Form
    {
        public NewStyleDialog(StyleSheet styleSheet)
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            // The style sheet is only read later, when the Load handler fills the list.
            m_styleSheet = styleSheet;
        }

        private void LocalizeComponent()
        {
            label1.Text = Resources.NewStyleDialog_label1Text;
            label2.Text = Resources.NewStyleDialog_label2Text;
            btnOK.Text = Resources.NewStyleDialog_btnOKText;
            btnCancel.Text = Resources.NewStyleDialog_btnCancelText;
            Text = Resources.NewStyleDialog_Text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void NewStyleDialog_Load(object sender, EventArgs e)
        {
            // "(None)" sits at index 0 and is selected by default; btnOK_Click relies on that
            // index meaning no base style.
            cbBaseStyle.Items.Add("(None)");
            cbBaseStyle.SelectedIndex = 0;
            for (int i = 0; i < m_styleSheet.Count; i++)
            {
                // Styles that already derive from another style are left out, so only top-level
                // styles can be chosen as a base.
                if (m_styleSheet[i].Parent == null)
                    cbBaseStyle.Items.Add(m_styleSheet[i].Name);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_name = txtName.Text;
            // With "(None)" selected, m_parentName is left unchanged rather than cleared.
            if (cbBaseStyle.SelectedIndex != 0)
                m_parentName = cbBaseStyle.Text;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel stores nothing, so StyleName and ParentStyleName keep whatever values they
            // held before.
            Close();
        }

        public string StyleName
        {
            get
            {
                return m_name;
            }
        }

        public string ParentStyleName
        {
            get
            {
                return m_parentName;
            }
        }

    }
}
