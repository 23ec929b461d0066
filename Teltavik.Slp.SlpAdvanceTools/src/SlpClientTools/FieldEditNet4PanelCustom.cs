// Field editor panel for Net4 scale settings of the Teltavik.Slp.SlpClientTools controls,
// written from its callers in this part: the FieldEditPanelCustom layout and events.
namespace Teltavik.Slp.SlpClientTools
{
	public class FieldEditNet4PanelCustom : FieldEditPanelCustom
	{
	}
}
