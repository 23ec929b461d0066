namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	/// <summary>
	/// Element of MVVM pattern. Model for page settings.
	/// </summary>
	public class PageSettingsModel : ActiveModel
	{
		internal PageSettingsModel()
		{
		}

		/// <summary>
		/// Creates default page settings model.
		/// </summary>
		public static PageSettingsModel CreateDefault()
		{
			// A4 in metric units: 210 by 297, portrait, with empty margins.
			return new PageSettingsModel()
			{
				PaperOrientation = Orientation.Portrait,
				PaperSize = new PaperSize("A4", false, PaperSizeUnit.Metric, new Size(210, 297)),
				Margins = Margin.Empty,
			};
		}

		/// <summary>
		/// Orientation of paper.
		/// </summary>
		public Orientation PaperOrientation
		{
			get { return _paperOrientation; }
			set
			{
				SetProperty(() => PaperOrientation, ref _paperOrientation, value);
			}
		}

		/// <summary>
		/// Size of paper.
		/// </summary>
		public PaperSize PaperSize
		{
			get { return _paperSize; }
			set
			{
				SetProperty(() => this.PaperSize, ref _paperSize, value);
			}
		}

		/// <summary>
		/// Margins of paper.
		/// </summary>
		public Margin Margins
		{
			get { return _margins; }
			set
			{
				SetProperty(() => Margins, ref _margins, value);
			}
		}

		/// <summary>
		/// Create copy of current settings.
		/// </summary>
		/// <returns>New object identical to current</returns>
		public PageSettingsModel Clone()
		{
			// A shallow copy: PaperSize is copied by reference if it is a reference type, so the
			// clone and the original may share it.
			return (PageSettingsModel)this.MemberwiseClone();
		}

		private Orientation _paperOrientation;
		private PaperSize _paperSize;
		private Margin _margins;
	}
}
