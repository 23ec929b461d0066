/*
 * Exposes a HoverButton as a ControlAdapter<T>. Reads go through the supplied getter and writes
 * through the supplied setter, and activation of the button is reported as a content change.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal sealed class HoverButtonAdapter<T> : ControlAdapter<T>
    {
        private readonly HoverButton _button;
        private readonly Func<HoverButton, T> _getValue;
        private readonly Action<T> _setValue;

        public HoverButtonAdapter(HoverButton button, Func<HoverButton, T> getValue, Action<T> setValue)
        {
            if (button == null)
                throw new ArgumentNullException(nameof(button));
            _getValue = getValue;
            _setValue = setValue;
            _button = button;
            _button.ActiveChanged += OnActived;
        }

        /// <summary>
        /// Only a switch to active reports a value. Deactivating the button raises ActiveChanged
        /// but produces no content change.
        /// </summary>
        private void OnActived(object sender, EventArgs e)
        {
            if (_button.Active)
            {
                OnContentChanged(_getValue(_button));
            }
        }

        protected override void SetValueImpl(T value) => _setValue(value);

        /// <summary>
        /// Unsubscribing here lets the button stop calling this adapter.
        /// </summary>
        public override void Dispose() => _button.ActiveChanged -= OnActived;
    }
}
