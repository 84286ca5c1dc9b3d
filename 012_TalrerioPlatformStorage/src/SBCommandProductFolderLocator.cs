/*
 * Uses the default folder layout with the SBCommand app and save folder names.
 */
namespace Talrerio.Platform.Storage
{
    public class SBCommandProductFolderLocator : DefaultProductFolderLocator
    {
        public SBCommandProductFolderLocator() 
            : base("SBCommand", "4683F7F1-3B97-429E-8547-1FF906D95AA5")
        { }
    }
}
