/*
 * A hover button that carries a Type in Tool alongside its image. The two-argument constructor
 * chains to the parameterless one, so the component container exists before Tool and Image are
 * assigned.
 */
namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using GrapeCity.ActiveReports.Viewer.Win.Controls;

    internal class ToolButtonItem : HoverButton
    {
        private IContainer components;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Type Tool { get; set; }

        public ToolButtonItem()
        {
            this.InitializeComponent();
        }

        public ToolButtonItem(Type tool, Image icon)
            : this()
        {
            this.Tool = tool;
            this.Image = icon;
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
