/*
 * Runs the Burn bootstrapper: it builds the installation model, then either shows the wizard
 * window or, without a full or passive UI, drives install or uninstall itself. Plan and apply
 * completion handlers record the engine status in a shared exit code and signal one event. The
 * engine is told to quit with that code once the UI loop ends or the silent path stops waiting.
 * The dispatcher captured at the start is what other code uses to end the UI loop.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Threading;
using System.Windows.Threading;

// Burn loads the bootstrapper application that this attribute names.
[assembly: BootstrapperApplication(typeof(GrapeCity.ActiveReports.SetupWizard.ArBootstrapperApplication))]

namespace GrapeCity.ActiveReports.SetupWizard
{
    /// <summary>
    /// Boostrapper application for ActiveReports product
    /// </summary>
    public class ArBootstrapperApplication : BootstrapperApplication
    {
        /// <summary>
        /// Set at the start of Run, before any page exists, so MainViewModel.ExitExecute can stop
        /// the loop that Run is blocked in.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }

        protected override void Run()
        {
            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;
            var installationModel = new InstallationModel(this);

            int exitCode = 0;
            // Set when the engine is done: a failed plan (no apply follows) or the end of applying.
            var finished = new ManualResetEvent(false);
            PlanComplete += (sender, e) =>
            {
                // A negative status is a failure HRESULT, and no apply follows a failed plan, so
                // the waiter has to be released here.
                if (e.Status < 0)
                {
                    exitCode = e.Status;
                    finished.Set();
                }
            };
            ApplyComplete += (sender, e) =>
            {
                exitCode = e.Status;
                finished.Set();
            };

            // Any other display mode takes the silent branch with no window.
            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                MainViewModel currentPage = new MainViewModel(installationModel);

                var view = new MainView() { DataContext = currentPage };
                // Ending the dispatcher loop returns control from Dispatcher.Run below, so Run can
                // reach Engine.Quit.
                view.Closed += (sender, e) =>
                {
                    BootstrapperDispatcher.InvokeShutdown();
                };
                view.Loaded += (sender, e) =>
                {
                    // Detection starts only after the window has loaded, so the page switches
                    // driven by detection results reach a live view.
                    Engine.Detect();
                };

                view.Show();
                Dispatcher.Run();
            }
            else
            {
                var detected = new ManualResetEvent(false);
                DetectComplete += (sender, e) =>
                {
                    detected.Set();
                };

                Engine.Detect();
                // Blocks until detection finishes, so the InstallEnabled and UninstallEnabled
                // flags below reflect what was detected.
                detected.WaitOne();

                // Other launch actions, or a disabled install or uninstall, fall through and quit
                // with exit code 0.
                switch (Command.Action)
                {
                    case LaunchAction.Uninstall:
                        if (installationModel.UninstallEnabled)
                        {
                            installationModel.UninstallExecute();
                            // Waits for either a failed plan or the end of apply; both paths set
                            // exitCode first.
                            finished.WaitOne();
                        }
                        break;
                    case LaunchAction.Install:
                        if (installationModel.InstallEnabled)
                        {
                            installationModel.InstallExecute();
                            finished.WaitOne();
                        }
                        break;
                }
            }
            // Quits with the status reported by the engine for planning and applying.
            Engine.Quit(exitCode);
        }
    }
}
