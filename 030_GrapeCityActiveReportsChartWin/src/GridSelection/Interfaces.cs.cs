using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	using Graphics = System.Drawing.Graphics;
	/// <summary>
	/// To be implemented by modeless forms that have a private
	/// propagation mechanism between themselves and their owning
	/// controls 
	/// </summary>
	internal interface IClosable
	{
		/// <summary>
		/// Lets the owner close a modeless form through its own mechanism rather than the standard
		/// form close.
		/// </summary>
		void OnClose();
	}

	/// <summary>
	/// The response to the owned by the custom prop pane form's
	/// request to update the status due to the user's choice
	/// </summary>
	internal interface IOwnerDrawItem
	{
		/// <summary>
		/// Draw the item indexed by the second parameter into the specified
		/// context (the first param), using the specified bounding rectangle 
		/// (the third param). 
		/// </summary>
		void DrawItem( Graphics g, Rectangle bounds, int index, bool selected );

		/// <summary>
		/// 'Mouse has been clicked over the strip'
		/// there is a commmitment to change the transfer
		/// properties of the owning control and selection 
		/// mechanism - so much flux in the timing, that it was
		/// desirable to leave rebinding of the collection editor
		/// to the owning object - hence the distinct mechanism with
		/// inprince a single added method only
		/// </summary>
		void Picked();
	}

	/// <summary>
	/// Draws a button in the given state into the specified rectangle
	/// </summary>
	internal interface IButtonRenderer
	{
		/// <summary>
		/// enabled, pressed and hot are independent flags. The renderer chooses the look from their
		/// combination.
		/// </summary>
		void Draw( Graphics g, Rectangle rect, bool enabled, bool pressed, bool hot );
	}

	/// <summary>
	/// Host of an object displayed for editing
	/// </summary>
	internal interface IDisplayHost
	{
		object DisplayedObject
		{
			get;
			set;
		}
	}
}
