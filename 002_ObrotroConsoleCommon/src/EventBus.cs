/*
 * Publishes events by their EventArgs type: each type T maps to one combined EventHandler<T>
 * delegate, stored as an object in a dictionary. Subscribe and Unsubscribe rebuild that delegate
 * under a lock, and Broadcast looks it up under the same lock but invokes it outside,
 * synchronously on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace Obrotro.Console.Common
{
    public class EventBus : CommonObject, IEventBus
    {
        private readonly object _lock = new object();
        private readonly IDictionary<object, object> _eventHandlers = new Dictionary<object, object>();

        public EventBus(IUnityContainer container) : base(container)
        {
        }

        public void Subscribe<T>(EventHandler<T> handler) where T: EventArgs
        {
            object handlerAsObject;
            lock (_lock)
            {
                if (!_eventHandlers.TryGetValue(typeof (T), out handlerAsObject))
                {
                    _eventHandlers.Add(typeof(T), handler);
                }
                else
                {
                    var typedHandler = (EventHandler<T>)handlerAsObject;
                    // Delegates are immutable, so combining creates a new delegate that has to be
                    // written back to the dictionary.
                    typedHandler += handler;
                    _eventHandlers[typeof (T)] = typedHandler;
                }
            }
        }

        public void Unsubscribe<T>(EventHandler<T> handler) where T: EventArgs
        {
            lock (_lock)
            {
                object handlerAsObject;
                if(!_eventHandlers.TryGetValue(typeof(T), out handlerAsObject))
                {
                    return;
                }
                var typedHandler = (EventHandler<T>)handlerAsObject;
                // Removing the last handler leaves a null entry under the key rather than removing
                // the key; Broadcast treats that null as no subscribers.
                typedHandler -= handler;
                _eventHandlers[typeof(T)] = typedHandler;
            }
        }

        public bool Broadcast<T>(object sender, T args) where T: EventArgs
        {
            TraceMsg("EventBus.Broadcast({0}, {1})", sender, args);

            // Lets avoid calling the handlers from within the lock
            object handlerAsObject;
            lock (_lock)
            {
                if (!_eventHandlers.TryGetValue(typeof (T), out handlerAsObject))
                {
                    return false;
                }
            }


            // Handlers run after the lock is released, so a handler can subscribe or unsubscribe
            // without deadlocking; such changes only affect later broadcasts, since this delegate
            // is a snapshot.
            var typedHandler = (EventHandler<T>) handlerAsObject;
            if (typedHandler == null)
            {
                return false;
            }
            typedHandler(sender, args);
            // True means handlers ran; an exception from one handler propagates to the caller and
            // skips the handlers after it in the chain.
            return true;
        }
    }
}
