/*
 * Internal attribute that may appear once per module, is not inherited and stores an integer in
 * Version.
 */
using System;


namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
  internal sealed class RefSafetyRulesAttribute : Attribute
  {
    public readonly int Version;

    public RefSafetyRulesAttribute(int i)
    {
      this.Version = i;
    }
  }
}
