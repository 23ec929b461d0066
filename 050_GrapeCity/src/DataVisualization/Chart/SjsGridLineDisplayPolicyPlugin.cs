/*
 * Acts as its own grid-line display policy. The builder method returns this same instance, and the
 * policy shows grid lines only when the render context is not rendering labels. The axis position
 * is never consulted.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// SjsGridLineDisplayPolicyPlugin.
	/// </summary>
	public class SjsGridLineDisplayPolicyPlugin : IGridLineDisplayPolicy,
		IGridLineDisplayPolicyBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public
		SjsGridLineDisplayPolicyPlugin()
		{
			// Fixed plugin identity: the type string marks this as a grid-line display policy
			// builder, and its priority is 0.
			name = "SjsGridLineDisplayPolicyPlugin";
			type = "GridLineDisplayPolicyBuilder";
			priority = 0;
		}

		/// <summary>
		/// _shouldDisplay
		/// </summary>
		public bool
		_shouldDisplay(GrapeCity.DataVisualization.Options.AxisPosition axisPosition, IRenderContext context)
		{
			// The result is simply the inverse of _renderLabel, so both axis positions get the
			// same answer.
			if (!context._renderLabel)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// _buildGridLineDisplayPolicy
		/// </summary>
		public IGridLineDisplayPolicy
		_buildGridLineDisplayPolicy()
		{
			// No new object is built; the plugin itself is the policy.
			return this;
		}

		/// <summary>
		/// name
		/// </summary>
		public string name
		{
			private set;
			get;
		}

		/// <summary>
		/// type
		/// </summary>
		public string type
		{
			private set;
			get;
		}

		/// <summary>
		/// priority
		/// </summary>
		public double priority
		{
			private set;
			get;
		}

		/// <summary>
		/// queryInterface
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			// Only the exact string "IPlugin" yields this object; any other name returns null,
			// including the other interfaces this class implements.
			if(name == "IPlugin")
			{
				return this;
			}
			return null;
		}
	}
}
