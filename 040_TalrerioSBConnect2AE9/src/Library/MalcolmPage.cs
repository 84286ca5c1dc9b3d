using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Automation;
using System.ComponentModel.Design;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// Base class for the panel's pages. Every hook is an empty virtual, so a page overrides only
    /// what it needs and the caller can invoke any of them on any page.
    /// </summary>
    public class MalcolmPage : Page
    {
        /* For further reference about Page's Initialize(), Loaded and Unloaded, 
           please refer http://msdn.microsoft.com/en-us/library/system.windows.controls.page.aspx */
        public virtual void UnloadPage()
        {
        }

        /// <summary>
        /// Empty by default. A page that runs timers or background work overrides this so it can be
        /// told to stop without being unloaded.
        /// </summary>
        public virtual void StopActivities()
        {
        }

        /* Reset the page components and update ALL features to front-end UI */
        public virtual void ResetPage(bool AUpdateNow)
        {
        }

        /* Reset the Device information */
        public virtual void ResetDeviceInfo()
        {
        }

        /* Update only one feature (AGroupID, AID) to front-end UI */
        public virtual void UpdateFeature(MalcolmGroupID AGroupID,
            MalcolmControlID AID, bool AUpdateNow)
        {
        }

        /// <summary>
        /// No-op unless a page shows the current profile's name.
        /// </summary>
        public virtual void UpdateCurrentProfileDisplayName()
        {
        }

        /// <summary>
        /// Pages report no sub tabs unless they override this to return true.
        /// </summary>
        public virtual bool HasSubTabs()
        {
            return false;
        }

        /// <summary>
        /// Empty hook for pages that lay out a WrapPanel and must adjust it after a resize or
        /// content change.
        /// </summary>
        public virtual void AdjustWrapPanel()
        {
        }
    }
}
