/*
 * Resizes and repositions a set of label shapes as one undoable step. The constructor records each
 * shape's current rectangle, converted from label units to panel coordinates and keyed by id. Do
 * gives every listed shape the same new location and size, and Undo puts back each recorded
 * rectangle. In both directions the panel rectangle is written to the label unit through LPToLabP,
 * checked against the label header's width and height, and reset, so the control and its label
 * unit stay in step.
 */
using System.Collections;
using System.Drawing;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class CommandChangeSize : Command
	{
		private Point	oldLocation;	//原来的位置
		private Point	newLocation;	//现在的位置
		private Size	newSize;		//新的大小
		private Size	oldSize;		//旧的大小
		private Hashtable	oldRects = new Hashtable();	//每个图形原来的矩形
		
		public CommandChangeSize(PanelDesign panel_design, ArrayList id_list, Point new_location, Size new_size)
			:base(panel_design, id_list)
		{
			newLocation = new_location;
			newSize = new_size;
			
			// The old rectangle of every shape is kept by id, so Undo restores each shape
			// to its own location and size.
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);   //这个函数获得并返回了panelDesign中id为图形的Id的图形
				
				Rectangle temp = panelDesign.LabelFormat.LabPToLP(temp_shape.LabelUnit.m_Rect);
				   //存储该图形原本的长宽尺寸
				oldLocation = temp.Location;  
				oldSize = temp.Size;				
				oldRects[id] = temp;
			}
		}
		
		public override void Do()
		{
			base.Do();
			foreach (int id in idList)
			{
				Shape temp_shape = GetShapeFromId(id);   //这个函数获得并返回了panelDesign中id为图形的Id的图形				
				Rectangle temp = new Rectangle(newLocation, newSize);
					//用现在列表的Location和Size来创建一个临时的图形
				temp_shape.Location = temp.Location;
				temp_shape.Size = temp.Size;
				temp_shape.Invalidate();
					//然后打算把这个临时图形的矩形重塑一遍后，再上传到temp_shape对应的Label的矩形里面
				temp_shape.LabelUnit.m_Rect = panelDesign.LabelFormat.LPToLabP(
					new Rectangle(newLocation, newSize));
				temp_shape.LabelUnit.CheckRect(
					new Size(panelDesign.LabelFormat.m_Header.m_nWidth, 
					panelDesign.LabelFormat.m_Header.m_nHeight));  
					//判定这个满足规定 ，将修改后的又再放入原panelDesign的长宽尺寸重新转化
					 
				temp_shape.LabelUnit.ResetRect();
				
				
				// The label rectangle is read back after CheckRect and ResetRect so the control
				// shows whatever those calls adjusted, not simply the requested size.
				temp = panelDesign.LabelFormat.LabPToLP(temp_shape.LabelUnit.m_Rect);
				temp_shape.Location = temp.Location;
				temp_shape.Size = temp.Size;
				temp_shape.Invalidate();
				
				panelDesign.m_bIsModified = true;
			}
		}
		
		public override void Undo()
		{
			base.Undo();
			foreach (int id in idList )
			{
				Shape temp_shape = GetShapeFromId(id);
				// Every id in idList was stored by the constructor, so each shape gets its own
				// rectangle from before the change.
				Rectangle temp = (Rectangle)oldRects[id];
				temp_shape.Location = temp.Location;
				temp_shape.Size = temp.Size;
				temp_shape.Invalidate();
				
				temp_shape.LabelUnit.m_Rect = panelDesign.LabelFormat.LPToLabP(
					temp);
				temp_shape.LabelUnit.CheckRect(
					new Size(panelDesign.LabelFormat.m_Header.m_nWidth, 
					panelDesign.LabelFormat.m_Header.m_nHeight));
					 
				temp_shape.LabelUnit.ResetRect();
				

				panelDesign.m_bIsModified = true;
			}
		}
	}
}
