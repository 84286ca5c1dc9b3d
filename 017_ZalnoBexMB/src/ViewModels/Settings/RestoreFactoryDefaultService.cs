/*
 * Declares an empty internal class with no members.
 */
namespace ZalnoBex.MB.ViewModels.Settings
{
    class RestoreFactoryDefaultService
    {
    }
}
