using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class PictureWizard
	{
		/// <summary>
		/// Represents the General page of the picture smart panel
		/// </summary>
		private sealed partial class GeneralPage : ReportControlPageBase
		{
			/// <summary>
			/// Initializes an instance of the GeneralPage class.
			/// </summary>
			/// <param name="designer">An instance of the <see cref="ReportControlDesigner"/> 
			/// that establishes context, and provides metadata about the report picture component.</param>
			public GeneralPage(ReportControlDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false));
					Controls.Add(new DataFieldImageEditor(ServiceProvider, ARControl));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.HyperLinkLabel, ARControl, "HyperLink"));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.TitleLabel, ARControl, "Title"));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.DescriptionLabel, ARControl, "Description"));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.SRPictureSPGeneralContext;
				}
			}

			/// <summary>
			/// Represents the editor for image and data field
			/// </summary>
			private sealed partial class DataFieldImageEditor : DesignerActionContainer
			{
				/// <summary>
				/// Handle the click event of the image button
				/// </summary>
				/// <param name="sender">Represents the image button.</param>
				/// <param name="e">An EventArg that contains the event data.</param>
				private void ImageButtonClick(object sender, EventArgs e)
				{
					// The three filter strings are joined as-is, so each resource string must
					// carry its own separators for OpenFileDialog to parse the joined filter.
					StringBuilder filter = new StringBuilder();
					filter.Append(PictureSmartPanel.AllImageFilesFilter);
					filter.Append(PictureSmartPanel.BitmapFilesFilter);
					filter.Append(PictureSmartPanel.MetafilesFilter);

					OpenFileDialog openFileDlg = new OpenFileDialog() { Filter = filter.ToString(), Multiselect = false };
					// A cancelled or dismissed dialog leaves the current image unchanged.
					if (openFileDlg.ShowDialog() != DialogResult.OK)
						return;

					FileStream stream = new FileStream(openFileDlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					// The stream opened here is handed to Image.FromStream and is not closed in
					// this method.
					_imageComponentProperty.SetValue(Image.FromStream(stream));
				}
				/// <summary>
				/// Lays out the data field and image properties based on the width, and height of the DataFieldImageEditor.
				/// </summary>
				private void ArrangeItems()
				{
					int gutter = LayoutUtils.GetGutter(ControlRendering, _dataFieldEditor, _imageBtn);
					// Each half loses half the gutter; with a width of 300 and a gutter of 10 each
					// editor gets 145 and the button starts at 155.
					int width = (Width / 2) - (gutter / 2);

					_dataFieldEditor.Width = width;
					_imageBtn.Width = width;
					_imageBtn.Left = _dataFieldEditor.Right + gutter;
					// The button's top is set to the vertical midpoint of the data field editor,
					// so it sits lower than the editor and its label.
					_imageBtn.Top = (_dataFieldEditor.Top + _dataFieldEditor.Bottom) / 2;

					// The height takes whichever child reaches lower, because the offset button
					// can extend past the editor.
					Height = Math.Max(_dataFieldEditor.Bottom, _imageBtn.Bottom);
				}
				/// <summary>
				/// Overrides the OnResize method to layout the child elements.
				/// </summary>
				/// <param name="e">An EventArg that contains the event data.</param>
				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);
					ArrangeItems();
				}
			}
		}

		/// <summary>
		/// Represents the Appearance page of the picture smart panel.
		/// </summary>
		private sealed partial class AppearancePage : ReportControlPageBase
		{
			/// <summary>
			/// Initializes an instance of the AppearancePage class.
			/// </summary>
			/// <param name="designer">An instance of the <see cref="ReportControlDesigner"/> 
			/// that establishes context, and provides metadata about the report picture component.</param>
			public AppearancePage(ReportControlDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					LineSettingEditor editor = new LineSettingEditor(ServiceProvider, ARControl);
					// The back colour editor is placed inside the line setting editor so colour
					// and border settings form one group.
					editor.Controls.Add(
						new TypedValueEditor(
						ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
					Controls.Add(editor);
					// Alignment and size mode share one row through their own container instead of
					// being stacked on the page.
					Controls.Add(new PictureAlignmentSizeModeEditor(ServiceProvider, ARControl));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.SRPictureSPAppearanceContext;
				}
			}

			/// <summary>
			/// Represents the editor for picture alignment and Sizemode
			/// </summary>
			private sealed partial class PictureAlignmentSizeModeEditor : DesignerActionContainer
			{
				/// <summary>
				/// Initializes the sub elements.
				/// </summary>
				/// <param name="serviceProvider">The service provider.</param>
				/// <param name="arControl">An instance of the <see cref="ARControl"/> component.</param>
				public PictureAlignmentSizeModeEditor(IServiceProvider serviceProvider, ARControl arControl)
					: base(serviceProvider, false)
				{
					_pictureAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.PictureAlignmentLabel, arControl, "PictureAlignment");
					_sizeModeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.SizeModeLabel, arControl, "SizeMode");
					Controls.Add(_pictureAlignmentEditor);
					Controls.Add(_sizeModeEditor);
					// The constructor arranges once because no resize has run yet; OnResize
					// repeats it when the width changes.
					ArrangeItems();
				}
				/// <summary>
				/// Lays out the picture alignment and Sizemode editors based on the width, and height of the PictureAlignmentSizeModeEditor.
				/// </summary>
				private void ArrangeItems()
				{
					int gutter = LayoutUtils.GetGutter(ControlRendering, _pictureAlignmentEditor, _sizeModeEditor);
					// With a width of 300 and a gutter of 10, both editors are 145 wide and size
					// mode starts at 155.
					int width = (Width / 2) - (gutter / 2);

					_pictureAlignmentEditor.Width = width;
					_sizeModeEditor.Width = width;
					_sizeModeEditor.Left = _pictureAlignmentEditor.Right + gutter;

					// Only the alignment editor sets the height, on the assumption that both
					// editors share the same label-above height.
					Height = _pictureAlignmentEditor.Bottom;
				}
				/// <summary>
				/// Overrides the OnResize method to layout the child elements.
				/// </summary>
				/// <param name="e">An EventArg that contains the event data.</param>
				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);
					ArrangeItems();
				}
			}
		}
	}
}
