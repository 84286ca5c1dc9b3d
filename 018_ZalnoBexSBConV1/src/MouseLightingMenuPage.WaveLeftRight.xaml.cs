/*
 * Animates seven groups of Path shapes with a repeating colour wave, each group getting its own
 * SolidColorBrush and all seven brushes stepping through one shared colour cycle. The cycle is
 * built from seven caller colours plus a CreateMidColor result for each neighbouring pair, with
 * the last pair wrapping back to the first. That gives 21 ColorAnimation steps of equal length: a
 * hold on each key colour, then two blends toward the next. Each brush receives the same 21 steps
 * rotated so that brush k runs k positions behind the first, and the direction argument decides
 * whether ButtonIDGroup0 or ButtonIDGroup6 gets the leading brush. The work runs in a fixed order:
 * each brush is set as the Fill of the "B_"-prefixed shapes, registered by name in this control's
 * namescope, and handed with its steps to WaveRepeatFuntion; only after all seven are built are
 * the storyboards begun through the elements named by the bare LED index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CTHIDRpALibrary;
using System;
using System.ComponentModel;
using Microsoft.Win32;
using log4net;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace ZalnoBex.SBConV1
{
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        #region WaveLeftRightAndClockwiseAntiClockwise
        /// <summary>
        /// Ctemp0 to Ctemp6 are the seven key colours in cycle order, time is the Duration of every
        /// single animation in milliseconds, and nPattern chooses how brushes map to groups. Only
        /// the Right and Left values of nPattern change any Fill or begin any storyboard; any other
        /// value still creates, registers and hands over all seven brushes and their steps, but
        /// leaves the shapes untouched and starts nothing. A negative time makes the
        /// TimeSpan-to-Duration conversion throw at the first ColorAnimation, after myBrush00 has
        /// already been assigned and registered; a time of zero gives zero-length steps.
        /// </summary>
        public void WaveLeftRightAndClockwiseAntiClockwise(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1, System.Windows.Media.Color Ctemp2,
            System.Windows.Media.Color Ctemp3, System.Windows.Media.Color Ctemp4, System.Windows.Media.Color Ctemp5, System.Windows.Media.Color Ctemp6, int time, CTHIDRpALibrary.CTLED_PatternDirection nPattern)
        {
            // Scratch variable shared by every lookup loop below; each loop overwrites it before
            // reading it, so no value carries over from one group to the next.
            System.Windows.Shapes.Path ElementControl;
            // Each storyboard is named for the brush whose animations it is handed:
            // myBrush00Storyboard gets myBrush00's, myBrush1Storyboard gets myBrush1's, and so on
            // up to myBrush6Storyboard for myBrush6. The Begin loops at the end rely on this pairing, so
            // keep it when renaming.
            Storyboard myBrush00Storyboard = new Storyboard();
            Storyboard myBrush1Storyboard = new Storyboard();
            Storyboard myBrush2Storyboard = new Storyboard();
            Storyboard myBrush3Storyboard = new Storyboard();
            Storyboard myBrush4Storyboard = new Storyboard();
            Storyboard myBrush5Storyboard = new Storyboard();
            Storyboard myBrush6Storyboard = new Storyboard();

            // Each mid colour comes from CreateMidColor applied to one neighbouring pair of key
            // colours and is the waypoint for the two blend steps between them, so the move from
            // Ctemp0 to Ctemp1 is made as Ctemp0 to Ctemp01, then Ctemp01 to Ctemp1.
            System.Windows.Media.Color Ctemp01 = CreateMidColor(Ctemp0, Ctemp1);
            System.Windows.Media.Color Ctemp12 = CreateMidColor(Ctemp1, Ctemp2);
            System.Windows.Media.Color Ctemp23 = CreateMidColor(Ctemp2, Ctemp3);
            System.Windows.Media.Color Ctemp34 = CreateMidColor(Ctemp3, Ctemp4);
            System.Windows.Media.Color Ctemp45 = CreateMidColor(Ctemp4, Ctemp5);
            System.Windows.Media.Color Ctemp56 = CreateMidColor(Ctemp5, Ctemp6);
            // Ctemp60 pairs the last key colour with the first; the step lists use it in their
            // Ctemp6 to Ctemp60 and Ctemp60 to Ctemp0 blends, which close the cycle so that the
            // end of each list leads back to its start.
            System.Windows.Media.Color Ctemp60 = CreateMidColor(Ctemp6, Ctemp0);

            // A fresh brush is created on every call with its default Color, and the shapes it is
            // given show that colour until the storyboard animating this brush is begun.
            SolidColorBrush myBrush00 = new SolidColorBrush();
            // Right gives myBrush00 to ButtonIDGroup0 and Left gives it to ButtonIDGroup6; the
            // later blocks follow the same mirror, brush k going to group k for Right and to group
            // 6 minus k for Left, so ButtonIDGroup3 gets myBrush3 under both directions.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // The leading brush goes on the first group, so for Right the wave starts at
                // ButtonIDGroup0 and moves toward ButtonIDGroup6.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup0)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        // Fill targets are looked up as "B_" followed by the enum name; a name
                        // that is not found is skipped without error, but the cast is a direct
                        // one, so a found object that is not a Path throws InvalidCastException.
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            // Every shape of the group gets the same brush instance, so animating
                            // that brush's Color changes all of them together.
                            ElementControl.Fill = myBrush00;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left mirrors the assignment: the leading brush lands on the last group instead
                // of the first.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup6)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush00;
                        }
                    }
                }
            }
            // Fixed name for the first brush; every call uses the same string, so a later call
            // always meets the name left by an earlier one.
            string myAnimatedBrushName00 = "MyAnimatedBrush";
            // RegisterName throws if the name is already in use, so a registration left by an
            // earlier call is removed first; what FindName finds here is that earlier brush, not a
            // shape.
            if (this.FindName(myAnimatedBrushName00) != null)
                this.UnregisterName(myAnimatedBrushName00);

            // The same name string is passed to WaveRepeatFuntion as its last argument, so the
            // name registered here and the name handed there must stay equal for the steps to
            // reach this brush.
            this.RegisterName(myAnimatedBrushName00, myBrush00);

            // Step 1 of the reference cycle: From and To are equal, so this animation holds Ctemp0
            // for time milliseconds. Every key colour gets such a hold, followed by two blends
            // through its mid colour toward the next key colour.
            ColorAnimation ColorAnimation00_0 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_1 = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            // Steps 2 and 3 carry Ctemp0 to Ctemp1 by way of Ctemp01; each group of three below
            // repeats this hold, blend, blend rhythm for the next key colour.
            ColorAnimation ColorAnimation02_1 = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation1_0 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_1 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation23_1 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation2_0 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation23_2 = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation34_2 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation3_0 = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation34_3 = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation45_3 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation4_0 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation45_4 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation56_4 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation5_0 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation56_5 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation60_5 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));

            // Steps 19 to 21 hold Ctemp6 and then return through Ctemp60 to Ctemp0, the colour
            // step 1 starts from, so the last step ends where the first begins.
            ColorAnimation ColorAnimation6_0 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation60_6 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_6 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            // This argument order is the reference order every other brush is measured against: 21
            // animations of time milliseconds each, so the durations add up to 21 times time, for
            // example 2100 ms when time is 100.
            WaveRepeatFuntion(myBrush00Storyboard, ColorAnimation00_0, ColorAnimation01_1, ColorAnimation02_1, ColorAnimation1_0,
                ColorAnimation12_1, ColorAnimation23_1, ColorAnimation2_0, ColorAnimation23_2, ColorAnimation34_2,
                ColorAnimation3_0, ColorAnimation34_3, ColorAnimation45_3, ColorAnimation4_0, ColorAnimation45_4,
                ColorAnimation56_4, ColorAnimation5_0, ColorAnimation56_5, ColorAnimation60_5, ColorAnimation6_0,
                ColorAnimation60_6, ColorAnimation01_6, time, myAnimatedBrushName00);

            // Second brush; like myBrush00 it is created fresh, given to shapes, registered, then
            // handed its steps.
            SolidColorBrush myBrush1 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // Right gives this brush to the group next to ButtonIDGroup0.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup1)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush1;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left gives it ButtonIDGroup5, the mirror of ButtonIDGroup1.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup5)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush1;
                        }
                    }
                }
            }
            // Each brush has its own name; reusing one of the other six names here would
            // unregister and replace that brush instead.
            string myAnimatedBrushName1 = "MyAnimatedBrush1";
            if (this.FindName(myAnimatedBrushName1) != null)
                this.UnregisterName(myAnimatedBrushName1);

            this.RegisterName(myAnimatedBrushName1, myBrush1);
            // This list is the reference cycle delayed by one position: it opens with the Ctemp60
            // to Ctemp0 blend that ends the reference list, each later entry matches the reference
            // entry one position earlier, and it ends on the Ctemp6 to Ctemp60 blend.
            ColorAnimation ColorAnimation01_0 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation10_1 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_1 = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_2 = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_2 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_2 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_3 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_3 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_3 = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_4 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation40_4 = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_4 = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_5 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation50_5 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation51_5 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation52_0 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation60_0 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation61_0 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation62_6 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation70_6 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_6 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            // At position 4 of the lists, myBrush00 holds Ctemp1 while myBrush1 is still blending
            // Ctemp01 to Ctemp1, so each colour reaches this brush's shapes one animation after it
            // reaches myBrush00's.
            WaveRepeatFuntion(myBrush1Storyboard, ColorAnimation01_0, ColorAnimation10_1, ColorAnimation11_1, ColorAnimation12_2,
                ColorAnimation20_2, ColorAnimation21_2, ColorAnimation22_3, ColorAnimation30_3, ColorAnimation31_3,
                ColorAnimation32_4, ColorAnimation40_4, ColorAnimation41_4, ColorAnimation42_5, ColorAnimation50_5,
                ColorAnimation51_5, ColorAnimation52_0, ColorAnimation60_0, ColorAnimation61_0, ColorAnimation62_6,
                ColorAnimation70_6, ColorAnimation71_6, time, myAnimatedBrushName1);

            // Third brush, two positions behind the first.
            SolidColorBrush myBrush2 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // Right gives it ButtonIDGroup2, so the delay grows by one position per group away
                // from ButtonIDGroup0.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup2)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush2;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left gives it ButtonIDGroup4, the mirror of ButtonIDGroup2.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup4)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush2;
                        }
                    }
                }
            }
            string myAnimatedBrushName2 = "MyAnimatedBrush2";
            if (this.FindName(myAnimatedBrushName2) != null)
                this.UnregisterName(myAnimatedBrushName2);

            // Registered under its own name, replacing whatever an earlier call left under that
            // name.
            this.RegisterName(myAnimatedBrushName2, myBrush2);
            // Begins with the Ctemp6 to Ctemp60 blend, step 19 of the reference cycle, and ends
            // with the hold on Ctemp6. It is two steps behind myBrush00.
            ColorAnimation ColorAnimation10_11 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_11 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_a = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation13_a = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_12 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_12 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_12 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_1 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_b = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_1 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation40_11 = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_1 = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_6 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation50_6 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation51_6 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation52_7 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation60_7 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation61_7 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation62_7 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation70_7 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_7 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            // The call passes ColorAnimation71_7 first even though it is declared last; it is the
            // argument order, not the order of declarations, that lines this list up two positions
            // behind the reference. At position 4 it is blending Ctemp0 to Ctemp01 while myBrush00
            // holds Ctemp1.
            WaveRepeatFuntion(myBrush2Storyboard, ColorAnimation71_7, ColorAnimation10_11, ColorAnimation11_11, ColorAnimation12_a,
                ColorAnimation13_a, ColorAnimation20_12, ColorAnimation21_12, ColorAnimation22_12, ColorAnimation30_1,
                ColorAnimation31_b, ColorAnimation32_1, ColorAnimation40_11, ColorAnimation41_1, ColorAnimation42_6,
                ColorAnimation50_6, ColorAnimation51_6, ColorAnimation52_7, ColorAnimation60_7, ColorAnimation61_7,
                ColorAnimation62_7, ColorAnimation70_7, time, myAnimatedBrushName2);

            // Middle brush; it goes on ButtonIDGroup3 under both directions.
            SolidColorBrush myBrush3 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup3)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush3;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // The Left loop repeats the Right loop exactly, since the mirror of group 3 is
                // group 3 itself.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup3)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush3;
                        }
                    }
                }
            }

            // Name for the middle brush; unregistered first when an earlier call left it in place,
            // as for the others.
            string myAnimatedBrushName3 = "MyAnimatedBrush3";
            if (this.FindName(myAnimatedBrushName3) != null)
                this.UnregisterName(myAnimatedBrushName3);

            this.RegisterName(myAnimatedBrushName3, myBrush3);

            // Three positions behind the reference: the list starts on the Ctemp6 hold, which is
            // reference step 19, runs through Ctemp60 and Ctemp0, and ends on the Ctemp56 to
            // Ctemp6 blend. At position 4 it holds Ctemp0 while myBrush00 holds Ctemp1.
            ColorAnimation ColorAnimation70_8 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_8 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation00_8 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_8 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation02_8 = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation03_8 = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation10_2 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_2 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_3 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_26 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_3 = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_9 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_a = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_a = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_15 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation40_1 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_5 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_16 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation50_8 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation51_8 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation52_8 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));
            // Passed in declaration order, 21 animations as for every brush. With time 250, the
            // three-position offset from myBrush00 amounts to three animations of 250 ms, 750 ms
            // in all.
            WaveRepeatFuntion(myBrush3Storyboard, ColorAnimation70_8, ColorAnimation71_8, ColorAnimation00_8, ColorAnimation01_8, ColorAnimation02_8,
                ColorAnimation03_8, ColorAnimation10_2, ColorAnimation11_2, ColorAnimation12_3, ColorAnimation20_26, ColorAnimation21_3,
                ColorAnimation22_9, ColorAnimation30_a, ColorAnimation31_a, ColorAnimation32_15, ColorAnimation40_1, ColorAnimation41_5,
                ColorAnimation42_16, ColorAnimation50_8, ColorAnimation51_8, ColorAnimation52_8, time, myAnimatedBrushName3);

            // Fifth brush, four positions behind the first.
            SolidColorBrush myBrush4 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // Right gives it ButtonIDGroup4, one group past the middle.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup4)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush4;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left gives it ButtonIDGroup2, the mirror of ButtonIDGroup4.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup2)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush4;
                        }
                    }
                }
            }

            // Name for the fifth brush, registered as for the others once any earlier registration
            // is removed.
            string myAnimatedBrushName4 = "MyAnimatedBrush4";
            if (this.FindName(myAnimatedBrushName4) != null)
                this.UnregisterName(myAnimatedBrushName4);

            this.RegisterName(myAnimatedBrushName4, myBrush4);

            // Opens on the Ctemp56 to Ctemp6 blend, reference step 18, and closes on Ctemp5 to
            // Ctemp56, reference step 17, so the whole reference list appears once, shifted four
            // positions. At position 4 it is blending Ctemp60 to Ctemp0.
            ColorAnimation ColorAnimation62_10 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation70_10 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_10 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation00_10 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_10 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation02_10 = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation03_10 = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation10_3 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_10 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_10 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_27 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_4 = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_10 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_11 = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_11 = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_16 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation40_12 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_16 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_t = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation60_10 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation61_10 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            // Every list must keep exactly 21 entries in the same hold, blend, blend rhythm;
            // adding or dropping one would break this list's position-by-position match with the
            // other six.
            WaveRepeatFuntion(myBrush4Storyboard, ColorAnimation62_10, ColorAnimation70_10,
                ColorAnimation71_10, ColorAnimation00_10, ColorAnimation01_10, ColorAnimation02_10, ColorAnimation03_10, ColorAnimation10_3,
                ColorAnimation11_10, ColorAnimation12_10, ColorAnimation20_27, ColorAnimation21_4, ColorAnimation22_10, ColorAnimation30_11,
                ColorAnimation31_11, ColorAnimation32_16, ColorAnimation40_12, ColorAnimation41_16, ColorAnimation42_t, ColorAnimation60_10,
                ColorAnimation61_10, time, myAnimatedBrushName4);

            // Sixth brush, five positions behind the first.
            SolidColorBrush myBrush5 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // Right gives it ButtonIDGroup5, next to the trailing group.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup5)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush5;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left gives it ButtonIDGroup1, the mirror of ButtonIDGroup5.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup1)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush5;
                        }
                    }
                }
            }

            // Name for the sixth brush; an earlier registration under it is removed first.
            string myAnimatedBrushName5 = "MyAnimatedBrush5";
            if (this.FindName(myAnimatedBrushName5) != null)
                this.UnregisterName(myAnimatedBrushName5);

            this.RegisterName(myAnimatedBrushName5, myBrush5);

            // Five positions behind: the list starts on Ctemp5 to Ctemp56, reference step 17, and
            // ends on the Ctemp5 hold, reference step 16.
            ColorAnimation ColorAnimation61_21 = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation62_23 = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation70_33 = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_33 = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation00_33 = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_33 = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation02_33 = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation03_21 = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation10_23 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_23 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_2b = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_2b = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_e = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_2b = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_2b = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_2b = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_17 = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation40_2b = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_p = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_17 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation60_33 = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            // At position 4 this brush is blending Ctemp6 to Ctemp60 while myBrush00 holds Ctemp1,
            // so the groups between them show the colours of the last five steps.
            WaveRepeatFuntion(myBrush5Storyboard, ColorAnimation61_21, ColorAnimation62_23, ColorAnimation70_33,
                ColorAnimation71_33, ColorAnimation00_33, ColorAnimation01_33, ColorAnimation02_33, ColorAnimation03_21, ColorAnimation10_23,
                ColorAnimation11_23, ColorAnimation12_2b, ColorAnimation20_2b, ColorAnimation21_e, ColorAnimation22_2b, ColorAnimation30_2b,
                ColorAnimation31_2b, ColorAnimation32_17, ColorAnimation40_2b, ColorAnimation41_p, ColorAnimation42_17, ColorAnimation60_33, time,
                myAnimatedBrushName5);

            // Last brush, six positions behind the first, so its group is the trailing edge of the
            // wave.
            SolidColorBrush myBrush6 = new SolidColorBrush();
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // Right gives it ButtonIDGroup6, the far end from the leading group.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup6)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush6;
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left puts this most-delayed brush on ButtonIDGroup0, so for Left the wave runs
                // from ButtonIDGroup6 toward ButtonIDGroup0.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup0)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName("B_" + elemstring);
                        if (ElementControl != null)
                        {
                            ElementControl.Fill = myBrush6;
                        }
                    }
                }
            }

            string myAnimatedBrushName6 = "MyAnimatedBrush6";
            if (this.FindName(myAnimatedBrushName6) != null)
                this.UnregisterName(myAnimatedBrushName6);

            // Registered last; all seven names are now in place before any storyboard is begun.
            this.RegisterName(myAnimatedBrushName6, myBrush6);

            // Six positions behind: the list starts on the Ctemp5 hold, reference step 16, and
            // ends on Ctemp45 to Ctemp5, reference step 15. At position 4 it holds Ctemp6.
            ColorAnimation ColorAnimation60_3b = new ColorAnimation(Ctemp5, Ctemp5, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation61_3b = new ColorAnimation(Ctemp5, Ctemp56, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation62_3b = new ColorAnimation(Ctemp56, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation70_3b = new ColorAnimation(Ctemp6, Ctemp6, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation71_3b = new ColorAnimation(Ctemp6, Ctemp60, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation72_c = new ColorAnimation(Ctemp60, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation00_c = new ColorAnimation(Ctemp0, Ctemp0, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation01_c = new ColorAnimation(Ctemp0, Ctemp01, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation02_c = new ColorAnimation(Ctemp01, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation10_43 = new ColorAnimation(Ctemp1, Ctemp1, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation11_43 = new ColorAnimation(Ctemp1, Ctemp12, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation12_43 = new ColorAnimation(Ctemp12, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation20_5 = new ColorAnimation(Ctemp2, Ctemp2, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation21_43 = new ColorAnimation(Ctemp2, Ctemp23, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation22_43 = new ColorAnimation(Ctemp23, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation30_3c = new ColorAnimation(Ctemp3, Ctemp3, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation31_3c = new ColorAnimation(Ctemp3, Ctemp34, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation32_3z = new ColorAnimation(Ctemp34, Ctemp4, TimeSpan.FromMilliseconds(time));

            ColorAnimation ColorAnimation40_13 = new ColorAnimation(Ctemp4, Ctemp4, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation41_3 = new ColorAnimation(Ctemp4, Ctemp45, TimeSpan.FromMilliseconds(time));
            ColorAnimation ColorAnimation42_3 = new ColorAnimation(Ctemp45, Ctemp5, TimeSpan.FromMilliseconds(time));
            // After this call all seven storyboards have their steps; nothing has been begun yet,
            // which the loops below do.
            WaveRepeatFuntion(myBrush6Storyboard, ColorAnimation60_3b, ColorAnimation61_3b, ColorAnimation62_3b, ColorAnimation70_3b, ColorAnimation71_3b,
                ColorAnimation72_c, ColorAnimation00_c, ColorAnimation01_c, ColorAnimation02_c, ColorAnimation10_43, ColorAnimation11_43,
                ColorAnimation12_43, ColorAnimation20_5, ColorAnimation21_43, ColorAnimation22_43, ColorAnimation30_3c, ColorAnimation31_3c,
                ColorAnimation32_3z, ColorAnimation40_13, ColorAnimation41_3, ColorAnimation42_3, time, myAnimatedBrushName6);

            // Start phase. Unlike the Fill loops, these look elements up by the bare enum name
            // without the "B_" prefix, so they reach different named elements from the shapes that
            // received the brushes. A storyboard whose group has none of these elements is never
            // begun, and its brush keeps its default colour.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup0)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        // The same direct Path cast applies here: a missing name is skipped, but a
                        // found object of another type throws.
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            // Begin is called once per found element, with that element as the
                            // containing object and isControllable true, so the storyboard can
                            // later be paused, resumed or stopped through that same element. A
                            // group with several such elements begins this storyboard several
                            // times.
                            myBrush00Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Under Left, the start loops visit the groups in reverse order but keep the Right
                // pairing, storyboard k begun through ButtonIDGroupk's elements; which brush each
                // group's shapes show was already settled by the Fill assignments.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup6)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush6Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Second start step: Right begins myBrush1Storyboard through ButtonIDGroup1.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup1)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush1Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left begins myBrush5Storyboard here through ButtonIDGroup5, again storyboard k
                // through group k.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup5)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush5Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Third start step: Right begins myBrush2Storyboard through ButtonIDGroup2.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup2)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush2Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left begins myBrush4Storyboard through ButtonIDGroup4.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup4)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush4Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Fourth start step, the middle of both orders.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                // ButtonIDGroup3 begins myBrush3Storyboard for both directions, matching the shared fill
                // of the middle group.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup3)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush3Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup3)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush3Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Fifth start step: Right begins myBrush4Storyboard through ButtonIDGroup4.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup4)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush4Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left begins myBrush2Storyboard through ButtonIDGroup2.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup2)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush2Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Sixth start step: Right begins myBrush5Storyboard through ButtonIDGroup5.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup5)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush5Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                // Left begins myBrush1Storyboard through ButtonIDGroup1.
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup1)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush1Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }

            // Last start step: Right ends with the most-delayed storyboard, Left with
            // myBrush00Storyboard.
            if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Right)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup6)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            myBrush6Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
            else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Left)
            {
                foreach (CTMOUSE_LEDIndex elem in ButtonIDGroup0)
                {
                    string elemstring = elem.ToString();
                    if (!String.IsNullOrEmpty(elemstring))
                    {
                        ElementControl = (System.Windows.Shapes.Path)this.FindName(elemstring);
                        if (ElementControl != null)
                        {
                            // The brushes stay registered under their names after the method
                            // returns, so the next call finds and unregisters them before
                            // registering its own.
                            myBrush00Storyboard.Begin(ElementControl, true);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
