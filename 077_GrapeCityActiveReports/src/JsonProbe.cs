namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The value PageReport's type initializer serializes once, so that System.Text.Json is loaded
	/// before the chart registrar looks for it (declared nowhere; written from that caller).
	/// </summary>
	internal sealed class JsonProbe<T>
	{
		public JsonProbe(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
