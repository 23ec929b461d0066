/*
 * Keeps keyboard focus on the view-report button of the parameters template. A focus-catcher
 * button passes any focus it gets on to that button. When the view-report button becomes disabled,
 * focus is parked on the catcher instead.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;

	[DesignTimeVisible(false)]
	public class ParametersPanel : Control
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParametersPanel" /> class.
		/// </summary>
		public ParametersPanel()
		{
			DefaultStyleKey = typeof(ParametersPanel);
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var focusCatcher = GetTemplateChild("FocusCatcher") as Button;
			// If either named part is missing, neither handler is wired.
			if (focusCatcher == null) return;

			var viewReportButton = GetTemplateChild("ViewReportButton") as Button;
			if (viewReportButton == null) return;

			focusCatcher.GotFocus += (sender, args) =>
			{
				viewReportButton.Focus();
			};

			viewReportButton.IsEnabledChanged +=
				(sender, args) =>
				{
					if (!(bool)args.NewValue)
						focusCatcher.Focus();
				};
		}
	}
}
