using System.Globalization;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The expression context of a data API request (declared nowhere: written from ConnectionTester, which evaluates a
	/// connection string's expressions in it): the request's parameter values as the report's Parameters collection.
	/// </summary>
	internal class ParametersContext : IExpressionContext
	{
		private readonly Parameters _parameters;

		public ParametersContext(Parameter[] parameters)
		{
			_parameters = new Parameters { AllParameters = parameters };
		}

		public CultureInfo Culture => CultureInfo.CurrentCulture;

		public object GetValue(string name) => name == "Parameters" ? _parameters : null;

		public object Invoke(string name, object[] args) => null;
	}
}
