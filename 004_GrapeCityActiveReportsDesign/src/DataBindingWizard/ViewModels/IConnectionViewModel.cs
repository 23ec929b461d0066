/*
 * Declares a connection step that raises property change notifications and exposes the connection
 * as a string, as an expression and through a next-step flag.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IConnectionViewModel : INotifyPropertyChanged
	{
		string ConnectionString { get; }

		ExpressionInfo ConnectionExpression { get; }

		bool CanGoNext { get; }
	}
}
