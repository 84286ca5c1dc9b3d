/*
 * Declares a per-user settings contract for three string values. Each is read by a Get method and
 * written by an Update method, with Save, Reset and a PropertyChanged event alongside.
 */
using System.ComponentModel;

namespace Talrerio.Platform.Storage
{
    public interface ISuperXFiUserSettings
    {
        string UserId { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        string GetMasterRRID();
        void UpdateMasterRRID(string storedMasterRRID);

        string GetSXFiToken();
        void UpdateSXFiToken(string sxfiToken);

        void UpdateHPComp(string hpid);

        string GetHPComp();

        void Save();

        void Reset();
    }
}
