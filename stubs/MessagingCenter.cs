// Stand-in for MAUI's MessagingCenter, which MAUI 10 keeps internal: the two members the app
// calls. Subscribers are held weakly, so a page that is gone stops receiving.
namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        private static readonly List<(WeakReference Subscriber, string Message, Type SenderType, Action<object> Callback)> _subscriptions = new();

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> callbacks;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                callbacks = _subscriptions
                    .Where(s => s.Message == message && s.SenderType.IsInstanceOfType(sender))
                    .Select(s => s.Callback).ToList();
            }
            foreach (var callback in callbacks)
                callback(sender);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (_subscriptions)
                _subscriptions.Add((new WeakReference(subscriber), message, typeof(TSender), sender => callback((TSender)sender)));
        }
    }
}
