using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Provides an abstract base class for a type-specific <see cref="DesignerActionItem"/>. A designer action is represented
	/// as a list item in the action panel, the designer verbs section of the Properties window, or in both.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DesignerActionItem 
	{
		/// <summary>
		/// Only this flag stays mutable after construction; the name, category and description are
		/// fixed once the item is built.
		/// </summary>
		private bool allowAssociate;
		private readonly string category;
		private readonly string description;
		private readonly string displayName;
		/// <summary>
		/// HybridDictionary keeps the property bag cheap for the usual handful of entries and
		/// switches storage as it grows.
		/// </summary>
		private readonly HybridDictionary properties;


		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionItem" /> class using the display name, category name, and description.
		/// </summary>
		/// <param name="displayName">The display name of the item.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		/// <param name="description">The description of the <see cref="DesignerActionItem" />.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="displayName" /> is null.</exception>
		protected DesignerActionItem(string displayName, string category, string description)
		{
			// Only the display name is required; category and description may be null and are
			// stored as given.
			if (displayName == null)
			{
				throw new ArgumentNullException("displayName");
			}
			this.displayName = displayName;
			this.category = category;
			this.description = description;
			// The property bag is created here, so Properties is never null even when no entries
			// are ever added.
			this.properties = new HybridDictionary();
		}

		/// <summary>
		/// Gets or sets whether the results of the designer action can create a default relationship.
		/// The default value is <b>false</b>.
		/// </summary>
		/// <value>A value indicating if the user interface item can construct a relationship with another object on the same page.</value>
		public bool AllowAssociate
		{
			get { return this.allowAssociate; }
			set { this.allowAssociate = value;}
		}
		/// <summary>
		/// Gets the name of the category that this item is shown under in the Properties window.
		/// </summary>
		/// <value>The category that the item is shown under in the verbs section of the Properties window.</value>
		public virtual string Category
		{
			get { return this.category; }
		}

		/// <summary>
		/// Gets a description of the user interface item.
		/// </summary>
		/// <value>A description of the item, which should be specific to the relationship with a target object. The default value is null.</value>
		public virtual string Description
		{
			get { return this.description; }
		}

		/// <summary>
		/// Gets the display name of the user interface item.
		/// </summary>
		/// <value>The display name of the item.</value>
		public virtual string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>
		/// Gets a dictionary of type, name, value information related to the designer action.
		/// </summary>
		/// <value>A dictionary of key/value pairs containing information about the designer action.</value>
		public System.Collections.IDictionary Properties
		{
			// The live dictionary is returned, not a copy, so callers add or change entries in
			// place.
			get { return this.properties; }
		}
	}
}
