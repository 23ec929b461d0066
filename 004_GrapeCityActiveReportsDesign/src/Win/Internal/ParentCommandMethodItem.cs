using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using MethodHandler = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.MenuCommandHandler;
	using StatusUpdater = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.MenuStatusCheck;
	using DesignerActionList = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	/// <summary>
	/// A status-aware method item that carries a parent command identifier and an icon.
	/// </summary>
	internal sealed class ParentCommandMethodItem : StatusAwareMethodItem 
	{
		private int _parentCommandID;
		private System.Drawing.Image _image;

		/// <summary>
		/// Initializes a new instance of the <see cref="ParentCommandMethodItem" /> class using the specified action list, item name, display name, command ID and method handler.
		/// </summary>
		/// <param name="actionList">A <see cref="DesignerActionList" /> that contains a list of <see cref="DesignerActionItem" /> objects.</param>
		/// <param name="memberName">The name of the method to invoke when the user clicks the item in the light bulb or <b>Properties</b> window.</param>
		/// <param name="displayName">The name of the designer action.</param>
		/// <param name="guidCommandGroup">The command group of the command.</param>
		/// <param name="id">The identifier of the command.</param>
		/// <param name="methodHandler">An instance of the <see cref="MethodHandler" /> delegate.</param>
		public ParentCommandMethodItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, 
			int id, MethodHandler methodHandler) 
			: base(actionList, memberName, displayName, guidCommandGroup, id, methodHandler)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParentCommandMethodItem" /> class using the specified action list, item name, display name, command ID, method handler and status updater.
		/// </summary>
		/// <param name="actionList">A <see cref="DesignerActionList" /> that contains a list of <see cref="DesignerActionItem" /> objects.</param>
		/// <param name="memberName">The name of the method to invoke when the user clicks the item in the light bulb or <b>Properties</b> window.</param>
		/// <param name="displayName">The name of the designer action.</param>
		/// <param name="guidCommandGroup">The command group of the command.</param>
		/// <param name="id">The identifier of the command.</param>
		/// <param name="methodHandler">An instance of the <see cref="MethodHandler" /> delegate.</param>
		/// <param name="statusUpdater">An instance of the <see cref="StatusUpdater" /> delegate. This 
		/// parameter can be <b>null</b>.</param>
		public ParentCommandMethodItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, 
			int id, MethodHandler methodHandler, StatusUpdater statusUpdater) 
			: base(actionList, memberName, displayName, guidCommandGroup, id, methodHandler, statusUpdater)
		{}

		/// <summary>
		/// Defaults to 0; nothing in this class reads it, and callers set it after construction.
		/// </summary>
		public int ParentCommandID
		{
			get{ return this._parentCommandID;}
			set{this._parentCommandID=value;}
		}

		/// <summary>
		/// Stored as a reference only; this class never disposes the image, so whoever supplies it
		/// keeps ownership.
		/// </summary>
		public System.Drawing.Image Icon
		{
			get{ return this._image;}
			set{ this._image = value;}
		}
	}
}
