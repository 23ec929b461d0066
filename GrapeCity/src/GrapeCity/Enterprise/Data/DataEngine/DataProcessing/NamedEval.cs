namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
	/// <summary>
	/// A parameter name and its compiled value, as DataProcessor keeps them for data sets and
	/// subreports. Written from its callers, under the name they use.
	/// </summary>
	internal struct NamedEval<TName, TEval>
	{
		public readonly TName Name;

		public readonly TEval Eval;

		public NamedEval(TName name, TEval eval)
		{
			Name = name;
			Eval = eval;
		}
	}
}
