// Stands in for XLabs.EventArgs<T> of the XLabs packages: event data carrying one value.
using System;

namespace XLabs
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
