/*
 * Makes showing shapes undoable: Do calls ShowSelf on each listed shape and Undo calls DeleteSelf,
 * each after the base call flags the layout as modified.
 */
using System.Collections;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandShowShape : Command
	{

		public CommandShowShape(PanelDesign panel_design, ArrayList id_list)
			:base(panel_design, id_list)
		{
		}
		
		public override void Do()
		{
			base.Do();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.ShowSelf();
			}
		}
		
		public override void Undo()
		{
			base.Undo();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.DeleteSelf();
			}
		}

	}
}
