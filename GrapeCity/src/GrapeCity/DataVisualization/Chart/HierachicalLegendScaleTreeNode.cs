/*
 * Builds a tree of legend nodes keyed by strings. Each node records its parent, its children, its
 * depth level, a color, a label and the hierarchical points attached to it. fit walks a list of
 * keys down from a root and creates any missing child along the way, up to a given index.
 * findChildByPath walks the same way but stops at the deepest node that already exists. The
 * constructor adds each new node to its parent's children, so building nodes through it keeps the
 * parent and child links consistent.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using GrapeCity.DataVisualization;
using GrapeCity;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class HierachicalLegendScaleTreeNode
    {
        public HierachicalLegendScaleTreeNode parent { get; private set; }
        public List<HierachicalLegendScaleTreeNode> children { get; private set; }
        public string key { get; set; }
        public double level { get; set; }
        public IColor color { get; set; }
        public string label { get; set; }
        public List<IHierarchicalPointView> points { get; set; }
        public HierachicalLegendScaleTreeNode(HierachicalLegendScaleTreeNode parent)
        {
            this.points = new List<IHierarchicalPointView>();
            this.children = new List<HierachicalLegendScaleTreeNode>();
            this.parent = parent;
            if (parent != null)
            {
                this.parent.children.push(this);
                this.level = parent.level + 1;
            }
            else
            {
                // The root gets level -1 so that its direct children sit at level 0 and
                // grandchildren at level 1.
                this.level = -1;
            }
        }
        public HierachicalLegendScaleTreeNode findChildByPath(List<string> path)
        {
            HierachicalLegendScaleTreeNode currentNode = this;
            for (var i = 0; i < path.Count; i++)
            {
                HierachicalLegendScaleTreeNode child = currentNode.findChildByKey(path.@get(i));
                if (child == null)
                {
                    // A partial match returns the deepest node found so far rather than null. An
                    // empty path returns this node itself.
                    return currentNode;
                }
                currentNode = child;
            } // end of for
            return currentNode;
        }
        HierachicalLegendScaleTreeNode findChildByKey(string key)
        {
            foreach (var child in this.children)
            {
                // This is a linear scan, so the first child with an equal key wins if keys repeat.
                if (key == child.key)
                {
                    return child;
                }
            } // end of for
            return null;
        }
        public static void fit(HierachicalLegendScaleTreeNode root, List<string> path, double end)
        {
            for (var i = 0; i < path.Count; i++)
            {
                // end is an inclusive index. With end 1, the keys at positions 0 and 1 are ensured
                // and later keys are ignored. A negative end creates nothing.
                if (i > end)
                {
                    break;
                }
                HierachicalLegendScaleTreeNode node = root.findChildByKey(path.@get(i));
                if (node == null)
                {
                    // The constructor appends the new node to the current node's children and sets
                    // its level one deeper.
                    node = new HierachicalLegendScaleTreeNode(root);
                    node.key = path.@get(i);
                }
                root = node;
            } // end of for
        }
    }
} // end of namespace GrapeCity.DataVisualization.Chart
