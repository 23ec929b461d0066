/*
 * Dialog that takes a logo number and name and, unless it is in paste mode, loads a BMP file and
 * checks it against per-model limits. If the image passes, it is turned into a byte array for the
 * caller. Before showing it, the caller sets m_nModel, m_nLogoNo, m_sLogoName and m_bIsPaste, plus
 * m_cfgDataSet for V50. Load sets the number range, computes the free V50 memory, and reads the
 * 12-dot printer flag that XmmPerDot and YmmPerDot depend on. On OK, CheckImg applies limits on
 * file size, pixel format and dot dimensions, then the results are written to the public fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools {
	// Add logo dialog
	public class AddLogo : FormEx {

		#region Private member
		/// <summary>
		/// Replaced by the bitmap loaded in buttonOK_Click and disposed there once it has been
		/// checked or converted.
		/// </summary>
		private Bitmap m_Bitmap = new Bitmap(2, 2);
		/// <summary>
		/// These are millimetre limits for models that reach the last branch of CheckImg, and they
		/// are divided by mm-per-dot to get dot limits. With the fallback 0.135 and 0.15, that
		/// gives about 444 by 666 dots.
		/// </summary>
		private int MaxLogo_X = 60;
		private int MaxLogo_Y = 100;
		private string sMessNotMono = ResourceManage.GetString("MsgNotMono");
		private string sMessTooBig = ResourceManage.GetString("MsgTooBig");
		private string sMessTooBigNet4 = ResourceManage.GetString("MsgTooBigNet4");
		private string sMessTooBigIz7k = ResourceManage.GetString("MsgTooBigIz7k");
		//--------------------------------
		// Remianing Memory Size for V50
		//--------------------------------
		private long m_nRemainingByte = 0;
		#endregion

		public SlpClient m_SlpClient;
		public int m_nLogoNo = 0;
		/// <summary>
		/// Its array type also serves as the target type for ImageConverter.ConvertTo.
		/// </summary>
		public byte[] m_aLogoImage = new byte[1];
		public long m_nLogoLength;
		public int m_nIsCompressData = (int)SlpDataSet.LOGO_STATUS.ENABLE_COMPRESS;
		/// <summary>
		/// True only when a file was read, passed CheckImg and was converted; callers should read
		/// it to know whether m_aLogoImage holds a new logo.
		/// </summary>
		public bool m_bIsAdd = false;
		/// <summary>
		/// When true, OK only captures the name and number and opens no file.
		/// </summary>
		public bool m_bIsPaste = false;
		public string m_sLogoName;
		public SlpScaleModel m_nModel;
		/// <summary>
		/// Set in Load from the model's label setup. For some models it switches mm-per-dot to
		/// 0.083 and narrows the V50 width limit.
		/// </summary>
		private bool m_bIs12DotPrinter = false;
		public bool m_bIsBadLogo = false;

		/// <summary>
		/// Required for V50, since RefreshImageSize walks its m_aLogos.
		/// </summary>
		public SlpConfigDataSet m_cfgDataSet = null;

		private ButtonEx buttonCancel;
		private ButtonEx buttonOK;
		private LabelTitleEx label2;
		private NumTextBoxCtrl numLogoNo;
		private LabelTitleEx label1;
		private TextBox textBoxName;
		private LabelTitleEx lblTitleMemorySize;
		private LabelTitleEx lblMemorySize;
		/// Required designer variable.
		private Container components = null;

		public AddLogo() {
			// Required designer support.
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			ResourceManage.ChangeControlText(Controls);

		}

		#region Public methods
		// Clean up any resources being used.
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddLogo));
			this.buttonCancel = new ButtonEx();
			this.buttonOK = new ButtonEx();
			this.numLogoNo = new NumTextBoxCtrl();
			this.label2 = new LabelTitleEx();
			this.label1 = new LabelTitleEx();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.lblTitleMemorySize = new LabelTitleEx();
			this.lblMemorySize = new LabelTitleEx();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = ButtonEx.ButtonTypes.Cancel;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(158, 113);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(62, 30);
			this.buttonCancel.TabIndex = 17;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.BackImage = null;
			this.buttonOK.ButtonType = ButtonEx.ButtonTypes.OK;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(90, 113);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(62, 30);
			this.buttonOK.TabIndex = 16;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// numLogoNo
			// 
			this.numLogoNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.numLogoNo.Location = new System.Drawing.Point(138, 18);
			this.numLogoNo.MaximumValue = 999999;
			this.numLogoNo.Name = "numLogoNo";
			this.numLogoNo.Size = new System.Drawing.Size(51, 22);
			this.numLogoNo.TabIndex = 19;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(12, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(124, 20);
			this.label2.TabIndex = 18;
			this.label2.Text = "Logo No.";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(12, 52);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(124, 20);
			this.label1.TabIndex = 20;
			this.label1.Text = "Name";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(138, 50);
			this.textBoxName.MaxLength = 40;
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(153, 22);
			this.textBoxName.TabIndex = 21;
			// 
			// lblTitleMemorySize
			// 
			this.lblTitleMemorySize.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitleMemorySize.Location = new System.Drawing.Point(12, 83);
			this.lblTitleMemorySize.Name = "lblTitleMemorySize";
			this.lblTitleMemorySize.Size = new System.Drawing.Size(124, 20);
			this.lblTitleMemorySize.TabIndex = 22;
			this.lblTitleMemorySize.Text = "Remaining Bytes";
			this.lblTitleMemorySize.Visible = false;
			// 
			// lblMemorySize
			// 
			this.lblMemorySize.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblMemorySize.Location = new System.Drawing.Point(135, 83);
			this.lblMemorySize.Name = "lblMemorySize";
			this.lblMemorySize.Size = new System.Drawing.Size(145, 20);
			this.lblMemorySize.TabIndex = 23;
			this.lblMemorySize.Visible = false;
			// 
			// AddLogo
			// 
			this.ClientSize = new System.Drawing.Size(310, 163);
			this.Controls.Add(this.lblMemorySize);
			this.Controls.Add(this.lblTitleMemorySize);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numLogoNo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddLogo";
			this.ShowInTaskbar = false;
			this.Text = "Specify Logo ID and  Name";
			this.Load += new System.EventHandler(this.AddLogo_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		#region Event handlers.
		private void buttonOK_Click(object sender, EventArgs e) {

			try {
				if (m_bIsPaste) {
					m_sLogoName = textBoxName.Text;
					m_nLogoNo = numLogoNo.NumValue;
				} else {
					// Cleared first so that a cancelled file dialog, a rejected image or an
					// exception all leave it false.
					m_bIsAdd = false;

					using (OpenFileDialog dlg = new OpenFileDialog()) {

						dlg.Filter = "Bitmap files (*.bmp)|*.bmp|All files (*.*)|*.*";

						// If the file dialog is cancelled nothing is loaded, yet the form still
						// closes with DialogResult.OK, because that is the OK button's
						// DialogResult.
						if (dlg.ShowDialog() == DialogResult.OK) {
							using (FileStream fs = File.OpenRead(dlg.FileName)) {

								using (BinaryReader pFileReader = new BinaryReader(fs)) {
									// Skips the two-byte BMP signature so that the next read gets
									// the header's four-byte file size field.
									pFileReader.ReadInt16();
									long ImageSize = pFileReader.ReadInt32();
									// If the header's size disagrees with the real file length,
									// the code jumps to the catch and shows the broken-image
									// warning.
									if (ImageSize != fs.Length) {
										throw new Exception();
									}
									m_Bitmap = (Bitmap)Image.FromFile(dlg.FileName);
									FileInfo fi = new FileInfo(dlg.FileName);
									// CheckImg shows its own warning, so this simply stops with
									// m_bIsAdd still false.
									if (!CheckImg(fi)) {
										m_Bitmap.Dispose();
										return;
									}


									ImageConverter tBICnv = new ImageConverter();
									// The whole bitmap is serialized into a byte array, and its
									// length becomes m_nLogoLength.
									m_aLogoImage = (byte[])tBICnv.ConvertTo(m_Bitmap, m_aLogoImage.GetType());
									m_nLogoLength = m_aLogoImage.Length;

									m_sLogoName = textBoxName.Text;
									m_nLogoNo = numLogoNo.NumValue;
									m_bIsAdd = true;
									m_Bitmap.Dispose();
								}
							}
						}
					}
				}
			} catch {
				// Reached on a header mismatch, an unreadable file or a load that is not a Bitmap.
				MessageBox.Show(ResourceManage.GetString("This image is broken.\nPlease fix it or select another image."),
								SlpApp.theApp.sSoftName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
			}
		}
		#endregion

		private void AddLogo_Load(object sender, EventArgs e) {

			// The highest logo number comes from the logo table for the current model.
			numLogoNo.MaximumValue = SlpApp.LogoTable.GetMaxRecNo(m_nModel);
			//--------------------------------
			// Remianing Memory Size for V50
			//--------------------------------
			lblTitleMemorySize.Visible = (m_nModel == SlpScaleModel.SLP_MODEL_V50);
			// RefreshImageSize returns at once unless the model is V50; only then is
			// m_nRemainingByte computed for the V50 check.
			lblMemorySize.Visible = (m_nModel == SlpScaleModel.SLP_MODEL_V50);

			// Logo size
			RefreshImageSize();

			// Is 12 dot printer?
			SlpSetupLabel labelSetup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(m_nModel);
			m_bIs12DotPrinter = labelSetup.m_bIs12DotPrinter;

			textBoxName.Text = m_sLogoName;

			// Assigned after MaximumValue so the starting number is shown within the model's
			// range.
			numLogoNo.NumValue = m_nLogoNo;
			numLogoNo.SelectAll();
		}

		/// <summary>
		/// Shows a warning and returns false at the first rule that fails. File size and pixel
		/// format are checked first, then the dot dimensions, whose limits are millimetres divided
		/// by XmmPerDot and YmmPerDot except for the fixed NET4-group limits.
		/// </summary>
		private bool CheckImg(FileInfo fi) {
			// AZW, 40V and EMZ need a 1bpp file under 25600 bytes. They then fall through the next
			// chain unmatched and reach the default dimension check.
			if (m_nModel == SlpScaleModel.SLP_MODEL_AZW ||
				m_nModel == SlpScaleModel.SLP_MODEL_40V ||
				m_nModel == SlpScaleModel.SLP_MODEL_EMZ) {
				if (fi.Length >= 25600 || m_Bitmap.PixelFormat != PixelFormat.Format1bppIndexed) { // 1bpp 1bit/pixel
					MessageBox.Show(ResourceManage.GetString("The logo cannot be saved.\nLogos must be monochrome bitmaps (BMP files) no larger than 24KB."),
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
			}
			if (m_nModel == SlpScaleModel.SLP_MODEL_Z_PRO) {
				if (fi.Length >= 524288 || m_Bitmap.PixelFormat != PixelFormat.Format1bppIndexed) { // 1bpp  1bit/pixel
					MessageBox.Show(ResourceManage.GetString("The logo cannot be saved.\nLogos must be monochrome bitmaps (BMP files) no larger than 511KB."),
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
			} else if (m_nModel == SlpScaleModel.SLP_MODEL_NET4 ||
						m_nModel == SlpScaleModel.SLP_MODEL_EM_2 ||
						m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N ||
						m_nModel == SlpScaleModel.SLP_MODEL_IZ7K ||
						m_nModel == SlpScaleModel.SLP_MODEL_UNKNOWN_EZ) {
				// For this group only the file length is checked here; pixel format is not tested.
				if (fi.Length > 150000) {
					MessageBox.Show(ResourceManage.GetString("The logo cannot be saved.\nLogos must be monochrome bitmaps (BMP files) no larger than 150KB."),
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
			}
			//--------------------------------
			// Remianing Memory Size for V50
			//--------------------------------
			else if (m_nModel == SlpScaleModel.SLP_MODEL_V50) {
				// m_nRemainingByte comes from RefreshImageSize in Load, so the file must fit in
				// the V50 memory still free.
				if (m_Bitmap.PixelFormat != PixelFormat.Format1bppIndexed || (
					fi.Length > m_nRemainingByte)) {
					MessageBox.Show(ResourceManage.GetString("The logo cannot be saved.\nLogos must be monochrome bitmaps (BMP files) no larger than 4MB."),
					SlpApp.theApp.sSoftName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
					return false;
				}
			}

			if (m_nModel == SlpScaleModel.SLP_MODEL_NET4 ||
						m_nModel == SlpScaleModel.SLP_MODEL_EM_2 ||
						m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N ||
						m_nModel == SlpScaleModel.SLP_MODEL_IZ7K ||
						m_nModel == SlpScaleModel.SLP_MODEL_UNKNOWN_EZ) {
				// A fixed dot limit of 960 by 1260 is used, with no millimetre conversion.
				if (m_Bitmap.Size.Width > 960 ||
					m_Bitmap.Size.Height > 1260) {
					MessageBox.Show(sMessTooBigNet4,
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
				//--------------------------------
				// Remianing Memory Size for V50
				//--------------------------------
			} else if (m_nModel == SlpScaleModel.SLP_MODEL_V50) {
				double nMaxWidth = 100;   //mm
				double nMaxHeight = 152;  //mm
				if (m_bIs12DotPrinter) {
					nMaxWidth = (double)800 * 0.083; //66.4mm
				}
				// Without a 12-dot printer the limits are 100/0.125 = 800 and 152/0.125 = 1216
				// dots. With one, 66.4/0.083 gives about 800 wide and 152/0.083 about 1831 high.
				if (m_Bitmap.Size.Width > nMaxWidth / XmmPerDot ||
					m_Bitmap.Size.Height > nMaxHeight / YmmPerDot) {
					MessageBox.Show(sMessTooBigIz7k,
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
			}
			else {
				if (m_Bitmap.Size.Width > MaxLogo_X / XmmPerDot ||
					m_Bitmap.Size.Height > MaxLogo_Y / YmmPerDot) {
					MessageBox.Show(sMessTooBig,
						SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Used only by XmmPerDot, where every one of these models gets 0.125 unless the 12-dot
		/// case matched first.
		/// </summary>
		private bool IsEmzScale {
			get {
				return m_nModel == SlpScaleModel.SLP_MODEL_EMZ
					|| m_nModel == SlpScaleModel.SLP_MODEL_40V
					|| m_nModel == SlpScaleModel.SLP_MODEL_AZ
					|| m_nModel == SlpScaleModel.SLP_MODEL_Z_PRO
					|| m_nModel == SlpScaleModel.SLP_MODEL_AZW
					|| m_nModel == SlpScaleModel.SLP_MODEL_EM_2
					|| m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N
					|| m_nModel == SlpScaleModel.SLP_MODEL_IZ7K
					|| m_nModel == SlpScaleModel.SLP_MODEL_V50;
			}
		}

		/// <summary>
		/// The branches are checked in order. AZ, EM_2, IZ7K_N, IZ7K and V50 with a 12-dot printer
		/// give 0.083, the IsEmzScale models or AZC give 0.125, and anything else gives 0.135.
		/// </summary>
		private float XmmPerDot {
			get {
				if (m_nModel == SlpScaleModel.SLP_MODEL_AZ ||
					m_nModel == SlpScaleModel.SLP_MODEL_EM_2 ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K ||
					m_nModel == SlpScaleModel.SLP_MODEL_V50) {
					if (m_bIs12DotPrinter) {
						return 0.083F;
					}
				}
				if (IsEmzScale) {
					return 0.125F;
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_AZC) {
					return 0.125F;
				}
				return 0.135F;
			}
		}

		/// <summary>
		/// Order matters here as well: a 12-dot printer gives 0.083 first. Without one, EM_2,
		/// IZ7K_N, IZ7K and V50 give 0.125 at the second check, while AZ reaches the Z_PRO/AZ check
		/// and also gets 0.125.
		/// </summary>
		private float YmmPerDot {
			get {
				if (m_nModel == SlpScaleModel.SLP_MODEL_AZ ||
					m_nModel == SlpScaleModel.SLP_MODEL_EM_2 ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K ||
					m_nModel == SlpScaleModel.SLP_MODEL_V50) {
					if (m_bIs12DotPrinter) {
						return 0.083F;
					}
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_EM_2 ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K_N ||
					m_nModel == SlpScaleModel.SLP_MODEL_IZ7K ||
					m_nModel == SlpScaleModel.SLP_MODEL_V50) {
					if (!m_bIs12DotPrinter) {
						return 0.125F;
					}
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_40V) {
					return 0.1375F;
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_EMZ) {
					return 0.141F;
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_Z_PRO || m_nModel == SlpScaleModel.SLP_MODEL_AZ) {
					return 0.125F;
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_AZC) {
					return 0.1375F;
				}
				if (m_nModel == SlpScaleModel.SLP_MODEL_AZW) {
					return 0.141F;
				}
				return 0.15F;
			}
		}


		/// <summary>
		/// The V50 budget is 4 MiB (4194304 bytes) minus what the existing logos use. For example,
		/// 1048576 bytes used leaves 3145728 bytes, shown as 3072 KB.
		/// </summary>
		private void RefreshImageSize() {
			if (m_nModel != SlpScaleModel.SLP_MODEL_V50) {
				return;
			}

			// get used size
			long nUsedByte = 0;
			foreach (SlpLogo logo in m_cfgDataSet.m_aLogos) {
				if (logo.m_nIsCompressData == (int)SlpDataSet.LOGO_STATUS.ENABLE_COMPRESS && logo.m_aLogoImage != null) {
					// Compressed logos are counted by their decompressed length; other logos by
					// their stored m_nLogoLength.
					nUsedByte += SlpUtils.DecompressBitmap(logo.m_aLogoImage).Length;
				} else {
					nUsedByte += logo.m_nLogoLength;
				}
			}

			// calc remaining byte
			m_nRemainingByte = (1024 * 1024 * 4) - nUsedByte;

			// assign
			double dRemainingKB = this.Ceiling(m_nRemainingByte);
			lblMemorySize.Text = string.Format("{0} KB", dRemainingKB.ToString());
		}

		private double Ceiling(double target) {
			// Converts bytes to KB rounded up to two decimals. For example, 1500 bytes is 1.4648
			// KB, which scaled by 100 and ceiled gives 147, so 1.47.
			return Math.Ceiling((target / 1024) * 100) / 100;
		}
	}
}
