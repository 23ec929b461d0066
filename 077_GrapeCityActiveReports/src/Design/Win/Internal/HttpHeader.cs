/*
 * One name/value pair of an HTTP header that the view can edit; both setters raise change
 * notification through SetProperty.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class HttpHeader : ActiveModel
    {
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(() => Name, ref _name, value);
        }

        private string _value;
        public string Value
        {
            get => _value;
            set => SetProperty(() => Value, ref _value, value);
        }

    }
}
