/*
 * Holds an equaliser curve as a list of bands, a unit string, a preamp value and a type string.
 * The copy constructor duplicates each band. ToDeviceProfileDataFormat turns the curve into device
 * parameters: one preamp entry first, then one gain entry for each band whose frequency is one of
 * ten fixed values. Bands at any other frequency are dropped.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Newtonsoft.Json;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class EqSettings
    {
        public EqSettings()
        {
        }

        /// <summary>
        /// Each band is rebuilt with the EqBandConfig copy constructor, so later edits to the
        /// copy's bands leave the source's bands unchanged.
        /// </summary>
        public EqSettings(EqSettings obj)
        {
            Unit = obj.Unit;
            PreAmp = obj.PreAmp;
            foreach (var b in obj.Bands)
                Bands.Add(new EqBandConfig(b));
        }

        public string Type { get; set; }

        /// <summary>
        /// The list is created inline, so Bands is non-null before any constructor body runs and
        /// the copy constructor can Add to it directly.
        /// </summary>
        public List<EqBandConfig> Bands = new List<EqBandConfig>();
        [JsonProperty("Unit")]
        public string Unit { get; set; }

        [JsonProperty("Preamp")]
        public float PreAmp { get; set; }

        /// <summary>
        /// The result depends only on the preamp and the bands. Unit and Type are not read here.
        /// </summary>
        public static DeviceProfileDataFormat ToDeviceProfileDataFormat(EqSettings eqSettings)
        {
            // There are 11 slots: one for the preamp plus one for each of the ten recognised
            // frequencies. If the list holds more than ten recognised bands, for example a
            // repeated frequency, the index passes the end of the array and an
            // IndexOutOfRangeException is thrown.
            var items = new DeviceProfileDataParameter[11];
            int nSize = 0;
            // The preamp always takes slot 0, even when Bands is empty, so nSize is at least 1.
            items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                MalcolmDeviceParam.ENDE_PARAMID_PREAMP, eqSettings.PreAmp);
            foreach (var band in eqSettings.Bands)
            {
                // Frequencies 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000 and 16000 map in order
                // to GAIN1 through GAIN10. Entries are appended in list order, not in frequency
                // order. For example, bands at 62, 100 and 31 give preamp, GAIN2, then GAIN1, with
                // nSize 3.
                switch (band.Frequency)
                {
                    case 31:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN1, band.Value);
                        break;
                    case 62:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN2, band.Value);
                        break;
                    case 125:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN3, band.Value);
                        break;
                    case 250:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN4, band.Value);
                        break;
                    case 500:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN5, band.Value);
                        break;
                    case 1000:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN6, band.Value);
                        break;
                    case 2000:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN7, band.Value);
                        break;
                    case 4000:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN8, band.Value);
                        break;
                    case 8000:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN9, band.Value);
                        break;
                    case 16000:
                        items[nSize++] = new DeviceProfileDataParameter(MalcolmModuleId.ENDE_EQ_GAIN_MIC_UNIMODE,
                            MalcolmDeviceParam.ENDE_PARAMID_GAIN10, band.Value);
                        break;
                    default:
                        break;
                }
            }
            // nSize, at most 11, equals the number of filled slots and is passed as a byte. Slots
            // after it stay null.
            return new DeviceProfileDataFormat(items, (byte)nSize);
        }
    }
}
