/*
 * Describes where packages are stored. The base type fixes a folder path at construction, and the
 * registry variant adds a key string; both are kept in readonly fields.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public abstract class NuGetRepository
	{
		public readonly string NuGetFolder;

		public NuGetRepository(string nuGetFolder)
		{
			NuGetFolder = nuGetFolder;
		}
	}

	public sealed class NuGetRegistryRepository : NuGetRepository
	{
		public readonly string RepositoryKey;

		public NuGetRegistryRepository(string nuGetFolder, string repositoryKey) : base(nuGetFolder)
		{
			RepositoryKey = repositoryKey;
		}
	}
}
