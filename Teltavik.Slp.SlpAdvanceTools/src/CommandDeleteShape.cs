/*
 * Makes deleting shapes undoable: Do calls DeleteSelf on each listed shape and Undo calls ShowSelf
 * on the same ids, looking each shape up again by id.
 */
using System.Collections;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandDeleteShape : Command
	{

		public CommandDeleteShape(PanelDesign panel_design, ArrayList id_list)
			:base(panel_design, id_list)
		{
		}
		
		public override void Do()
		{
			base.Do();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
					//找到这个图形在panelDesign中的Id对应的图形
				temp_shape.DeleteSelf();
			}
		}
		
		public override void Undo()
		{
			base.Undo();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.ShowSelf();
			}
		}

	}
}
