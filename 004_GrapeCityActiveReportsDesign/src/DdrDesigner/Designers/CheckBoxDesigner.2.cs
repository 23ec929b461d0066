using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using StringComparison = System.StringComparison;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents the designer associated with a <see cref="CheckBox"/>.
    /// </summary>
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    [System.ComponentModel.ToolboxItem( false )]
    internal sealed partial class CheckBoxDesigner : TextItemDesigner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxDesigner"/> class.
        /// </summary>
        public CheckBoxDesigner()
        {
            AddShadowProxies();
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static CheckBoxDesigner()
        {
            // This list is shared by every instance and fixes which style properties users can
            // edit; a style left out here cannot be edited on a check box.
            StylesArray = new[]
            {
                Styles.BackgroundColor,
                Styles.BackgroundImage,
                Styles.BorderColor,
                Styles.BorderStyle,
                Styles.BorderWidth,
                Styles.Color,
                Styles.Font,
                Styles.Padding,
                Styles.TextDecoration,
                Styles.WrapMode,
                Styles.StyleName,
            };

            // When no culture service is registered, no preferred size is recorded and new check
            // boxes fall back to the general default size.
            if ( GlobalServices.Instance.GetService( typeof( DesignerCultureService ) ) is DesignerCultureService service )
            {
                service.AddPreferableComponentSize( typeof( CheckBoxDesigner ), new DesignSize( service.TextboxDefaultWidth, service.TextboxDefaultHeight ) );
            }
        }

        /// <summary>
        /// Initializes the designer with the specified component, sets its accessible name
        /// and registers its action list.
        /// </summary>
        /// <param name="component">The component to associate with this designer.</param>
        public override void Initialize( IComponent component )
        {
            base.Initialize( component );
            // Initialize needs a sited component; this line throws if Site is null.
            AccessibleName = component.Site.Name;
            ActionLists.Add( new CheckBoxActionList( this ) );
        }

        #region Properties
        /// <summary>
        /// Gets the current <see cref="CheckBox"/> being designed.
        /// </summary>
        private CheckBox CheckBox
        {
            get { return ReportItem as CheckBox; }
        }

        /// <summary>
        /// Gets the <see cref="CheckBoxBodyGlyph"/> being used to for rendering and behavior hit-testing.
        /// </summary>
        /// <returns>The <see cref="CheckBoxBodyGlyph"/> being used to for rendering and behavior hit-testing.</returns>
        internal override TextItemBodyGlyph InitializeControlGlyph()
        {
            var glyph = new CheckBoxBodyGlyph( BehaviorService, this );
            return glyph;
        }

        /// <summary>
        /// Gets the style properties that are supported by <see cref="CheckBoxDesigner"/> objects.
        /// </summary>
        public override Styles[] StyleProperties => StylesArray;

        /// <summary>
        /// Gets or sets the text of the report item
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public ExpressionInfo Text
        {
            get { return Value; }
            set { Value = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Forms.CheckBox"/> alignment.
        /// </summary>
        public Drawing.ContentAlignment CheckBoxAlignment
        {
            get
            {
                // The two enums are mapped by member name, not by numeric value, so every
                // CheckAlignment name must also exist in ContentAlignment; a name present in only
                // one of them makes Enum.Parse throw.
                return (Drawing.ContentAlignment)Enum.Parse( typeof( Drawing.ContentAlignment ), CheckBox.CheckAlignment.ToString() );
            }
            set
            {
                // Enum.Parse throws ArgumentException for any ContentAlignment whose name has no
                // CheckAlignment counterpart, so the property grid can offer values that this
                // setter rejects.
                CheckBox.CheckAlignment = (CheckAlignment)Enum.Parse( typeof( CheckAlignment ), value.ToString() );
            }
        }
        #endregion

        /// <summary>
        /// Adds shadow proxies for report item properties
        /// </summary>
        private void AddShadowProxies()
        {
            // This throwaway instance only supplies the member selectors for Checked and Action;
            // the edits still go to the designed item through the shadow properties.
            var checkBox = new CheckBox();
            AddProperty( this, x => x.Text, Categories.Data,
                new DescriptionAttribute( CommonResources.PropertyTextDescription ),
                new DisplayNameAttribute( CommonResources.PropertyText ),
                new EditorAttribute( typeof( ExpressionInfoUITypeEditor ), typeof( UITypeEditor ) ),
                new TypeConverterAttribute( typeof( FieldsListVariantExpressionInfoConverter ) ) );
            AddProperty( checkBox, x => x.Checked, Categories.Data,
                new DescriptionAttribute( CommonResources.PropertyCheckedDescription ),
                new DisplayNameAttribute( CommonResources.PropertyChecked ),
                new EditorAttribute( typeof( ExpressionInfoUITypeEditor ), typeof( UITypeEditor ) ),
                new TypeConverterAttribute( typeof( BooleanExpressionInfoConverter ) ),
                new DefaultValueAttribute( (string)DesignerDefaults.Checked ) );
            AddProperty( this, x => x.CheckBoxAlignment,
                Categories.Appearance,
                new DescriptionAttribute( CommonResources.PropertyCheckAlignmentDescription ),
                new DisplayNameAttribute( CommonResources.PropertyCheckAlignment )
                );
            AddProperty( checkBox, x => x.Action, new DescriptionAttribute( CommonResources.PropertyActionDescription ),
                new DisplayNameAttribute( CommonResources.PropertyAction ) );
        }

        /// <summary>
        /// The list of applicable properties that the GenericProperty window is
        /// to allow the user to modify.
        /// </summary>
        protected override bool IsApplicable( string name )
        {
            // Value is already exposed through the Text shadow property, so it is hidden here to
            // keep one expression from appearing under two names in the property window.
            if ( name == "Value" )
                return false;
            return base.IsApplicable( name );
        }

        /// <summary>
        /// Body glyph used for rendering and hit-testing a <see cref="CheckBox"/>.
        /// </summary>
        private sealed class CheckBoxBodyGlyph : TextItemBodyGlyph
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CheckBoxBodyGlyph"/> class.
            /// </summary>
            /// <param name="behaviorService">Behavior service</param>
            /// <param name="cmp">The component designer</param>
            public CheckBoxBodyGlyph( BehaviorService behaviorService, TextItemDesigner cmp )
                : base( behaviorService, cmp )
            {
            }

            /// <summary>
            /// Gets the UI context of the glyph
            /// </summary>
            public override Guid UIContext
            {
                get
                {
                    // A bound check box takes the UI context of its parent's glyph so that
                    // commands follow the containing item; it uses its own context only when
                    // unbound or when no parent glyph exists.
                    if ( ControlIsBound && ComponentDesigner is { Parent.ControlGlyph: { } } )
                        return ComponentDesigner.Parent.ControlGlyph.UIContext;
                    return DesignUIContexts.CheckboxUIContext;
                }
            }

            /// <summary>
            /// Gets the <see cref="CheckBoxDesigner"/> associated with this glyph.
            /// </summary>
            private CheckBoxDesigner ComponentDesigner => base.ComponentDesigner as CheckBoxDesigner;

            /// <summary>
            /// Performs the rendering of the check mark
            /// </summary>
            protected override void RenderDecorations( Drawing.Graphics graphics, Drawing.Rectangle bounds,
                ref float left, ref float top, ref float right, ref float bottom )
            {
                // The design surface shows a tick only when the Checked expression is the literal
                // text "true" in any letter case; any other expression, including one that would
                // evaluate to true at run time, is drawn unchecked.
                bool isChecked = string.Equals( (string)ComponentDesigner.CheckBox.Checked, bool.TrueString, StringComparison.InvariantCultureIgnoreCase );
                // A foreground brush that is not a SolidBrush, or a null brush, has no single
                // colour to draw with, so the mark falls back to black.
                var color = ( ComponentDesigner.ForeBrush as Drawing.SolidBrush )?.Color ?? Drawing.Color.Black;
                var settings = new CheckSettings
                {
                    CheckAlignment = ComponentDesigner.CheckBox.CheckAlignment,
                    Color = color,
                    IsChecked = isChecked,
                    BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
                    LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
                    RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
                    TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
                    NeedBorder = true
                };
                // The check mark is drawn inside the glyph's Bounds rather than the bounds
                // argument, and the edges passed by reference are narrowed so that the text drawn
                // afterwards leaves room for the mark.
                DesignTextRenderer.RenderCheck( graphics, Bounds, settings, ComponentDesigner.ConversionService, ref left, ref top, ref right, ref bottom );
            }
        }

        /// <summary>
        /// The designer action list.
        /// </summary>
        private sealed partial class CheckBoxActionList : DesignerActionList
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CheckBoxActionList"/> class.
            /// </summary>
            /// <param name="parent">The parent designer.</param>
            public CheckBoxActionList( CheckBoxDesigner parent ) : base( parent.Component )
            {
                _checkBoxDesigner = parent;
            }

            /// <summary>
            /// Gets the Command UI items.
            /// </summary>
            /// <returns>The Command UI items.</returns>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();

                foreach ( PropertyDescriptor pd in _checkBoxDesigner.ShadowProperties.PropertyDescriptors )
                {
                    if ( !IsDesignerProperty( pd, typeof( CheckBox ) ) )
                        continue;
                    items.Add(
                        new PropertyActionItem( pd,
                            pd.ComponentType.IsAssignableFrom( typeof( CheckBoxDesigner ) )
                                ? _checkBoxDesigner
                                : _checkBoxDesigner.ReportItem as IComponent ) );
                }

                foreach ( DesignerActionItem item in _checkBoxDesigner.GetGeneralActionList( this ) )
                {
                    items.Add( item );
                }

                // Command items found from attributed methods, such as OnExpressionEdit, are added
                // last so that they follow the property and general items.
                InferCommandItems( this, items );
                return items;
            }

            /// <summary>
            /// The expression edit command.
            /// </summary>
            /// <param name="selection">The collection of visual Component objects obtained when the verb is executed.</param>
            /// <param name="changeList">The list of changes that take place when this command is invoked</param>
            /// <returns>The corresponding <see cref="CommandStatus"/>.</returns>
            [UICommand( "25E51843-4FFF-4D70-817C-ADE01A6864A0", 298 )]
            private CommandStatus OnExpressionEdit( ICollection selection, out ICollection changeList )
            {
                changeList = null;
                var site = _checkBoxDesigner.CheckBox.Site;
                var host = site.GetService<IDesignerHost>();
                var service = site.GetService<IUIService>();
                // The dialog starts from the current Checked expression in string form, so closing
                // it with OK and no edits writes back an equal expression.
                var form = new ExpressionForm( host )
                {
                    Expression = (string)_checkBoxDesigner.CheckBox.Checked,
                };
                if ( service.ShowDialog( form ) == Forms.DialogResult.OK )
                {
                    // Writing through the shadow property rather than straight to the item lets
                    // the designer record the change and update its proxies; a cancelled dialog
                    // leaves Checked unchanged.
                    _checkBoxDesigner.SetShadowProperty( "Checked", ExpressionInfo.FromString( form.Expression ) );
                }

                // NoError is returned even when the dialog is cancelled, and changeList stays null
                // because the change has already been applied through SetShadowProperty.
                return CommandStatus.NoError;
            }
        }
    }
}
