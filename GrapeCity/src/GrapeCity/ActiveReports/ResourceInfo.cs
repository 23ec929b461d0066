using System;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Resource info contains info about requested resource.
	/// </summary>
	public readonly struct ResourceInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceInfo"/> struct.
		/// </summary>
		/// <param name="name">The resource name.</param>
		/// <param name="type">The resource type.</param>
		public ResourceInfo(string name, ResourceType type)
		{
			Name = name;
			Type = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceInfo"/> struct. Obsolete.
		/// </summary>
		[Obsolete("This constructor is obsolete.", true)]
		public ResourceInfo(string name)
		{
			Name = name;
			Type = ResourceType.Other;
		}
		/// <summary>
		/// Gets the resource name.
		/// </summary>
		public string Name { get; }
		/// <summary>
		/// Gets the resource type.
		/// </summary>
		public ResourceType Type { get; }
	}
}
