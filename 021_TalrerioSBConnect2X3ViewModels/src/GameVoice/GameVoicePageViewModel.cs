/*
 * Gives X3 its game voice page by passing the device to the shared base.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.GameVoice;

namespace Talrerio.SBConnect2.X3.ViewModels.GameVoice
{
	public class GameVoicePageViewModel : BaseGameVoicePageViewModel
	{
		public GameVoicePageViewModel(Device device)
			: base(device)
		{
		}
	}
}
