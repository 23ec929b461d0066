/*
 * Backs the options page: it exposes the Visual Studio feature choices and the install directory
 * straight from the installation model, lets the user pick a parent folder through a folder
 * browser, and starts the install when the model allows it. Directory changes go through the
 * InstallDirectory property so the model and bindings stay in step.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class OptionsViewModel : PageBase
    {
        private RelayCommand _installCommand;
        private RelayCommand _selectInstallDirCommand;

        public OptionsViewModel(MainViewModel mainViewModel, InstallationModel installationModel) 
            : base(mainViewModel, installationModel)
        {
        }

        /// <summary>
        /// Runs the dialog synchronously through the current thread's dispatcher.
        /// </summary>
        private void SelectInstallDir()
        {
            Dispatcher.CurrentDispatcher.Invoke(() =>
                                 {
                                     using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                                     {
                                         var folderName = MainViewModel.ProductName;
                                         dialog.Description = string.Format(Resources.TextFolderBrowseDialogDescription);
                                         dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                                         // Opens in the parent of the current directory when that
                                         // directory ends with the product folder, e.g.
                                         // C:\Apps\Product gives C:\Apps\ for product name
                                         // Product; otherwise it opens in Program Files.
                                         dialog.SelectedPath = InstallDirectory.EndsWith(@"\" + folderName)
                                                                ? InstallDirectory.Substring(0, InstallDirectory.Length - folderName.Length)
                                                                : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                         if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                         {
                                             // The product folder name is appended to whatever
                                             // folder is chosen, so picking C:\Apps yields
                                             // C:\Apps\Product.
                                             InstallDirectory = System.IO.Path.Combine(dialog.SelectedPath, folderName);
                                         }
                                     }
                                 });
        }

        /// <summary>
        /// A Visual Studio option is offered only when that feature is available and not already
        /// installed.
        /// </summary>
        public bool Vs2019Exists => InstallationModel.Vs2019.Available && !InstallationModel.Vs2019.Installed;

        public bool Vs2022Exists => InstallationModel.Vs2022.Available && !InstallationModel.Vs2022.Installed;

        public bool Vs2019Selected
        {
            get => InstallationModel.Vs2019.Selected;
            set => InstallationModel.Vs2019.Selected = value;
        }

        public bool Vs2022Selected
        {
            get => InstallationModel.Vs2022.Selected;
            set => InstallationModel.Vs2022.Selected = value;
        }

        public string InstallDirectory
        {
            get => InstallationModel.InstallDirectory;
            set
            {
                InstallationModel.InstallDirectory = value;
                OnPropertyChanged(nameof(InstallDirectory));
            }
        }

        /// <summary>
        /// InstallEnabled is the command's can-execute condition, so the install action is disabled
        /// while the model reports false.
        /// </summary>
        public RelayCommand InstallCommand =>
            _installCommand ?? (_installCommand = new RelayCommand(o => InstallationModel.InstallExecute(), o => InstallationModel.InstallEnabled));

        public RelayCommand SelectInstallDirCommand =>
            _selectInstallDirCommand ?? (_selectInstallDirCommand = new RelayCommand(o => SelectInstallDir()));
    }
}
