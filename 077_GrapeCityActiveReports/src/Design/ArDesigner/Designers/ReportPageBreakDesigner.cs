/*
 * Designer for page-break controls that keeps the break spanning the report's full print width.
 * Defaults are laid out in pixels and stored in inches through the BoundsPixel/BoundsInches pair,
 * which reads and writes the component's Bounds property via TypeDescriptor. The report field is
 * captured while defaults are set, and from then on reads of BoundsInches report PrintWidth as the
 * width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReportPageBreakDesigner : ReportControlDesigner
	{
		/// <summary>
		/// Root report, set only in OnSetComponentDefaults; while it is null, BoundsInches returns
		/// the stored width unchanged.
		/// </summary>
		private SectionReport report;
		private const int smallestSize = 1;

		public override void OnSetComponentDefaults()
		{
			base.OnSetComponentDefaults();

			// note: with this code we have default "size" in pixels and then 
			// convert it with base class to inches
			RectangleF rect = this.BoundsPixel;
			// The break starts at the left edge and, when the root is a SectionReport, is as wide
			// as PrintWidth. For example, with a dpiX of 96 a 6.5-inch print width gives 624
			// pixels, which the setter divides back to 6.5 inches.
			rect.X = 0;
			IDesignerHost idh = (IDesignerHost)GetService(typeof(IDesignerHost));
			this.report = idh.RootComponent as SectionReport;
			if (this.report != null)
				rect.Width = this.report.PrintWidth * DesignSettings.dpiX;

			// One pixel tall, which the BoundsPixel setter stores as 1/dpiY inch.
			rect.Height = smallestSize;
			this.BoundsPixel = rect;
		}

		internal PageBreak PageBreak
		{
			get { return (Component as PageBreak); }
		}
        		
		/// <summary>
		/// Pixel view of BoundsInches: the getter multiplies by the design DPI per axis and the
		/// setter divides by it.
		/// </summary>
		RectangleF BoundsPixel
		{
			get
			{
				RectangleF brkInch = this.BoundsInches;
                brkInch = new RectangleF(brkInch.X * DesignSettings.dpiX, brkInch.Y * DesignSettings.dpiY, brkInch.Width * DesignSettings.dpiX, brkInch.Height * DesignSettings.dpiY);
				return brkInch;
			}
			set
			{
                value = new RectangleF(value.X / DesignSettings.dpiX, value.Y / DesignSettings.dpiY, value.Width / DesignSettings.dpiX, value.Height / DesignSettings.dpiY);
                this.BoundsInches = value;
			}
		}

		RectangleF BoundsInches
		{
			get
			{
				RectangleF brkInch = (RectangleF)TypeDescriptor.GetProperties(this.Component)["Bounds"].GetValue(this.Component);
                if (report != null)
                {
                    if (brkInch.Width != this.report.PrintWidth)
                        brkInch.Width = this.report.PrintWidth;
                }
				return brkInch;
			}
			set
			{
				TypeDescriptor.GetProperties(this.Component)["Bounds"].SetValue(this.Component, value);
			}
		}
		
		#region Overrides

		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);

            // Size is hidden from the grid but still serialized.
            ControlDesignersImpl.ReplacePropertyAttributes( properties, "Size", new Attribute[] { BrowsableAttribute.No , new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)} );
        }

		#endregion

        internal override IWizardNavigator CreateWizardCore()
        {
            return PageBreakWizard.CreateWizard(this);
        }
    }
}
