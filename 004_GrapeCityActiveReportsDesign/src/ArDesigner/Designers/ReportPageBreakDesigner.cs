using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using CalroRenamics.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
    /// This class provides design-time capabilities for the <see cref="GrapeCity.ActiveReports.SectionReportModel.PageBreak"/> control.
    /// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportPageBreakDesigner : GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner
    {
		private SectionReport report;
		private const int smallestSize = 1;

		/// <summary>
		/// Sets the default bounds of a newly created page break so that it spans the report's print width.
		/// </summary>
		[Obsolete("This method has been deprecated. Use InitializeNewComponent instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
		public override void OnSetComponentDefaults()
		{
			base.OnSetComponentDefaults();

			// Bounds are set in pixels here and converted back to inches by the BoundsPixel
			// setter.
			RectangleF bounds = this.BoundsPixel;
			bounds.X = 0;
			// The report is looked up only here, so until defaults are applied the width clamp in
			// BoundsInches does not run.
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			this.report = host.RootComponent as SectionReport;
			if (this.report != null)
			{
				// PrintWidth is in inches; with a width of 6.5 and dpiX of 96 the break becomes
				// 624 pixels wide.
				bounds.Width = (float)(this.report.PrintWidth * Globals.dpiX);
			}
			// Height is 1 pixel, which becomes 1/dpiY inches once converted.
			bounds.Height = ReportPageBreakDesigner.smallestSize;
			this.BoundsPixel = bounds;
		}

		internal PageBreak PageBreak
		{
			get
			{
				return this.Component as PageBreak;
			}
		}

		private RectangleF BoundsPixel
		{
			get
			{
				// Inches are scaled per axis, with X and Width using dpiX and Y and Height using
				// dpiY.
				RectangleF pixelBounds = this.BoundsInches;
				pixelBounds.X = (float)(pixelBounds.X * Globals.dpiX);
				pixelBounds.Y = (float)(pixelBounds.Y * Globals.dpiY);
				pixelBounds.Width = (float)(pixelBounds.Width * Globals.dpiX);
				pixelBounds.Height = (float)(pixelBounds.Height * Globals.dpiY);
				return pixelBounds;
			}
			set
			{
				// Dividing by the same DPI values keeps a round trip through BoundsPixel in line
				// with BoundsInches.
				value.X = value.X / (float)Globals.dpiX;
				value.Y = value.Y / (float)Globals.dpiY;
				value.Width = value.Width / (float)Globals.dpiX;
				value.Height = value.Height / (float)Globals.dpiY;
				this.BoundsInches = value;
			}
		}

		private RectangleF BoundsInches
		{
			get
			{
				// Bounds is read through the type descriptor, so the value goes through any
				// property filtering the designer applies.
				RectangleF _bounds = (RectangleF)TypeDescriptor.GetProperties(this.Component)["Bounds"].GetValue(this.Component);
				if (this.report != null)
				{
					// Once a report is known, the reported width always equals PrintWidth,
					// whatever width is stored.
					if (_bounds.Width != this.report.PrintWidth)
					{
						_bounds.Width = this.report.PrintWidth;
					}
				}
				return _bounds;
			}
			set
			{
				// Writing through the descriptor goes through the designer's property pipeline
				// rather than assigning the field directly.
				TypeDescriptor.GetProperties(this.Component)["Bounds"].SetValue(this.Component, value);
			}
		}

		/// <summary>
		/// Allows a designer to alter the set of properties the component it is designing will expose through the Properties window.
		/// </summary>
		/// <param name="properties">An <see cref="T:System.Collections.IDictionary"></see> containing the properties for the class of the component. The keys of the dictionary are the property names. Each value is a <see cref="T:System.ComponentModel.PropertyDescriptor"></see>.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="properties"></paramref> is null.</exception>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Size is hidden from the grid because the width follows PrintWidth, but it stays
			// serialized so saved bounds are kept.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Size", new Attribute[] { BrowsableAttribute.No, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible) });
		}

		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return PageBreakWizard.CreateWizard(this);
		}
	}
}
