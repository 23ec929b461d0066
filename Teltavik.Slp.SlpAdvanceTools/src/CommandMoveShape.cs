/*
 * Moves a set of shapes by a fixed offset as one undoable step. Do adds moveX and moveY to each
 * shape's Left and Top. It then writes the moved control rectangle into the label unit through
 * LPToLabP, checks it against the label header's size and resets it. Undo subtracts the same
 * offsets and repeats that sync.
 */
using System.Collections;
using System.Drawing;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandMoveShape : Command
	{
		private int moveX;		//水平方向移动量
		private int moveY;		//垂直方向移动量

		
		public CommandMoveShape(PanelDesign panel_design, ArrayList id_list, int move_x, int move_y)
			:base(panel_design, id_list)
		{
			moveX = move_x;
			moveY = move_y;
		}
		
		public override void Do()
		{
			base.Do();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				temp_shape.Left += moveX;
				temp_shape.Top += moveY;
				temp_shape.Invalidate();
				temp_shape.LabelUnit.m_Rect = panelDesign.LabelFormat.LPToLabP(
					new Rectangle(temp_shape.Location, temp_shape.Size));
				temp_shape.LabelUnit.CheckRect(
					new Size(panelDesign.LabelFormat.m_Header.m_nWidth, 
					panelDesign.LabelFormat.m_Header.m_nHeight));
				temp_shape.LabelUnit.ResetRect();
				panelDesign.m_bIsModified = true;
			}
		}
		
		public override void Undo()
		{
			base.Undo();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);
				// Undo works from the current position: Left 40 with moveX 10 becomes 50 in Do and
				// 40 again here, provided nothing moved it in between.
				temp_shape.Left -= moveX;
				temp_shape.Top -= moveY;
				temp_shape.Invalidate();
				temp_shape.LabelUnit.m_Rect = panelDesign.LabelFormat.LPToLabP(
					new Rectangle(temp_shape.Location, temp_shape.Size));
				temp_shape.LabelUnit.CheckRect(
					new Size(panelDesign.LabelFormat.m_Header.m_nWidth, 
					panelDesign.LabelFormat.m_Header.m_nHeight));
				temp_shape.LabelUnit.ResetRect();
				panelDesign.m_bIsModified = true;
			}
		}
	}
}
