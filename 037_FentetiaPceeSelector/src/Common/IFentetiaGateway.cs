using System;
using System.Collections.Generic;
using Fentetia.Interop;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// What the view models use of the Fentetia engine and its installation.
    /// </summary>
    public interface IFentetiaGateway
    {
        /// <summary>Gets the command starting the profile editor, or null when it is not installed.</summary>
        string FentetiaProfileEditorCommand { get; }

        /// <summary>Gets the command starting the demo application, or null when it is not installed.</summary>
        string FentetiaDemoAppCommand { get; }

        /// <summary>Gets or sets the id of the engine's active profile.</summary>
        int ActiveProfile { get; set; }

        /// <summary>Raised when the engine reports changed custom profiles.</summary>
        event EventHandler CustomProfilesChanged;

        IEnumerable<Interop.ProfileInfo> GetProfiles();

        MasterEnables GetTechnologyMasterEnables();

        float[] GetVisualizationData();
    }
}
