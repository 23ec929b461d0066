/*
 * Designer for the section-report PageBreak control. When the control is first placed, it is moved
 * to the left edge, stretched to the report's PrintWidth and made one pixel tall. Two private
 * properties convert the component's Bounds between inches and pixels using the GridSettings2 DPI
 * values. Once the host report has been captured, reading the bounds reports PrintWidth as the
 * width whatever is stored. Size is hidden from the grid but still serialized.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportPageBreakDesigner : ReportControlDesigner
	{
		/// <summary>
		/// Assigned only in OnSetComponentDefaults; while it is null, BoundsInches returns the
		/// stored width unchanged.
		/// </summary>
		SectionReport report;
		const int smallestSize = 1;
		public override void OnSetComponentDefaults()
		{
			base.OnSetComponentDefaults();
			// Worked example: if dpiX were 96 and PrintWidth 6.5 inches, Width becomes 624 pixels
			// and the BoundsPixel setter divides it back to 6.5 inches. The height of 1 pixel is
			// stored as 1/dpiY inch.
			RectangleF bounds = BoundsPixel;
			bounds.X = 0;
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			// The root component is expected to be a SectionReport, since PrintWidth is read from
			// it on the next line.
			report = host.RootComponent as SectionReport;
			bounds.Width = report.PrintWidth * GridSettings2.dpiX;
			bounds.Height = 1;
			BoundsPixel = bounds;
		}
		internal GrapeCity.ActiveReports.SectionReportModel.PageBreak PageBreak
		{
			get
			{
				return Component as GrapeCity.ActiveReports.SectionReportModel.PageBreak;
			}
		}

		private RectangleF BoundsPixel
		{
			get
			{
				// Each of X, Y, Width and Height is scaled by the DPI of its own axis; the setter
				// below applies the exact inverse.
				RectangleF value = BoundsInches;
				value.X *= GridSettings2.dpiX;
				value.Y *= GridSettings2.dpiY;
				value.Width *= GridSettings2.dpiX;
				value.Height *= GridSettings2.dpiY;
				return value;
			}
			set
			{
				value.X /= GridSettings2.dpiX;
				value.Y /= GridSettings2.dpiY;
				value.Width /= GridSettings2.dpiX;
				value.Height /= GridSettings2.dpiY;
				BoundsInches = value;
			}
		}
		private RectangleF BoundsInches
		{
			get
			{
				// Bounds is read through the component's property descriptor and is in inches.
				RectangleF value = (RectangleF)TypeDescriptor.GetProperties(Component)["Bounds"].GetValue(Component);
				if (report != null)
				{
					// Width is forced to the report's PrintWidth, so a page break always reads as
					// spanning the printable width once report is set.
					if (value.Width != report.PrintWidth)
					{
						value.Width = report.PrintWidth;
					}
				}
				return value;
			}
			set
			{
				// Written through the Bounds property descriptor rather than by assigning to the
				// control directly.
				TypeDescriptor.GetProperties(Component)["Bounds"].SetValue(Component, value);
			}
		}

		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Size is hidden from the grid (Browsable No) yet stays serializable, so the stored
			// size is still written out.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Size", new Attribute[] {
				BrowsableAttribute.No,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)
				});
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return PageBreakWizard.CreateWizard(this);
		}
	}
}
