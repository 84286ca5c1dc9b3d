using System.Runtime.Serialization;

namespace Talrerio.AppDetect
{
    /// <summary>
    /// One application the app-detect service watches for: the id it reports back and the
    /// executable path it matches.
    /// </summary>
    [DataContract]
    public class AppDetectInfo
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string AppPath { get; set; }

        public AppDetectInfo(string id, string appPath)
        {
            Id = id;
            AppPath = appPath;
        }
    }
}
