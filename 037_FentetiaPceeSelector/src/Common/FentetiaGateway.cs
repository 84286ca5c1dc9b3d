using System;
using System.Collections.Generic;
using Fentetia.Interop;
using Microsoft.Win32;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// Reaches the Fentetia engine, and reads the installed companion programs from the registry.
    /// </summary>
    public sealed class FentetiaGateway : IFentetiaGateway, IDisposable
    {
        private const string InstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Fentetia\PCEE";
        private readonly FentetiaEngine engine = new FentetiaEngine();

        public FentetiaGateway()
        {
            FentetiaEngine.ProfilesChanged += OnProfilesChanged;
        }

        public event EventHandler CustomProfilesChanged;

        public Version EngineVersion
        {
            get { return engine.Version; }
        }

        public string FentetiaProfileEditorCommand
        {
            get { return Registry.GetValue(InstallKey, "ProfileEditor", null) as string; }
        }

        public string FentetiaDemoAppCommand
        {
            get { return Registry.GetValue(InstallKey, "DemoApp", null) as string; }
        }

        public int ActiveProfile
        {
            get { return engine.ActiveProfile; }
            set { engine.ActiveProfile = value; }
        }

        public IEnumerable<Interop.ProfileInfo> GetProfiles()
        {
            return engine.GetProfiles();
        }

        public MasterEnables GetTechnologyMasterEnables()
        {
            return engine.MasterEnables;
        }

        public float[] GetVisualizationData()
        {
            return engine.GetSpectrum();
        }

        public void Dispose()
        {
            FentetiaEngine.ProfilesChanged -= OnProfilesChanged;
            engine.Dispose();
        }

        private void OnProfilesChanged(object sender, EventArgs e)
        {
            CustomProfilesChanged?.Invoke(this, e);
        }
    }
}
