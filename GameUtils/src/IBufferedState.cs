/*
 * Self-referencing state contract: a state updates itself from its previous state of the same type
 * and the elapsed time.
 */
using System;

namespace GameUtils
{
    public interface IBufferedState<in TSelf>
        where TSelf : IBufferedState<TSelf>
    {
        void Update(TSelf oldState, TimeSpan elapsed);
    }
}
