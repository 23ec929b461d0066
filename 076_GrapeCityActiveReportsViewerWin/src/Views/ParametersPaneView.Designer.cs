namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    partial class ParametersPaneView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersPaneView));
            this.panelParameters = new System.Windows.Forms.Panel();
            this.panelCommands = new System.Windows.Forms.Panel();
            this.buttonExecute = new Controls.ModernUIButton();
            this.panelParameters.SuspendLayout();
            this.panelCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelParameters
            // 
            resources.ApplyResources(this.panelParameters, "panelParameters");
            this.panelParameters.Controls.Add(this.panelCommands);
            this.panelParameters.Name = "panelParameters";
            // 
            // panelCommands
            // 
            this.panelCommands.Controls.Add(this.buttonExecute);
            resources.ApplyResources(this.panelCommands, "panelCommands");
            this.panelCommands.Name = "panelCommands";
            // 
            // buttonExecute
            // 
            resources.ApplyResources(this.buttonExecute, "buttonExecute");
            this.buttonExecute.Name = "buttonExecute";
            this.buttonExecute.UseVisualStyleBackColor = true;
            // 
            // ParametersPaneView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelParameters);
            this.Name = "ParametersPaneView";
            this.panelParameters.ResumeLayout(false);
            this.panelCommands.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Panel panelParameters;
        private Controls.ModernUIButton buttonExecute;
        private System.Windows.Forms.Panel panelCommands;
    }
}
