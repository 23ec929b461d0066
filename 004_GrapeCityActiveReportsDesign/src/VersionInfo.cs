/*
 * Holds the version strings as compile-time constants; the package form drops the last part.
 */
using System;

internal static class VersionInfo
{
    public const string Version = "20.2.1.0";
    public const string PackageVersion = "20.2.1";
}
