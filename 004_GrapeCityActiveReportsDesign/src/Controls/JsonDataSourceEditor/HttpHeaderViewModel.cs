/*
 * Holds one editable HTTP header name and value pair; each setter stores its value and raises a
 * change notification for that property.
 */
namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
	using GrapeCity.ActiveReports.Design.Win.Internal;

	internal class HttpHeaderViewModel : ViewModelBase
	{
		private string _name;
		private string _value;

		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				OnPropertyChanged("Value");
			}
		}
	}
}
