/*
 * Holds one CategoryAttribute per property-grid category. Each is built in the static constructor
 * from a CommonResources string, after the resource manager is injected. Callers read the shared
 * instances through these static fields.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Localized property-grid categories shared by the designers.
	/// </summary>
	internal static class Categories
	{
		/// <summary>
		/// Each field stays null until the static constructor runs, which the runtime triggers on
		/// the first access to any member of this class.
		/// </summary>
		public static CategoryAttribute Appearance;
		public static CategoryAttribute Behavior;
		public static CategoryAttribute Layout;
		public static CategoryAttribute General;
		public static CategoryAttribute Misc;
		public static CategoryAttribute Data;
		public static CategoryAttribute Design;
		public static CategoryAttribute Spatial;
		public static CategoryAttribute Elements;
		public static CategoryAttribute International;
		public static CategoryAttribute View;
		public static CategoryAttribute Common;
		public static CategoryAttribute Config;
		public static CategoryAttribute Border;
		public static CategoryAttribute Encoding;
		public static CategoryAttribute Line;
		public static CategoryAttribute Labels;
		public static CategoryAttribute Major;
		public static CategoryAttribute Minor;
		public static CategoryAttribute Scale;
		public static CategoryAttribute Symbols;
		public static CategoryAttribute Title;

	    /// <summary>
	    /// Every category is created once from the localized resource strings before any designer
	    /// uses it.
	    /// </summary>
	    static Categories()
		{
			// Resources are injected first, so the names below come from the injected manager.
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
			// Each attribute is built from the resource text read at this point. The static
			// constructor runs once, so later reads of these fields return the same instances.
			Appearance = new CategoryAttribute(CommonResources.CategoryAppearance);
			Behavior = new CategoryAttribute(CommonResources.CategoryBehavior);
			Layout = new CategoryAttribute(CommonResources.CategoryLayout);
			General = new CategoryAttribute(CommonResources.CategoryGeneral);
			Misc = new CategoryAttribute(CommonResources.CategoryMisc);
			Data = new CategoryAttribute(CommonResources.CategoryData);
			Design = new CategoryAttribute(CommonResources.CategoryDesign);
			Spatial = new CategoryAttribute(CommonResources.CategorySpatial);
			Elements = new CategoryAttribute(CommonResources.CategoryElements);
			International = new CategoryAttribute(CommonResources.CategoryInternational);
			View = new CategoryAttribute(CommonResources.CategoryView);
            Common = new CategoryAttribute(CommonResources.CategoryCommon);
            Config = new CategoryAttribute(CommonResources.CategoryConfig);
            Border = new CategoryAttribute(CommonResources.CategoryBorder);
			// The Encoding field reads the plural resource CategoryEncodings, unlike its singular
			// field name.
			Encoding = new CategoryAttribute(CommonResources.CategoryEncodings);
			Line = new CategoryAttribute(CommonResources.CategoryLine);
			Labels = new CategoryAttribute(CommonResources.CategoryLabels);
			// Major and Minor take their text from the grid resources CategoryMajorGrid and
			// CategoryMinorGrid, not from resources named after the fields.
			Major = new CategoryAttribute(CommonResources.CategoryMajorGrid);
			Minor = new CategoryAttribute(CommonResources.CategoryMinorGrid);
			Scale = new CategoryAttribute(CommonResources.CategoryScale);
			Symbols = new CategoryAttribute(CommonResources.CategorySymbols);
			Title = new CategoryAttribute(CommonResources.CategoryTitle);
		}
	}
}
