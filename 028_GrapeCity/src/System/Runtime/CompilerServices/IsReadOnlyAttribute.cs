/*
 * Internal sealed attribute with no members, visible only inside this assembly.
 */
using System;

namespace System.Runtime.CompilerServices
{
  internal sealed class IsReadOnlyAttribute : Attribute
  {
  }
}
