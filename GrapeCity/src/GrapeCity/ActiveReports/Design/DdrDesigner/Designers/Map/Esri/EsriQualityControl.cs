/*
 * A user control, hidden from the toolbox, that lays out a caption and a panel holding three
 * labels and a tick-less track bar, taking their placement and text from its resources. It exposes
 * the track bar's maximum and current position as read-only values.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri
{
    [ToolboxItem(false)]
    internal class EsriQualityControl : UserControl
    {
        private IContainer components;
        private Label label1;
        private Panel panel1;
        private Label label4;
        private Label label3;
        private Label label2;
        private TrackBar _trackBar;

        public EsriQualityControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both values are read from the track bar on every access, so callers always see the
        /// user's current setting rather than a stored copy.
        /// </summary>
        public int MaxValue => _trackBar.Maximum;
        public int Value => _trackBar.Value;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EsriQualityControl));
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._trackBar = new System.Windows.Forms.TrackBar();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackBar)).BeginInit();
            this.SuspendLayout();
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // panel1
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this._trackBar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // _trackBar
            resources.ApplyResources(this._trackBar, "_trackBar");
            this._trackBar.Name = "_trackBar";
            this._trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this._trackBar.Value = 5;
            // EsriQualityControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Name = "EsriQualityControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
