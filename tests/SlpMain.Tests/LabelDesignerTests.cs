using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpAdvanceTools;
using Xunit;

namespace SlpMain.Tests
{
	/// <summary>The label designer's dialogs, on their own.</summary>
	public class LabelDesignerTests
	{
		[Fact]
		public void ABackgroundImageAddedAfterADeleteTakesAFreeNumber()
		{
			string sBmp = Path.Combine(Path.GetTempPath(), "Bkg" + Guid.NewGuid().ToString("N") + ".bmp");
			using (Bitmap bitmap = new Bitmap(2, 2))
				bitmap.Save(sBmp, ImageFormat.Bmp);
			try
			{
				using (SelectBkgBmp dialog = new SelectBkgBmp())
				{
					dialog.m_Library = new SlpConfigLibrary();
					// Add, as the dialog's Add button does with the chosen file
					MethodInfo add = typeof(SelectBkgBmp).GetMethod("InsertBkgBmp", BindingFlags.NonPublic | BindingFlags.Instance);
					for (int i = 0; i < 3; i++)
						add.Invoke(dialog, new object[] { -1, sBmp });
					// the first image deleted, then a new one added
					dialog.m_Library.m_aBkgBmps.RemoveAt(0);
					add.Invoke(dialog, new object[] { -1, sBmp });
					Assert.Equal(new[] { 2, 3, 1 }, dialog.m_Library.m_aBkgBmps.Cast<SlpLogo>().Select(l => l.m_nLogoNo));
				}
			}
			finally
			{
				File.Delete(sBmp);
			}
		}
	}
}
