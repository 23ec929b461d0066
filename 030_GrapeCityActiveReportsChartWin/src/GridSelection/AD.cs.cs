using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using System.ComponentModel.Design.Serialization;

using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	interface IDesignerPane
	{
		/// <summary>
		/// Functionality of an artifact editing facilities - set of editors.
		/// </summary>
		/// <param name="form">the form being editor of the set (owner of the editors)</param>
		ChartDesignerForm Form
		{
			set;
		}

		SharpGraph Control
		{
			set;
		}

		/// <summary>
		/// SET the collection mgr of the hosting container - the set of editors covers the set of property
		/// grids acting as editors for different properties (of the same type). They need to
		/// have access to the other editors in order to be able to work together in modeless environment.
		/// </summary>
		Designer.CollectionEditor CollMgr
		{
			set;
		}

		/// <summary>
		/// Manage the corresponding CollectionEditor on request 
		/// </summary>
		void OnCollectionChange( CollectionType type );

		/// <summary>
		/// Tell the set of editors, that currently this item is selected by the byzantine rituals
		/// of ItemSelector selection - means, the editors need to do transfer as well
		/// </summary>
		void OnSelectionChange( object selectedItem );


		/// <summary>
		/// Manage the translation of add button pushing, if editors are in modeless mode
		/// currently
		/// </summary>
		void OnItemAddEvent( out object newItem );
		/// <summary>
		/// parentCollection is the collection that holds the item to activate. The result says
		/// whether activation happened.
		/// </summary>
		bool ActivateItem( ArrayList parentCollection );
	}
}
