namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    partial class ImagesEditor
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
                    components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImagesEditor));
            listImages = new System.Windows.Forms.ListView();
            btnAdd = new System.Windows.Forms.Button();
            btnUpdate = new System.Windows.Forms.Button();
            btnRemove = new System.Windows.Forms.Button();
            lblImages = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // listImages
            // 
            resources.ApplyResources(listImages, "listImages");
            listImages.BackColor = System.Drawing.SystemColors.Window;
            listImages.FullRowSelect = true;
            listImages.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listImages.MultiSelect = false;
            listImages.Name = "listImages";
            listImages.UseCompatibleStateImageBehavior = false;
            listImages.SelectedIndexChanged += listImages_SelectedIndexChanged;
            // 
            // btnAdd
            // 
            resources.ApplyResources(btnAdd, "btnAdd");
            btnAdd.Name = "btnAdd";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += OnAdd;
            // 
            // btnUpdate
            // 
            resources.ApplyResources(btnUpdate, "btnUpdate");
            btnUpdate.Name = "btnUpdate";
            btnUpdate.UseVisualStyleBackColor = true;
            btnUpdate.Click += OnUpdate;
            // 
            // btnRemove
            // 
            resources.ApplyResources(btnRemove, "btnRemove");
            btnRemove.Name = "btnRemove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += OnRemove;
            // 
            // lblImages
            // 
            resources.ApplyResources(lblImages, "lblImages");
            lblImages.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            lblImages.Name = "lblImages";
            // 
            // ImagesEditor
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(lblImages);
            Controls.Add(btnRemove);
            Controls.Add(btnUpdate);
            Controls.Add(btnAdd);
            Controls.Add(listImages);
            Name = "ImagesEditor";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView listImages;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblImages;
    }
}
