/*
 * Uses the default folder layout with the SBAE9PE app and save folder names.
 */
namespace Talrerio.Platform.Storage
{
    public class SBAE9PEProductFolderLocator : DefaultProductFolderLocator
    {
        public SBAE9PEProductFolderLocator() : base("SBAE9PE", "865117E2-734E-46E3-BC83-77AFBA2446E3") { }
    }
}
