/*
 * LED speed steps whose values rise from 10 to 240 as speed increases.
 */
using System.Windows;
using System.Runtime.CompilerServices;
using Talrerio.SBConnect2.AE9.Library;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
	public enum LEDSpeed
	{
		Slowest = 10,
		Slower = 50,
		Slow = 90,
		Normal = 125,
		Fast = 160,
		Faster = 200,
		Fastest = 240,
	}
}
