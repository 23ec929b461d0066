/*
 * A templated control for picking several values of a report parameter, which reacts to mouse
 * releases inside its option list. A release on an option's check box moves the list box selection
 * to that option's Index. A release on the option's surrounding border flips the option's Selected
 * flag instead. The list box is looked up by name whenever the template is applied.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using GrapeCity.Viewer.Common.ViewModel;

	[TemplatePart(Name = OptionsBox, Type = typeof(ListBox))]
	[DesignTimeVisible(false)]
	public class MultivalueParameterEditor : Control
	{
		private const string OptionsBox = "OptionsBox";

		private ListBox _optionsBox;

		/// <summary>
		/// Create MultivalueParameterEditor.
		/// </summary>
		public MultivalueParameterEditor()
		{
			DefaultStyleKey = typeof(MultivalueParameterEditor);
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_optionsBox = GetTemplateChild(OptionsBox) as ListBox;
		}

		/// <inheritdoc />
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonUp(e);

			ParameterOptionViewModel parameterOption;

			if (e.OriginalSource is CheckBox checkBox)
			{
				parameterOption = checkBox.DataContext as ParameterOptionViewModel;
				if (parameterOption == null)
					return;

				_optionsBox.SelectedIndex = parameterOption.Index;
			}
			else if (e.OriginalSource is Border border)
			{
				var contentPresenter = border.Child as ContentPresenter;
				if (contentPresenter == null)
					return;

				// The border is treated as an option only when its child presenter holds a
				// ParameterOptionViewModel; any other content is ignored.
				parameterOption = contentPresenter.Content as ParameterOptionViewModel;
				if (parameterOption == null)
					return;

				parameterOption.Selected = !parameterOption.Selected;
			}
		}
	}
}
