/*
 * Event data pairing an app state with a stack operation id, both set once in the constructor and
 * read-only.
 */
using System;

namespace PrineFen.Foundation
{
    public sealed class StateManagerEventArgs : EventArgs
    {
        public IAppState State { get; }
        public PdaStackOperationId OpType { get; }

        public StateManagerEventArgs( IAppState state, PdaStackOperationId opType )
        {
            State = state;
            OpType = opType;
        }
    }
}
