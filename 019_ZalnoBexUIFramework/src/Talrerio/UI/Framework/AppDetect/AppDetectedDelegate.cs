/*
 * Callback type that takes one string id and returns nothing.
 */
namespace Talrerio.UI.Framework.AppDetect
{
    public delegate void AppDetectedDelegate(string id);
}
