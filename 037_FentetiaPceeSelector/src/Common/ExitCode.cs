namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// The codes the program exits with.
    /// </summary>
    public enum ExitCode
    {
        Success = 0,
        Error = 1,
        ActionCancelled = 2
    }
}
