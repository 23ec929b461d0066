namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The text an entity error was met in (written from its caller, XmlEntityException, which keeps
	/// its Context() as the error's EntityContext): the text around the position of the error.
	/// </summary>
	internal sealed class EntityContextSource
	{
		private readonly string _text;
		private readonly int _position;

		public EntityContextSource(string text, int position)
		{
			_text = text ?? string.Empty;
			_position = System.Math.Max(0, System.Math.Min(position, _text.Length));
		}

		/// <summary>Up to 40 characters before the position and 40 after it.</summary>
		public string Context()
		{
			int start = System.Math.Max(0, _position - 40);
			return _text.Substring(start, System.Math.Min(_text.Length, _position + 40) - start);
		}
	}
}
