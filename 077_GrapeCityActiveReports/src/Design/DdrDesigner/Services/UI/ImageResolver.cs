/*
 * Cuts bitmap strips from resources into 16x16 image lists, built lazily on first request, and
 * serves command icons from them. Commands of the standard menu group and the reports command
 * group map their command IDs to strip positions through fixed index tables. GetImage(int) instead
 * takes a 1-based position into one combined list of five appended strips. Image lists and tables
 * are cached in fields, and Dispose releases the lists only once.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using ImageResources = GrapeCity.ActiveReports.Design.Resources.Images;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal class ImageResolver : IBitmapProvider ,IDisposable
	{
		/// <summary>
		/// Combined list behind GetImage(int): the command bar, tablix, fixed page, add and report
		/// parts strips, appended in that order.
		/// </summary>
		private ImageList reportsStandardImages;
		private ImageList reportsMenuImages;
		private ImageList vsStandardMenuImages;
		/// <summary>
		/// Command IDs in strip order, so an ID's position here is its tile index in
		/// vsStandardMenuImages.
		/// </summary>
		private ArrayList VsStandardMenuImageIndicies;
		private ArrayList reportsMenuImageIndicies;
	private bool isDisposed;

		/// <summary>
		/// Virtual so a derived resolver can supply a different third strip; it is read only when
		/// the combined list is first built.
		/// </summary>
		protected virtual Bitmap FixedPageCommandStrip
		{
			get
			{
				return CommonResources.FixedPageCommandBarFlat;
			}
		}

		internal ImageResolver()
		{
		}

		public Bitmap GetImage(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (this.VsStandardMenuImageIndicies == null)
					this.LoadVsStandardImages();

				// The IDs are boxed ints, and IndexOf compares them by value, so ID 17 is found at
				// position 10 and yields the eleventh tile.
				int index = VsStandardMenuImageIndicies.IndexOf(commandId.ID);
				if(index >= 0)
				{
					if (vsStandardMenuImages == null)
					{
						Image imageResource = CommonResources.StandardMenuIcons;
						if (imageResource != null)
						{
							vsStandardMenuImages = new ImageList();
							vsStandardMenuImages.ImageSize = new Size(16,16);
							vsStandardMenuImages.TransparentColor = Color.FromArgb(0, 254, 0);
							vsStandardMenuImages.Images.AddStrip(imageResource);
						}
					}

					// An ID listed in the table whose position lies past the end of the strip gets
					// a 16x16 placeholder, a 12x12 chartreuse square inset by 2 pixels.
					if (index >=0 && index < vsStandardMenuImages.Images.Count)
					{
						return new Bitmap(vsStandardMenuImages.Images[index]);
					}
					else
					{
						Bitmap outBm = new Bitmap(16, 16);
						Graphics g = Graphics.FromImage(outBm);
						g.FillRectangle(Brushes.Chartreuse, 2, 2, 12, 12);
						g.Dispose();
						return outBm;
					}
				}
			}
			else if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				// These reports commands have no tile of their own; a recursive call resolves each
				// of them to the image of command 17 under the group given below.
				if (commandId.ID == 315 || commandId.ID == 316 || commandId.ID == 317
					|| commandId.ID == 4180 || commandId.ID == 4178
					|| commandId.ID == 4182 || commandId.ID == 4184
					|| commandId.ID == 4192 || commandId.ID == 4194
					|| commandId.ID == 4353 || commandId.ID == 4355)
				{
					return GetImage(new CommandID(new Guid("5efc7975-14bc-11cf-9b2b-00aa00573819"), 17));
				}

				if (this.reportsMenuImageIndicies == null)
					this.LoadReportsMenuImages();

				// This is the same lookup against the reports table; for example, ID 279 sits at
				// position 2 and takes the third tile.
				int index = reportsMenuImageIndicies.IndexOf(commandId.ID);
				if (index >= 0)
				{
					if (reportsMenuImages == null)
					{
						Image imageResource = CommonResources.ReportsMenuIcons;
						if (imageResource != null)
						{
							reportsMenuImages = new ImageList();
							reportsMenuImages.ImageSize = new Size(16, 16);
							reportsMenuImages.TransparentColor = Color.FromArgb(0, 254, 0);
							reportsMenuImages.Images.AddStrip(imageResource);
						}
					}

					if (index >= 0 && index < reportsMenuImages.Images.Count)
					{
						return new Bitmap(reportsMenuImages.Images[index]);
					}
					else
					{
						Bitmap outBm = new Bitmap(16, 16);
						Graphics g = Graphics.FromImage(outBm);
						g.FillRectangle(Brushes.Chartreuse, 2, 2, 12, 12);
						g.Dispose();
						return outBm;
					}
				}
			}
			// Other groups, and IDs missing from the tables, get null.
			return null;
		}

		/// <summary>
		/// Known indicies of the images in VSStandardMenuGroup group
		/// </summary>
		private void LoadVsStandardImages()
		{
			int[] indicies = new int[] {	221, 222, 110, 111, 229, 43, 29, 16, 15, 26,
										17, 31, 235, 42, 3, 7, 4, 6, 2, 1,
										5, 12, 13, 35, 36, 37, 39, 11, 33, 41,
										40, 103, 1038, 271, 52, 70, 77, 69, 51, 73,
										71, 74, 24, 22, 23, 21, 49, 47, 48, 46,
										239, 397};
			VsStandardMenuImageIndicies = new ArrayList(indicies);
		}

		/// <summary>
		/// Known indicies of the images in ReportsMenu group
		/// </summary>
		private void LoadReportsMenuImages()
		{
			int[] indicies = new int[] {
				296,
				278,
				279,
				294,
				293,
				295,
				280,
			};
			reportsMenuImageIndicies = new ArrayList(indicies);
		}

		/// <summary>
		/// The index is 1-based across all appended strips: 1 returns the first tile, while 0 or
		/// anything above the total tile count returns null.
		/// </summary>
		public Bitmap GetImage(int index)
		{
			if (reportsStandardImages == null)
			{
				Image imageResource = CommonResources.CommandBar;
				if (imageResource != null)
				{
					reportsStandardImages = new ImageList();
					reportsStandardImages.ImageSize = new Size(16,16);
					reportsStandardImages.TransparentColor = Color.FromArgb(0, 254, 0);
					reportsStandardImages.Images.AddStrip(imageResource);
					reportsStandardImages.Images.AddStrip(CommonResources.TablixCommandStrip);
					reportsStandardImages.Images.AddStrip(FixedPageCommandStrip);
					reportsStandardImages.Images.AddStrip(ImageResources.CmdAdd);
					reportsStandardImages.Images.AddStrip(ImageResources.CmdReportParts);
				}
			}

			if (index > 0 && index <= reportsStandardImages.Images.Count)
				return new Bitmap(reportsStandardImages.Images[index - 1]);

			return null;
		}

		/// <summary>
		/// Each list may still be null if it was never requested; the index tables hold nothing to
		/// release.
		/// </summary>
		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}
			if (this.reportsStandardImages != null)
			{
				this.reportsStandardImages.Dispose();
			}
			if (this.reportsMenuImages != null)
			{
				this.reportsMenuImages.Dispose();
			}
			if (this.vsStandardMenuImages != null)
			{
				this.vsStandardMenuImages.Dispose();
			}
			isDisposed = true;
		}
	}
}
