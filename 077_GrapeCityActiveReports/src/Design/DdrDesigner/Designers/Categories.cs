/*
 * Shared property-grid category attributes whose captions come from localized CommonResources
 * strings. A static field initializer registers those resources with the embedded resource
 * manager. Because static initializers run in textual order, that registration happens before any
 * attribute reads its caption. Each attribute is created once, when the class is first
 * initialized.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	static class Categories
	{
		// Declared first so that CommonResources is registered before the initializers below read it.
		private static readonly bool resourcesInjected = InjectResources();

		/// <summary>
		/// Each caption is read once here during type initialization, so every use of these fields
		/// shares the text read at that moment.
		/// </summary>
		public static CategoryAttribute Appearance = new CategoryAttribute(Resources.CommonResources.CategoryAppearance);
		public static CategoryAttribute Behavior = new CategoryAttribute(Resources.CommonResources.CategoryBehavior);
		public static CategoryAttribute Layout = new CategoryAttribute(Resources.CommonResources.CategoryLayout);
		public static CategoryAttribute General = new CategoryAttribute(Resources.CommonResources.CategoryGeneral);
		public static CategoryAttribute Misc = new CategoryAttribute(Resources.CommonResources.CategoryMisc);
		public static CategoryAttribute Data = new CategoryAttribute(Resources.CommonResources.CategoryData);
		public static CategoryAttribute Design = new CategoryAttribute(Resources.CommonResources.CategoryDesign);
		public static CategoryAttribute Spatial = new CategoryAttribute(Resources.CommonResources.CategorySpatial);
		public static CategoryAttribute Elements = new CategoryAttribute(Resources.CommonResources.CategoryElements);
		public static CategoryAttribute International = new CategoryAttribute(Resources.CommonResources.CategoryInternational);
		public static CategoryAttribute View = new CategoryAttribute(Resources.CommonResources.CategoryView);
		public static CategoryAttribute Common = new CategoryAttribute(Resources.CommonResources.CategoryCommon);
		public static CategoryAttribute Config = new CategoryAttribute(Resources.CommonResources.CategoryConfig);
		public static CategoryAttribute Border = new CategoryAttribute(Resources.CommonResources.CategoryBorder);
		public static CategoryAttribute Encoding = new CategoryAttribute(Resources.CommonResources.CategoryEncodings);
		public static CategoryAttribute Line = new CategoryAttribute(Resources.CommonResources.CategoryLine);
		public static CategoryAttribute Labels = new CategoryAttribute(Resources.CommonResources.CategoryLabels);
		public static CategoryAttribute Major = new CategoryAttribute(Resources.CommonResources.CategoryMajorGrid);
		public static CategoryAttribute Minor = new CategoryAttribute(Resources.CommonResources.CategoryMinorGrid);
		public static CategoryAttribute Scale = new CategoryAttribute(Resources.CommonResources.CategoryScale);
		public static CategoryAttribute Symbols = new CategoryAttribute(Resources.CommonResources.CategorySymbols);
		public static CategoryAttribute Title = new CategoryAttribute(Resources.CommonResources.CategoryTitle);

		/// <summary>
		/// An explicit static constructor keeps the type from being marked beforefieldinit, so
		/// initialization, and with it resource registration, happens at first access to the class.
		/// </summary>
		static Categories()
		{
			// Per C#, this body runs after all the field initializers above; CommonResources is
			// registered by the first of them.
		}

		/// <summary>
		/// Returns true only so the call can serve as a field initializer; the stored value itself
		/// is never read.
		/// </summary>
		private static bool InjectResources()
		{
			// Registers CommonResources with EmbeddedResourceManager.
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
			return true;
		}
	}
}
