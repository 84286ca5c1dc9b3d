/*
 * Lists the speaker EQ presets found as .cfg files in the product's SpeakerEqConfigs folder, sorts
 * them, and keeps the selected preset in step with the user's saved product settings and with the
 * device feature. The constructor runs InitializeFeature only when a feature is given.
 * InitializeFeature reads each file's model and order lines, sorts the presets, passes the sorted
 * paths to the feature and restores the saved choice by file name. After that, the Selected setter
 * writes every new choice to both the settings and the feature, so both rely on the same sorted
 * order. Any failure while loading drops the feature, which makes IsAvailable false.
 */
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalnoBex.UI.Framework.ViewModels
{
    /// <summary>
    /// View model for speakereqs; aggregates all speakerEqs features available (May include 0, 1 or more)
    /// </summary>
    public class AggregatedSpeakerEqFeatureViewModel : ViewModelBase
    {
        /// <summary>
        /// Marker looked for in each config line, trailing space included; the text after its last
        /// occurrence becomes the display name, e.g. "model Studio" gives "Studio".
        /// </summary>
        private const string MODEL = "model ";
        /// <summary>
        /// Same split as for the model marker, then parsed as an int: "order 3" gives 3, while
        /// non-numeric text throws and ends loading through the catch in InitializeFeature.
        /// </summary>
        private const string ORDER = "order ";
        /// <summary>
        /// Index into the sorted speakerEqs list, not into the raw file enumeration order.
        /// </summary>
        private int selected;
        private string deviceName;
        private const string SPEAKEREQ_FOLDER = "SpeakerEqConfigs";

        private IAggregatedSpeakerEqFeature aggregatedSpeakerEqFeature;

        public List<string> SpeakerEQList { get; set; }

        public int Selected
        {
            get
            {
                return selected;
            }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    var speakerEq = speakerEqs[selected];

                    // The saved choice is the file name without its extension, so it still matches
                    // after the list is re-sorted; the null-conditional skips saving when the
                    // device has no settings.
                    UserManager.Instance.GetProductSettings(deviceName)?.SetSelectedHpEq(
                        Path.GetFileNameWithoutExtension(speakerEqs[selected].FilePath));

                    // The feature gets the index in the sorted list, which matches the order of
                    // the paths given to InitializePresetFiles.
                    aggregatedSpeakerEqFeature?.SetSpeakerEqPreset(value);

                    RaisePropertyChanged(() => Selected);
                    // SelectedName is derived from selected, so it must be refreshed as well.
                    RaisePropertyChanged(() => SelectedName);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no presets loaded, or when the chosen file had no model
        /// line and DisplayName stayed null.
        /// </summary>
        public string SelectedName => speakerEqs.Count > 0 ? speakerEqs[selected]?.DisplayName ?? "" : "";

        /// <summary>
        /// Convenience method to check if inner aggregated feature is null
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return aggregatedSpeakerEqFeature != null;
            }
        }

        /// <summary>
        /// Starts empty so that SelectedName works before loading or when loading never runs.
        /// </summary>
        private List<SpeakerEq> speakerEqs = new List<SpeakerEq>();

        /// <summary>
        /// Creates a new instance of AggregatedSpeakerEqFeatureViewModel
        /// </summary>
        /// <param name="aggregatedSpeakerEqFeature">IAggregatedSpeakerEqFeature; assumed to be nullable</param>
        public AggregatedSpeakerEqFeatureViewModel(IAggregatedSpeakerEqFeature aggregatedSpeakerEqFeature, string deviceName)
        {
            this.aggregatedSpeakerEqFeature = aggregatedSpeakerEqFeature;
            this.deviceName = deviceName;
            if (aggregatedSpeakerEqFeature != null)
            {
                InitializeFeature(deviceName);
            }
        }

        /// <summary>
        /// Initializes the inner feature with the speakerEq configurations
        /// </summary>
        protected virtual void InitializeFeature(string deviceName)
        {
            if (aggregatedSpeakerEqFeature != null)
            {
                try
                {
                    // Initializes speakerEq by deriving the speakerEq from folder. Depends on how speakerEq are organized
                    string speakerEqFolder = Path.Combine(DeploymentUtils.GetProductFolder(deviceName), SPEAKEREQ_FOLDER);
                    // Only top-level .cfg files are read; a missing folder throws and lands in the
                    // catch below.
                    List<string> speakerEqFiles = Directory.EnumerateFiles(speakerEqFolder, "*.cfg", SearchOption.TopDirectoryOnly).ToList();
                    speakerEqs = new List<SpeakerEq>();
                    for (int i = 0; i < speakerEqFiles.Count; i++)
                    {
                        string file = speakerEqFiles[i];
                        SpeakerEq speakerEq = new SpeakerEq() { FilePath = file };
                        StreamReader reader = new StreamReader(file);
                        string line;
                        // Every line is tested for both markers, so the last matching line wins; a
                        // file with no order line keeps Order 0.
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Contains(MODEL))
                            {
                                speakerEq.DisplayName = line.Split(new[] { MODEL }, StringSplitOptions.None).Last();
                            }
                            if (line.Contains(ORDER))
                            {
                                speakerEq.Order = Convert.ToInt32(line.Split(new[] { ORDER }, StringSplitOptions.None).Last());
                            }
                        }
                        reader.Close();
                        speakerEqs.Add(speakerEq);
                    }

                    // With no files, SpeakerEQList stays null and nothing is sent to the feature.
                    if (speakerEqs.Count > 0)
                    {
                        SortSpeakerEqList(speakerEqs);

                        List<string> paths = speakerEqs.Select(s => { return s.FilePath; }).ToList();
                        this.aggregatedSpeakerEqFeature.InitializePresetFiles(paths);
                        // FindIndex returns -1 when no file matches the saved name, and the next
                        // step turns that into 0, the first sorted preset.
                        selected = speakerEqs.FindIndex(p => Path.GetFileNameWithoutExtension(p.FilePath) ==
                            UserManager.Instance.GetProductSettings(deviceName).GetSelectedHpEq());
                        selected = Math.Max(selected, 0);
                        // The field is set directly instead of through Selected, so the saved
                        // setting is not rewritten during start-up and the feature is told the
                        // index explicitly.
                        aggregatedSpeakerEqFeature?.SetSpeakerEqPreset(selected);
                        this.SpeakerEQList = speakerEqs.Select(s => { return s.DisplayName; }).ToList();
                    }
                }
                catch
                {
                    // Clearing the feature makes IsAvailable false and makes the Selected setter
                    // skip the feature call.
                    aggregatedSpeakerEqFeature = null;
                }
            }
        }

        private void SortSpeakerEqList(List<SpeakerEq> speakerEqs)
        {
            // Sorts by Order, then by display name: {1,"Bass"}, {1,"Acoustic"}, {0,"Flat"} become
            // Flat, Acoustic, Bass.
            speakerEqs.Sort((a, b) =>
            {
                var compare = a.Order.CompareTo(b.Order);
                return compare != 0 ? compare : string.Compare(a.DisplayName, b.DisplayName);
            });
        }

    }

    /// <summary>
    /// One preset: its display name from the model line, the path of its .cfg file, and its sort
    /// key from the order line.
    /// </summary>
    public class SpeakerEq
    {
        public string DisplayName { get; set; }

        public string FilePath { get; set; }
        public int Order { get; set; }
    }
}
