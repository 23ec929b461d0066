using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal static class RectangleFExtensions
	{
		private const float DefaultTwipsPerPx = 15f;
		/// <summary>
		/// This is read once from the screen DPI when the class is first used; later DPI changes
		/// are not picked up.
		/// </summary>
		private static readonly float CurrentTwipsPerPx = GetTwipsPerPx();
		/// <summary>
		/// Example: at 144 DPI the screen has 10 twips per pixel, so 30 becomes 30 × 15 / 10 = 45.
		/// </summary>
		private static Func<float, float> Scale = value => value * 15f / CurrentTwipsPerPx;

		private static float GetTwipsPerPx()
		{
			using (Graphics hdc = Graphics.FromHwnd(IntPtr.Zero))
			{
				return 1440f / hdc.DpiX;
			}
		}

		public static RectangleF ScalingWithCurrentTwipsPerPx(this RectangleF rect)
		{
			if (DefaultTwipsPerPx == CurrentTwipsPerPx)
			{
				return rect;
			}

			return new RectangleF(
				Scale(rect.X),
				Scale(rect.Y),
				Scale(rect.Width),
				Scale(rect.Height)
			);
		}
	}
}
