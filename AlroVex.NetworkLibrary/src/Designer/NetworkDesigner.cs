/*
 * Declares the delegates and enums the designer shares: a request to ping a chosen network item, a
 * tester state callback, and the device kinds an item can be.
 */
namespace AlroVex.NetworkLibrary.Designer
{
    public delegate void NetworkTesterStateChangedEventHandler(object value, NetworkTesterEventArgs args);

    public delegate void NeedAction(object sender, NetworkItem item, NetAction action);

    public enum NetAction
    {
        Ping
    }

    public enum ComponentKind
    {
        Group,
        Notebook,
        Computer,
        Server,
        Printer,
        Switch,
        Router,
        WiFi,
        WebServer
    }
}
