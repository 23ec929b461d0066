/*
 * Backs the maintenance page, offering uninstall and repair commands that call into the
 * installation model.
 */
using System.Windows;
using System.Windows.Controls;
using GrapeCity.ActiveReports.SetupWizard.Models;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class UninstallViewModel : PageBase
    {
        private RelayCommand _uninstallCommand;
        private RelayCommand _repairCommand;

        public UninstallViewModel(MainViewModel mainViewModel, InstallationModel installationModel) : base(mainViewModel, installationModel)
        {
        }

        public RelayCommand UninstallCommand =>
            _uninstallCommand ?? (_uninstallCommand = new RelayCommand(o => InstallationModel.UninstallExecute(), o => InstallationModel.UninstallEnabled));

        /// <summary>
        /// Repair is gated by UninstallEnabled, the same condition as uninstall, so both actions
        /// enable and disable together.
        /// </summary>
        public RelayCommand RepairCommand =>
            _repairCommand ?? (_repairCommand = new RelayCommand(o => InstallationModel.RepairExecute(), o => InstallationModel.UninstallEnabled));
    }
}
