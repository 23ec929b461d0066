/*
 * Keeps a tree of legend entries keyed by string paths for hierarchical charts. Each node carries
 * a level, colour, label and point list. A node registers itself with its parent when constructed.
 * fit grows the tree along a key path up to a given depth, and findChildByPath walks an existing
 * path as far as it matches.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Toolkit;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// A node built with a null parent is a root at level -1, so its direct children sit at level
    /// 0.
    /// </summary>
    public class HierachicalLegendScaleTreeNode
    {
        HierachicalLegendScaleTreeNode _parent;
        public HierachicalLegendScaleTreeNode parent
        {
            get
            {
                return this._parent;
            }
            private set
            {
                this._parent = value;
            }
        }
        List<HierachicalLegendScaleTreeNode> _children;
        public List<HierachicalLegendScaleTreeNode> children
        {
            get
            {
                return this._children;
            }
            private set
            {
                this._children = value;
            }
        }
        private string _key;
        public string key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }
        private double _level;
        public double level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
            }
        }
        private IColor _color;
        public IColor color
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color = value;
            }
        }
        private string _label;
        public string label
        {
            get
            {
                return this._label;
            }
            set
            {
                this._label = value;
            }
        }
        private List<GrapeCity.DataVisualization.Chart.IHierarchicalPointView> _points;
        public List<GrapeCity.DataVisualization.Chart.IHierarchicalPointView> points
        {
            get
            {
                return this._points;
            }
            set
            {
                this._points = value;
            }
        }
        /// <summary>
        /// The parent link is set only here, because the setter is private, so a node cannot be
        /// moved to another parent later.
        /// </summary>
        public HierachicalLegendScaleTreeNode(GrapeCity.DataVisualization.Chart.HierachicalLegendScaleTreeNode parent)
        {
            this.points = new List<IHierarchicalPointView>();
            this.children = new List<HierachicalLegendScaleTreeNode>();

            this.parent = parent;
            if (parent != null)
            {
                // Adds this node to the parent's children through ArrayExtension.push, which is
                // how fit's newly created nodes become reachable from the root.
                ArrayExtension.push(this.parent.children, this);
                this.level = parent.level + 1;
            }
            else
            {
                this.level = -1;
            }
        }

        /// <summary>
        /// Does a linear scan with string equality and returns the first child whose key matches,
        /// so a duplicate key resolves to the earliest-added child; returns null when none match.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.HierachicalLegendScaleTreeNode findChild(string key)
        {
            foreach (var child in this.children)
            {
                if (key == child.key)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the deepest node reached along the path, not null, when a key is missing. For
        /// example, with root→A→B and path [A, X], the walk stops at A and returns A. An empty path
        /// returns this node.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.HierachicalLegendScaleTreeNode findChildByPath(List<string> path)
        {
            var node = this;
            for (int i = 0; i < path.Count; ++i)
            {
                var child = node.findChild(path.@get(i));
                if (child == null)
                {
                    return node;
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Creates any missing nodes along the path for indices 0 through end inclusive, reusing
        /// nodes that already exist. With path [a, b, c] and end 1, only a and b are ensured; at
        /// i=2 the check i &gt; end returns. A negative end creates nothing.
        /// </summary>
        public static void fit(HierachicalLegendScaleTreeNode root, List<string> path, double end)
        {
            GrapeCity.DataVisualization.Chart.HierachicalLegendScaleTreeNode node = default;
            for (int i = 0; i < path.Count; ++i)
            {
                if (i > end)
                {
                    return;
                }
                else
                {
                    node = root.findChild(path.@get(i));
                    if (node == null)
                    {
                        node = new HierachicalLegendScaleTreeNode(root);
                        node.key = path.@get(i);
                    }
                    // Moves the local root down one level so the next key is looked up among this
                    // node's children.
                    root = node;
                }
            }
        }
    }
}
