namespace Talrerio.SBConnect2.X3.ViewModels
{
    /// <summary>
    /// Raised by the repair page once the device has been disabled and enabled again.
    /// </summary>
    public delegate void RepairDoneEventHandler();
}
