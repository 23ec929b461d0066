using System.Reflection;

[assembly:AssemblyVersion("1.0.9559.20582")]
