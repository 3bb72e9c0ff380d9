/*
 * Routes each message by its exact runtime type to one registered callback pair: CanHandleMessage
 * checks that a handler exists and that its optional predicate accepts, and Handle runs the
 * callback.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Empty base type for every message posted through GM.
/// </summary>
public abstract class IMessage
{

}

public class SimpleMessageHandler
{
    public void AddHandler<T>(Action<T> handleCallback) where T : IMessage
    {
        // Registering again for the same T replaces the earlier handler.
        m_messageHandlers[typeof(T)] = new GenericMessageHandler<T>(null, handleCallback);
    }

    public void AddHandler<T>(Func<T, bool> canHandleCallback, Action<T> handleCallback) where T : IMessage
    {
        m_messageHandlers[typeof(T)] = new GenericMessageHandler<T>(canHandleCallback, handleCallback);
    }

    public virtual bool CanHandleMessage(IMessage message)
    {
        // The lookup uses the exact runtime type, so a handler for a base message type never
        // matches a subclass.
        return m_messageHandlers.TryGetValue(message.GetType(), out IMessageHandler handler) && handler.CanHandle(message);
    }

    public void Handle(IMessage message)
    {
        // Expects a prior true CanHandleMessage; an unregistered type throws KeyNotFoundException.
        m_messageHandlers[message.GetType()].Handle(message);
    }

    private Dictionary<Type, IMessageHandler> m_messageHandlers = new Dictionary<Type, IMessageHandler>();

    private class GenericMessageHandler<T> : IMessageHandler where T : IMessage
    {
        public Func<T, bool> CanHandleCallback;
        public Action<T> HandleCallback;

        public GenericMessageHandler(Func<T, bool> canHandleCallback, Action<T> handleCallback)
        {
            CanHandleCallback = canHandleCallback;
            HandleCallback = handleCallback;
        }

        public bool CanHandle(IMessage message)
        {
            // A null predicate accepts every message of T.
            return CanHandleCallback == null ? true : CanHandleCallback((T)message);
        }

        public void Handle(IMessage message)
        {
            HandleCallback((T)message);
        }
    }
}
