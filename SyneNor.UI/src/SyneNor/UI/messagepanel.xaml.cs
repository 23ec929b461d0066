using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SyneNor.UI
{
	/// <summary>
	/// Message panel to show messages and a spinner.
	/// </summary>
	public partial class MessagePanel : UserControl
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public MessagePanel()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Update message to text.
		/// </summary>
		/// <param name="message">The message text.</param>
		/// <param name="detail">the detail text.</param>
		/// <param name="showSpinner">Whether to start the spinner.</param>
		/// <param name="icon">The status icon.</param>
		public void ShowMessage(string message, string detail, bool showSpinner = false, MessageIcon icon = MessageIcon.None)
		{
			// Wraps the detail string in a single Run so both overloads share one rendering path.
			ShowMessage(message, new Inline[] { new Run { Text = detail } }, showSpinner, icon);
		}

		/// <summary>
		/// Update message to detailed text.
		/// </summary>
		/// <param name="message">The message text.</param>
		/// <param name="inlines">The detail inline text blocks.</param>
		/// <param name="showSpinner">Whether to start the spinner.</param>
		/// <param name="icon">The status icon.</param>
		public void ShowMessage(string message, Inline[] inlines, bool showSpinner = false, MessageIcon icon = MessageIcon.None)
		{
			// Stopping movement as well as collapsing the spinner keeps it from animating while
			// hidden.
			if (showSpinner)
			{
				this.spinner.Visibility = Visibility.Visible;
				this.spinner.Moving = true;
			}
			else
			{
				this.spinner.Visibility = Visibility.Collapsed;
				this.spinner.Moving = false;
			}

			// Each icon maps to a style key, a message brush key and a detail brush key; Success
			// and Information keep the detail text grey.
			string iconKey, iconColorKey, backColorKey;
			switch (icon)
			{
				case MessageIcon.Success:
					(iconKey, iconColorKey, backColorKey) = ("successIcon", "success", "grayText");
					break;
				case MessageIcon.Information:
					(iconKey, iconColorKey, backColorKey) = ("infoIcon", "info", "grayText");
					break;
				case MessageIcon.Warning:
					(iconKey, iconColorKey, backColorKey) = ("warningIcon", "warning", "warning");
					break;
				case MessageIcon.Error:
					(iconKey, iconColorKey, backColorKey) = ("dangerIcon", "danger", "danger");
					break;
				default:
					(iconKey, iconColorKey, backColorKey) = ("", "", "");
					break;
			}
			// With no icon, the styles and brushes are cleared rather than set to defaults, so the
			// panel returns to its inherited look; the empty keys are never looked up.
			if (icon == MessageIcon.None)
			{
				this.iconBox.Visibility = Visibility.Collapsed;
				this.iconPath.ClearValue(Viewbox.StyleProperty);
				this.messageText.ClearValue(TextBlock.ForegroundProperty);
				this.messageDetail.ClearValue(TextBlock.ForegroundProperty);
			}
			else
			{
				this.iconBox.Visibility = Visibility.Visible;
				// FindResource throws if a key is missing from the resources in scope.
				this.iconPath.Style = (Style)FindResource(iconKey);
				this.messageText.Foreground = (Brush)FindResource(iconColorKey);
				this.messageDetail.Foreground = (Brush)FindResource(backColorKey);
			}

			this.messageText.Text = message;
			// Old inlines are cleared first; otherwise detail text from earlier messages would
			// pile up.
			this.messageDetail.Inlines.Clear();
			this.messageDetail.Inlines.AddRange(inlines);
		}

		public void ClearMessage()
		{
			ShowMessage(string.Empty, string.Empty, false, MessageIcon.None);
		}
	}
}
