/*
 * Holds the options the PDF page export reads, grouped into sub-objects that the constructor
 * creates so none starts out null. The options round-trip through a flat NameValueCollection.
 * GetSettings writes this object, each group, the signing stamp and timestamp, and the metadata
 * and attachment lists into one collection, and ApplySettings reads them back group by group.
 * PdfExport reads these groups to choose the target device and the evaluation watermark, and to
 * decide whether delayed content is allowed.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary> Settings for PdfExport. </summary>
	public sealed class PdfSettings : ISettings
	{
		/// <summary> Additional document metadata. </summary>
		public List<AdditionalMetadataInfo> AdditionalMetadata { get; } = new List<AdditionalMetadataInfo>();
		/// <summary> Attachments. </summary>
		public List<AttachmentInfo> Attachments { get; } = new List<AttachmentInfo>();

		/// <summary>
		/// Defaults to true and is passed to the DocumentRenderer by PdfExport; being internal, it
		/// cannot be set from outside the assembly.
		/// </summary>
		internal bool ForceLayoutInBackground { get; set; } = true;

		/// <summary>
		/// Target starts at Screen, matching its DefaultValue attribute.
		/// </summary>
		public PdfSettings()
		{
			Target = TargetDeviceKind.Screen;
			RenderingInfo = new RenderingInfo();
			DocumentInfo = new DocumentInfo();
			SecurityInfo = new SecurityInfo();
			ViewerPreferences = new ViewerPreferences();
			SigningInfo = new SigningInfo();
			PageSettings = new PageControllerSettings();
			Watermark = new WatermarkSettings();
		}

		/// <summary>
		/// Chaining to the default constructor first makes every group exist before ApplySettings
		/// writes into it.
		/// </summary>
		public PdfSettings(NameValueCollection settings) : this()
		{
			((ISettings)this).ApplySettings(settings);
		}

		/// <summary> Rendering settings. </summary>
		public RenderingInfo RenderingInfo { get; private set; }
		/// <summary> Document info. </summary>
		public DocumentInfo DocumentInfo { get; private set; }
		/// <summary> Security settings. </summary>
		public SecurityInfo SecurityInfo { get; private set; }
		/// <summary> Viewer preferences. </summary>
		public ViewerPreferences ViewerPreferences { get; private set; }
		/// <summary> Settings signing/timestamping feature in existing PDF document. </summary>
		public SigningInfo SigningInfo { get; private set; }
		/// <summary> Page rendering settings. </summary>
		public PageControllerSettings PageSettings { get; set; }
		/// <summary> Watermark settings. </summary>
		public WatermarkSettings Watermark { get; set; }
		/// <summary> Indicates whether ActiveReports Professional Edition license is applied. </summary>
		public bool ProfessionalEdition { get; set; }

		/// <summary> Target device kind. </summary>
		[DefaultValue(TargetDeviceKind.Screen)]
		internal TargetDeviceKind Target { get; set; }

		NameValueCollection ISettings.GetSettings()
		{
			var settings = new NameValueCollection();

			// This object's own properties go in first, then each group in turn.
			settings.UpdateSettings(this);

			settings.UpdateSettings(RenderingInfo);
			settings.UpdateSettings(DocumentInfo);
			settings.UpdateSettings(SecurityInfo);
			settings.UpdateSettings(ViewerPreferences);
			settings.UpdateSettings(SigningInfo);
			settings.UpdateSettings(PageSettings);
			settings.UpdateSettings(Watermark);

			// The stamp and timestamp are nested inside SigningInfo, so they are written
			// separately.
			settings.UpdateSettings(SigningInfo);
			settings.UpdateSettings(SigningInfo.Stamp);
			settings.UpdateSettings(SigningInfo.TimeStamp);

			settings.UpdateSettings(AdditionalMetadata);
			settings.UpdateSettings(Attachments);

			return settings;
		}

		void ISettings.ApplySettings(NameValueCollection settings)
		{
			// A null collection is treated as an empty one rather than failing.
			settings = settings ?? new NameValueCollection();

			settings.ApplyTo(this, true, true);

			// The watermark, signing info and stamp are nested objects, so each gets its own pass
			// after the top-level properties.
			settings.SetSettings(Watermark);

			settings.SetSettings(SigningInfo);
			settings.SetSettings(SigningInfo.Stamp);

			settings.SetSettings(AdditionalMetadata);
			settings.SetSettings(Attachments);

			// TimeStamp and Certificate are replaced outright with what the collection yields, not
			// merged. A certificate set here makes PdfExport disable delayed content and count the
			// settings as needing Professional.
			SigningInfo.TimeStamp = settings.GetTimeStampSettings();
			SigningInfo.Certificate = settings.GetCertificate();
		}
	}
}
