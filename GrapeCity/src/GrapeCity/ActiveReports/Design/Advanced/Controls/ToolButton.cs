/*
 * A hover button that also carries a Type in Tool next to its image. The two-argument constructor
 * first runs the default one, then stores the type and the image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class ToolButton : HoverButton
    {
        // Fields
        private IContainer components;
        // Properties
        public Type Tool
        {
            get;
            set;
        }

        // Constructors
        public ToolButton()
        {
            InitializeComponent();
        }
        public ToolButton( Type tool, Image image )
            : this()
        {
            // Tool is only stored here; this class never reads it.
            Tool = tool;
            Image = image;
        }

        // Methods
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
