/*
 * Tracks the wizard's paper choice. A size-source context supplies the available papers, and a
 * provider built from them resolves names to sizes. Setting a paper name replaces PaperSize,
 * raises change notices and recomputes orientation. Changing the size source reloads papers
 * asynchronously, rebuilds the provider and reselects the same paper kind or the default, with
 * IsBusy set during the load.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PaperSizeModel : ActiveModel
	{
		private bool _isBusy;
		private PaperSizeProvider2 _paperSizeResolver;
		private PaperOrientation _orientation;
		private readonly PageSizeContext _pageSizeContext = new PageSizeContext(PaperSizeProvider2.CustomPaperName, true);
		public PaperSizeModel()
		{
			_paperSizeResolver = new PaperSizeProvider2(_pageSizeContext.AvailablePaperSizes);
			// This runs the full PaperName setter, so PaperSize is set before anything reads Width
			// or Height.
			PaperName = PaperSizeHelper.GetDefaultPaperName(_paperSizeResolver);
		}

		public PaperSizeProvider2 PaperSizeResolver => _paperSizeResolver;
		public DesignPaperSize PaperSize { get; set; }

		public string[] PaperNames => _paperSizeResolver.PaperNames;

		public string[] SizeSourceNames => _pageSizeContext.GetAvailableSizeSourceNames();
		public bool IsBusy
		{
			get => _isBusy;
			private set
			{
				if (_isBusy != value)
				{
					_isBusy = value;
					RaisePropertyChanged(nameof(IsBusy));
				}
			}
		}

		public string SelectedSizeSource
		{
			get => _pageSizeContext.GetSelectedSizeSourceName();
			set
			{
				if (_pageSizeContext.GetSelectedSizeSourceName() != value)
					OnSizeSourceChangedAsync(value);
			}
		}

		public string PaperName
		{
			get => PaperSize?.Name ?? string.Empty;
			set
			{
				var currentPaperSize = _paperSizeResolver.GetPaperSize(value);
				// A custom paper takes over the current width and height, so switching to custom
				// keeps the last size; this reads PaperSize, which the constructor sets first.
				if (_paperSizeResolver.IsOurCustomPaper(value))
				{
					currentPaperSize.Width = PaperSize.Width;
					currentPaperSize.Height = PaperSize.Height;
				}
				// A name the provider cannot resolve throws rather than leaving PaperSize null.
				PaperSize = currentPaperSize ?? throw new Exception(DataBindingWizardResources.UnexpectedPaperSizeValue);
				RaisePropertyChanged(nameof(Width));
				RaisePropertyChanged(nameof(Height));
				RaisePropertyChanged(nameof(PaperName));
				// UpdateOrientation runs first, so passing its result to UpdateMeasurements leaves
				// the dimensions as they are.
				UpdateOrientation();
				UpdateMeasurements(_orientation);
			}
		}

		public Length Width
		{
			get => PaperSize.Width;
			set
			{
				PaperSize.Width = value;
				RaisePropertyChanged(nameof(Width));
			}
		}

		public Length Height
		{
			get => PaperSize.Height;
			set
			{
				PaperSize.Height = value;
				RaisePropertyChanged(nameof(Height));
			}
		}

		public PaperOrientation Orientation
		{
			get => _orientation;
			set
			{
				_orientation = value;
				RaisePropertyChanged(nameof(Orientation));
			}
		}

		public void UpdateOrientation()
		{
			// Equal sides count as portrait. For example, 8.5in by 11in is portrait and 11in by
			// 8.5in is landscape.
			if (Width.ToPoints() > Height.ToPoints())
				Orientation = PaperOrientation.Landscape;
			else
				Orientation = PaperOrientation.Portrait;
		}

		/// <summary>
		/// With no provider, every name counts as custom.
		/// </summary>
		public bool IsCustomPaperType(string name) => PaperSizeResolver?.IsOurCustomPaper(name) ?? true;

		private async Task OnSizeSourceChangedAsync(string sourceName)
		{
			IsBusy = true;
			try
			{
				await _pageSizeContext.ChangeSizeSourceAsync(SizeSourceDescriptor.Parse(sourceName));
				_paperSizeResolver = new PaperSizeProvider2(_pageSizeContext.AvailablePaperSizes);
				RaisePropertyChanged(nameof(PaperNames));
				RaisePropertyChanged(nameof(SizeSourceNames));
				RaisePropertyChanged(nameof(SelectedSizeSource));
				// Keeps the same paper kind if the new source has it; otherwise falls back to the
				// locale default.
				var paperSize = PaperSize != null ? _paperSizeResolver.GetPaperSize(PaperSize.PaperKind) : null;
				PaperName = paperSize?.Name ?? PaperSizeHelper.GetDefaultPaperName(_paperSizeResolver);
			}
			catch
			{
				// On failure the standard sizes are loaded, and PaperSize is left unchanged.
				_paperSizeResolver = new PaperSizeProvider2(PaperSizeProvider2.GetStandartPaperSizes());
				RaisePropertyChanged(nameof(PaperNames));
			}
			finally
			{
				IsBusy = false;
			}
		}

		public void UpdateMeasurements(PaperOrientation orientation)
		{
			// Swaps width and height when they disagree with the requested orientation. For
			// portrait, 11in by 8.5in becomes 8.5in by 11in.
			if (orientation == PaperOrientation.Portrait)
			{
				if (Width.ToPoints() > Height.ToPoints())
				{
					var portraitHeight = Height;
					Height = Width;
					Width = portraitHeight;
				}
			}
			else if (Height.ToPoints() > Width.ToPoints())
			{
					var width = Width;
					Width = Height;
					Height = width;
			}
		}

}
}
