/*
 * Relays device-control status notifications from the CTHIDRpALibrary layer to callbacks that the
 * rest of the program registers on HIDControl. OnCTHIDRpANotify receives each message. Where the
 * message carries a payload, it rejects a null data pointer and copies the native payload with
 * Marshal.PtrToStructure. It then queues a matching Handle...NotifyCallback on the WPF application
 * dispatcher with BeginInvoke, so the notify call returns 0 at once and the handlers run later on
 * the dispatcher thread. Those handlers log, sometimes filter or convert a field, and then invoke
 * the multicast delegates that the SetCBFn methods add to and the _Unregister methods remove from.
 * Because each delegate list is read when the queued handler runs, not when the message arrives, a
 * function registered in between still receives that notification.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.HIDMgr
{

	/// <summary>
	/// callback functions correlate with device control status notifications
	/// </summary>
	public partial class HIDControl
	{
    /// <summary>
    /// Adds AFunction to the CBLEDColor multicast list, which the LED colour handler invokes with
    /// the slot profile index when a notification's dwTarget is 1. Registering the same function
    /// twice makes it run twice per notification, and adding null leaves the list unchanged.
    /// </summary>
    public void SetCBFnLEDSlotColor(PFNLEDSlotColor AFunction)
    {
      CBLEDColor += AFunction;            //set led color callback function
    }

    /// <summary>
    /// Removes the most recently added occurrence of AFunction. Removing a function that was never
    /// added changes nothing. Removing the last remaining entry makes CBLEDColor null, which the
    /// handler checks before invoking.
    /// </summary>
    public void SetCBFnLEDSlotColor_Unregister(PFNLEDSlotColor AFunction)
    {
      CBLEDColor -= AFunction;            //remove led color callback function
    }

    /// <summary>
    /// Functions added here receive the LED pattern as a UInt32, and only when a colour
    /// notification's dwTarget is 0 and the pattern is not 0xFFFFFFFF.
    /// </summary>
    public void SetCBFnLEDSlotColorPattern(PFNLEDSlotColorPattern AFunction)
    {
      CBLEDColorPattern += AFunction;     //set led color pattern callback function
    }

    public void SetCBFnLEDSlotColorPattern_Unregister(PFNLEDSlotColorPattern AFunction)
    {
      CBLEDColorPattern -= AFunction;     //remove led color pattern callback function
    }

    /// <summary>
    /// LEDV2ProfileParam functions take no arguments, because the SETLEDV2PROFILEPARAMETERS message
    /// is dispatched without reading any payload.
    /// </summary>
    public void SetCBFnLEDV2ProfileParam(PFNLEDV2ProfileParam AFunction)
    {
      LEDV2ProfileParam += AFunction;     //set led v2 profile parameters callback function
    }

    public void SetCBFnLEDV2ProfileParam_Unregister(PFNLEDV2ProfileParam AFunction)
    {
      LEDV2ProfileParam -= AFunction;     //remove led v2 profile parameters callback function
    }

    /// <summary>
    /// Functions added here are called with no arguments when a SETLEDV2SETTINGPARAMETERS message
    /// arrives.
    /// </summary>
    public void SetCBFnLEDV2SettingsParamChange(PFNLEDV2SettingsParamChange AFunction)
    {
      LEDV2SettingsParamChange += AFunction;     //set led v2 setting parameters callback function
    }

    public void SetCBFnLEDV2SettingsParamChange_Unregister(PFNLEDV2SettingsParamChange AFunction)
    {
      LEDV2SettingsParamChange -= AFunction;     //remove led v2 setting parameters callback function
    }

    /// <summary>
    /// Functions added here receive only the dwData1 field of the general-control payload, after a
    /// SETPERFORMANCEACTIVEDPIPRESET message has been copied and queued.
    /// </summary>
    public void SetCBFnPerformanceActiveDpiPreset(PFNPerformanceActiveDpiPreset AFunction)
    {
      CBPerformanceActiveDpiPreset += AFunction;
    }

    public void SetCBFnPerformanceActiveDpiPreset_Unregister(PFNPerformanceActiveDpiPreset AFunction)
    {
      CBPerformanceActiveDpiPreset -= AFunction;       
    }

    /// <summary>
    /// CBRestoreDefault functions take no arguments, since the restore-default message is forwarded
    /// without a payload.
    /// </summary>
    public void SetCBFnRestoreDefault(PFNRestoreDefault AFunction)
    {
      CBRestoreDefault += AFunction;
    }

    public void SetCBFnRestoreDefault_Unregister(PFNRestoreDefault AFunction)
    {
      CBRestoreDefault -= AFunction;
    }

    /// <summary>
    /// Entry point that the library calls for each notification. It handles nothing itself: for
    /// each recognised message it optionally validates and copies the payload, then queues the
    /// handler. It returns 0 on every path, including messages that match no case and fall through
    /// the switch.
    /// </summary>
    private int OnCTHIDRpANotify(CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG msgCTHIDRpANotifyProc, IntPtr lparamCTHIDRpANotifyProcData, IntPtr lparamUserData)
    {
      Util.PrintDebug("Opened class: "+ msgCTHIDRpANotifyProc);
			switch (msgCTHIDRpANotifyProc)
			{
        // Restore default carries no payload, so the data pointer is neither checked nor read, and
        // the handler is queued with no arguments.
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_RESTOREDEFAULT:    //call back from module
          // BeginInvoke only queues the delegate and returns, so the handler runs after
          // OnCTHIDRpANotify has already returned to the library.
          System.Windows.Application.Current.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Normal,
          new funcCTHIDRpANotifyDeviveControlStatusRestoreDefault(HandleDeviceControlStatusRestoreDefaultNotifyCallback));
          break;
        // Like restore default, the restore-profile message is forwarded without reading the data
        // pointer.
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_RESTOREPORFILE:    //call back from module
          System.Windows.Application.Current.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Normal,
          new funcCTHIDRpANotifyDeviveControlStatusRestoreProfile(HandleDeviceControlStatusRestoreProfileNotifyCallback));     
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETBUTTONSTATE:    //call back from module
          {
              if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
             CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetButtonState data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetButtonState();
             data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetButtonState)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetButtonState));
        }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETACTIVEPROFILE:   //call back from module
          {
               // Every payload-bearing case guards against a null pointer in the same way. Such a
               // notification is logged and dropped with return 0, so no handler is queued and the
               // payload is never read from address zero.
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile();
              // PtrToStructure builds a managed object from the native bytes now, while the
              // pointer is in hand. The queued handler receives that object rather than the
              // pointer, which it could not safely read later.
              data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile));

              // This is the only case queued at Send priority, the highest dispatcher priority. An
              // active-profile notification is therefore taken ahead of Normal-priority handlers
              // already waiting in the queue, so it can reach subscribers before earlier
              // notifications do.
              System.Windows.Application.Current.Dispatcher.BeginInvoke(
              System.Windows.Threading.DispatcherPriority.Send,
              new funcCTHIDRpANotifyDeviveControlStatusSetActiveProfile(HandleDeviceControlStatusSetActiveProfileNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETAUDIOPROMPTCONTROL:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl();
              // The copied audio-prompt payload is passed to its handler, which converts bState to
              // Int16 before calling CBAudioPromptCtrl.
              data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl));

            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetAudioPromptControl(HandleDeviceControlStatusSetAudioPromptControlNotifyCallback), data);
          }

          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_OUTPUTTARGETSTATUS_SETACTIVESPEAKERSOUTPUTTARGET:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              // The output-target payload uses the SETDEVICECONTROLPARAM structure layout. It is
              // copied and handed to HandleDeviceControlStatusOutputTargetStatusNotifyCallback at
              // Normal priority.
              CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget data = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget();
              data = (CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusOutputTarget(HandleDeviceControlStatusOutputTargetStatusNotifyCallback), data);
          }
          break;

        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETAUTOSLEEPMODE:     //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode();
              // The auto-sleep payload is copied here. Its handler turns bState into a bool for
              // CBAutoSleepMode.
              data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetAutoSleepMode(HandleDeviceControlStatusSetAutoSleepModeNotifyCallback), data);
          }
          break;

        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_QUERYPARAM:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS();
              // The query-parameter status copy goes to
              // HandleVT1728MalcolmSCPQueryParamStatusNotifyCallback, whose subscribers are added
              // through SetCBFnVT1728MalcolmSCPQueryParam.
              data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS));
              System.Windows.Application.Current.Dispatcher.BeginInvoke(
              System.Windows.Threading.DispatcherPriority.Normal,
              new funcCTHIDRpANotifyVT1728MalcolmSCPQueryParamStatus(HandleVT1728MalcolmSCPQueryParamStatusNotifyCallback), data);
          }
          break;

          case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETPROFILENAME:   //call back from module
          {
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICESTATUS_VT1728MALCOLM:  //call back from module
          {

          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETPROFILEINFO:    //call back from module
          {
            if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
            {
              Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
              return 0;
            }

            CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo data = new CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo();
            data = (CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo));

            // The index and category fields are logged at arrival, before queuing, so this trace
            // shows the values the library delivered even if the handler runs much later.
            Util.PrintDebug(
                "bIndex="+data.bIndex+", "+
                "bCategory=" + data.bCategory + ", " +
                "bSubCategory=" + data.bSubCategory);

              // The handler forwards bIndex, bCategory and bSubCategory unchanged to every
              // CBProfileInfo function.
              System.Windows.Application.Current.Dispatcher.BeginInvoke(
              System.Windows.Threading.DispatcherPriority.Normal,
              new funcCTHIDRpANotifyDeviveControlStatusSetProfileInfo(HandleDeviceControlStatusSetProfileInfoNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDONOFMODE:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }    
              CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState data = new CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState();
              // The LED on/off payload is copied. Its handler converts dwState to a bool for
              // CBLEDonoff.
              data = (CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusLEDONOFMode(HandleDeviceControlStatusLEDONOFModeNotifyCallback), data);
          }

          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVESLOT:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot data = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot();
              // The active-slot payload is copied with the SETDEVICECONTROLPARAM layout and queued
              // for HandleDeviceControlStatusLEDActiveSlotModeNotifyCallback.
              data = (CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetLedActiveSlot(HandleDeviceControlStatusLEDActiveSlotModeNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEPATTERN:     //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern data = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern();
              // The LED pattern payload is copied and passed unchanged to
              // HandleDeviceControlStatusLEDActivePatternModeNotifyCallback.
              data = (CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetLedActivePattern(HandleDeviceControlStatusLEDActivePatternModeNotifyCallback), data);
          }

          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEPATTERNTIMING:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }       
              CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming data = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();
              // The pattern-timing payload is copied and handed to
              // HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback.
              data = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetLedActivePatternTiming(HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEWAVEPATTERNDIRECTION:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }    
              CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection data = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();
              // The wave-direction payload is copied and handed to
              // HandleDeviceControlStatusLEDActivePatternDirectionModeNotifyCallback.
              data = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetLedActiveWavePatternDirection(HandleDeviceControlStatusLEDActivePatternDirectionModeNotifyCallback), data);
          }

          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROSTATUS_SETLEDSTSLOTPROFILENAME:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              } 
              CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName data = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();
              // The LED slot profile name payload is copied and handed to
              // HandleDeviceControlStatusLedSlotProfileNameNotifyCallback.
              data = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotProfileName(HandleDeviceControlStatusLedSlotProfileNameNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDSLOTCOLOR:    //call back from module
          {
               if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
              {
                 Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
                return 0;
              }    
              CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour data = new CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour();
              // One colour structure serves two kinds of notification. Its handler uses dwTarget
              // to decide whether it becomes a slot-colour or a pattern callback.
              data = (CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotColor(HandleDeviceControlStatusLEDActiveColorNotifyCallback), data);
          }

          break;
        // Neither LED V2 message reads the data pointer. Both are queued with no arguments, and
        // their handlers simply invoke the parameterless subscriber lists.
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETLEDV2PROFILEPARAMETERS:
          Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyGeneralControlStatusSetLedV2ProfileParameters(HandlefuncGeneralControlStatusSetLedV2ProfileParametersNotifyCallback));
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETLEDV2SETTINGPARAMETERS:
          Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyGeneralControlStatusSetLedV2SettingParameters(HandlefuncGeneralControlStatusSetLedV2SettingParametersNotifyCallback));
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETPERFORMANCEACTIVEDPIPRESET:
          {
            if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
            {
              Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
              return 0;
            }
            CTHIDRpALibrary.CTHIDGENERALCONTROL_Data data = new CTHIDRpALibrary.CTHIDGENERALCONTROL_Data();
            // The whole general-control structure is copied, but its handler passes only dwData1
            // to the DPI preset subscribers.
            data = (CTHIDRpALibrary.CTHIDGENERALCONTROL_Data)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_Data));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyGeneralControlStatusSetPerformanceActiveDpiPreset(HandlefuncGeneralControlStatusSetPerformanceActiveDpiPresetNotifyCallback), data);
          }
          break;
        case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DEVICECONTROSTATUS_SETPROFILENAME:
          {
            if (lparamCTHIDRpANotifyProcData == IntPtr.Zero)
            {
              Logger.Debug("Monitor class OnCTHIDRpANotify: lparamCTHIDRpANotifyProcData invalid, return.");
              return 0;
            }
            CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName data = new CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName();
            // This profile-name message is routed to the audio slot profile name handler, which
            // forwards only dwIndex to CBAudioSlotProfileName.
            data = (CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new funcCTHIDRpANotifyDeviveControlStatusSetProfileName(HandleDeviceControlStatusAudioSlotProfileNameNotifyCallback), data);
          }
          break;
      }
			// The library always gets 0, whether the message was queued, dropped for a null
			// pointer, or not recognised.
			return 0;
		}

    /// <summary>
    /// Splits one colour notification by dwTarget. Target 1, logged as the slot-profile target,
    /// records the slot index and calls CBLEDColor. Target 0, logged as the pattern target, may
    /// call CBLEDColorPattern. Any other target value reaches neither branch and only returns. For
    /// example, dwTarget 1 with dwIndexSlotProfile 3 sets UpdateLEDStatus true and ReportIndex 3,
    /// then calls each CBLEDColor function with 3.
    /// </summary>
    private void HandleDeviceControlStatusLEDActiveColorNotifyCallback(
      CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour AData)
    {
      if (AData.dwTarget == 1)
      {
        Util.PrintDebug("Callback DEFINITION_TalrerioLEDTarget_LedSlotProfile " + AData.dwIndexSlotProfile);
        // Both shared fields are set before the callbacks run, so a subscriber that reads
        // UpdateLEDStatus or ReportIndex during CBLEDColor already sees the new slot.
        UpdateLEDStatus = true;
        ReportIndex = AData.dwIndexSlotProfile;

        if (CBLEDColor != null)
          CBLEDColor(AData.dwIndexSlotProfile);
      }
      else if (AData.dwTarget == 0)
      {
        Util.PrintDebug("Callback DEFINITION_TalrerioLEDTarget_LedPattern " + AData.dwIndexSlotProfile);
        {
          // patternLed is compared against 0xFFFFFFFF cast to the CTLED_Pattern enum. A
          // notification holding that value produces no pattern callback; any other pattern is
          // passed on as a UInt32.
          if (AData.patternLed != (CTHIDRpALibrary.CTLED_Pattern)0xFFFFFFFF)
          {
            if (CBLEDColorPattern != null)
              CBLEDColorPattern((UInt32)AData.patternLed);
          }
        }
      }
    }

    /// <summary>
    /// Runs on the dispatcher thread after a SETLEDV2PROFILEPARAMETERS message. It only logs and
    /// fans out to the parameterless LEDV2ProfileParam list.
    /// </summary>
    private void HandlefuncGeneralControlStatusSetLedV2ProfileParametersNotifyCallback()
    {
      Util.PrintDebug("Callback Set LedV2ProfileParameters");

      if(LEDV2ProfileParam != null)
      LEDV2ProfileParam();

    }

    /// <summary>
    /// The same fan-out for the setting-parameters message. Nothing from the device payload is
    /// passed along.
    /// </summary>
    private void HandlefuncGeneralControlStatusSetLedV2SettingParametersNotifyCallback()
    {
      Util.PrintDebug("Callback Set LedV2SettingParameters");

      if (LEDV2SettingsParamChange != null)
        LEDV2SettingsParamChange();
    }

    /// <summary>
    /// Receives the managed copy made in OnCTHIDRpANotify. Only dwData1 is used, and it goes to
    /// every registered DPI preset function.
    /// </summary>
    private void HandlefuncGeneralControlStatusSetPerformanceActiveDpiPresetNotifyCallback(
      CTHIDRpALibrary.CTHIDGENERALCONTROL_Data AData)
    {
      Util.PrintDebug("Callback SetPerformanceActiveDpiPreset");

      if (CBPerformanceActiveDpiPreset != null)
      {
        CBPerformanceActiveDpiPreset(AData.dwData1);
      }  
    }

    /// <summary>
    /// Invoked through the dispatcher after a restore-default message. With no registered
    /// functions, CBRestoreDefault is null and nothing happens.
    /// </summary>
    private void HandleDeviceControlStatusRestoreDefaultNotifyCallback()
    {
      if (CBRestoreDefault != null)
        CBRestoreDefault();
    }

    /// <summary>
    /// Functions added here run without arguments on the dispatcher thread after a restore-profile
    /// message.
    /// </summary>
    public void SetCBFnRestoreProfile(PFNRestoreProfile AFunction)
    {
      CBRestoreProfile += AFunction;
    }

    public void SetCBFnRestoreProfile_Unregister(PFNRestoreProfile AFunction)
    {
      CBRestoreProfile -= AFunction;
    }


    /// <summary>
    /// Mirrors the restore-default handler for the restore-profile message, checking for an empty
    /// list before invoking.
    /// </summary>
    private void HandleDeviceControlStatusRestoreProfileNotifyCallback()
    {
      if (CBRestoreProfile != null)
        CBRestoreProfile();
    }

    /// <summary>
    /// bState is logged and then converted to Int16, the argument type CBAudioPromptCtrl takes. The
    /// conversion happens only when at least one function is registered.
    /// </summary>
    private void HandleDeviceControlStatusSetAudioPromptControlNotifyCallback(
      CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl AData)
    {
      Util.PrintDebug("Callback Set Audio Prompt Control: " + AData.bState);

      if (CBAudioPromptCtrl != null)
      {
        Int16 state = Convert.ToInt16(AData.bState);
        CBAudioPromptCtrl(state);
      }
    }

    /// <summary>
    /// For a numeric bState, Convert.ToBoolean maps zero to false and any nonzero value to true, so
    /// 2 becomes true. Unlike the audio prompt handler, the conversion runs before the subscriber
    /// check.
    /// </summary>
    private void HandleDeviceControlStatusSetAutoSleepModeNotifyCallback(
     CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode AData)
    {
      Util.PrintDebug("Callback Set Audio Prompt Control: " + AData.bState);

      bool state = Convert.ToBoolean(AData.bState);
      if (CBAutoSleepMode != null)
        CBAutoSleepMode(state);
    }

    /// <summary>
    /// dwState is reduced to a bool the same way: 0 becomes false and any other number true. The
    /// result then goes to every CBLEDonoff function.
    /// </summary>
    private void HandleDeviceControlStatusLEDONOFModeNotifyCallback(
      CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState AData)
    {
      Util.PrintDebug("Callback Set LED ONOFF Control: " + AData.dwState);
      {
        bool state = Convert.ToBoolean(AData.dwState);
        if (CBLEDonoff != null)
          CBLEDonoff(state);
      }
    }


		/// <summary>
		/// Functions added here receive the profile index, but only for active-profile
		/// notifications whose bType is 4.
		/// </summary>
		public void SetCBFnActiveProfile(PFNActiveProfile AFunction)
		{
			CBActiveProfile += AFunction;               //set Active Profile Callback function  
		}

		public void SetCBFnActiveProfile_UnRegister(PFNActiveProfile AFunction)
		{
			CBActiveProfile -= AFunction;               //remove Active Profile Callback function  
		}
    /// <summary>
    /// Runs ahead of Normal-priority handlers because its notification is queued at Send priority.
    /// Every notification is logged, but only one type is forwarded.
    /// </summary>
    private void HandleDeviceControlStatusSetActiveProfileNotifyCallback(
      CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile AData)
    {
      Util.PrintDebug("Callback SetActiveProfile: " + AData.bIndex);

      // Only bType 4 is forwarded. For example, bType 4 with bIndex 2 calls each CBActiveProfile
      // function with 2, while bType 3 is logged above and then dropped.
      if (4 == AData.bType)
      {
        if (CBActiveProfile != null)
          CBActiveProfile(AData.bIndex);
      }
    }

    /// <summary>
    /// Functions added here receive the index, category and subcategory bytes taken from a
    /// SETPROFILEINFO payload.
    /// </summary>
    public void SetCBFnProfileInfo(PFNProfileInfo AFunction)
    {
      CBProfileInfo += AFunction;               //set Profile Info Callback function  
    }

    public void SetCBFnProfileInfo_UnRegister(PFNProfileInfo AFunction)
    {
      CBProfileInfo -= AFunction;               //remove Profile Info Callback function  
    }
    /// <summary>
    /// By the time this runs, OnCTHIDRpANotify has already logged all three fields. This handler
    /// logs the index again and passes the three values through unchanged.
    /// </summary>
    private void HandleDeviceControlStatusSetProfileInfoNotifyCallback(
      CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo AData)
    {

      Util.PrintDebug("Callback SetProfileInfo: " + AData.bIndex);

      {
        if (CBProfileInfo != null)
          CBProfileInfo(AData.bIndex, AData.bCategory, AData.bSubCategory);
      }
    }

    /// <summary>
    /// Functions added here receive only dwIndex from the DEVICECONTROSTATUS_SETPROFILENAME
    /// payload.
    /// </summary>
    public void SetCBFnAudioSlotProfileName(PFNAudioSlotProfileName AFunction)
    {
      CBAudioSlotProfileName += AFunction;
    }
    public void SetCBFnAudioSlotProfileName_Unregister(PFNAudioSlotProfileName AFunction)
    {
      CBAudioSlotProfileName -= AFunction;
    }
    /// <summary>
    /// Invoked for the profile-name message. Only the dwIndex field is forwarded to the
    /// subscribers.
    /// </summary>
    private void HandleDeviceControlStatusAudioSlotProfileNameNotifyCallback(
      CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName AData)
    {
      Util.PrintDebug("Callback Set Audio Slot Profile Name ");

      if (CBAudioSlotProfileName != null)
        CBAudioSlotProfileName(AData.dwIndex);
    }

    /// <summary>
    /// Adds a subscriber for the query-parameter status notifications that OnCTHIDRpANotify queues
    /// for HandleVT1728MalcolmSCPQueryParamStatusNotifyCallback.
    /// </summary>
    public void SetCBFnVT1728MalcolmSCPQueryParam(PFNVT1728MalcolmSCPQueryParam AFunction)
    {
      CBVT1728MalcolmSCPQueryParam += AFunction;
    }

	}

}
