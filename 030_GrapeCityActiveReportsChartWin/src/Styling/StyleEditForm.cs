/*
 * A modal dialog for pruning the saved style names of one type. The constructor fills the list
 * with every name StyleManager holds for the type's name, except the default entry. "Delete
 * selected" only takes names off the list. The Yes button then removes from StyleManager each
 * stored name that is no longer listed, so nothing is deleted until the user confirms. No closes
 * the dialog and leaves the store as it was.
 */
using System;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Styling
{
    internal sealed class StyleEditForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;

        private System.Windows.Forms.Button button2;

        private System.Windows.Forms.ListBox listBox1;

        private System.Windows.Forms.Button button3;

        /// <summary>
        /// The type's Name is used to look up style names, and the type itself is passed to
        /// RemoveValue when a name is deleted.
        /// </summary>
        private readonly System.Type type;

        private System.ComponentModel.Container components;

        /// <summary>
        /// LocalizeComponent runs after InitializeComponent because the buttons must exist first,
        /// and its texts replace the ones applied from the form resources.
        /// </summary>
        private StyleEditForm()
        {
            InitializeComponent();

            Font = DefaultFontFactory.DefaultWinFormsFont;

            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            Text = ResourceStrings.ManageStyles;
            button1.Text = ResourceStrings.Yes;
            button2.Text = ResourceStrings.No;
            button3.Text = ResourceStrings.DeleteSelected;
        }

        public StyleEditForm(System.Type type)
            : this()
        {
            this.type = type;
            this.listBox1.Items.Clear();

            // The default entry is never listed, so it can never be staged for deletion here.
            System.Collections.IEnumerator enumerator = StyleManager.GetNames(type.Name).GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current as string != StyleManager.ItemDefault)
                {
                    this.listBox1.Items.Add(enumerator.Current);
                }
            }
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleEditForm));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();

            resources.ApplyResources(this.button1, "button1");

            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);

            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            this.button2.Click += new System.EventHandler(this.button2_Click);

            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Name = "listBox1";

            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.Click += new System.EventHandler(this.button3_Click);

            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ControlBox = false;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StyleEditForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The names are fetched again from StyleManager and compared with the list. Any stored
        /// non-default name the user removed from the list is deleted, for example stored {Default,
        /// A, B} with list {A} removes B only.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            System.Collections.IEnumerator enumerator = StyleManager.GetNames(type.Name).GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current as string != StyleManager.ItemDefault
                    && !this.listBox1.Items.Contains(enumerator.Current))
                {
                    StyleManager.RemoveValue(type, (string)enumerator.Current);
                }
            }

            Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the list changes here; when nothing is selected, clicking does nothing.
        /// </summary>
        private void button3_Click(object sender, System.EventArgs e)
        {
            if (null != this.listBox1.SelectedItem)
            {
                this.listBox1.Items.Remove(this.listBox1.SelectedItem);
            }
        }
    }
}
