/*
 * A base class holding the TablixBuilder used by derived builders; a missing or null builder falls
 * back to TablixBuilder.Default.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ElementsFactoryHolder
	{
		#region Constructors

		public ElementsFactoryHolder()
			: this(TablixBuilder.Default)
		{
		}

		public ElementsFactoryHolder(TablixBuilder elementsFactory)
		{
			ElementsFactory = elementsFactory ?? TablixBuilder.Default;
		}
		#endregion

		protected TablixBuilder ElementsFactory { get; set; }
	}
}
