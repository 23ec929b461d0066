/*
 * Registers keyboard shortcuts on a WPF element that run the viewer's toolbar commands. Each key
 * gesture gets its own RoutedCommand, whose binding is added to the element. CanExecute combines
 * the toolbar command's own check with the toolbar's IsUIEnabled flag. Plain commands run with a
 * null parameter, view-type shortcuts pass a fixed ViewTypeParameters, and Ctrl+F toggles the
 * sidebar search pane directly.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class ShortcutBindings
    {
        /// <summary>
        /// Extension method; each call adds a new set of bindings to the element's CommandBindings.
        /// </summary>
        public static void BindShortcuts(this UIElement uiElement, ViewerViewModel viewModel)
        {
            var toolbar = viewModel.Toolbar;

            // Zoom in, zoom out and zoom reset each appear twice, once for the main keyboard key
            // and once for the numeric keypad key, so both reach the same toolbar command.
            var commands = new Dictionary<KeyGesture, IDelegateCommand>
            {
                //print report
                { new KeyGesture(Key.P, ModifierKeys.Control), toolbar.Print },
                //go to previous page
                { new KeyGesture(Key.PageUp), toolbar.GoPreviousPage },
                //go to next page
                { new KeyGesture(Key.PageDown), toolbar.GoNextPage },
                //toggle table of contents
                { new KeyGesture(Key.T, ModifierKeys.Control), toolbar.ToggleTOC },
                //go to the first page
                { new KeyGesture(Key.Home, ModifierKeys.Control), toolbar.GoFirstPage },
                //go to the last page
                { new KeyGesture(Key.End, ModifierKeys.Control), toolbar.GoLastPage },
                // go to the forward history page
                { new KeyGesture(Key.Right, ModifierKeys.Control), toolbar.GoHistoryNext },
                // go to the backward history page
                { new KeyGesture(Key.Left, ModifierKeys.Control), toolbar.GoHistoryBack },
                //zoom in(Ctrl+Oem Plus)
                { new KeyGesture(Key.OemPlus, ModifierKeys.Control), toolbar.ZoomIn },
                //zoom in(Ctrl+Add)
                { new KeyGesture(Key.Add, ModifierKeys.Control), toolbar.ZoomIn },
                //zoom out(Ctrl+Oem Minus)
                { new KeyGesture(Key.OemMinus, ModifierKeys.Control), toolbar.ZoomOut },
                //zoom out(Ctrl+Subtract)
                { new KeyGesture(Key.Subtract, ModifierKeys.Control), toolbar.ZoomOut },
                //zoom reset(Ctrl+D0)
                { new KeyGesture(Key.D0, ModifierKeys.Control), toolbar.ZoomReset },
                //zoom reset(Ctrl+NumPad0)
                { new KeyGesture(Key.NumPad0, ModifierKeys.Control), toolbar.ZoomReset },
                //refresh
                { new KeyGesture(Key.F5), toolbar.RefreshReport },
                //focus
                { new KeyGesture(Key.G, ModifierKeys.Control), toolbar.FocusOnPageNumber },
            };
            // The deconstructed loop variables are new on each pass, so every lambda captures its
            // own command rather than the last one.
            foreach (var (gesture, commandData) in commands.Select(pair => (pair.Key, pair.Value)))
            {
                // A fresh RoutedCommand per gesture lets the gesture be matched through the
                // element's command binding, so key presses routed through this element trigger
                // it.
                var command = new RoutedCommand();
                command.InputGestures.Add(gesture);
                // CanExecute also requires toolbar.IsUIEnabled, so every shortcut is blocked while
                // the toolbar UI is disabled, even if the command itself could run.
                uiElement.CommandBindings.Add(new CommandBinding(command,
                    (s, p) => { commandData.Execute(null); },
                    (s, p) => { p.CanExecute = commandData.CanExecute(null) && toolbar.IsUIEnabled; }));
            }

            // Each entry pairs the shared SetViewType command with the parameter passed to both
            // Execute and CanExecute, so one command serves three view modes.
            var viewTypeCommands = new Dictionary<KeyGesture, (IDelegateCommand command, object data)>
            {
                { new KeyGesture(Key.M, ModifierKeys.Control), (toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.Continuous)) },
                { new KeyGesture(Key.S, ModifierKeys.Control), (toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.SinglePage)) },
                { new KeyGesture(Key.I, ModifierKeys.Control), (toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.MultiPage, 2, 2)) }
            };
            foreach (var (gesture, commandData) in viewTypeCommands.Select(pair => (pair.Key, pair.Value)))
            {
                var command = new RoutedCommand();
                command.InputGestures.Add(gesture);
                uiElement.CommandBindings.Add(new CommandBinding(command,
                    (s, p) => { commandData.command.Execute(commandData.data); },
                    (s, p) => { p.CanExecute = commandData.command.CanExecute(commandData.data) && toolbar.IsUIEnabled; }));
            }

            var findCommand = new RoutedCommand();
            findCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            // The search toggle checks only IsUIEnabled, because it flips a toolbar property
            // instead of running a command.
            uiElement.CommandBindings.Add(new CommandBinding(findCommand,
                (s, p) => { toolbar.SidebarSearchPaneActive = !toolbar.SidebarSearchPaneActive; },
                (s, p) => { p.CanExecute = toolbar.IsUIEnabled; }));
        }
    }
}
