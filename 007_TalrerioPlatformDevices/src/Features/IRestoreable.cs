/*
 * Single-method contract: Restore, which takes no arguments and returns nothing.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IRestoreable
    {
        void Restore();
    }
}
