/*
 * Backs a wizard page where the user picks a size source, a paper and its dimensions, and keeps
 * orientation consistent with width and height. A PageSizeContext supplies the sizes for the
 * selected source, and a PaperSizeResolver built from them maps paper names to cloned
 * DesignPaperSize objects. Setting PaperName replaces PaperSize, raises notifications, then
 * derives Orientation. Changing SelectedSizeSource reloads the context asynchronously, rebuilds
 * the resolver and looks for the same paper kind.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class PageSettingsBase : ActiveModel
    {
        private bool _isBusy;
        private PaperSizeResolver _paperSizeResolver;
        private PaperOrientation _orientation;

        /// <summary>
        /// The resolver in the constructor is built from this context's AvailablePaperSizes. Field
        /// initializers run before the constructor body, so the context is ready by then.
        /// </summary>
        private  readonly PageSizeContext _pageSizeContext = new PageSizeContext(PaperSizeResolver.CustomPaperName, true);
        
        public PageSettingsBase()
        {
            _paperSizeResolver = new PaperSizeResolver(_pageSizeContext.AvailablePaperSizes);
            // Assigns through PaperName rather than PaperSize so that the notifications and the
            // orientation update also run for the initial paper.
            PaperName = PageSettingsHelper.GetDefaultPaperName(_paperSizeResolver);
        }
        
        public PaperSizeResolver PaperSizeResolver
        {
            get => _paperSizeResolver;
        }
        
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
                var currentSizeSource = _pageSizeContext.GetSelectedSizeSourceName();

                // Only a different name starts a reload. The reload runs asynchronously and this
                // setter returns before it ends; IsBusy reports it meanwhile.
                if (currentSizeSource != value)
                    OnSizeSourceChangedAsync(value);                
            }
        }

        public string PaperName
        {
            get => PaperSize?.Name ?? string.Empty;
            set
            {
                // The resolver hands out a clone, so later Width or Height edits change this
                // model's copy and not the resolver's list.
                var size = _paperSizeResolver.GetPaperSize(value);

                // For the custom paper, the entry's stored dimensions are replaced by the current
                // PaperSize's, so switching to custom keeps the size already shown.
                if (_paperSizeResolver.IsOurCustomPaper(value))
                {
                    size.Width = PaperSize.Width;
                    size.Height = PaperSize.Height;
                }

                // An unknown name throws here, before PaperSize is replaced.
                PaperSize = size ?? throw new Exception(DataBindingWizardResources.UnexpectedPaperSizeValue);

                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                RaisePropertyChanged(nameof(PaperName));
                // Orientation is derived from the new dimensions first. UpdateMeasurements with
                // that same orientation then finds nothing to swap; for example, 11 by 8.5 gives
                // Landscape and stays 11 by 8.5.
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
            // Equal sides count as Portrait. Comparing in points puts both lengths on one scale.
            if (Width.ToPoints() > Height.ToPoints())
            {
                Orientation = PaperOrientation.Landscape;
            }
            else
            {
                Orientation = PaperOrientation.Portrait;
            }
        }
        
        /// <summary>
        /// Checks is a paper type was set to custom.
        /// </summary>
        /// <param name="name">The name of a paper type.</param>
        /// <returns></returns>
        public bool IsCustomPaperType(string name)
        {
            return this.PaperSizeResolver?.IsOurCustomPaper(name) ?? true;
        }

        private async Task OnSizeSourceChangedAsync(string sourceName)
        {
            IsBusy = true;
            try
            {
                var sizeSourceDescriptor = SizeSourceDescriptor.Parse(sourceName);
                await _pageSizeContext.ChangeSizeSourceAsync(sizeSourceDescriptor);

                _paperSizeResolver = new PaperSizeResolver(_pageSizeContext.AvailablePaperSizes);
                RaisePropertyChanged(nameof(PaperNames));
                RaisePropertyChanged(nameof(SizeSourceNames));
                RaisePropertyChanged(nameof(SelectedSizeSource));
                // Looks up the old paper by PaperKind in the new resolver. With no PaperSize or no
                // match, the new resolver's default paper name is used, and assigning PaperName
                // refreshes the dimensions.
                var paperSize = PaperSize != null ? _paperSizeResolver.GetPaperSize(PaperSize.PaperKind) : null;
                PaperName = paperSize?.Name ?? PageSettingsHelper.GetDefaultPaperName(_paperSizeResolver);
            }
            catch 
            {
                // Any failure while parsing or loading falls back to the standard paper list;
                // PaperSize is left as it was.
                _paperSizeResolver = new PaperSizeResolver(PaperSizeResolver.GetStandartPaperSizes());

                RaisePropertyChanged(nameof(PaperNames));
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void UpdateMeasurements(PaperOrientation orientation)
        {
            // Swaps width and height so that the longer side fits the requested orientation; for
            // example, Portrait with 11 by 8.5 becomes 8.5 by 11. Both assignments go through the
            // properties, so each raises a notification.
            if (orientation == PaperOrientation.Portrait && Width.ToPoints() > Height.ToPoints())
            {
                var length = Height;
                Height = Width;
                Width = length;
            }
            else if (orientation == PaperOrientation.Landscape && Height.ToPoints() > Width.ToPoints())
            {
                var length = Width;
                Width = Height;
                Height = length;
            }
        }
        
    }
}
