/*
 * Lists the data region options as a vertical stack of buttons under a header, with a filling
 * panel at the bottom. Tab indexes follow the model's order from 0, and the selected option's
 * button is named DefaultFocus.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataRegionSelectionPanel : BindableControl
    {
        private readonly DataRegionSelectionModel _viewModel;

        public DataRegionSelectionPanel(DataRegionSelectionModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public DataRegionSelectionPanel(DataRegionSelectionModel viewModel, IServiceProvider serviceProvider) : this(viewModel,
            new DesignControlFactory(serviceProvider))
        {
        }

        public void BindToModel()
        {
            ClearBindings();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);

            var tabIndex = 0;

            var buttons = DesignControlFactory.VStack(_viewModel.ButtonsVM
                .Select(buttonViewModel => new DataRegionButton(buttonViewModel, Ui, buttonViewModel.Enabled)
                {
                    Dock = DockStyle.Top,
                    AutoSize = true,
                    TabIndex = tabIndex++,
                    Name = buttonViewModel.Selected ? "DefaultFocus" : Name
                })
                .OfType<Control>()
                .Union(new SingleControlEnumerable<Control>(
                    new Panel
                    {
                        Dock = DockStyle.Fill,
                        AutoSize = false
                    }
                ))
                .ToArray()
            );
            Controls.Add(buttons);
            var header = DesignControlFactory.Header(DataBindingWizardResources.SelectDataRegionTitle);
            Controls.Add(header);
            ResumeLayout(true);
        }
    }
}
