/*
 * Uses the default folder layout with the SXFiConnect app and save folder names.
 */
namespace Talrerio.Platform.Storage
{
    public class SXFiProductFolderLocator : DefaultProductFolderLocator
    {
        public SXFiProductFolderLocator()
            : base("SXFiConnect", "647C0F7B-0862-4217-A74C-797BEDC14569")
        {
        }
    }
}
