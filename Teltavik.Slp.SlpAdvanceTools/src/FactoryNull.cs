// Pointer tool of the label designer (written from its callers in this part).
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>The pointer tool: it makes no shape, its rectangle only selects.</summary>
	public class FactoryNull : BaseFactory
	{
		public FactoryNull(PanelDesign panel_design)
			: base(panel_design)
		{
		}

		public override Shape CreateShape()
		{
			return null;
		}
	}
}
