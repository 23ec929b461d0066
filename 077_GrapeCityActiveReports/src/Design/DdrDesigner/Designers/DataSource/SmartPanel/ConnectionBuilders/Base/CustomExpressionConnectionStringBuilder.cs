using System.Collections;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	/// <summary>
	/// Connection-string builder for an expression-based connection string. It only stores the
	/// expression and returns it as the built string. It exposes no keys, so lookups return empty
	/// and edits do nothing.
	/// </summary>
	internal class CustomExpressionConnectionStringBuilder : ICustomConnectionStringBuilder
	{
		private ExpressionInfo _expressionConnectionString;

		string ICustomConnectionStringBuilder.BuildConnectionString()
		{
			// A null or empty expression yields ExpressionInfo.EmptyString. Any other expression
			// is converted to string through ExpressionInfo's explicit conversion.
			return (string)(_expressionConnectionString == null || _expressionConnectionString.IsEmptyString ? ExpressionInfo.EmptyString : _expressionConnectionString);
		}

		bool ICustomConnectionStringBuilder.ContainsKey(string propertyName)
		{
			return false;
		}

		AlternativeKeysComparer ICustomConnectionStringBuilder.GetKeyComparer()
		{
			// Empty key lists, so GetKeyType classifies every key as Default.
			return new AlternativeKeysComparer(new string[] { }, new string[] { });
		}

		string ICustomConnectionStringBuilder.GetValueByKey(string checkedKey)
		{
			return string.Empty;
		}

		IDictionary ICustomConnectionStringBuilder.GetValues()
		{
			return new Dictionary<string, string>();
		}

		bool ICustomConnectionStringBuilder.RemoveKey(string checkedKey)
		{
			return false;
		}

		void ICustomConnectionStringBuilder.SetConnectionString(ExpressionInfo connStr)
		{
			_expressionConnectionString = connStr;
		}

		/// <summary>
		/// Key updates are ignored, which leaves the stored expression as the only state.
		/// </summary>
		void ICustomConnectionStringBuilder.UpdateKey(string value, string key)
		{
		}
	}
}
