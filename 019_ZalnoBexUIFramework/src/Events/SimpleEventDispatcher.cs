namespace ZalnoBex.UI.Framework.Events
{
    /// <summary>
    /// App-wide broadcast of simple events: Fire calls every handler attached to Handler.
    /// </summary>
    public static class SimpleEventDispatcher
    {
        public static event SimpleEventDispatcherDelegate Handler;

        public static void Fire(SimpleEventType simpleEventType, object parameters = null)
        {
            Handler?.Invoke(simpleEventType, parameters);
        }
    }
}
