/*
 * Describes one stored profile: text and image metadata with its type, id and file path, a
 * FromJson loader that takes a device and a file path and returns a profile, and the device bind,
 * listen, commit and retrieve calls. Changes are raised through ProfileChangedDelegate.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles
{
    public interface IBaseProfile
    {
        event ProfileChangedDelegate ProfileFeatureChangedHandler;

        string Name { get; set; }
        long Order { get; set; }
        ProfileType Type { get; set; }
        string Id { get; set; }
        string FilePath { get; set; }
        string ImageSmall { get; set; }
        string ImageLarge { get; set; }
        string Product { get; set; }
        string CreatorName { get; set; }
        string CreatorProfession { get; set; }
        string DescriptionShort { get; set; }
        string DescriptionLong { get; set; }
        string Version { get; set; }

        IBaseProfile FromJson(Device device, string filePath, bool valuesOnly);

        void SetDevice(Device device);
        void Listen(bool bListen);      // indicate listening on event handlers
        void Commit();
        void Retrieve();
    }
}
