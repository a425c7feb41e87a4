using System;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Provides publisher and subscriber interfaces to facilitate
    /// loosely-coupled communication between components of the app.  Events
    /// that get broadcast are subscribed to based on the types of data
    /// contained within them.
    /// </summary>
    public interface IEventBus
    {
        /// <summary>
        /// Subscribes a handler to a certain type of event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="handler"></param>
        void Subscribe<T>(EventHandler<T> handler) where T : EventArgs;

        /// <summary>
        /// Unsubscribes a handler to a certain type of event.
        /// </summary>
        /// <typeparam name="T"> The type of the event arguments.</typeparam>
        /// <param name="handler"> The handler to unsubscribe.</param>
        void Unsubscribe<T>(EventHandler<T> handler) where T : EventArgs;

        /// <summary>
        /// Broadcasts an event to all subscribers 
        /// </summary>
        /// <typeparam name="T"> The type of the event arguments (indicates the type of event).</typeparam>
        /// <param name="sender"> The sender of the event.</param>
        /// <param name="args"> Arguments of the event to be sent</param>
        /// <returns>
        /// True  if the event was broadcast successfully.  False otherwise
        /// </returns>
        Boolean Broadcast<T>(object sender, T args) where T : EventArgs;
    }
}
