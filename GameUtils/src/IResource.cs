/*
 * Disposable resource carrying an opaque tag, plus an ApplyChanges method.
 */
using System;

namespace GameUtils
{
    public interface IResource : IDisposable
    {
        object Tag { get; }

        void ApplyChanges();
    }
}
