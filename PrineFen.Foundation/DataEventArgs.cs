/*
 * Event data holding one value of type T, set once in the constructor and shown by ToString.
 */
using System;

namespace PrineFen.Foundation
{
    public class DataEventArgs<T> : EventArgs
    {
        public T Value { get; }

        public DataEventArgs( T arg )
        {
            Value = arg;
        }

        public override string ToString()
        {
            return "EventArgs: " + Value;
        }
    }
}
