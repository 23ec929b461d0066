/*
 * Wraps an InteractiveFilter for design-time editing and exposes its expression, display name and
 * control set. Each property is read and written through a property descriptor built once in the
 * constructor, which carries localized display name and description attributes. The getters and
 * setters apply these descriptors to the wrapped component. ToString builds the label shown for
 * the filter from these values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class InteractiveFilterDesigner : ItemDesignerBase<InteractiveFilter>
		, INotifyPropertyChanged
	{
		private readonly PropertyDescriptor _expressionProperty;
		private readonly PropertyDescriptor _displayNameProperty;
		private readonly PropertyDescriptor _controlsProperty;

		public InteractiveFilterDesigner(InteractiveFilter component)
			: base(component)
		{
			// The expression descriptor also gets a type converter, so it is edited through the
			// fields-list expression converter rather than the default one.
			_expressionProperty = ComponentProperty(x => x.Expression,
				new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)),
				new DisplayNameAttribute(CommonResources.PropertyInteractiveFilter_ExpressionDisplayName),
				new DescriptionAttribute(CommonResources.PropertyInteractiveFilter_ExpressionDescription));
			_displayNameProperty = ComponentProperty(x => x.DisplayName,
				new DisplayNameAttribute(CommonResources.PropertyInteractiveFilter_DisplayNameDisplayName),
				new DescriptionAttribute(CommonResources.PropertyInteractiveFilter_DisplayNameDescription));
			_controlsProperty = ComponentProperty(x => x.Controls,
				new DisplayNameAttribute(CommonResources.PropertyInteractiveFilter_ControlsDisplayName),
				new DescriptionAttribute(CommonResources.PropertyInteractiveFilter_ControlsDescription));
		}

		public Enterprise.Data.Expressions.ExpressionInfo Expression
		{
			// The value comes back as object from the descriptor and is cast to the exposed type.
			get { return (Enterprise.Data.Expressions.ExpressionInfo) _expressionProperty.GetValue(Component); }
			set { _expressionProperty.SetValue(Component, value); }
		}

		public string DisplayName
		{
			get { return (string) _displayNameProperty.GetValue(Component); }
			set { _displayNameProperty.SetValue(Component, value); }
		}

		public FilterControls Controls
		{
			get { return (FilterControls) _controlsProperty.GetValue(Component); }
			set { _controlsProperty.SetValue(Component, value); }
		}

		public event PropertyChangedEventHandler? PropertyChanged;

		private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public override string? ToString()
		{
			// With no display name set, the label falls back to a shortened form of the expression
			// text.
			var name = string.IsNullOrEmpty(DisplayName) ? DesignerUtilities.ShortenDisplayText((string) Expression) : DisplayName;
			// None is shown as All. For example, DisplayName "Region" with Controls None gives
			// "Region (All)", while Controls set to a specific value shows that value.
			var controls = Controls == FilterControls.None ? FilterControls.All : Controls;
			return $"{name} ({controls})";
		}
	}
}
