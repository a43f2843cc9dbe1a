// Stand-in for uniSWF's events (namespace pumpkin.events): CEvent and the listener lists of display objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace pumpkin.events
{
    public class CEvent
    {
        public const string ENTER_FRAME = "enterFrame";
        public const string COMPLETE = "complete";
        public string type;
        public object target, currentTarget;
        public CEvent(string type) { this.type = type; }
    }

    public class EventDispatcher
    {
        readonly List<(string type, Action<CEvent> listener)> listeners = new List<(string, Action<CEvent>)>();

        public void addEventListener(string type, Action<CEvent> listener) { if (!hasEventListener(type, listener)) listeners.Add((type, listener)); }
        public void removeEventListener(string type, Action<CEvent> listener) => listeners.Remove((type, listener));
        public bool hasEventListener(string type, Action<CEvent> listener = null) => listeners.Any(l => l.type == type && (listener == null || l.listener == listener));

        public bool dispatchEvent(CEvent e)
        {
            if (e.target == null) e.target = this;
            e.currentTarget = this;
            foreach (var l in listeners.Where(l => l.type == e.type).ToList()) l.listener(e);
            return true;
        }
    }
}
