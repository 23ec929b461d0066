/*
 * Defines the data engine's exception hierarchy: a base DataEngineException derived from
 * ExceptionEx, and three subclasses that add no state of their own. Because all three derive from
 * the base type, a caller can catch DataEngineException to handle any of them, or catch one
 * subclass to handle just that kind.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

namespace GrapeCity.Enterprise.Data.DataEngine;

/// <summary>
/// The Serializable attribute and the protected info/context constructor go together. Runtime
/// serialization calls that constructor to rebuild the exception, so each subclass repeats both.
/// </summary>
[System.Serializable]
public class DataEngineException : ExceptionEx
{
    public DataEngineException()
    {
    }

    public DataEngineException(string message)
        : base(message)
    {
    }

    public DataEngineException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    /// Passes the stored serialization data to the base class. The class has no fields of its own,
    /// so there is nothing further to restore.
    /// </summary>
    protected DataEngineException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }
}

/// <summary>
/// This subclass and the two after it have the same four constructors, each forwarding to
/// DataEngineException.
/// </summary>
[System.Serializable]
public class InvalidScopeException : DataEngineException
{
    public InvalidScopeException()
    {
    }

    public InvalidScopeException(string message)
        : base(message)
    {
    }

    public InvalidScopeException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected InvalidScopeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }
}

[System.Serializable]
public class InvalidDefinitionException : DataEngineException
{
    public InvalidDefinitionException()
    {
    }

    public InvalidDefinitionException(string message)
        : base(message)
    {
    }

    public InvalidDefinitionException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected InvalidDefinitionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }
}

[System.Serializable]
public class CustomCodeException : DataEngineException
{
    public CustomCodeException()
    {
    }

    public CustomCodeException(string message)
        : base(message)
    {
    }

    public CustomCodeException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected CustomCodeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }
}
