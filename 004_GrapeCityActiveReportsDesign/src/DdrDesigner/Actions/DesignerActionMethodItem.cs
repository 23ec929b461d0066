using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Associates a type and member name for a method that can be invoked from a <see cref="DesignerActionList"/> 
	/// with the results of the method on a specified object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DesignerActionMethodItem : DesignerActionItem 
	{
		/// <summary>
		/// Required and non-null after construction; RelatedComponent falls back to this list's
		/// component.
		/// </summary>
		private readonly DesignerActionList actionList;
		private readonly bool includeAsDesignerVerb;
		private readonly string memberName;
		private IComponent relatedComponent;
		/// <summary>
		/// Set only by the constructor that takes a command group and id; every other constructor
		/// leaves it null.
		/// </summary>
		private readonly CommandID commandID;


		/// <summary>
		/// Initializes an instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, and the command group and identifier of the command.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> 
		/// object.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="guidCommandGroup">The command group of the command.</param>
		/// <param name="id">The identifier of the command.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, int id) 
			: this(actionList, memberName, displayName, null, null, false) 
		{
			// This runs after the chained constructor, which passes includeAsDesignerVerb as
			// false, so command-backed items are never designer verbs.
			commandID = new CommandID(guidCommandGroup, id);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, and whether to show in the Properties window.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> lass.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName) 
			: this(actionList, memberName, displayName, null, null, true) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, and whether to show in the Properties window.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> class.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="includeAsDesignerVerb">This flag indicates whether to show in the Properties window and to also create a designer verb.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, bool includeAsDesignerVerb) 
			: this(actionList, memberName, displayName, null, null, includeAsDesignerVerb) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, and the name of the category.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> class.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category) 
			: this(actionList, memberName, displayName, category, null, true) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, the name of the category, and whether to show in the Properties window.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> class.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		/// <param name="includeAsDesignerVerb">This flag indicates whether to show in the Properties window and to also create a designer verb.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, bool includeAsDesignerVerb) 
			: this(actionList, memberName, displayName, category, null, includeAsDesignerVerb) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, and the name of the category.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> class.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		/// <param name="description">The description of the <see cref="DesignerActionItem" />.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, string description) 
			: this(actionList, memberName, displayName, category, description, true) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionMethodItem" /> class by using the type of the action list, the name of the method, the display name, the name of the category, and whether to show the light bulb user interface or methods in the Properties window.
		/// </summary>
		/// <param name="actionList">The type that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" /> class.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		/// <param name="description">The description of the <see cref="DesignerActionItem" />.</param>
		/// <param name="includeAsDesignerVerb">This flag indicates whether to show in the Properties window and to also create a designer verb.</param>
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, string description, bool includeAsDesignerVerb) : base(displayName, category, description) 
		{
			// The list and member name are checked after the base constructor, which has already
			// rejected a null display name.
			if (actionList == null) 
			{
				throw new ArgumentNullException("actionList");
			}
			if (memberName == null) 
			{
				throw new ArgumentNullException("memberName");
			}
			this.actionList = actionList;
			this.memberName = memberName;
			this.includeAsDesignerVerb = includeAsDesignerVerb;
		}

		/// <summary>
		/// Gets the <see cref="DesignerActionList"/> type that is associated with this instance.
		/// </summary>
		/// <value>The <see cref="DesignerActionList" /> type that is associated with this instance.</value>
		protected DesignerActionList ActionList 
		{
			get 
			{
				return actionList;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the item is shown in the Properties window as a designer verb.  
		/// </summary>
		/// <value>This value is <b>true</b> if the item is shown as a designer verb; otherwise, <b>false</b>.</value>
		public virtual bool IncludeAsDesignerVerb 
		{
			get 
			{
				return includeAsDesignerVerb;
			}
		}

		/// <summary>
		/// Gets the name of the metod that that represents this <see cref="DesignerActionMethodItem" />.
		/// </summary>
		/// <value>The name of the method on the parent <see cref="DesignerActionList" />.</value>
		public virtual string MemberName 
		{
			get 
			{
				return memberName;
			}
		}

		/// <summary>
		/// Gets or sets the component associated with this item.
		/// </summary>
		/// <value>The component that created this instance.</value>
		public IComponent RelatedComponent 
		{
			get 
			{
				// The component is taken from the action list on first read and cached; assigning
				// null makes the next read fetch it again.
				return relatedComponent ?? (relatedComponent = actionList.Component);
			}
			set 
			{
				relatedComponent = value;
			}
		}

		/// <summary>
		/// Invokes the method that is represented by this instance of <see cref="DesignerActionMethodItem" />.
		/// </summary>
		public virtual void Invoke() 
		{ }

		/// <summary>
		/// This matches the EventHandler signature so the item can be wired to a menu or verb
		/// event; sender and arguments are ignored.
		/// </summary>
		internal void Handler(object sender, EventArgs e) 
		{
			// Invoke does nothing in this class, so a subclass has to override it for the handler
			// to have any effect.
			Invoke();
		}

		/// <summary>
		/// Null for items built without a command group and id.
		/// </summary>
		internal virtual CommandID CommandID 
		{
			get 
			{
				return commandID;
			}
		}

		public static CommandStatus ExecuteCommand(IComponent component, CommandID command, System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut) 
		{
			// paramsOut is assigned first because an out parameter must be set on every return
			// path, including the early exit below.
			paramsOut = null;
			// A missing component is treated as success rather than as an error.
			if (component == null)
				return CommandStatus.NoError;

			// paramsIn is not forwarded; the provider always receives a fixed single-element array
			// holding 0.
			return GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider.Create(component).ExecuteCommand(command, new int[]{0}, out paramsOut);
		}
	}
}
