/*
 * Disables shapes reversibly: Do hides each listed shape and, if it has a label unit, marks the
 * unit invalid and sets its LIF_RIB_NO property to 9999; Undo does the opposite.
 */
using System.Collections;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandDisableShape : Command
	{
		public CommandDisableShape(PanelDesign panel_design, ArrayList id_list )
			:base(panel_design, id_list)
		{
		}
		
		public override void Do()
		{
			base.Do();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.Visible = false;
				// A shape without a label unit only has its visibility changed.
				if (temp_shape.LabelUnit != null)
				{
					temp_shape.LabelUnit.m_bIsValid = false;
					temp_shape.LabelUnit.SetPropByType(SlpLabelProp.LIF_RIB_NO, 9999);
				}
			}
		}
		
		public override void Undo()
		{
			base.Undo();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.Visible = true;
				if (temp_shape.LabelUnit != null)
				{
					temp_shape.LabelUnit.m_bIsValid = true;
					// Undo writes 0 here, whatever the property held before Do.
					temp_shape.LabelUnit.SetPropByType(SlpLabelProp.LIF_RIB_NO, 0);
				}
			}
		}
	}
}
