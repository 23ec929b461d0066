using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.ActiveReports.Framework.Behaviors;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
    /// <summary>
    /// A <see cref="Behavior{T}">TextBox behavior</see> that updates its bound source when user hits Enter key after modifying the content of the
    /// TextBox.
    /// </summary>
    public class UpdateSourceOnKeyPress : Behavior<TextBox>
    {
        /// <summary>
        /// Provides a way to change preferred binding update mode.
        /// </summary>
        public static readonly DependencyProperty UpdateOnProperty = DependencyProperty.Register("UpdateOn", typeof(UpdateOnPress), typeof(UpdateSourceOnKeyPress), new PropertyMetadata(UpdateOnPress.EnterKey));

        /// <summary>
        /// Provides a way to change preferred binding update mode.
        /// </summary>
        public UpdateOnPress UpdateOn
        {
            get { return (UpdateOnPress)GetValue(UpdateOnProperty); }
            set { SetValue(UpdateOnProperty, value); }
        }

        /// <summary>
        /// Implements Enter key handling.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="keyEventArgs">Event parameters.</param>
        private void HostOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // In EnterKey mode the bound source is written only on Enter; typing alone leaves the
            // binding untouched.
            if (UpdateOn != UpdateOnPress.EnterKey)
            {
                return;
            }

            var textBox = (sender) as FrameworkElement;
            if (textBox != null)
            {
                if (keyEventArgs.Key == Key.Enter)
                {
                    // Assumes the Text binding exists; without a binding GetBindingExpression
                    // returns null and this throws.
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Handles all key events.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="keyEventArgs">Event parameters.</param>
        private void HostOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            if (UpdateOn != UpdateOnPress.AnyKey)
            {
                return;
            }

            var textBox = (sender) as FrameworkElement;
            if (textBox != null)
            {
                // Pushes on key up, after the key has already changed Text.
                textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        protected override void Attach(TextBox host)
        {
            host.KeyDown += HostOnKeyDown;
            host.KeyUp += HostOnKeyUp;
        }

        protected override void Detach(TextBox host)
        {
            host.KeyDown -= HostOnKeyDown;
            host.KeyUp -= HostOnKeyUp;
        }

        public enum UpdateOnPress
        {
            EnterKey,
            AnyKey
        }
    }
}
