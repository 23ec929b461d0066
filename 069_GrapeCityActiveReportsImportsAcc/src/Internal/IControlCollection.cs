/*
 * A countable, indexed and enumerable set of controls, disposable as a whole.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IControlCollection : IEnumerable<IControl>, IDisposable
    {
        int Count { get; }

        IControl this[int index] { get; }
    }
}
