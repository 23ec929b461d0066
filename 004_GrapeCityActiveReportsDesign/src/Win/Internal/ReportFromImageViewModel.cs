/*
 * Backs the report-from-image form, holding the chosen image, margin, report type and table
 * option, with paper state inherited from PaperSizeModel. SelectImageCommand opens a file dialog
 * whose result goes through ImagePath, which loads the bitmap and falls back to an empty state on
 * failure. Margin and report type are exposed as localized strings and converted through
 * MarginHelper2 and ReportTypeHelper. ConvertSelectedBitmapToStream hands the loaded image on as
 * PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportFromImageViewModel : PaperSizeModel, IImageReportOptions
	{
		private string _imagePath;
		private bool _tableAsSingleRow;
		private MarginType? _marginType;
		private Bitmap _selectedImage;

		/// <summary>
		/// Every value of the enum, read once when the type is first used.
		/// </summary>
		public static ReportFromImageReportType[] ReportTypes = (ReportFromImageReportType[])Enum.GetValues(typeof(ReportFromImageReportType));

		public ReportFromImageViewModel(IImageReportRecognizer reportFromImageRecognizer)
		{
			// The recognizer is required; a null argument throws at once.
			ReportFromImageRecognizer = reportFromImageRecognizer ?? throw new ArgumentNullException(nameof(reportFromImageRecognizer));
			SelectImageCommand = new DelegateCommand(SelectImageFile);
			InitializeDefaultValues();
		}

		private void InitializeDefaultValues()
		{
			// Goes through the MarginType setter so MarginValue is set together with the stored
			// margin.
			MarginType = DataBindingWizardResources.NoneValue;
			PaperName = PaperSizeHelper.GetDefaultPaperName(PaperSizeResolver);
		}

		public IImageReportRecognizer ReportFromImageRecognizer { get; set; }
		public ReportFromImageReportType SelectedReportType { get; set; }

		public string ImagePath
		{
			get => this._imagePath;
			set
			{
				// A null or empty path clears both path and image without touching the file
				// system.
				if (string.IsNullOrEmpty(value))
				{
					SetProperty(ref this._imagePath, string.Empty);
					SelectedImage = null;
					return;
				}
				try
				{
					// The bitmap is loaded before the path is stored, so a file that cannot be
					// read as an image never leaves a path behind.
					var bitmap = new Bitmap(value);
					SetProperty(ref this._imagePath, value);
					SelectedImage = bitmap;
				}
				catch
				{
					// Any load failure, such as a missing file or unsupported format, resets the
					// state as for an empty path; the error is not reported.
					SetProperty(ref this._imagePath, string.Empty);
					SelectedImage = null;
				}
			}
		}

		public Bitmap SelectedImage
		{
			get => _selectedImage;
			private set => SetProperty(ref _selectedImage, value);
		}

		public Stream ConvertSelectedBitmapToStream()
		{
			// With no image, an empty stream is returned rather than null.
			var stream = new MemoryStream();
			if (_selectedImage == null)
			{
				return stream;
			}
			_selectedImage.Save(stream, ImageFormat.Png);
			// Rewinds so readers start at the beginning of the PNG data instead of at its end.
			stream.Position = 0;
			return stream;
		}

		public Margin MarginValue { get; private set; }

		public string MarginType
		{
			get
			{
				if (this._marginType.HasValue)
				{
					return MarginHelper2.GetMarginName(this._marginType.Value);
				}
				else
				{
					return DataBindingWizardResources.NoneValue;
				}
			}
			set
			{
				// A recognized margin name sets both the nullable type and its Margin; NoneValue
				// clears them; any other string leaves the state as it was but still raises the
				// change event.
				if (MarginHelper2.TryGetMarginType(value, out MarginType type))
				{
					this._marginType = type;
					MarginValue = MarginHelper2.GetMarginValue(type);
				}
				else if (string.Equals(value, DataBindingWizardResources.NoneValue))
				{
					this._marginType = null;
					MarginValue = Margin.Empty;
				}
				RaisePropertyChanged();
			}
		}

		public string ReportTypeName
		{
			get
			{
				return ReportTypeHelper.GetReportTypeName(SelectedReportType);
			}
			set
			{
				// Unrecognized names are ignored and raise no change event.
				if (ReportTypeHelper.TryGetReportType(value, out ReportFromImageReportType type))
				{
					SelectedReportType = type;
					RaisePropertyChanged();
				}
			}
		}

		public bool TableAsSingleRow
		{
			get => _tableAsSingleRow;
			set => SetProperty(ref _tableAsSingleRow, value);
		}

		public string[] MarginTypeNames
		{
			// NoneValue comes first, matching the getter's fallback when no margin is set.
			get =>
				new[] { DataBindingWizardResources.NoneValue }
					.Concat(MarginHelper2.GetMarginNames())
					.ToArray();
		}

		public string[] ReportTypeNames
		{
			get => ReportTypeHelper.GetReportTypeNames();
		}

		public string[] PaperOrientationNames
		{
			get => PaperOrientationHelper.GetPaperOrientationNames();
		}

		public IDelegateCommand SelectImageCommand { get; }

		private void SelectImageFile()
		{
			var openFile = new System.Windows.Forms.OpenFileDialog
			{
				Filter = DataBindingWizardResources.ReportFromImageFilter,
				Title = DataBindingWizardResources.SelectImageFile,
			};
			// Only an OK result changes ImagePath; cancelling keeps the current image.
			if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ImagePath = openFile.FileName;
			}
		}
	}
}
