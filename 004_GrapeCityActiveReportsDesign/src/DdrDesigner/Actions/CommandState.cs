using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Specifies the state of the command of a menu item or toolbar button.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct CommandState 
	{
		/// <summary>
		/// A default CommandState has all three flags false, which is the same state that Hidden
		/// returns.
		/// </summary>
		private bool visible;

		private bool latched;

		private bool enabled;
		
		/// <summary>
		/// Initializes a new instance of the CommandState struct, specifying the command's Visible, Enabled and Latched properties.
		/// </summary>
		/// <param name="visible">The visible state of the command.</param>
		/// <param name="enabled">The enabled state of the command.</param>
		/// <param name="latched">The <b>Latched</b> state of the command. This is typically <b>true</b> for toggleable commands, such as the Bold formatting command in a HTML editor.</param>
		public CommandState(bool visible,bool enabled,bool latched)
		{
			this.visible = visible;
			this.enabled = enabled;
			this.latched = latched;
		}
		
		/// <summary>
		/// Initializes a new instance of the CommandState struct, specifying the command's Enabled and Latched properties.
		/// </summary>
		/// <param name="enabled">The enabled state of the command.</param>
		/// <param name="latched">The <b>Latched</b> state of the command. This is typically <b>true</b> for toggleable commands, such as the Bold formatting command in a HTML editor.</param>
		public CommandState(bool enabled,bool latched) : this (true,enabled,latched)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the CommandState struct, specifying the command's Latched property.
		/// </summary>
		/// <param name="latched">The <b>Latched</b> state of the command. This is typically <b>true</b> for toggleable commands, such as the Bold formatting command in a HTML editor.</param>
		public CommandState(bool latched) : this (true,true,latched) 	
		{
		}

		/// <summary>
		/// Gets a value indicating whether the command is visible.
		/// </summary>
		/// <value>Returns <b>true</b> if the item is visible.</value>
		public bool Visible 
		{
			get 
			{
				return this.visible;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the command is in a permanent pressed state.
		/// </summary>
		/// <value>Returns <b>true</b> if the item can be permanently pressed.</value>
		public bool Latched 
		{
			get 
			{
				return this.latched;
			}
		}
		/// <summary>
		/// Gets a value indicating whether the command is enabled.
		/// </summary>
		/// <value>Returns <b>true</b> if the item can be pressed or chosen.</value>
		public bool Enabled 
		{
			get 
			{
				return this.enabled;
			}
		}
		
		/// <summary>
		/// Gets a <b>CommandState</b> instance with a hidden state.
		/// </summary>
		/// <value>A <b>CommandState</b> instance with a hidden state.</value>
		public CommandState Hidden
		{
			get 
			{
				return new CommandState(false,false,false);
			}
		}
	}
}
