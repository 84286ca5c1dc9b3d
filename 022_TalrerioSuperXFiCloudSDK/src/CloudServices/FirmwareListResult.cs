/*
 * Carries a list of Firmware objects as one result value.
 */
using System.Collections.Generic;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
	internal class FirmwareListResult
	{
        public List<Firmware> Firmwares { get; set; }
    }
}
