/*
 * Enums for LED on/off click targets and LED devices; the internal and external values differ by
 * one.
 */
using System.Runtime.CompilerServices;
using Talrerio.SBConnect2.AE9.ViewModels;
using Talrerio.SBConnect2.AE9.Library;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
	public enum ClickLEdOnOf
	{
		cbLEDONOF = 0,
		cbLEDONOF_Internal = 1,
		cbLEDONOF_External = 2,
	}
	public enum LEDDevice
	{
		Internal = 0,
		External = 1,
	}
}
