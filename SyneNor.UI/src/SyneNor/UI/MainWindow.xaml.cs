/*
 * Hosts the product list and shows at most one overlay page at a time in pageHost. Pages raise the
 * static routed commands with themselves as target. The commands route up to this window, whose
 * bindings build the matching page, give it e.Parameter or the shared product list as its data,
 * and show it through ShowPage. ShowPage hides any current page first, and SettingsCommand is
 * ignored while another page is open. NavigationCommands.GoToPage is also handled here and opens a
 * URL string with the shell.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SyneNor.UI
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These are static so any page can call Execute(parameter, target); they take effect only
        /// when the target routes up to this window's CommandBindings.
        /// </summary>
        public static RoutedCommand ActivateCommand = new RoutedCommand("Activate", typeof(MainWindow));
        public static RoutedCommand OfflineActivateCommand = new RoutedCommand("OfflineActivate", typeof(MainWindow));
        public static RoutedCommand OfflineImportCommand = new RoutedCommand("OfflineImport", typeof(MainWindow));
        public static RoutedCommand ShowOperationResultCommand = new RoutedCommand("ShowOperationSuccess", typeof(MainWindow));
        public static RoutedCommand DeactivateCommand = new RoutedCommand("Deactivate", typeof(MainWindow));
        public static RoutedCommand OfflineDeactivateCommand = new RoutedCommand("OfflineDeactivate", typeof(MainWindow));
        public static RoutedCommand RefreshCommand = new RoutedCommand("Refresh", typeof(MainWindow));
        public static RoutedCommand HidePageCommand = new RoutedCommand("HidePage", typeof(MainWindow));
        public static RoutedCommand SettingsCommand = new RoutedCommand("Settings", typeof(MainWindow));

        /// <summary>
        /// A single ProductCatalog2 instance is shared by the product list, the activation page and
        /// the offline import page.
        /// </summary>
        private ProductCatalog2 viewProductList;
        /// <summary>
        /// Null while no overlay page is shown; ShowPage and HidePage keep it in step with
        /// pageHost.Child.
        /// </summary>
        private UserControl currentPage;

        public MainWindow()
        {
            InitializeComponent();
            this.FontFamily = SystemFonts.MessageFontFamily;

            versionText.Text = StringResources.GetString("Title_Version", "1.4.1");
            copyrightText.Text = StringResources.GetString("Title_CopyRight");
            Topmost = true;
            if (ClientSettingsHelper.Current.DevMode)
                infoBanner.Text = "DEV MODE";

            viewProductList = new ProductCatalog2();
            productlistpage.DataContext = viewProductList;

            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            CommandBindings.Add(new CommandBinding(ActivateCommand, ActivateCommand_Executed));
            CommandBindings.Add(new CommandBinding(OfflineActivateCommand, OfflineActivateCommand_Executed));
            CommandBindings.Add(new CommandBinding(ShowOperationResultCommand, ShowOperationResultCommand_Executed));
            CommandBindings.Add(new CommandBinding(DeactivateCommand, DeactivateCommand_Executed));
            CommandBindings.Add(new CommandBinding(OfflineDeactivateCommand, OfflineDeactivateCommand_Executed));
            CommandBindings.Add(new CommandBinding(OfflineImportCommand, OfflineImportCommand_Executed));
            CommandBindings.Add(new CommandBinding(RefreshCommand, RefreshCommand_Executed));
            CommandBindings.Add(new CommandBinding(HidePageCommand, HidePageCommand_Executed));
            CommandBindings.Add(new CommandBinding(SettingsCommand, SettingsCommand_Executed));
            // Only non-empty string parameters are opened, and shell execution lets the system
            // pick the handler for the URL.
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (s, e) =>
            {
                if (e.Parameter is string url)
                {
                    if (string.IsNullOrEmpty(url))
                        return;
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
            }));
        }

        /// <summary>
        /// The legacy server check runs only when the AutoUpdate setting is on.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Legacy Server
            if (ClientSettingsHelper.Current.AutoUpdate)
            {
                if (await IsLegacyServerAvailableAsync())
                    SwitchToLegacyServer();
            }
        }

        private async Task<bool> IsLegacyServerAvailableAsync()
        {
            return await Task.FromResult(false);
        }

        private void SwitchToLegacyServer()
        {
        }

        private void ActivateCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new ActivationPage { ViewModel = viewProductList };
            ShowPage(page);
        }

        private void OfflineActivateCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // One page type serves both offline flows: Step1 for activation here and Step2 for
            // deactivation below. Each takes the request value sent with the command as its
            // DataContext.
            var page = new OfflineRequestPage(ProcessStep.Step1) { DataContext = e.Parameter };
            ShowPage(page);
        }

        private void ShowOperationResultCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new OperationResultPage();
            // The as cast yields null when the parameter has another type, so the page may get a
            // null result; the deactivate and refresh handlers behave the same way.
            page.Result = e.Parameter as ProductState;
            ShowPage(page);
        }

        private void DeactivateCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new DeactivationPage();
            page.ViewModel = e.Parameter as LicenseViewModel;
            ShowPage(page);
        }

        private void OfflineDeactivateCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new OfflineRequestPage(ProcessStep.Step2) { DataContext = e.Parameter };
            ShowPage(page);
        }

        private void OfflineImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new OfflineImportPage();
            page.ViewModel = viewProductList;
            ShowPage(page);
        }

        private void RefreshCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var page = new RefreshPage();
            page.Target = e.Parameter as LicenseViewModel;
            ShowPage(page);
        }

        private void HidePageCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HidePage();
        }

        private void SettingsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Settings open only when no other page is showing, so they never replace a page that
            // is already open.
            if (currentPage != null)
                return;

            var page = new AppSettingsPage();
            ShowPage(page);
        }

        private void ShowPage(UserControl page)
        {
            // Hiding the current page first keeps a single page in the host.
            if (currentPage != null)
                HidePage();
            currentPage = page;
            pageHost.Child = page;
            pageHost.Visibility = Visibility.Visible;
            // Makes command bindings re-check whether they can run, now that the shown page has
            // changed.
            CommandManager.InvalidateRequerySuggested();
        }

        private void HidePage()
        {
            if (currentPage != null)
            {
                currentPage = null;
                pageHost.Child = null;
                // Hidden, unlike Collapsed, keeps the host's layout space.
                pageHost.Visibility = Visibility.Hidden;
            }
        }

        private void pageHost_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled stops it from bubbling, so clicks on a page do not reach
            // handlers on ancestor elements.
            e.Handled = true;
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void DragArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, and this handler runs only on a
            // left-button press.
            this.DragMove();
        }
    }
}
