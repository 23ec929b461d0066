using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Design.DesignerHost
{
	/// <summary>
	/// The name creation service that the code serializers (RoslynSerializer's CodeComponentProvider) and the report
	/// converter's designer host register (written from those callers, which create it as an INameCreationService):
	/// a new component is named by <see cref="GetUniqueId"/>'s prefix and first free number; a name is valid when it
	/// is an identifier (a letter or underscore, then letters, digits or underscores).
	/// </summary>
	internal sealed partial class NameCreationService : INameCreationService
	{
		public string CreateName(IContainer container, Type dataType)
		{
			var (index, prefix) = GetUniqueId(container?.Components, dataType);
			return prefix + index;
		}

		public bool IsValidName(string name)
		{
			if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
				return false;
			foreach (char c in name)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_'))
					return false;
			}
			return true;
		}

		public void ValidateName(string name)
		{
			if (!IsValidName(name))
				throw new ArgumentException("'" + name + "' is not a valid name.", nameof(name));
		}
	}
}
