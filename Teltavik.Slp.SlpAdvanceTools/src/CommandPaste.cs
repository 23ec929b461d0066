/*
 * Places pasted shapes as an undoable step: Do shifts the whole group so its smallest Left and
 * smallest Top land on zero, then shows each shape and brings it to the front; Undo deletes them
 * again.
 */
using System.Collections;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandPaste : Command 
	{
		public CommandPaste(PanelDesign panel_design, ArrayList id_list):base(panel_design,id_list)
		{

		}
		
		
		public override void Do()
		{
			base.Do();
				
			// Starting at int.MaxValue lets the first shape set both minima; shapes at Left 30,
			// Top 50 and Left 10, Top 80 give minLeft 10 and minTop 50, ending at (20, 0) and (0,
			// 30).
			int minTop = int.MaxValue, minLeft = int.MaxValue;
			Shape temp_shape;
			//一开始就把变量minTop和minLeft赋上了最大值
			foreach (int Id in idList)
			{   //这里接受的idList，就是最上面的idList,类似于将例如{1,2,3}赋给idList
				temp_shape = GetShapeFromId(Id);
					//依次取出1,2,3这样的list中的值，传入GetShapeFromId，也就是寻找panelDesign中有没有Id为对应数值的Shape
				if (temp_shape.Top < minTop)
				{
					minTop = temp_shape.Top;   //依次重置minTop,minLeft
				}
				if (temp_shape.Left < minLeft)
				{
					minLeft = temp_shape.Left;
				}
			}
			foreach (int id in idList)
			{
				temp_shape = GetShapeFromId(id);
				temp_shape.Top -= minTop;
				temp_shape.Left -= minLeft;
				temp_shape.ShowSelf();
				temp_shape.BringToFront();
			}
		}
		
		public override void Undo()
		{
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.DeleteSelf();
			}
		}

	}
}
