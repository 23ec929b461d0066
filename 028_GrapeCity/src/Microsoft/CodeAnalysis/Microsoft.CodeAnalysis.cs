/*
 * Internal sealed attribute with no members and no AttributeUsage, so default targets apply.
 */
using System;

namespace Microsoft.CodeAnalysis
{
  internal sealed class EmbeddedAttribute : Attribute
  {
  }
}
