/*
 * Adds INotifyPropertyChanged support to DesignAxis. A setter passes a lambda such as () => Name,
 * the property name is read from the lambda's member access, and the event is raised with that
 * name and this axis as the sender.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed partial class DesignAxis
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged<T>(Expression<Func<T>> changedProperty)
        {
            // The cast requires the lambda body to be a plain member access; () => Name gives
            // "Name", while a body such as a method call would throw InvalidCastException.
            var name = ((MemberExpression)changedProperty.Body).Member.Name;
            OnPropertyChanged(new PropertyChangedEventArgs(name));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber that detaches between the
            // null check and the call cannot make the invocation hit null.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, e);
        }
    }
}
