using System;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpAdvanceTools;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for FactoryText.
	/// </summary>
	public class FactoryText : BaseFactory
	{
		// Itemtype of the unit that needs to be created
		private SlpItemType itemType;		
		public FactoryText(PanelDesign panel_design, SlpItemType item_type)
			: base (panel_design)
		{
			itemType = item_type;
		}
		/// <summary>
		/// Returns null when no print source or unit type fits, the unit cannot be created or the
		/// user cancels; each such path calls RemoveNullShape first.
		/// </summary>
		override public Shape CreateShape()
		{
			// Create the shape to be added to the panel
			Shape shape = new Shape(panelDesign);

			// First, we need some data from the database
			SlpPrintID print_id = GetPrintID(ref itemType);
			if (print_id == null || !panelDesign.CheckValidPrintID(print_id, itemType))
			{
				RemoveNullShape(shape);
				return null;
			}
 
			SlpUnitType unit_type = GetUnitType(itemType, print_id.m_nDefaultItemType);
			if(unit_type == null)
			{
				RemoveNullShape(shape);
				return null;
			}


            // Create new object for the new unit
            SlpLabelUnit unit = panelDesign.LabelFormat.CreateNewUnit(unit_type.m_nDefaultCode, unit_type, print_id.m_nPrintID);
			if (unit == null)
			{
				RemoveNullShape(shape);
				return null;
			}
			
			// Calculate the unit number in the label format
			int nValidUnitCount = 0;
			int nSeqNo = 0;

			// Only shapes holding a valid unit count; e.g. three valid units and one invalid give
			// nSeqNo 4.
			foreach (Shape ms in panelDesign.ShapeList)
			{
				if (ms.LabelUnit != null && ms.LabelUnit.m_bIsValid)
					nValidUnitCount++;
			}

			nSeqNo = nValidUnitCount + 1;

			// Create the property editor
			using (EditLabelUnit dlg = new EditLabelUnit())
            {
                dlg.m_SlpClient = panelDesign.m_SlpClient;
				dlg.m_nSeqNo = nSeqNo;
				dlg.m_aSubLabelNames = panelDesign.LabelFormat.m_aSubLabelNames;
				dlg.m_PrintID = print_id;
				dlg.m_UnitType = unit_type;			
				unit.SetInitProps(unit_type);	
				unit.SizeToFit(unit_type);			

				// Spans the two drag points; e.g. start (10,20) and end (110,60) give 100 by 40
				// before conversion to label coordinates.
				unit.m_Rect = panelDesign.LabelFormat.LPToLabP(new System.Drawing.Rectangle(ptStart.X, ptStart.Y, (ptEnd.X - ptStart.X), (ptEnd.Y - ptStart.Y)));		

				// Check rect
				System.Drawing.Size HeaderSize  = new System.Drawing.Size(panelDesign.LabelFormat.m_Header.m_nWidth, panelDesign.LabelFormat.m_Header.m_nHeight);
				unit.CheckRect(HeaderSize);
		
				
				// m_bInitLine is true only for this ResetRect and is cleared at once, so the
				// ResetRect after the dialog runs without it.
				unit.m_bInitLine = true;
                unit.ResetRect();
                unit.m_bInitLine = false;

				dlg.m_Unit = unit;
				dlg.m_LabelFormat = panelDesign.LabelFormat;
				dlg.m_aFieldTitle = panelDesign.GetActiveTextIdList(panelDesign.LabelFormat);

				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					RemoveNullShape(shape);
					return null;    // User does not want to define the unit
				}
				
				dlg.m_Unit.m_aEmzTitles = panelDesign.GetActiveTextIdList(panelDesign.LabelFormat);
				dlg.m_Unit.RefreshRect();
				dlg.m_Unit.OnImport();
				unit.SizeToFit(unit_type);
				
				
				// CheckRect
				dlg.m_Unit.CheckRect(HeaderSize);	
				dlg.m_Unit.ResetRect();
	
				// A unit at left 9999 or more is still added but marked invalid, so later sequence
				// numbers skip it.
				if (dlg.m_Unit.m_Rect.Left >= 9999)
					dlg.m_Unit.m_bIsValid = false;
	
				shape.LabelUnit = dlg.m_Unit;
				shape.SetShapeSize();
	
				panelDesign.LabelFormat.m_aUnits.Add(dlg.m_Unit);
				panelDesign.m_bIsModified = true;
			}
            return shape;
		}

		/// <summary>
		/// Acts only while the shape has no unit. It drops the last ShapeList entry, whichever
		/// shape that is, and steps CurrentShapeId back but not below 0.
		/// </summary>
		private void RemoveNullShape(Shape shape)
		{
			if (shape.LabelUnit == null)
			{
				panelDesign.ShapeList.RemoveAt(panelDesign.ShapeList.Count - 1);

				if (panelDesign.DesignLayout.CurrentShapeId > 0)
					panelDesign.DesignLayout.CurrentShapeId--;
			}
                
        }

		// Get the first unit type that matches the item type and item code
		private SlpUnitType GetUnitType(SlpItemType itemType, int nItemCode)
		{
			foreach (SlpUnitType ut in panelDesign.SetupLabel.m_aUnitTypes)
			{
				if (ut.m_nItemType == itemType)
				{
					if (itemType == SlpItemType.UNIT_TYPE_PRL)	// PRL doesn't have unit type.  The default UnitType 0
						return ut;
					if (ut.m_nDefaultCode == nItemCode)
						return ut;

				}
			}

			return null;
		}

		// To get SlpPrintID for ITEM_TYPE_LABELS NONID_SPECIFIC_ITEM_TYPES
		// If there are more than one PrintID and defaultType, select one for each list
		private SlpPrintID GetPrintID(ref SlpItemType itemType)
		{
			// Returns null when nothing matches or the user cancels. Except for PRL, the chosen
			// default item type is written into m_nDefaultItemType of the returned entry.
			ArrayList matchPrintIDs = new ArrayList();

			// PRL takes the first print source without asking; m_aPrintIDs must not be empty.
			if (itemType == SlpItemType.UNIT_TYPE_PRL)
				return (SlpPrintID)panelDesign.SetupLabel.m_aPrintIDs[0];

			if (panelDesign.LabelFormat.IsNonIdSpecificItemType(itemType) )
			{
                // This is the SetupLabel list itself, not a copy, so nothing below may add to it.
                matchPrintIDs = panelDesign.SetupLabel.m_aPrintIDs;		
			}
			else
			{
				foreach (Teltavik.Slp.ScaleDb.SlpPrintID printId in panelDesign.SetupLabel.m_aPrintIDs)
				{
					if (CheckUnitType(printId, itemType))
						matchPrintIDs.Add(printId);
				}
			}

			if (matchPrintIDs.Count <= 0)
				return null;
				
			SlpPrintID print_id;

			// A single match asks only when its own default item type list has several entries;
			// that list must not be empty.
			if (matchPrintIDs.Count == 1)
			{
				if (((SlpPrintID)matchPrintIDs[0]).m_aDefaultItemTypeList.Count > 1)
				{
					using (SelectPrintId dlg = new SelectPrintId(SelectPrintId.SelectType.DefaultItemType))
                    {
                        dlg.m_aDefaultItemTypes = ((SlpPrintID)matchPrintIDs[0]).m_aDefaultItemTypeList;
						dlg.m_aUnitTypes = panelDesign.SetupLabel.m_aUnitTypes;
					
						if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK || dlg.m_SelectedDefaultItemType < 0)
							return null;    // User does not want to define the unit

						((SlpPrintID)matchPrintIDs[0]).m_nDefaultItemType = dlg.m_SelectedDefaultItemType;
					}
					
				}
				else
					((SlpPrintID)matchPrintIDs[0]).m_nDefaultItemType = (int)((SlpPrintID)matchPrintIDs[0]).m_aDefaultItemTypeList[0];

				return(SlpPrintID)matchPrintIDs[0];
			}

			using (SelectPrintId dlg = new SelectPrintId(SelectPrintId.SelectType.PrintId))
			{
				dlg.m_aPrintIDs = matchPrintIDs;
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK || dlg.m_SelectedPrintID == null)
					return null;    // User does not want to define the unit

				print_id = dlg.m_SelectedPrintID;
			}

			ArrayList defaultItemTypes = new ArrayList();
			if (panelDesign.LabelFormat.IsNonIdSpecificItemType(itemType) )
			{
				foreach (SlpUnitType ut in panelDesign.SetupLabel.m_aUnitTypes)
				{
					if (ut.m_nItemType == itemType)
					{
						defaultItemTypes.Add(ut.m_nDefaultCode);
					}
				}
			}
			else
			{
				defaultItemTypes = print_id.m_aDefaultItemTypeList;	
			}

			if (defaultItemTypes.Count > 1)
			{
				using (SelectPrintId dlg = new SelectPrintId(SelectPrintId.SelectType.DefaultItemType))
                {
                    dlg.m_aDefaultItemTypes = defaultItemTypes;
					dlg.m_aUnitTypes = panelDesign.SetupLabel.m_aUnitTypes;
					
					if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK || dlg.m_SelectedDefaultItemType < 0)
						return null;    // User does not want to define the unit

					print_id.m_nDefaultItemType = dlg.m_SelectedDefaultItemType;
				}
			}
			else
				print_id.m_nDefaultItemType = (int)defaultItemTypes[0];

			// Mirrors CheckUnitType: a CPB whose chosen code belongs to a TEXT unit type becomes
			// TEXT for the caller.
			if (itemType == ScaleDb.SlpItemType.UNIT_TYPE_CPB)
			{
				SlpUnitType ut = panelDesign.SetupLabel.GetUnitType(print_id.m_nDefaultItemType);
				if (ut != null&& ut.m_nItemType == ScaleDb.SlpItemType.UNIT_TYPE_TEXT)
					itemType = ScaleDb.SlpItemType.UNIT_TYPE_TEXT;
			}

			return print_id;
		}
		// Check if the PrintId contains Label item that matches the item type
		private bool CheckUnitType(SlpPrintID printId, SlpItemType itemType)
		{
			foreach (SlpUnitType ut in panelDesign.SetupLabel.m_aUnitTypes)
			{
				if (printId.m_aDefaultItemTypeList.Contains (ut.m_nDefaultCode) && ut.m_nItemType == itemType)
					return true;

                // For conversion purpose: CPB should be treated the same as Text in printid 
				if (itemType == SlpItemType.UNIT_TYPE_CPB && ut.m_nItemType == SlpItemType.UNIT_TYPE_TEXT && printId.m_aDefaultItemTypeList.Contains (ut.m_nDefaultCode) )
					return true;
			}

			return false;
		} 
	}
}
