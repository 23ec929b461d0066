/*
 * Adds three private helpers to MainForm for its tree of menu nodes. The first turns a node's
 * display text into a yes/no answer by matching it against a fixed list of names. The second opens
 * or closes a group node according to the NodeInfo held in its Tag. The third sets a node's font
 * and colors from its NodeInfo type. The helpers keep no state of their own and need no particular
 * call order; they read only their arguments and the shared Font and SlpColor settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.Behavior;
using Teltavik.Slp.UI.WinControls;

namespace SlpMain
{
	public partial class MainForm : FormEx, IParentForm
	{
        /// <summary>
        /// Returns false only when sNodeName exactly matches one of the listed names, and true for
        /// every other string, so any name left out of the list counts as supported. Matching is
        /// ordinal and case-sensitive, so "Price changes" returns true while "Price Changes"
        /// returns false. A null name matches no case and also returns true.
        /// </summary>
        private bool IsSupportedIZOnly(string sNodeName)
        {
            bool b = true;

            switch (sNodeName)
            {
                case "Add/Modify/Delete PLUs":
                case "Price Changes":
                case "Campaigns":
                case "Batch Price Changes":
                case "Batch Mode":
                case "Extra Message1":
                case "Extra Message2":
                case "Extra Message3":
                case "Coupon":
                case "Comment":
                case "Free Message1":
                case "Free Message2":
                case "Free Message3":
                case "Free Message4":
                case "Free Message5":
                case "Free Message6":
                case "Free Message7":
                case "Free Message8":
                case "Free Message9":
                case "Free Message10":
                case "Free Message11":
                case "Free Message12":
                case "Free Message13":
                case "Free Message14":
                case "Free Message15":
                case "Ingredients":
                case "Free Message Name":
                case "Storage Temperature":
                case "Storage Instructions":
                case "POP Message":
                case "Origin":
                case "Advertisement Messages":
                case "Planner(Scheduler)":
                case "Operators":
                case "Store Setting":
                case "Department Names":
                case "Group Names":
                case "WM4000 Trays":
                case "WM-NANO Trays":
                case "WM-AI Trays":
                case "WM-MICRO Trays":
                case "Unit Type":
                case "Menu Protect":
                case "Currency":
                case "Tax":
                case "Scheme Table":
                case "Gen Table":
                case "Lookup Table":
                case "Cooking Time":
                case "Stamp Price":
                case "Currency Convert":
                case "Mince Traceability Data":
                case "Receipt Description":
                case "Label Batch Printing":
                case "RankMaster":
                case "CustomerAccount":
                case "Traceability Data":
                case "Sales Transaction Data":
                case "PLU Total":
                case "Dept & Group Total":
                case "Daily Totals":
                case "Weekly Totals":
                case "Hourly Totals":
                case "Operator Totals":
                case "Scale Totals":
                case "Batch Prod Totals":
                case "Batch Daily Totals":
                case "Batch Weekly Totals":
                case "Traceability Totals":
                case "Discounted PLU Totals":
                case "Returned PLU Totals":
                case "Deposit Returned Totals":
                case "VAT Totals":
                case "Paid In / Out":
                case "Stamp Price Totals":
                case "Operator Void Totals":
                case "PLU Void Totals":
                case "Drawer Open":
                case "Production Transaction Data":
                case "PLU List":
                case "Message List":
                case "PLU by Price Zone":
                case "PLU Profit List":
                case "SR & UNI-7 Preset Image":
                case "Pricer EAN Code List":
                case "Receive and Delete Totals From Scales":
                // This name ends in a single ellipsis character, so text written with three
                // separate dots would not match here and would return true.
                case "Delete Totals on Scale…":
                    b = false;
                    break;
            }

            return b;             
        }
        
        private void ExpandTreeNode(TreeNode tn)
        {
            // Tag must hold a NodeInfo: any other object makes this cast throw, and a null Tag
            // makes the type check on the next line throw.
            NodeInfo info = (NodeInfo)tn.Tag;

            // Item nodes are left in whatever expanded or collapsed state they already have; only
            // groups follow the stored Expand flag.
            if (info.Type == NodeInfo.NodeType.Group)
            {
                if (info.Expand)
                {
                    tn.Expand();
                }
                else
                {
                    tn.Collapse();
                }
            }
        }

        private void SetTreeNodeProperty(TreeNode tn, NodeInfo.NodeType type)
        {
            switch (type)
            {
                case NodeInfo.NodeType.Group:
                    // Every Group node gets the same parent font and color, and every Item node
                    // gets the same child pair, so all nodes of one type look alike.
                    tn.NodeFont = Teltavik.Slp.UI.Behavior.Font.ParentNodeFont;
                    tn.ForeColor = SlpColor.ParentNodeForeColor;
                    break;

                case NodeInfo.NodeType.Item:
                    tn.NodeFont = Teltavik.Slp.UI.Behavior.Font.ChileNodeFont;
                    tn.ForeColor = SlpColor.ChileNodeForeColor;
                    break;

                // Any other type keeps its current font and text color, but it still receives the
                // default back color below.
                default:
                    break;
            }

            // This runs for every type, so calling the method again replaces any back color set on
            // the node earlier.
            tn.BackColor = SlpColor.DefaultBackColor;
        }
	}
}
