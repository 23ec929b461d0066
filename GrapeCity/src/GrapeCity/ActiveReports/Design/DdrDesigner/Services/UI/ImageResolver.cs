/*
 * Maps menu command IDs to 16×16 bitmaps cut from image strips held in the designer's resources,
 * and resolves named icons. Each lookup table and image list is built lazily on the first request
 * that needs it and is then reused. The position of a command ID in a lookup table is the position
 * of its image in the matching strip. Every returned Bitmap is a new copy the caller owns. Dispose
 * releases whichever image lists were created.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using Guid = System.Guid;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal class ImageResolver : GrapeCity.ActiveReports.Design.DdrDesigner.IImageResolver, IDisposable
	{
		private ImageList reportsStandardImages;
		private ImageList reportsMenuImages;
		private ImageList vsStandardMenuImages;
		/// <summary>
		/// Position of a command ID in this list equals the index of its image in
		/// vsStandardMenuImages; reportsMenuImageIndicies does the same for reportsMenuImages.
		/// </summary>
		private ArrayList VsStandardMenuImageIndicies;
		private ArrayList reportsMenuImageIndicies;
		private bool isDisposed;

		protected virtual Bitmap FixedPageCommandStrip {
			get {
				return CommonResources.FixedPageCommandBarFlat;
			}
		}

		internal ImageResolver()
		{
		}

		public Bitmap GetImage(CommandID commandId)
		{
			// Only two command groups are handled; a command in any other group, or one missing
			// from its group's table, yields null.
			if (commandId.Guid == GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.VSStandardMenuGroup)
			{
				if (VsStandardMenuImageIndicies == null)
				{
					LoadVsStandardImages();
				}
				// Example: ID 110 is third in the table, so imageIndex is 2 and the third 16×16
				// tile of the strip is returned.
				int imageIndex = VsStandardMenuImageIndicies.IndexOf(commandId.ID);
				if (imageIndex >= 0)
				{
					if (vsStandardMenuImages == null)
					{
						Image img = CommonResources.StandardMenuIcons;
						if (img != null)
						{
							vsStandardMenuImages = new ImageList();
							vsStandardMenuImages.ImageSize = new Size(16, 16);
							vsStandardMenuImages.TransparentColor = Color.FromArgb(0, 254, 0);
							vsStandardMenuImages.Images.AddStrip(img);
						}
					}
					// A table entry past the end of the strip still gets an image: a 16×16 bitmap
					// with a 12×12 filled square, rather than null.
					if ((imageIndex >= 0) && (imageIndex < vsStandardMenuImages.Images.Count))
					{
						// A copy, so the caller can dispose it without harming the shared image
						// list.
						return new Bitmap(vsStandardMenuImages.Images[imageIndex]);
					}
					else
					{
						Bitmap bmp = new Bitmap(16, 16);
						using (Graphics g = Graphics.FromImage(bmp))
						{
							g.FillRectangle(Brushes.Chartreuse, 2, 2, 12, 12);
						}
						return bmp;
					}
				}
			}
			else if (commandId.Guid == GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.ReportsUICommandsGroup)
			{
				// These IDs have no image of their own; they reuse the image of command 17 under
				// the GUID below by calling GetImage again.
				if (commandId.ID == 315 ||
					commandId.ID == 316 ||
					commandId.ID == 317 ||
					commandId.ID == 4180 ||
					commandId.ID == 4178 ||
					commandId.ID == 4182 ||
					commandId.ID == 4184 ||
					commandId.ID == 4192 ||
					commandId.ID == 4194 ||
					commandId.ID == 4246 ||
					commandId.ID == 4353 ||
					commandId.ID == 4355)
				{
					return GetImage(new CommandID(new Guid("5efc7975-14bc-11cf-9b2b-00aa00573819"), 17));
				}

				if (reportsMenuImageIndicies == null)
				{
					LoadReportsMenuImages();
				}
				int imageIndex = reportsMenuImageIndicies.IndexOf(commandId.ID);
				if (imageIndex >= 0)
				{
					if (reportsMenuImages == null)
					{
						Image img = CommonResources.ReportsMenuIcons;
						if (img != null)
						{
							reportsMenuImages = new ImageList();
							reportsMenuImages.ImageSize = new Size(16, 16);
							reportsMenuImages.TransparentColor = Color.FromArgb(0, 254, 0);
							reportsMenuImages.Images.AddStrip(img);
						}
					}
					if ((imageIndex >= 0) && (imageIndex < reportsMenuImages.Images.Count))
					{
						return new Bitmap(reportsMenuImages.Images[imageIndex]);
					}
					else
					{
						Bitmap bmp = new Bitmap(16, 16);
						using (Graphics g = Graphics.FromImage(bmp))
						{
							g.FillRectangle(Brushes.Chartreuse, 2, 2, 12, 12);
						}
						return bmp;
					}
				}
			}
			return null;
		}

		#region VsStandardMenuImageIndicies
		/// <summary>
		/// indices within VsMenus.bmp of commands used in our menus
		/// </summary>
		private void LoadVsStandardImages()
		{
			// Order matters: each entry's position selects the tile in the standard menu strip, so
			// inserting or removing an entry shifts every image after it.
			int[] indicies = new int[]
				{
					221, 222, 110, 111, 229, 43, 29, 16, 15, 26, 17, 31, 235, 42, 3, 7, 4, 
					6, 2, 1, 5, 12, 13, 35, 36, 37, 39, 11, 33, 41, 40, 
					103, 1038, 271, 52, 70, 77, 69, 51, 73, 71, 74, 24, 22, 23, 21, 49, 47, 48, 46,
					239,
					397
				};
			VsStandardMenuImageIndicies = new ArrayList(indicies);
		}

		private void LoadReportsMenuImages()
		{
			int[] indices = new int[]
				{
					296, 278, 279, 294, 293, 295, 280
				};
			reportsMenuImageIndicies = new ArrayList(indices);
		}
		#endregion

		/// <summary>
		/// The index is 1-based: 1 returns the first tile and Count returns the last, while 0,
		/// negatives or anything above Count return null. The strips are appended in the order
		/// below, so tile numbers continue from one strip into the next, and adding a strip
		/// anywhere but the end renumbers the ones after it.
		/// </summary>
		public Bitmap GetImage(int imageIndex)
		{
			if (reportsStandardImages == null)
			{
				Image img = CommonResources.CommandBar;
				if (img != null)
				{
					reportsStandardImages = new ImageList();
					reportsStandardImages.ImageSize = new Size(16, 16);
					reportsStandardImages.TransparentColor = Color.FromArgb(0, 254, 0);
					reportsStandardImages.Images.AddStrip(img);
					reportsStandardImages.Images.AddStrip(CommonResources.TablixCommandStrip);
					reportsStandardImages.Images.AddStrip(FixedPageCommandStrip);
					reportsStandardImages.Images.AddStrip(Images.CmdAdd);
					reportsStandardImages.Images.AddStrip(Images.CmdReportParts);
				}
			}
			if (imageIndex > 0 && imageIndex <= reportsStandardImages.Images.Count)
			{
				return new Bitmap(reportsStandardImages.Images[imageIndex - 1]);
			}
			return null;
		}

		/// <summary>
		/// Keys compare case-insensitively, so "Save" and "save" name the same icon.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, GrapeCity.ActiveReports.Design.Win.Internal.Icon> _registeredIcons =
			new System.Collections.Generic.Dictionary<string, GrapeCity.ActiveReports.Design.Win.Internal.Icon>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Registers the icon the menu command service gives a command image name; a name registered
		/// again takes the new icon.
		/// </summary>
		public void RegisterIcon(string baseName, GrapeCity.ActiveReports.Design.Win.Internal.Icon icon)
		{
			_registeredIcons[baseName] = icon;
		}

		/// <summary>
		/// The icon named <paramref name="baseName"/> in the size asked for: a registered icon's nearest
		/// size, else the designer's resources (named baseName_size, as the smart panels' icons are); null
		/// when there is none.
		/// </summary>
		public Image GetIcon(string baseName, int size)
		{
			if (string.IsNullOrEmpty(baseName))
				return null;
			// A registered icon wins over a resource of the same name and gives its image closest
			// to the requested size.
			if (_registeredIcons.TryGetValue(baseName, out var icon))
				return icon.GetNearestImage(size);
			// Example: baseName "Foo" with size 16 looks up the resource "Foo_16"; a missing
			// resource or one that is not an Image gives null.
			return CommonResources.ResourceManager.GetObject(baseName + "_" + size, CommonResources.Culture) as Image;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// The flag makes repeat calls harmless; image lists that were never created are
			// skipped.
			if (isDisposed)
				return;

			if (reportsStandardImages != null) {
				reportsStandardImages.Dispose();
			}
			if (reportsMenuImages != null) {
				reportsMenuImages.Dispose();
			}
			if (vsStandardMenuImages != null) {
				vsStandardMenuImages.Dispose();
			}

			isDisposed = true;
		}

		#endregion
	}
}
