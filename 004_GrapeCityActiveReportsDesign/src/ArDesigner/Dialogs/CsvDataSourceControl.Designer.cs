namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal partial class CsvDataSourceControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _lblConnectionString = new System.Windows.Forms.Label();
            _tbConnectionString = new System.Windows.Forms.TextBox();
            _btnBuild = new System.Windows.Forms.Button();
            _pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            _pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // _lblConnectionString
            // 
            _lblConnectionString.AutoSize = true;
            _lblConnectionString.Dock = System.Windows.Forms.DockStyle.Fill;
            _lblConnectionString.Location = new System.Drawing.Point(3, 7);
            _lblConnectionString.Name = "_lblConnectionString";
            _lblConnectionString.Size = new System.Drawing.Size(141, 15);
            _lblConnectionString.TabIndex = 0;
            _lblConnectionString.Text = "{0}";
            _lblConnectionString.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _tbConnectionString
            // 
            _tbConnectionString.Dock = System.Windows.Forms.DockStyle.Fill;
            _tbConnectionString.Location = new System.Drawing.Point(150, 3);
            _tbConnectionString.Multiline = true;
            _tbConnectionString.Name = "_tbConnectionString";
            _tbConnectionString.Size = new System.Drawing.Size(395, 29);
            _tbConnectionString.TabIndex = 1;
            // 
            // _btnBuild
            // 
            _btnBuild.AutoSize = true;
            _btnBuild.Location = new System.Drawing.Point(551, 3);
            _btnBuild.Name = "_btnBuild";
            _btnBuild.Size = new System.Drawing.Size(79, 25);
            _btnBuild.TabIndex = 2;
            _btnBuild.Text = "{0}";
            _btnBuild.UseVisualStyleBackColor = true;
            _btnBuild.Click += OnBuildClick;
            // 
            // _pnlLayout
            // 
            _pnlLayout.AutoSize = true;
            _pnlLayout.ColumnCount = 3;
            _pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            _pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            _pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            _pnlLayout.Controls.Add(_btnBuild, 2, 0);
            _pnlLayout.Controls.Add(_tbConnectionString, 1, 0);
            _pnlLayout.Controls.Add(_lblConnectionString, 0, 0);
            _pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            _pnlLayout.Location = new System.Drawing.Point(0, 0);
            _pnlLayout.MinimumSize = new System.Drawing.Size(422, 35);
            _pnlLayout.Name = "_pnlLayout";
            _pnlLayout.RowCount = 1;
            _pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _pnlLayout.Size = new System.Drawing.Size(633, 35);
            _pnlLayout.TabIndex = 0;
            // 
            // CsvDataSourceControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_pnlLayout);
            MaximumSize = new System.Drawing.Size(4000, 35);
            MinimumSize = new System.Drawing.Size(422, 35);
            Name = "CsvDataSourceControl";
            Size = new System.Drawing.Size(633, 35);
            _pnlLayout.ResumeLayout(false);
            _pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label _lblConnectionString;
        private System.Windows.Forms.TextBox _tbConnectionString;
        private System.Windows.Forms.Button _btnBuild;
        private System.Windows.Forms.TableLayoutPanel _pnlLayout;
    }
}
