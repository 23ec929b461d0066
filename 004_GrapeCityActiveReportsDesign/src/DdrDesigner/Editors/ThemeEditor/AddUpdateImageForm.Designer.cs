// Written for the build: the designer half of AddUpdateImageForm (declared in no file of the tree): the fields the
// form's code uses and the plainest layout of its controls (name box, image preview, select button, OK and Cancel).
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    partial class AddUpdateImageForm
    {
        /// <summary>
        /// The preview box is square; the thumbnail is drawn into it at this size, as in ImagesEditor.
        /// </summary>
        private const int ThumbnailSize = 100;

        private readonly System.IServiceProvider _serviceProvider;
        private ThemeDesignImage _image;
        private ThemeDesignImage _originImage;
        private ICollection<ThemeDesignImage> _images;

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblName = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            pictureBoxPreview = new System.Windows.Forms.PictureBox();
            btnSelectImage = new System.Windows.Forms.Button();
            btnOk = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            errorProvider = new System.Windows.Forms.ErrorProvider(components);
            ((System.ComponentModel.ISupportInitialize)pictureBoxPreview).BeginInit();
            ((System.ComponentModel.ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Location = new System.Drawing.Point(12, 15);
            lblName.Name = "lblName";
            lblName.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(60, 12);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(200, 20);
            txtName.TabIndex = 0;
            txtName.Validating += OnNameValidating;
            // 
            // pictureBoxPreview
            // 
            pictureBoxPreview.Location = new System.Drawing.Point(60, 44);
            pictureBoxPreview.Name = "pictureBoxPreview";
            pictureBoxPreview.Size = new System.Drawing.Size(ThumbnailSize, ThumbnailSize);
            pictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            pictureBoxPreview.Paint += pictureBoxPreview_Paint;
            // 
            // btnSelectImage
            // 
            btnSelectImage.Location = new System.Drawing.Point(170, 44);
            btnSelectImage.Name = "btnSelectImage";
            btnSelectImage.Size = new System.Drawing.Size(90, 23);
            btnSelectImage.TabIndex = 1;
            btnSelectImage.Text = "Select...";
            btnSelectImage.UseVisualStyleBackColor = true;
            btnSelectImage.Click += OnSelectImage;
            // 
            // btnOk
            // 
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(104, 158);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 2;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.CausesValidation = false;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(185, 158);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // AddUpdateImageForm
            // 
            AcceptButton = btnOk;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(272, 193);
            Controls.Add(lblName);
            Controls.Add(txtName);
            Controls.Add(pictureBoxPreview);
            Controls.Add(btnSelectImage);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddUpdateImageForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Image";
            ((System.ComponentModel.ISupportInitialize)pictureBoxPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.PictureBox pictureBoxPreview;
        private System.Windows.Forms.Button btnSelectImage;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ErrorProvider errorProvider;
    }
}
