// Field editor panel for Uni7 scale settings of the Teltavik.Slp.SlpClientTools controls,
// written from its callers in this part: the FieldEditPanelCustom layout and events.
namespace Teltavik.Slp.SlpClientTools
{
	public class FieldEditUni7PanelCustom : FieldEditPanelCustom
	{
	}
}
