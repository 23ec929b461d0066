/*
 * Holds two version strings as constants: a four-part version and a three-part package version.
 */
using System;

internal static class VersionInfo
{
	public const string Version = "20.2.1.0";
	public const string PackageVersion = "20.2.1";
}
