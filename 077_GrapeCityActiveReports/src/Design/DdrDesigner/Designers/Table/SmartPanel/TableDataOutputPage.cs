/*
 * Builds the table's data-output smart-panel page: the outer page stacks a shared element
 * name/output editor above a nested editor for the table's detail data element. The nested editor
 * binds two text editors to the detail element and collection name properties. It maps a yes/no
 * radio pair onto DetailDataElementOutput through a ComponentProperty wrapper, reading the
 * property once to set the initial checks and writing it back when either button changes. Both
 * panels add their children inside a suspended-layout scope, so layout runs once after every child
 * is in place.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableDataOutputPage : TablePageBase
    {
        internal class DetailDataOutputEditor : DesignerActionContainer
        {
            /// <summary>
            /// Wrapper over the component's DetailDataElementOutput property. It is created first
            /// in InitializeComponent because Output reads it while the radio buttons are being
            /// constructed.
            /// </summary>
            private ComponentProperty elementOutput;
            private TypedValueEditor elementNameEditor;
            private TypedValueEditor collectionEditor;
            private RadioButtonEx yesOutputButton;
            private RadioButtonEx noOutputButton;

            private DataElementOutput Output
            {
                get => (DataElementOutput)elementOutput.GetValue();
                set => elementOutput.SetValue( value );
            }

            public DetailDataOutputEditor( IServiceProvider serviceProvider, object component )
                : base( serviceProvider )
            {
                if( component == null ) throw new ArgumentNullException( "component" );
                InitializeComponent( component );
            }

            private void InitializeComponent( object component )
            {
                elementOutput = ComponentProperty.Create( component, "DetailDataElementOutput" );
                using( new SuspendLayoutTransaction( this, true ) )
                {
                    elementNameEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, TableSmartPanel.DetailElementName, component, "DetailDataElementName" );
                    collectionEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, TableSmartPanel.DetailCollectionName, component, "DetailDataCollectionName" );

                    var outputLabel = new LabelEx( ServiceProvider, null )
                    {
                        Text = TableSmartPanel.DataElementOutput
                    };
                    yesOutputButton = new RadioButtonEx( ServiceProvider )
                    {
                        Text = CommonSmartPanel.Yes,
                        Checked = Output == DataElementOutput.Output,
                        Indentions = 1
                    };
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton = new RadioButtonEx( ServiceProvider )
                    {
                        Text = CommonSmartPanel.No,
                        Checked = Output == DataElementOutput.NoOutput,
                        Indentions = 1
                    };
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    Controls.Add( elementNameEditor );
                    Controls.Add( collectionEditor );
                    Controls.Add( outputLabel );
                    Controls.Add( yesOutputButton );
                    Controls.Add( noOutputButton );
                }
            }

            /// <summary>
            /// Both buttons share this handler, so it can fire for the button being unchecked as
            /// well as the one being checked. It reads the current checked state rather than the
            /// sender, so the property always ends at the checked button's value. If neither button
            /// is checked, for example when the property holds some other DataElementOutput value,
            /// nothing is written.
            /// </summary>
            private void OutputChangedHandler( object sender, EventArgs e )
            {
                if( yesOutputButton.Checked ) Output = DataElementOutput.Output;
                else if( noOutputButton.Checked ) Output = DataElementOutput.NoOutput;
            }
        }

        private ElementNameAndOutputEditor _elementNameEditor;
        private DetailDataOutputEditor _detailDataOutputEditor;

        public TableDataOutputPage( TableDesigner table )
            : base( table, "DataOutput_Panel", true )
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _elementNameEditor = new ElementNameAndOutputEditor( ServiceProvider, Table, true, true );
            _detailDataOutputEditor = new DetailDataOutputEditor( ServiceProvider, Table );

            using( new SuspendLayoutTransaction( this, true ) )
            {
                Controls.Add( _elementNameEditor );
                Controls.Add( _detailDataOutputEditor );
            }
        }

        public override Guid UserContext
        {
            get { return ChartUserContexts.TableSPDataOutputContext; }
        }
    }
}
