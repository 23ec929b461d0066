/*
 * Base for report groups that keeps a name, turning null into an empty string, and gives
 * overridable defaults for output names and layout: no page break, a page break at section end,
 * not hidden, and empty custom text. Subclasses must supply the label, the label value and the
 * custom properties.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	abstract class GroupBase : IGroup, IDocumentMapItem
	{
		private string name;

		/// <summary>
		/// name of the group item
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			private set
			{
				name = value;
			}
		}

		/// <summary>
		/// name of the data collection element
		/// </summary>
		public virtual string DataCollectionName
		{
			get
			{
				// Built from Name: a group named "Region" yields "Region_Collection".
				return Name + "_Collection";
			}
		}

		/// <summary>
		/// name of the data element in the group
		/// </summary>
		public virtual string DataElementName
		{
			get
			{
				return Name;
			}
		}

		public virtual PageBreakLocation PageBreak
		{
			get
			{
				return PageBreakLocation.None;
			}
		}

		public virtual GrapeCity.ActiveReports.Layout.EndSection EndSection
		{
			get
			{
				return GrapeCity.ActiveReports.Layout.EndSection.PageBreak;
			}
		}

		public virtual bool Hidden
		{
			get
			{
				return false;
			}
		}

		public virtual string Custom
		{
			get
			{
				return "";
			}
		}


		public abstract string Label
		{
			get;
		}


		public abstract object LabelValue
		{
			get;
		}


		public abstract CustomPropertyCollection CustomProperties
		{
			get;
		}


		internal GroupBase(String name)
		{
			// Null becomes empty, so Name is never null, since the private setter is reached only
			// from here.
			if (name == null)
			{
				name = "";
			}

			Name = name;
		}
	}
}
