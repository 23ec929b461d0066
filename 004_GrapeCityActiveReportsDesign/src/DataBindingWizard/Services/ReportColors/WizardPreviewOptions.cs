using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	/// <summary>
	/// Base wizard preview options
	/// </summary>
	internal class WizardPreviewOptions
	{
		/// <summary>
		/// Preview rendering service provider
		/// </summary>
		public IServiceProvider ServiceProvider { get; }

		/// <summary>
		/// Wizard model
		/// </summary>
		public WizardBaseModel Model { get; }

		/// <summary>
		/// Preview size
		/// </summary>
		public Size? PreviewSize { get; }

		/// <summary>
		/// The service provider and model are stored as given, and PreviewSize defaults to null.
		/// </summary>
		public WizardPreviewOptions(IServiceProvider services, WizardBaseModel model, Size? previewSize = null)
		{
			ServiceProvider = services;
			Model = model;
			PreviewSize = previewSize;
		}
	}
}
