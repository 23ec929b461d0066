/*
 * Page that shows an offline activation or deactivation request so the user can save it to a file.
 * The text comes from the string placed in DataContext through RequestContent. The back button
 * stays disabled and dimmed until the safety checkbox is ticked.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyneNor.UI
{
    public partial class OfflineRequestPage : UserControl
    {
        internal OfflineRequestPage(ProcessStep requestType)
        {
            InitializeComponent();

            // Only Step1 selects the activation texts, and every other step value gets the
            // deactivation texts.
            if (requestType == ProcessStep.Step1)
            {
                header.Text = StringResources.GetString("Header_Activation");
                requestLabel.Content = StringResources.GetString("Label_OfflineActivationRequest");
            }
            else
            {
                header.Text = StringResources.GetString("Button_Deactivate");
                requestLabel.Content = StringResources.GetString("Label_OfflineDeactivationRequest");
            }

            backBtn.IsEnabled = false;
            backBtn.Opacity = 0.5;

            // The Save command can always execute, so Save shortcuts or buttons bound to it are
            // never greyed out on this page.
            CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Save, OnSaveCommand, (sender, e) => e.CanExecute = true));
        }

        internal string? RequestContent
        {
            // If DataContext holds anything other than a string, this returns null.
            get { return DataContext as string; }
            set { DataContext = value; }
        }
        
        private void Save()
        {
            var save = new SaveFileDialog();
            save.FileName = "request.txt";
            if (save.ShowDialog().GetValueOrDefault())
            {
                // A null request writes an empty file instead of throwing.
                File.WriteAllText(save.FileName, RequestContent ?? string.Empty);
            }
        }

        private void OnCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            backBtn.IsEnabled = safetyCheck.IsChecked.GetValueOrDefault();
            backBtn.Opacity = backBtn.IsEnabled ? 1 : 0.5;
        }

        private void OnSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }
    }
}
