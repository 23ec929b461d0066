/*
 * Base of the panel's undoable edits: each command keeps its own copy of the affected shape ids,
 * and Do and Undo both flag the layout and panel as modified before a subclass finds its shapes by
 * id.
 */
using System.Collections;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	abstract public class Command
	{
		protected PanelDesign	panelDesign;		//设计区
		protected ArrayList	idList;			//被操作图形的Id列表
		
		public Command(PanelDesign panel_design, ArrayList id_list)
		{
			idList = new ArrayList();
			foreach (int i in id_list)
				idList.Add(i);
				
			panelDesign = panel_design;
		}
		
		public virtual void Do()
		{
			panelDesign.DesignLayout.ModifyFlag = true;
			panelDesign.m_bIsModified = true;
		}
		
		public virtual void Undo()
		{
			panelDesign.DesignLayout.ModifyFlag = true;
			panelDesign.m_bIsModified = true;
		}
		
		/// <summary>
		/// Searches the panel's shape list in order and returns the first shape with this id, or
		/// null if none has it.
		/// </summary>
		protected Shape GetShapeFromId(int id)
		{
			Shape temp_shape = null;
			foreach (Shape s in panelDesign.ShapeList)
			{
				if (s.ShapeId == id)
				{
					temp_shape = s;
					break;
				}				
			}
			return temp_shape;
		}		

	}
}
