/*
 * A tree view that draws each node's text itself and adds image buttons after the text, raising
 * NodeButtonClick with the button's id when a click lands on one. AddImageButtonToNode registers
 * buttons per node. OnDrawNode lays them out left to right and stores each button's Left and
 * Width. OnNodeMouseClick hit-tests against those stored positions, so a button's click area
 * reflects its most recent painting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{    
    class AdvancedTreeView : TreeView
    {
        public AdvancedTreeView()
        {
            // OwnerDrawText routes each node's text painting through OnDrawNode.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        private class NodeButton
        {
            public NodeButton(string id, Image image)
            {
                Id = id;
                Image = image;
            }

            public string Id { get; }
            public int Left { get; set; }
            public Image Image { get; set; }
            public int Width { get; set; }
        }

        /// <summary>
        /// The list order per node sets both the left-to-right layout and which button wins an
        /// overlapping hit test.
        /// </summary>
        private readonly Dictionary<TreeNode, List<NodeButton>> _nodesButtons = new Dictionary<TreeNode, List<NodeButton>>();

        public void AddImageButtonToNode(TreeNode node, string id, Image image)
        {
            // Ids are not checked for duplicates, so adding the same id twice appends a second
            // button.
            if (!_nodesButtons.ContainsKey(node))
            {
                _nodesButtons[node] = new List<NodeButton>();
            }
            var button = new NodeButton(id, image);
            _nodesButtons[node].Add(button);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (e.DrawDefault)
            {
                return;
            }

            var node = e.Node;
            if (node == null)
            {
                return;
            }

            var text = node.Text;
            var rect = node.Bounds;
            // A node with empty bounds is not on screen, so neither text nor buttons are painted.
            if (rect.Width == 0 && rect.Height == 0)
            {
                return;
            }

            using (var brush = new SolidBrush(ForeColor))
            {
                e.Graphics.DrawString(text, Font, brush, e.Bounds.Location);

                if (_nodesButtons.TryGetValue(node, out var nodeButtons))
                {
                    // Buttons start 2 pixels right of the node's text bounds.
                    var left = rect.Right + 2;
                    foreach (var nodeButton in nodeButtons)
                    {
                        var imgWidth = nodeButton.Image.Width;
                        var imgHeight = nodeButton.Image.Height;
                        // Tall images are shrunk to fit the row while keeping their aspect ratio.
                        // For example, a 32x32 image in an 18-pixel row becomes 16 high and
                        // 32*16/32 = 16 wide.
                        if (imgHeight > rect.Height) //(scale) 
                        {
                            imgHeight = rect.Height - 2;
                            imgWidth = nodeButton.Image.Width * imgHeight / nodeButton.Image.Height;
                        }

                        nodeButton.Width = imgWidth;
                        // Centres the image vertically, so with a row height of 18 and an image
                        // height of 16, top = rect.Top + 1.
                        var top = rect.Top + ((rect.Height - imgHeight) / 2);
                        var newRect = new Rectangle(left, top, imgWidth, imgHeight);
                        nodeButton.Left = newRect.Left;
                        e.Graphics.DrawImage(nodeButton.Image, newRect);
                        left += imgWidth + 2;
                    }
                }

                base.OnDrawNode(e);
            }
        }

        public class NodeButtonClickEventArgs : EventArgs
        {
            public NodeButtonClickEventArgs(TreeNode node, string id)
            {
                Node = node;
                ButtonId = id;
            }

            public TreeNode Node { get; }
            public string ButtonId { get; }
        }

        public event EventHandler<NodeButtonClickEventArgs> NodeButtonClick;

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            var node = e.Node;
            if (node != null)
            {
                if (_nodesButtons.TryGetValue(node, out var buttons))
                {
                    // Only the X coordinate is tested, with inclusive edges, and the first
                    // matching button in list order is chosen.
                    var button = buttons.FirstOrDefault(b => e.Location.X >= b.Left && e.Location.X <= b.Left + b.Width);
                    if (button != null)
                    {
                        NodeButtonClick?.Invoke(this, new NodeButtonClickEventArgs(node, button.Id));
                    }
                }
            }
            // The base call runs whether or not a button was hit, so ordinary NodeMouseClick
            // handlers still fire.
            base.OnNodeMouseClick(e);
        }
    }
}
