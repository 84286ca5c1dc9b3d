// Members of KeyboardLightingMenuPage that its device-model methods (KeyboardLightingMenuPage.xaml.cs)
// use: their profile list, the selected row and the steps that show a preset and send per-key modes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using Talrerio.Platform.Devices.Models.Lighting;
using LEDPresetInfo = Talrerio.Platform.Devices.Models.Lighting.LEDPresetInfo;

namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage
    {
        /// <summary>
        /// Profiles built from the device's LED config. Their order follows createCurrentProfile
        /// and is used as the list box index.
        /// </summary>
        private List<LEDPresetInfo> listDeviceLEDProfiles = new List<LEDPresetInfo>();
        /// <summary>Index of the selected profile row.</summary>
        private int selecteditem;
        private string selectedPosition;
        /// <summary>Cleared when the page is built; no profile edit is saved yet.</summary>
        private bool isDocumentSaved;
        /// <summary>The page's texts by id, from the program's resource strings.</summary>
        private readonly LanguageStrings xmlMgr = new LanguageStrings();

        public class LanguageStrings
        {
            /// <summary>The text for the id; the id itself when there is none.</summary>
            public string GetString(string id)
            {
                return MalcolmUtil.GetResourceString(id, id);
            }
        }

        /// <summary>
        /// Replaces texts of named elements with those in KeyboardLighting.csv beside the program,
        /// one "name,text" per line; without the file the XAML's texts stay.
        /// </summary>
        private void ChangeTextFromCSVFile()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KeyboardLighting.csv");
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] cells = line.Split(new[] { ',' }, 2);
                if (cells.Length < 2)
                    continue;
                object element = FindName(cells[0].Trim());
                if (element is TextBlock)
                    ((TextBlock)element).Text = cells[1];
                else if (element is ContentControl)
                    ((ContentControl)element).Content = cells[1];
            }
        }

        /// <summary>No motion chosen: all five unchecked, their captions grey.</summary>
        public void unselectmotion()
        {
            foreach (RadioButton pattern in new[] { SoloPattern, WavePattern, CyclePattern, PulsatePattern, AuroraPattern })
                pattern.IsChecked = false;
            foreach (TextBlock caption in new[] { tbGlobalSolo, tbGlobalWave, tbGlobalCycle, tbGlobalPulsate, tbGlobalAurora })
                caption.Foreground = new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
        }

        /// <summary>No profile row selected.</summary>
        public void unselectMProfile()
        {
            listBox.SelectedIndex = -1;
        }

        /// <summary>"#AARRGGBB" or "#RRGGBB" to a colour.</summary>
        public static Color ConvertToColorFromHex(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex);
        }

        /// <summary>Shows the current preset: its effect, motion, per-key mode, direction, colour and the zone's rows.</summary>
        private void BootOnLoad(Keyzone keyzone)
        {
            if (!device.CurrentLEDPreset.HasValue)
                return;
            LEDPresetInfo preset = device.CurrentLEDPreset.Value;
            switchEffect(preset.Effect);
            selectmotion();
            foreach (var mode in device.IndividualLED)
            {
                if (mode.Value.Enabled)
                {
                    selectmotion1(mode.Key);
                    break;
                }
            }
            BootShowDirection(preset);
            Bootshowloopcolor(preset);
            if (keyzone != null)
                EffectsBasedOn(keyzone.Tag.id);
        }

        /// <summary>Sends the per-key modes to the device.</summary>
        private void UpdateDeviceUI()
        {
            device.StartUDSession();
            device.SendIndividualLED(device.IndividualLED);
            device.StopUDSession();
        }

        private void NotifyCosmicTimerStart()
        {
            NotifyCosmicTimer.Start();
        }
    }
}
