/*
 * Reads the lighting state back from two HID controllers, one for internal LEDs and one for
 * external LEDs, and mirrors it into the page's pattern, speed, direction and colour controls. It
 * also rebuilds the external controller when the user commits a new LED count. Both readback
 * methods set bUpdateUI to true while they write to controls and restore the earlier value at the
 * end. The external readback recomputes the LED count before querying, because that query takes
 * df_1.NumberOFLEDs. The count box accepts typed digits only, and either Enter or losing focus
 * commits the value through ConnectAndDisConnectExternalLED.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.Converters;
using log4net;
using Microsoft.Win32;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ZalnoBex.MB;
using GalaSoft.MvvmLight.Helpers;

namespace ZalnoBex.AE5.Views.Lighting
{
  /// <summary>
  /// Interaction logic for LightingMenuPage.xaml
  /// </summary>
  public partial class LightingMenuPage : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Queries hidCtrl_Internal for on/off state, pattern, direction, speed and colours, then sets
    /// the internal-LED radio buttons, panels, swatches and df colours to match, in a fixed order
    /// because later steps read controls set by earlier ones.
    /// </summary>
    private void GetColorFromHID_Internal()
    {
      // The previous value is kept so that a caller that had already set the flag finds it
      // unchanged afterwards.
      bool bPrevUiUpdate = this.bUpdateUI;
      this.bUpdateUI = true;


      // The device is asked only while the checkbox is shown; a hidden checkbox keeps its
      // IsChecked. The call's result is ignored, so the box is unchecked whenever the call leaves
      // OnOff at false.
      if (cbLEDONOF_Internal.Visibility == System.Windows.Visibility.Visible)
      {
        bool OnOff = false;
        hidCtrl_Internal.GetIsKeyboardLEDOn(ref OnOff);
        cbLEDONOF_Internal.IsChecked = OnOff;
      }
     
      // Runs after the checkbox update, whether or not the checkbox was visible.
      UpdateOnOFFMode_Internal();

      // This local result is only logged. The Solo/Static choice below reads
      // hidCtrl_Internal.bGlobalPatternMode instead.
      bool bGlobalPatternMode = false;
      if (hidCtrl_Internal.GetIsLEDPatternModeGlobal(ref bGlobalPatternMode))
      {
        Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternMode.ToString());
      }

      // Starting value kept when the colour query below fails. It is then still used for the
      // avatar lookup and for activePatternindex.
      CTHIDRpALibrary.CTLED_Pattern activeKBPattern = (CTHIDRpALibrary.CTLED_Pattern)0xFFFFFFFF;
      bool bSetDefaults = true;

      // On success, pattern, direction and direction flag are read from the controller's fields
      // after the call, and the two direction fields of the page are overwritten.
      if (hidCtrl_Internal.GetGlobalLEDColorForDravenInternal(bSetDefaults))
      {
        activeKBPattern = hidCtrl_Internal.activeKBPattern;
        activeDirection_Internal = hidCtrl_Internal.activeKBPatternDirection;
        activeDirectionFlag_Internal = hidCtrl_Internal.activeKBDirectionFlag;
        activePatternindex = (ActivePattenIndex)activeKBPattern;
      }

      // The avatar image is chosen from the numeric pattern and the controller. The external
      // readback writes the same property, so whichever readback runs last decides the image.
      CurrentPersonalImage = GetAvatarImageWithPattern((int)activeKBPattern, hidCtrl_Internal);


      // Each radio button is checked only for its own pattern. COLOR is split by the controller's
      // global-mode flag: with the flag true Solo is checked, with it false Static is checked.
      // Patterns such as STARLIGHT, SPARK or MONOCHROME check none of the six.
      AuroraPattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA);
      WavePattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE);
      PulsatePattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SNAP);
      CyclePattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM);
      SoloPattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR && hidCtrl_Internal.bGlobalPatternMode) ? true : false;
      StaticPattern.IsChecked = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR && !hidCtrl_Internal.bGlobalPatternMode) ? true : false;
      // Assigned again whether or not the query succeeded, so a failed query leaves the index at
      // the cast of the starting value.
      activePatternindex = (ActivePattenIndex)activeKBPattern;

      // COLOR and AURORA show StaticSpeed, and the five patterns below show AuroraSpeed. A pattern
      // in neither set, such as MONOCHROME, collapses both panels.
      StaticSpeed.Visibility = ((activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR)
          || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

      AuroraSpeed.Visibility = ((activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM)
          || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE)
          || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_STARLIGHT)
          || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPARK)
          || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SNAP)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

      // The slider is loaded only while its panel is shown. Value1 gets the BPM cast to int, and
      // ValueText gets the BPM value's own text.
      if (AuroraSpeed.Visibility == System.Windows.Visibility.Visible)
      {
        SldAuroraSpeed.Value1 = (int)hidCtrl_Internal.activeKBTimingBPM;
        SldAuroraSpeed.ValueText = hidCtrl_Internal.activeKBTimingBPM.ToString();
      }

      // The direction panel appears only for RIPPLE, and DefaultDirection takes its place
      // otherwise, so exactly one of the two is visible.
      WaveDirection.Visibility = (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      DefaultDirection.Visibility = (WaveDirection.Visibility == System.Windows.Visibility.Visible) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
      // The flag picks the pair and the direction picks the button: NORMAL with CC checks
      // LoopLeft, BIDIRECTIONAL with C checks BounceRight. Any other flag or direction leaves all
      // four unchecked.
      if (WaveDirection.Visibility == System.Windows.Visibility.Visible)
      {
        RadioButton_LoopLeft.IsChecked = ((activeDirectionFlag_Internal == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_NORMAL)
                                            && (activeDirection_Internal == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_CC));
        RadioButton_LoopRightToLeft.IsChecked = ((activeDirectionFlag_Internal == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_NORMAL)
                                            && (activeDirection_Internal == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_C));
        RadioButton_BounceLeft.IsChecked = ((activeDirectionFlag_Internal == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_BIDIRECTIONAL)
                                            && (activeDirection_Internal == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_CC));
        RadioButton_BounceRight.IsChecked = ((activeDirectionFlag_Internal == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_BIDIRECTIONAL)
                                            && (activeDirection_Internal == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_C));
      }

      // These four patterns take no user colour. Both pickers are hidden and NoDefaultColor is
      // shown in their place; Hidden keeps their layout space, unlike Collapsed.
      if ((activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA)
        || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA_MONOCHROME)
        || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_MONOCHROME)
        || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM))
      {
        DefaultColor.Visibility = System.Windows.Visibility.Hidden;
        SoloColor.Visibility = System.Windows.Visibility.Hidden;
        NoDefaultColor.Visibility = System.Windows.Visibility.Visible;
      }
      else
      {
        // The Solo test below reads the radio button set earlier in this method, so the radio
        // assignments must come before this branch.
        NoDefaultColor.Visibility = System.Windows.Visibility.Hidden;

        byte rVals = 0x00;
        byte gVals = 0x00;
        byte bVals = 0x00;

        // Solo mode shows a single ARGB colour, stored in rtlfillSolo and df.SoloColor, and swaps
        // the solo picker in for the group picker.
        if ((SoloPattern.IsChecked == true))
        {
          byte aVals = hidCtrl_Internal.KBSoloAlpha0;
          rVals = hidCtrl_Internal.KBSoloRed0;
          gVals = hidCtrl_Internal.KBSoloGreen0;
          bVals = hidCtrl_Internal.KBSoloBlue0;
          System.Windows.Media.Color arrColor = new Color();
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfillSolo.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          // The colour goes to text and back through ColorConverter. For example, (A 255, R 16, G
          // 32, B 48) becomes "#FF102030" and parses back to the same four channels.
          df.SoloColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());
          DefaultColor.Visibility = System.Windows.Visibility.Hidden;
          SoloColor.Visibility = System.Windows.Visibility.Visible;
        }
        else
        {
          // Pattern 0
          byte aVals = hidCtrl_Internal.KBGroup0Alpha0;
          // Group 0 fills five slots, 0 to 4, into rtlfill through rtlfill4 and df.ChooseColor
          // through ChooseColor4. The external readback fills seven slots.
          rVals = hidCtrl_Internal.KBGroup0Red0;
          gVals = hidCtrl_Internal.KBGroup0Green0;
          bVals = hidCtrl_Internal.KBGroup0Blue0;
          System.Windows.Media.Color arrColor = new Color();
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df.ChooseColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 1
          aVals = hidCtrl_Internal.KBGroup0Alpha1;
          rVals = hidCtrl_Internal.KBGroup0Red1;
          gVals = hidCtrl_Internal.KBGroup0Green1;
          bVals = hidCtrl_Internal.KBGroup0Blue1;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df.ChooseColor1 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 2
          aVals = hidCtrl_Internal.KBGroup0Alpha2;
          rVals = hidCtrl_Internal.KBGroup0Red2;
          gVals = hidCtrl_Internal.KBGroup0Green2;
          bVals = hidCtrl_Internal.KBGroup0Blue2;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill2.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df.ChooseColor2 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 3
          aVals = hidCtrl_Internal.KBGroup0Alpha3;
          rVals = hidCtrl_Internal.KBGroup0Red3;
          gVals = hidCtrl_Internal.KBGroup0Green3;
          bVals = hidCtrl_Internal.KBGroup0Blue3;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill3.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df.ChooseColor3 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 4
          aVals = hidCtrl_Internal.KBGroup0Alpha4;
          rVals = hidCtrl_Internal.KBGroup0Red4;
          gVals = hidCtrl_Internal.KBGroup0Green4;
          bVals = hidCtrl_Internal.KBGroup0Blue4;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill4.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df.ChooseColor4 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // The group picker is shown only after all five slots are filled.
          DefaultColor.Visibility = System.Windows.Visibility.Visible;
          SoloColor.Visibility = System.Windows.Visibility.Hidden;
        }
      }

      // The flag is restored only on normal completion; an exception thrown above leaves it true.
      this.bUpdateUI = bPrevUiUpdate;
    }


    /// <summary>
    /// Mirrors GetColorFromHID_Internal for hidCtrl_External and the "_1" controls, with three
    /// differences. It recomputes the LED count before querying and passes that count to the query.
    /// It fills seven colour slots instead of five. Its direction mapping differs: with NORMAL, C
    /// checks LoopRightToLeft_1 and CC checks LoopRight_1; with BIDIRECTIONAL, C checks
    /// BounceLeft_1 and CC checks BounceRight_1.
    /// </summary>
    private void GetColorFromHID_External()
    {
      bool bPrevUiUpdate = this.bUpdateUI;
      this.bUpdateUI = true;


      // As in the internal readback, a hidden checkbox is left as it is and the call's result is
      // ignored.
      if (cbLEDONOF_External.Visibility == System.Windows.Visibility.Visible)
      {
        bool OnOff = false;
        hidCtrl_External.GetIsKeyboardLEDOn(ref OnOff);
        cbLEDONOF_External.IsChecked = OnOff;
      }

      UpdateOnOFFMode_External();

      bool bGlobalPatternMode = false;
      // Only logged. The Solo/Static split below reads hidCtrl_External.bGlobalPatternMode.
      if (hidCtrl_External.GetIsLEDPatternModeGlobal(ref bGlobalPatternMode))
      {
        Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternMode.ToString());
      }

      CTHIDRpALibrary.CTLED_Pattern activeKBPattern_External = (CTHIDRpALibrary.CTLED_Pattern)0xFFFFFFFF;

      bool bSetDefaults = true;

      // Must run before the query, which reads df_1.NumberOFLEDs.
      CalculateNumberOfLEDsForExternal();

      if (hidCtrl_External.GetGlobalLEDColorForDravenExternal(bSetDefaults, df_1.NumberOFLEDs))
      {
        activeKBPattern_External = hidCtrl_External.activeKBPattern;
        activeDirection_External = hidCtrl_External.activeKBPatternDirection;
        activeDirectionFlag_External = hidCtrl_External.activeKBDirectionFlag;
        // On success this writes the same activePatternindex as the internal readback.
        // activePatternindex_1 is set below whatever the outcome.
        activePatternindex = (ActivePattenIndex)activeKBPattern_External;
      }

      // Shared with the internal readback, so the later of the two calls decides the image.
      CurrentPersonalImage = GetAvatarImageWithPattern((int)activeKBPattern_External, hidCtrl_External);


      AuroraPattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA);
      WavePattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE);
      PulsatePattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SNAP);
      CyclePattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM);
      // COLOR is again split into Solo or Static by the external controller's global-mode flag.
      SoloPattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR && hidCtrl_External.bGlobalPatternMode) ? true : false;
      StaticPattern_1.IsChecked = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR && !hidCtrl_External.bGlobalPatternMode) ? true : false;
      activePatternindex_1 = (ActivePattenIndex)activeKBPattern_External;

      StaticSpeed_1.Visibility = ((activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_COLOR)
          || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

      // The same pattern sets as the internal readback pick which speed panel shows; a pattern in
      // neither set collapses both.
      AuroraSpeed_1.Visibility = ((activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM)
          || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE)
          || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_STARLIGHT)
          || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPARK)
          || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SNAP)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

      if (AuroraSpeed_1.Visibility == System.Windows.Visibility.Visible)
      {
        SldAuroraSpeed_1.Value1 = (int)hidCtrl_External.activeKBTimingBPM;
        SldAuroraSpeed_1.ValueText = hidCtrl_External.activeKBTimingBPM.ToString();
      }

      WaveDirection_1.Visibility = (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_RIPPLE) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      DefaultDirection_1.Visibility = (WaveDirection_1.Visibility == System.Windows.Visibility.Visible) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
      if (WaveDirection_1.Visibility == System.Windows.Visibility.Visible)
      {
        // NORMAL with C checks LoopRightToLeft_1, which the internal page checks for NORMAL with C
        // as well. The CC cases and both bounce cases map the other way round from the internal
        // page. A flag outside NORMAL and BIDIRECTIONAL checks none.
        RadioButton_LoopRightToLeft_1.IsChecked = ((activeDirectionFlag_External == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_NORMAL)
                                            && (activeDirection_External == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_C));
        RadioButton_LoopRight_1.IsChecked = ((activeDirectionFlag_External == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_NORMAL)
                                            && (activeDirection_External == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_CC));
        RadioButton_BounceLeft_1.IsChecked = ((activeDirectionFlag_External == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_BIDIRECTIONAL)
                                            && (activeDirection_External == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_C));
        RadioButton_BounceRight_1.IsChecked = ((activeDirectionFlag_External == CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATDIRECTION_FLAG_BIDIRECTIONAL)
                                            && (activeDirection_External == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATDIRECTION_CC));
      }

      // Same four colourless patterns as the internal page; NoDefaultColor_1 replaces both
      // pickers.
      if ((activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA)
        || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_AURORA_MONOCHROME)
        || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_MONOCHROME)
        || (activeKBPattern_External == CTHIDRpALibrary.CTLED_Pattern.CTLED_PAT_SPECTRUM))
      {
        DefaultColor_1.Visibility = System.Windows.Visibility.Hidden;
        SoloColor_1.Visibility = System.Windows.Visibility.Hidden;
        NoDefaultColor_1.Visibility = System.Windows.Visibility.Visible;
      }
      else
      {
        NoDefaultColor_1.Visibility = System.Windows.Visibility.Hidden;

        byte rVals = 0x00;
        byte gVals = 0x00;
        byte bVals = 0x00;

        // Depends on SoloPattern_1 having been set earlier in this method.
        if ((SoloPattern_1.IsChecked == true))
        {
          byte aVals = hidCtrl_External.KBSoloAlpha0;
          rVals = hidCtrl_External.KBSoloRed0;
          gVals = hidCtrl_External.KBSoloGreen0;
          bVals = hidCtrl_External.KBSoloBlue0;
          System.Windows.Media.Color arrColor = new Color();
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfillSolo_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          // Same text round trip as the internal solo colour, stored in df_1.
          df_1.SoloColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());
          DefaultColor_1.Visibility = System.Windows.Visibility.Hidden;
          SoloColor_1.Visibility = System.Windows.Visibility.Visible;
        }
        else
        {
          // Pattern 0
          byte aVals = hidCtrl_External.KBGroup0Alpha0;
          // Seven slots, 0 to 6, fill rtlfill_1 through rtlfill6_1 and df_1.ChooseColor through
          // ChooseColor6.
          rVals = hidCtrl_External.KBGroup0Red0;
          gVals = hidCtrl_External.KBGroup0Green0;
          bVals = hidCtrl_External.KBGroup0Blue0;
          System.Windows.Media.Color arrColor = new Color();
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 1
          aVals = hidCtrl_External.KBGroup0Alpha1;
          rVals = hidCtrl_External.KBGroup0Red1;
          gVals = hidCtrl_External.KBGroup0Green1;
          bVals = hidCtrl_External.KBGroup0Blue1;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill1_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor1 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 2
          aVals = hidCtrl_External.KBGroup0Alpha2;
          rVals = hidCtrl_External.KBGroup0Red2;
          gVals = hidCtrl_External.KBGroup0Green2;
          bVals = hidCtrl_External.KBGroup0Blue2;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill2_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor2 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 3
          aVals = hidCtrl_External.KBGroup0Alpha3;
          rVals = hidCtrl_External.KBGroup0Red3;
          gVals = hidCtrl_External.KBGroup0Green3;
          bVals = hidCtrl_External.KBGroup0Blue3;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill3_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor3 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 4
          aVals = hidCtrl_External.KBGroup0Alpha4;
          rVals = hidCtrl_External.KBGroup0Red4;
          gVals = hidCtrl_External.KBGroup0Green4;
          bVals = hidCtrl_External.KBGroup0Blue4;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill4_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor4 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 5
          aVals = hidCtrl_External.KBGroup0Alpha5;
          rVals = hidCtrl_External.KBGroup0Red5;
          gVals = hidCtrl_External.KBGroup0Green5;
          bVals = hidCtrl_External.KBGroup0Blue5;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill5_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor5 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());

          // Pattern 6
          aVals = hidCtrl_External.KBGroup0Alpha6;
          rVals = hidCtrl_External.KBGroup0Red6;
          gVals = hidCtrl_External.KBGroup0Green6;
          bVals = hidCtrl_External.KBGroup0Blue6;
          arrColor = System.Windows.Media.Color.FromArgb(aVals, rVals, gVals, bVals);
          rtlfill6_1.Fill = new System.Windows.Media.SolidColorBrush(arrColor);
          df_1.ChooseColor6 = (System.Windows.Media.Color)ColorConverter.ConvertFromString(arrColor.ToString());


          // The group picker is shown only after all seven slots are filled.
          DefaultColor_1.Visibility = System.Windows.Visibility.Visible;
          SoloColor_1.Visibility = System.Windows.Visibility.Hidden;
        }
      }

      // As in the internal readback, the flag is restored only if nothing above throws.
      this.bUpdateUI = bPrevUiUpdate;
    }

    /// <summary>
    /// The pattern matches any run of non-digits. Marking the event handled rejects the input, so
    /// "7" is accepted while "-", "." or "7a" are rejected. Text that still arrives non-numeric is
    /// turned away later by uint.TryParse.
    /// </summary>
    private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
    {
      Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
      e.Handled = regex.IsMatch(e.Text);
    }

    private void EnterKeyDown(object sender, KeyEventArgs e)
    {
      // Key.Return is the Enter key. Other keys do nothing here.
      if (e.Key == Key.Return)
      {
        ConnectAndDisConnectExternalLED();
      }
    }

    private void text_LostFocus(object sender, RoutedEventArgs e)
    {
      // Losing focus commits the value the same way as Enter. With a non-empty box the equality
      // check makes the second of two commits do nothing.
      ConnectAndDisConnectExternalLED();
    }

    /// <summary>
    /// Rebuilds the external controller for the LED count. With text, it first parses and compares;
    /// with an empty box, it rebuilds every time using whatever df_1.NumberOFLEDs holds after
    /// CalculateNumberOfLEDsForExternal. Both paths unregister the profile callback, release the
    /// old controller, connect a new one, re-register, save the count under the device name, switch
    /// the external LEDs on and then sync both on/off states.
    /// </summary>
    public void ConnectAndDisConnectExternalLED()
    {
      if (LEDsText.Text != "")
      {
        // Text that does not fit in a uint is ignored. The controller is rebuilt only when the
        // count changes, so pressing Enter and then losing focus does the work once.
        uint enteredCount;
        // For example, "30" with a stored 30 does nothing, while "30" with a stored 24 rebuilds
        // for 30. "0" parses and is accepted; "-5" and "4294967296" fail to parse and are ignored.
        if (uint.TryParse(LEDsText.Text, out enteredCount) && df_1.NumberOFLEDs != enteredCount)
        {
          df_1.NumberOFLEDs = enteredCount;
          // Runs after the typed count is stored. Connect_HID below uses df_1.NumberOFLEDs as it
          // stands after this call.
          CalculateNumberOfLEDsForExternal();
          if (hidCtrl_External != null)
          {
            // The callback is removed from the old controller before release and registered again
            // on the new one.
            hidCtrl_External.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
            // The field takes Disconnect_HID's return value. Only a null return lets the reconnect
            // below run, so a non-null return keeps the old controller and skips connect, save and
            // power-on.
            hidCtrl_External = Disconnect_HID(hidCtrl_External);
          }

          if (hidCtrl_External == null)
          {
            // The controller is created with the external LED flag and the current count.
            hidCtrl_External = Connect_HID(LedInfoFlag_External, df_1.NumberOFLEDs);
            // Connect_HID may return null. Saving the count and switching the LEDs on still follow
            // in that case.
            hidCtrl_External?.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
            SaveExternalLEDCount(device.DeviceName, df_1.NumberOFLEDs);
            SetLEDOnOFF_External(true);
          }

          // Only the text path also calls UpdateOnOFFMode_External after the sync.
          CheckingOnOFFForBothLED();
          UpdateOnOFFMode_External();
        }
      }
      else
      {
        // An empty box is not parsed. The rebuild uses the count already held, so Enter followed
        // by focus loss rebuilds twice.
        CalculateNumberOfLEDsForExternal();
        if (hidCtrl_External != null)
        {
          hidCtrl_External.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
          hidCtrl_External = Disconnect_HID(hidCtrl_External);
        }

        // Reached after a null return from Disconnect_HID or when no controller existed.
        if (hidCtrl_External == null)
        {
          hidCtrl_External = Connect_HID(LedInfoFlag_External, df_1.NumberOFLEDs);
          hidCtrl_External?.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
          SaveExternalLEDCount(device.DeviceName, df_1.NumberOFLEDs);
          SetLEDOnOFF_External(true);
        }

        CheckingOnOFFForBothLED();
      }
    }

    /// <summary>
    /// Empty handler, so a mouse press on the page does nothing here.
    /// </summary>
    private void LightingPage_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
    
    }

  }
}
