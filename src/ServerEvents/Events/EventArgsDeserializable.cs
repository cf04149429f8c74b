/*
 * Wraps one value of any type T in an EventArgs so that an event can carry it to its handlers.
 */
using System;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    public class EventArgsDeserializable<T> : EventArgs 
    {
        public T TheObject { get; set; }

        public EventArgsDeserializable(T _theObject)
        {
            TheObject = _theObject;
        }
    }
}
