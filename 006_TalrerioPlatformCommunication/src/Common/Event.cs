/*
 * Immutable event record carrying a sender, an integer type code and a description; connection and
 * message events derive from it.
 */
using System;

namespace Talrerio.Platform.Communication.Common
{
    public class Event
    {
        public object Source { get; }
        public int Type { get; }
        public string Description { get; }
    
        public Event(object source, int type, string description)
        {
            Source = source;
            Type = type;
            Description = description;
        }
    }
}
