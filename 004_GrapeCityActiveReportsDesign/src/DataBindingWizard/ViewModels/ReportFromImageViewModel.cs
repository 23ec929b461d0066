/*
 * Holds the options of a create-report-from-image page: the source image, report type, margins,
 * paper name and whether tables become a single row. ImagePath, set directly or through the file
 * dialog behind SelectImageCommand, loads a Bitmap and exposes it as SelectedImage, which
 * ConvertSelectedBitmapToStream hands on as PNG. Margin and report type are bound as localized
 * strings and turned by mapper classes into the typed MarginValue and SelectedReportType kept
 * alongside.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ReportFromImageViewModel : PageSettingsBase, IPageSettings
	{
		public static ReportFromImageReportType[] ReportTypes = (ReportFromImageReportType[])Enum.GetValues(typeof(ReportFromImageReportType));

		private string _imagePath;
		private bool _tableAsSingleRow;
		private MarginType? _marginType;
		private Bitmap _selectedImage;

		public ReportFromImageViewModel(IReportFromImageRecognizer reportFromImageRecognizer)
		{
			// A null recognizer is rejected at construction.
			ReportFromImageRecognizer = reportFromImageRecognizer ?? throw new ArgumentNullException(nameof(reportFromImageRecognizer));

			SelectImageCommand = new DelegateCommand(SelectImageFile);
			InitializeDefaultValues();
		}

		private void InitializeDefaultValues()
		{
			// Assigning the None name clears _marginType and sets MarginValue to Margin.Empty.
			MarginType = DataBindingWizardResources.NoneValue;
			PaperName = PageSettingsHelper.GetDefaultPaperName(PaperSizeResolver);
		}

		public IReportFromImageRecognizer ReportFromImageRecognizer { get; set; }

		public ReportFromImageReportType SelectedReportType { get; set; }

		public string ImagePath
		{
			get => _imagePath;
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					SetProperty(ref _imagePath, string.Empty);
					SelectedImage = null;
				}
				else
				{
					try
					{
						// The bitmap is loaded before the path is stored, so a file that fails to
						// load clears both path and image instead of leaving a path with no image.
						var image = new Bitmap(value);
						SetProperty(ref _imagePath, value);
						SelectedImage = image;
					}
					catch
					{
						SetProperty(ref _imagePath, string.Empty);
						SelectedImage = null;
					}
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
			// With no image the returned stream is empty; either way it is a new stream left to
			// the caller to dispose.
			var stream = new MemoryStream();

			if (_selectedImage == null)
				return stream;

			_selectedImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			// Rewinds so that readers start at the first PNG byte rather than at the end of what
			// was written.
			stream.Position = 0;

			return stream;
		}

		public Margin MarginValue { get; private set; }

		public string MarginType
		{
			get => _marginType.HasValue ?
				MarginTypeMapper.GetMarginName(_marginType.Value) :
				DataBindingWizardResources.NoneValue;
			set
			{
				// A name that is neither a known margin nor None leaves the previous margin in
				// place, yet the change notification is still raised.
				if(MarginTypeMapper.TryGetMarginType(value, out var type))
				{
					_marginType = type;
					MarginValue = MarginTypeMapper.GetMarginValue(type);
				}
				else if (string.Equals(value, DataBindingWizardResources.NoneValue))
				{
					_marginType = null;
					MarginValue = Margin.Empty;
				}

				RaisePropertyChanged(nameof(MarginType));
			}
		}

		public string ReportTypeName
		{
			get => ReportFromImageReportTypesMapper.GetReportTypeName(SelectedReportType);
			set
			{
				// Unrecognized names are ignored without a notification.
				if (ReportFromImageReportTypesMapper.TryGetReportType(value, out ReportFromImageReportType type))
				{
					SelectedReportType = type;
					RaisePropertyChanged(nameof(ReportTypeName));
				}
			}
		}

		public bool TableAsSingleRow
		{
			get => _tableAsSingleRow;
			set => SetProperty(ref _tableAsSingleRow, value);
		}

		/// <summary>
		/// None is put before the mapper's margin names, and a new array is built on each read.
		/// </summary>
		public string[] MarginTypeNames => new[] { DataBindingWizardResources.NoneValue }.Concat(MarginTypeMapper.GetMarginNames()).ToArray();

		public string[] ReportTypeNames => ReportFromImageReportTypesMapper.GetReportTypeNames();

		public string[] PaperOrientationNames => PaperOrientationMapper.GetPaperOrientationNames();

		public IDelegateCommand SelectImageCommand { get; }

		private void SelectImageFile()
		{
			var openFileDialog = new OpenFileDialog()
			{
				Filter = DataBindingWizardResources.ReportFromImageFilter,
				Title = DataBindingWizardResources.SelectImageFile
			};

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				ImagePath = openFileDialog.FileName;
			}
		}
	}
}
