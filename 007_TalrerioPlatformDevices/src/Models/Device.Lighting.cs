// Lighting side of Device as 018's keyboard lighting page uses it: the LED config read from the
// device, its presets (the current one chosen by key), per-key modes and key zones. The device
// object keeps what is set on it and returns it.
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models.Lighting;

namespace Talrerio.Platform.Devices.Models
{
    public partial class Device
    {
        public string DevTypeName { get; set; }
        public int CountryCode { get; set; }
        public DeviceData Data { get; } = new DeviceData();
        public DevicePlatformInfo PlatformInfo { get; } = new DevicePlatformInfo();
        public DeviceOption DeviceOption { get; } = new DeviceOption();
        public bool IsSCDevice { get; set; }
        public LedConfig LedConfig { get; private set; }
        /// <summary>Presets by key; SetLEDPreset makes one of them current.</summary>
        public Dictionary<uint, LEDPresetInfo> LEDPresets { get; } = new Dictionary<uint, LEDPresetInfo>();
        public CurrentLEDPreset CurrentLEDPreset { get; } = new CurrentLEDPreset();
        /// <summary>Per-key modes by name ("SOLO", "PULSATE", "DEFAULT").</summary>
        public Dictionary<string, IndividualLEDMode> IndividualLED { get; } = new Dictionary<string, IndividualLEDMode>();
        public List<Keyzone> KeyzoneInfo { get; } = new List<Keyzone>();
        public ColorChart LogoColorChart { get; set; }
        public bool LogoDefValue { get; set; }
        /// <summary>Per-key modes last sent in a session, enabled ones only.</summary>
        public List<string> SentIndividualLED { get; } = new List<string>();
        private bool inUDSession;

        /// <summary>Makes the preset with this key current; with apply, the LED config takes its settings.</summary>
        public void SetLEDPreset(uint key, bool apply)
        {
            LEDPresetInfo preset;
            if (!LEDPresets.TryGetValue(key, out preset))
                return;
            CurrentLEDPreset.Value = preset;
            if (apply)
            {
                LedConfig config = GetLedConfig();
                config.Effect = preset.Effect;
                config.MotionIndex = preset.MotionIndex;
                config.MotionDirection = preset.MotionDirection;
                config.Brightness = preset.Brightness;
                config.ColorChart = preset.ColorChart.Value;
                config.TimeSpeedIndex = preset.TimeSpeedIndex;
            }
        }

        public LedConfig GetLedConfig()
        {
            if (LedConfig == null)
                LedConfig = new LedConfig();
            return LedConfig;
        }

        /// <summary>Takes the LED config the keyboard manager holds, when it has one.</summary>
        public void UpdateCurrentLedConfig(KeyboardManager kbdManager)
        {
            if (kbdManager != null && kbdManager.LedConfig != null)
                LedConfig = kbdManager.LedConfig;
        }

        public void StartUDSession()
        {
            inUDSession = true;
        }

        public void SendIndividualLED(Dictionary<string, IndividualLEDMode> modes)
        {
            if (!inUDSession)
                return;
            SentIndividualLED.Clear();
            foreach (var mode in modes)
            {
                if (mode.Value.Enabled)
                    SentIndividualLED.Add(mode.Key);
            }
        }

        public void StopUDSession()
        {
            inUDSession = false;
        }
    }
}

namespace Talrerio.Platform.Devices.Models.Lighting
{
    public enum EffectDevice { Keyboard, Logo }

    public enum KeyzoneEffectDevice : uint { SBKeyboardType }

    public class DeviceData
    {
        public uint PID;
        public uint ConnectionInfo;
    }

    public class DevicePlatformInfo
    {
        public string osName;
    }

    public class DeviceOption
    {
        public bool IsSupportSharedCommands;
    }

    public class LedColor
    {
        public float Red;
        public float Green;
        public float Blue;
    }

    /// <summary>A motion direction; two are equal when their values are.</summary>
    public class MotionDirection
    {
        public string Value;

        public static bool operator ==(MotionDirection a, MotionDirection b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Value == b.Value);
        }

        public static bool operator !=(MotionDirection a, MotionDirection b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as MotionDirection;
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }
    }

    public class ColorChart
    {
        public string Value;
        public int Id;
        public string Color;
    }

    /// <summary>LED settings and the sampled per-LED colours, as read from the device.</summary>
    public class LedConfig
    {
        public uint Sound1;
        public uint Effect;
        public int MotionIndex;
        public MotionDirection MotionDirection = new MotionDirection();
        public double Brightness;
        public string ColorChart;
        public uint TimeSpeedIndex;
        public LedColor[] LedList = new LedColor[0];
        public float Sensitivity;
        public float FinalGain;
    }

    public class KeyboardManager
    {
        public LedConfig LedConfig;
    }

    public class LEDPresetInfo
    {
        public string Name;
        public string Name0;
        public uint Key;
        public uint Effect;
        public int MotionIndex;
        public MotionDirection MotionDirection = new MotionDirection();
        public double Brightness;
        public ColorChart ColorChart = new ColorChart();
        public uint TimeSpeedIndex;
        public EffectDevice DeviceType;
        public bool IndividualLEDs;
        public bool HasIndividualLEDs;
        public EffectFrequency Frequencies;

        public LEDPresetInfo(string name, uint key, uint effect)
        {
            Name = name;
            Key = key;
            Effect = effect;
        }

        public uint id { get { return Key; } }

        /// <summary>Colour of the "no default colour" caption.</summary>
        public static string RGB = "#FF000000";

        /// <summary>Gives the device its per-key modes, all off, where it has none yet.</summary>
        public static void InitAll(Device device)
        {
            foreach (string mode in new[] { "SOLO", "PULSATE", "DEFAULT" })
            {
                if (!device.IndividualLED.ContainsKey(mode))
                    device.IndividualLED[mode] = new IndividualLEDMode();
            }
        }
    }

    /// <summary>The device's current preset; empty until a preset is chosen.</summary>
    public class CurrentLEDPreset
    {
        public LEDPresetInfo Value;
        public bool HasValue { get { return Value != null; } }
    }

    public class IndividualLEDMode
    {
        public object Tag;
        public bool Enabled;
    }

    public class KeyzoneTag
    {
        public ushort id;
        public string name;
        public uint type;
    }

    public struct LedPointAttributes
    {
        public int enabled;
    }

    /// <summary>A key zone and, per effect, the attributes of each zone's LEDs indexed by zone id.</summary>
    public class Keyzone
    {
        public KeyzoneTag Tag = new KeyzoneTag();
        public Dictionary<uint, LedPointAttributes[]> Attributes = new Dictionary<uint, LedPointAttributes[]>();

        public LedPointAttributes[] EffectToAttributes(uint effect)
        {
            LedPointAttributes[] attributes;
            return Attributes.TryGetValue(effect, out attributes) ? attributes : new LedPointAttributes[0];
        }
    }

    /// <summary>One colour per frequency slot, 16 slots.</summary>
    public struct ULEDFrequency
    {
        public System.Drawing.Color[] Colors;

        public ULEDFrequency(params System.Drawing.Color[] colors)
        {
            Colors = colors;
        }
    }

    /// <summary>Frequency colours per effect.</summary>
    public class EffectFrequency
    {
        public ULEDFrequency CSolid, CBreathing, CSpectrum, CSoundReactive, CCustom, CIndividual, CCosmic, CCustomEx, CTeam,
            CSoundReactiveEx, CSoundReactiveFull, CSoundReactiveAdvanced, CSoundReactiveFullComplete, CSoundReactiveAdvancedComplete, CHueBreathing;
    }
}
