// Stand-in for the Easy.MessageHub library: a synchronous in-process publish/subscribe hub.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Easy.MessageHub
{
    public interface IMessageHub : IDisposable
    {
        void Publish<T>(T message);

        Guid Subscribe<T>(Action<T> action);

        void Unsubscribe(Guid token);
    }

    public class MessageHub : IMessageHub
    {
        private readonly object _lock = new object();
        private volatile List<(Guid Token, Type Type, Action<object> Handler)> _subscriptions = new();
        private Action<Type, object> _globalHandler;

        /// <summary>
        /// Easy.MessageHub declares this on IMessageHub; here only MessageHub has it.
        /// </summary>
        public void RegisterGlobalHandler(Action<Type, object> onMessage)
        {
            _globalHandler = onMessage;
        }

        public void Publish<T>(T message)
        {
            // The list is replaced, never changed, so handlers may subscribe or unsubscribe while it is walked.
            var subscriptions = _subscriptions;

            if (_globalHandler != null)
            {
                Invoke(x => _globalHandler(typeof(T), x), message);
            }

            foreach (var subscription in subscriptions)
            {
                if (subscription.Type.IsAssignableFrom(typeof(T)))
                {
                    Invoke(subscription.Handler, message);
                }
            }
        }

        public Guid Subscribe<T>(Action<T> action)
        {
            var token = Guid.NewGuid();
            lock (_lock)
            {
                _subscriptions = new List<(Guid, Type, Action<object>)>(_subscriptions) { (token, typeof(T), x => action((T)x)) };
            }

            return token;
        }

        public void Unsubscribe(Guid token)
        {
            lock (_lock)
            {
                _subscriptions = _subscriptions.FindAll(x => x.Token != token);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _subscriptions = new List<(Guid, Type, Action<object>)>();
            }
        }

        private static void Invoke(Action<object> handler, object message)
        {
            try
            {
                handler(message);
            }
            catch (Exception ex)
            {
                // Easy.MessageHub hands such exceptions to a RegisterGlobalErrorHandler callback;
                // this stub has no such method and only traces them.
                Trace.TraceError($"Message handler failed for {message?.GetType()}: {ex}");
            }
        }
    }
}
