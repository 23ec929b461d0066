/*
 * Keeps a condition string unchanged and read-only through _condition, and serves as both the
 * conditional and the general point-path expression type; the constructor stores the text without
 * checking it.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	///  "_condition": must start with "="
	/// </summary>
	public class _DataPointPointPathConditionalExpression: IDataPointPointPathConditionalExpression, IDataPointPointPathExpression
	{
		private string conditionText;
		public _DataPointPointPathConditionalExpression(/** @type {string} */ string condition)
		{
			_condition = condition;
		}
		public string _condition { get { return conditionText; } private set { conditionText = value; } }
	}
}
