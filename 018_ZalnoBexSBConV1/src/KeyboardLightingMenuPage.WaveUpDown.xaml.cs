using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Talrerio.Platform.Devices;

namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Previews a looping seven-colour wave on the on-screen keys. Ctemp0 to Ctemp6 are the
        /// colours in cycle order, time is the length of one fade step in milliseconds, and
        /// nDirection picks which order the six key groups take. Six brushes run the same cycle,
        /// each starting one colour further back than the one before. As a result, a colour reaches
        /// band n exactly n × time after band 0. For any direction other than UTOD, DTOU, LTOR or
        /// RTOL, no key gets a new fill and no storyboard starts, but the six brush names are still
        /// registered.
        /// </summary>
        public void WaveUpDown(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1, System.Windows.Media.Color Ctemp2, System.Windows.Media.Color Ctemp3, System.Windows.Media.Color Ctemp4, System.Windows.Media.Color Ctemp5, System.Windows.Media.Color Ctemp6, int time, CTHIDRpALibrary.CTLED_PatternDirection nDirection)
        {
            Storyboard storyboard = new Storyboard();
            Storyboard storyboard2 = new Storyboard();
            Storyboard storyboard3 = new Storyboard();
            Storyboard storyboard4 = new Storyboard();
            Storyboard storyboard5 = new Storyboard();
            Storyboard storyboard6 = new Storyboard();
            // Band 0's brush is shared by every key in its group. Its Color is what the storyboard
            // animates, so all of those keys repaint together.
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            // Each step fades between two neighbouring colours over time ms. Step k begins at k ×
            // time, where the previous step ends. The last step returns to the first step's From
            // colour, so the colour does not jump when the storyboard repeats. Seven steps make
            // one cycle of 7 × time; for example, time = 500 gives 3.5 s.
            ColorAnimation colorAnimation = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation2 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation3 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation4 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation5 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation6 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation7 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            // These products use int arithmetic before the cast. For the begin times to stay
            // positive, time must be below int.MaxValue / 6 (357,913,941).
            colorAnimation7.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            // The storyboard lasts until its last child ends, at 7 × time, and then restarts from
            // step 0 forever.
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(colorAnimation);
            storyboard.Children.Add(colorAnimation2);
            storyboard.Children.Add(colorAnimation3);
            storyboard.Children.Add(colorAnimation4);
            storyboard.Children.Add(colorAnimation5);
            storyboard.Children.Add(colorAnimation6);
            storyboard.Children.Add(colorAnimation7);
            // These target names must match the names passed to RegisterName further down. They
            // are resolved when Begin is called, not here.
            Storyboard.SetTargetName(colorAnimation, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation2, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation3, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation4, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation5, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation6, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation6, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation7, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(colorAnimation7, new PropertyPath(SolidColorBrush.ColorProperty));
            // For UTOD and DTOU, brush n goes to AButtonID7Group n, so Group0 leads and Group5
            // trails by five steps. Both of these direction values take the same band order.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value in this.AButtonID7Group0)
                {
                    string strValue = value.ToString();
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // Keys are looked up by "L_" + strLangPrefix + the key name. If an element
                        // with that name is not a Path, the cast throws InvalidCastException. If
                        // no element has that name, the result is null and the key is skipped.
                        Path path = (Path)this.FindName("L_" + this.strLangPrefix + strValue);
                        if (path != null)
                        {
                            path.Fill = solidColorBrush;
                            // The C_ shape gets the very same brush object, so it changes colour
                            // in step with its L_ shape. A C_ shape is only coloured when its L_
                            // shape exists.
                            Path path2 = (Path)this.FindName("C_" + this.strLangPrefix + strValue);
                            if (path2 != null)
                            {
                                path2.Fill = path.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                // For LTOR and RTOL the band order is reversed: band 0's brush goes to
                // AButtonID7Group5 and band 5's goes to AButtonID7Group0. So in this mode Group5
                // leads and Group0 trails by five steps.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value2 in this.AButtonID7Group5)
                {
                    string strValue2 = value2.ToString();
                    if (!string.IsNullOrEmpty(strValue2))
                    {
                        Path path3 = (Path)this.FindName("L_" + this.strLangPrefix + strValue2);
                        if (path3 != null)
                        {
                            path3.Fill = solidColorBrush;
                            Path path4 = (Path)this.FindName("C_" + this.strLangPrefix + strValue2);
                            if (path4 != null)
                            {
                                path4.Fill = path3.Fill;
                            }
                        }
                    }
                }
            }
            // RegisterName throws if the name is already registered in this scope. For that
            // reason, a brush left from an earlier call is unregistered first, which lets this
            // method run again with new colours or a new direction.
            string strPath = "MyAnimatedBrush";
            if (base.FindName(strPath) != null)
            {
                base.UnregisterName(strPath);
            }
            // The brush must be registered under the name its animations target before any
            // storyboard is begun, because Begin resolves target names at that point. All six
            // registrations come before the first Begin below.
            base.RegisterName(strPath, solidColorBrush);
            // This band's cycle starts one colour earlier (Ctemp6 to Ctemp0) than band 0's, so it
            // lags band 0 by one step of time. With time = 200, Ctemp0 reaches this band at 200
            // ms, while band 0 shows it at 0 ms and again at 1400 ms.
            SolidColorBrush solidColorBrush2 = new SolidColorBrush();
            ColorAnimation colorAnimation8 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation8.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation9 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation9.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation10 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation10.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation11 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation11.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation12 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation12.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation13 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation13.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation14 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation14.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            storyboard2.RepeatBehavior = RepeatBehavior.Forever;
            storyboard2.Children.Add(colorAnimation8);
            storyboard2.Children.Add(colorAnimation9);
            storyboard2.Children.Add(colorAnimation10);
            storyboard2.Children.Add(colorAnimation11);
            storyboard2.Children.Add(colorAnimation12);
            storyboard2.Children.Add(colorAnimation13);
            storyboard2.Children.Add(colorAnimation14);
            Storyboard.SetTargetName(colorAnimation8, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation8, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation9, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation9, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation10, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation10, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation11, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation11, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation12, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation12, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation13, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation13, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation14, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(colorAnimation14, new PropertyPath(SolidColorBrush.ColorProperty));
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value3 in this.AButtonID7Group1)
                {
                    string strValue3 = value3.ToString();
                    if (!string.IsNullOrEmpty(strValue3))
                    {
                        Path path5 = (Path)this.FindName("L_" + this.strLangPrefix + strValue3);
                        if (path5 != null)
                        {
                            path5.Fill = solidColorBrush2;
                            Path path6 = (Path)this.FindName("C_" + this.strLangPrefix + strValue3);
                            if (path6 != null)
                            {
                                path6.Fill = path5.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value4 in this.AButtonID7Group4)
                {
                    string strValue4 = value4.ToString();
                    if (!string.IsNullOrEmpty(strValue4))
                    {
                        Path path7 = (Path)this.FindName("L_" + this.strLangPrefix + strValue4);
                        if (path7 != null)
                        {
                            path7.Fill = solidColorBrush2;
                            Path path8 = (Path)this.FindName("C_" + this.strLangPrefix + strValue4);
                            if (path8 != null)
                            {
                                path8.Fill = path7.Fill;
                            }
                        }
                    }
                }
            }
            string strPath2 = "MyAnimatedBrush1";
            if (base.FindName(strPath2) != null)
            {
                base.UnregisterName(strPath2);
            }
            base.RegisterName(strPath2, solidColorBrush2);
            // This band starts two colours back (Ctemp5), which puts it 2 × time behind band 0.
            // With time = 200 it reaches Ctemp0 at 400 ms.
            SolidColorBrush solidColorBrush4 = new SolidColorBrush();
            ColorAnimation colorAnimation15 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation15.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation16 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation16.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation17 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation17.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation18 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation18.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation19 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation19.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation20 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation20.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation21 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation21.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            storyboard3.RepeatBehavior = RepeatBehavior.Forever;
            storyboard3.Children.Add(colorAnimation15);
            storyboard3.Children.Add(colorAnimation16);
            storyboard3.Children.Add(colorAnimation17);
            storyboard3.Children.Add(colorAnimation18);
            storyboard3.Children.Add(colorAnimation19);
            storyboard3.Children.Add(colorAnimation20);
            storyboard3.Children.Add(colorAnimation21);
            Storyboard.SetTargetName(colorAnimation15, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation15, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation16, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation16, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation17, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation17, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation18, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation18, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation19, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation19, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation20, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation20, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation21, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(colorAnimation21, new PropertyPath(SolidColorBrush.ColorProperty));
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value5 in this.AButtonID7Group2)
                {
                    string strValue5 = value5.ToString();
                    if (!string.IsNullOrEmpty(strValue5))
                    {
                        Path path9 = (Path)this.FindName("L_" + this.strLangPrefix + strValue5);
                        if (path9 != null)
                        {
                            path9.Fill = solidColorBrush4;
                            Path path10 = (Path)this.FindName("C_" + this.strLangPrefix + strValue5);
                            if (path10 != null)
                            {
                                path10.Fill = path9.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value6 in this.AButtonID7Group3)
                {
                    string strValue6 = value6.ToString();
                    if (!string.IsNullOrEmpty(strValue6))
                    {
                        Path path11 = (Path)this.FindName("L_" + this.strLangPrefix + strValue6);
                        if (path11 != null)
                        {
                            path11.Fill = solidColorBrush4;
                            Path path12 = (Path)this.FindName("C_" + this.strLangPrefix + strValue6);
                            if (path12 != null)
                            {
                                path12.Fill = path11.Fill;
                            }
                        }
                    }
                }
            }
            string strPath3 = "MyAnimatedBrush2";
            if (base.FindName(strPath3) != null)
            {
                base.UnregisterName(strPath3);
            }
            base.RegisterName(strPath3, solidColorBrush4);
            // This band starts three colours back (Ctemp4), so it runs 3 × time behind band 0.
            SolidColorBrush solidColorBrush6 = new SolidColorBrush();
            ColorAnimation colorAnimation22 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation22.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation23 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation23.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation24 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation24.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation25 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation25.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation26 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation26.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation27 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation27.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation28 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation28.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            storyboard4.RepeatBehavior = RepeatBehavior.Forever;
            storyboard4.Children.Add(colorAnimation22);
            storyboard4.Children.Add(colorAnimation23);
            storyboard4.Children.Add(colorAnimation24);
            storyboard4.Children.Add(colorAnimation25);
            storyboard4.Children.Add(colorAnimation26);
            storyboard4.Children.Add(colorAnimation27);
            storyboard4.Children.Add(colorAnimation28);
            Storyboard.SetTargetName(colorAnimation22, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation22, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation23, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation23, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation24, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation24, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation25, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation25, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation26, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation26, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation27, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation27, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation28, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(colorAnimation28, new PropertyPath(SolidColorBrush.ColorProperty));
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value7 in this.AButtonID7Group3)
                {
                    string strValue7 = value7.ToString();
                    if (!string.IsNullOrEmpty(strValue7))
                    {
                        Path path13 = (Path)this.FindName("L_" + this.strLangPrefix + strValue7);
                        if (path13 != null)
                        {
                            path13.Fill = solidColorBrush6;
                            Path path14 = (Path)this.FindName("C_" + this.strLangPrefix + strValue7);
                            if (path14 != null)
                            {
                                path14.Fill = path13.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value8 in this.AButtonID7Group2)
                {
                    string strValue8 = value8.ToString();
                    if (!string.IsNullOrEmpty(strValue8))
                    {
                        Path path15 = (Path)this.FindName("L_" + this.strLangPrefix + strValue8);
                        if (path15 != null)
                        {
                            path15.Fill = solidColorBrush6;
                            Path path16 = (Path)this.FindName("C_" + this.strLangPrefix + strValue8);
                            if (path16 != null)
                            {
                                path16.Fill = path15.Fill;
                            }
                        }
                    }
                }
            }
            string strPath4 = "MyAnimatedBrush3";
            if (base.FindName(strPath4) != null)
            {
                base.UnregisterName(strPath4);
            }
            base.RegisterName(strPath4, solidColorBrush6);
            // This band starts four colours back (Ctemp3), so it runs 4 × time behind band 0.
            SolidColorBrush solidColorBrush8 = new SolidColorBrush();
            ColorAnimation colorAnimation29 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation29.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation30 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation30.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation31 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation31.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation32 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation32.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation33 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation33.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation34 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation34.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation35 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation35.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            storyboard5.RepeatBehavior = RepeatBehavior.Forever;
            storyboard5.Children.Add(colorAnimation29);
            storyboard5.Children.Add(colorAnimation30);
            storyboard5.Children.Add(colorAnimation31);
            storyboard5.Children.Add(colorAnimation32);
            storyboard5.Children.Add(colorAnimation33);
            storyboard5.Children.Add(colorAnimation34);
            storyboard5.Children.Add(colorAnimation35);
            Storyboard.SetTargetName(colorAnimation29, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation29, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation30, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation30, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation31, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation31, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation32, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation32, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation33, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation33, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation34, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation34, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation35, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(colorAnimation35, new PropertyPath(SolidColorBrush.ColorProperty));
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value9 in this.AButtonID7Group4)
                {
                    string strValue9 = value9.ToString();
                    if (!string.IsNullOrEmpty(strValue9))
                    {
                        Path path17 = (Path)this.FindName("L_" + this.strLangPrefix + strValue9);
                        if (path17 != null)
                        {
                            path17.Fill = solidColorBrush8;
                            Path path18 = (Path)this.FindName("C_" + this.strLangPrefix + strValue9);
                            if (path18 != null)
                            {
                                path18.Fill = path17.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value10 in this.AButtonID7Group1)
                {
                    string strValue10 = value10.ToString();
                    if (!string.IsNullOrEmpty(strValue10))
                    {
                        Path path19 = (Path)this.FindName("L_" + this.strLangPrefix + strValue10);
                        if (path19 != null)
                        {
                            path19.Fill = solidColorBrush8;
                            Path path20 = (Path)this.FindName("C_" + this.strLangPrefix + strValue10);
                            if (path20 != null)
                            {
                                path20.Fill = path19.Fill;
                            }
                        }
                    }
                }
            }
            string strPath5 = "MyAnimatedBrush4";
            if (base.FindName(strPath5) != null)
            {
                base.UnregisterName(strPath5);
            }
            base.RegisterName(strPath5, solidColorBrush8);
            // This band starts five colours back (Ctemp2), so it runs 5 × time behind band 0. With
            // time = 200, Ctemp0 arrives here at 1000 ms, the last band to get it before band 0
            // comes round to it again at 1400 ms.
            SolidColorBrush solidColorBrush10 = new SolidColorBrush();
            ColorAnimation colorAnimation36 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation36.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation colorAnimation37 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation37.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)time));
            ColorAnimation colorAnimation38 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation38.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 2)));
            ColorAnimation colorAnimation39 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation39.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 3)));
            ColorAnimation colorAnimation40 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation40.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 4)));
            ColorAnimation colorAnimation41 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation41.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 5)));
            ColorAnimation colorAnimation42 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            colorAnimation42.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds((double)(time * 6)));
            storyboard6.RepeatBehavior = RepeatBehavior.Forever;
            storyboard6.Children.Add(colorAnimation36);
            storyboard6.Children.Add(colorAnimation37);
            storyboard6.Children.Add(colorAnimation38);
            storyboard6.Children.Add(colorAnimation39);
            storyboard6.Children.Add(colorAnimation40);
            storyboard6.Children.Add(colorAnimation41);
            storyboard6.Children.Add(colorAnimation42);
            Storyboard.SetTargetName(colorAnimation36, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation36, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation37, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation37, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation38, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation38, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation39, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation39, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation40, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation40, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation41, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation41, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(colorAnimation42, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(colorAnimation42, new PropertyPath(SolidColorBrush.ColorProperty));
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value23 in this.AButtonID7Group5)
                {
                    string strValue23 = value23.ToString();
                    if (!string.IsNullOrEmpty(strValue23))
                    {
                        Path path33 = (Path)this.FindName("L_" + this.strLangPrefix + strValue23);
                        if (path33 != null)
                        {
                            path33.Fill = solidColorBrush10;
                            Path path34 = (Path)this.FindName("C_" + this.strLangPrefix + strValue23);
                            if (path34 != null)
                            {
                                path34.Fill = path33.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value24 in this.AButtonID7Group0)
                {
                    string strValue24 = value24.ToString();
                    if (!string.IsNullOrEmpty(strValue24))
                    {
                        Path path35 = (Path)this.FindName("L_" + this.strLangPrefix + strValue24);
                        if (path35 != null)
                        {
                            path35.Fill = solidColorBrush10;
                            Path path36 = (Path)this.FindName("C_" + this.strLangPrefix + strValue24);
                            if (path36 != null)
                            {
                                path36.Fill = path35.Fill;
                            }
                        }
                    }
                }
            }
            string strPath6 = "MyAnimatedBrush5";
            if (base.FindName(strPath6) != null)
            {
                base.UnregisterName(strPath6);
            }
            base.RegisterName(strPath6, solidColorBrush10);
            // Each band's storyboard is begun once for every L_ key in its group, with that key as
            // the containing object. Every one of those calls drives the same named brush, so all
            // keys of a band show the same colour. Passing true makes the storyboard controllable
            // later through the same key. C_ keys need no Begin of their own because they share
            // the brush.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value11 in this.AButtonID7Group0)
                {
                    string strValue11 = value11.ToString();
                    if (!string.IsNullOrEmpty(strValue11))
                    {
                        Path path21 = (Path)this.FindName("L_" + this.strLangPrefix + strValue11);
                        if (path21 != null)
                        {
                            storyboard.Begin(path21, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                // In each direction, the groups walked here follow the same band order used when
                // the fills were assigned above.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value12 in this.AButtonID7Group5)
                {
                    string strValue12 = value12.ToString();
                    if (!string.IsNullOrEmpty(strValue12))
                    {
                        Path path22 = (Path)this.FindName("L_" + this.strLangPrefix + strValue12);
                        if (path22 != null)
                        {
                            storyboard.Begin(path22, true);
                        }
                    }
                }
            }
            // All six bands are begun within the same call, so they start together. The lag
            // between bands comes only from each storyboard's rotated colour order, not from when
            // it is begun.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value13 in this.AButtonID7Group1)
                {
                    string strValue13 = value13.ToString();
                    if (!string.IsNullOrEmpty(strValue13))
                    {
                        Path path23 = (Path)this.FindName("L_" + this.strLangPrefix + strValue13);
                        if (path23 != null)
                        {
                            storyboard2.Begin(path23, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value14 in this.AButtonID7Group4)
                {
                    string strValue14 = value14.ToString();
                    if (!string.IsNullOrEmpty(strValue14))
                    {
                        Path path24 = (Path)this.FindName("L_" + this.strLangPrefix + strValue14);
                        if (path24 != null)
                        {
                            storyboard2.Begin(path24, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value15 in this.AButtonID7Group2)
                {
                    string strValue15 = value15.ToString();
                    if (!string.IsNullOrEmpty(strValue15))
                    {
                        Path path25 = (Path)this.FindName("L_" + this.strLangPrefix + strValue15);
                        if (path25 != null)
                        {
                            storyboard3.Begin(path25, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value16 in this.AButtonID7Group3)
                {
                    string strValue16 = value16.ToString();
                    if (!string.IsNullOrEmpty(strValue16))
                    {
                        Path path26 = (Path)this.FindName("L_" + this.strLangPrefix + strValue16);
                        if (path26 != null)
                        {
                            storyboard3.Begin(path26, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value17 in this.AButtonID7Group3)
                {
                    string strValue17 = value17.ToString();
                    if (!string.IsNullOrEmpty(strValue17))
                    {
                        Path path27 = (Path)this.FindName("L_" + this.strLangPrefix + strValue17);
                        if (path27 != null)
                        {
                            storyboard4.Begin(path27, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value18 in this.AButtonID7Group2)
                {
                    string strValue18 = value18.ToString();
                    if (!string.IsNullOrEmpty(strValue18))
                    {
                        Path path28 = (Path)this.FindName("L_" + this.strLangPrefix + strValue18);
                        if (path28 != null)
                        {
                            storyboard4.Begin(path28, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value19 in this.AButtonID7Group4)
                {
                    string strValue19 = value19.ToString();
                    if (!string.IsNullOrEmpty(strValue19))
                    {
                        Path path29 = (Path)this.FindName("L_" + this.strLangPrefix + strValue19);
                        if (path29 != null)
                        {
                            storyboard5.Begin(path29, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value20 in this.AButtonID7Group1)
                {
                    string strValue20 = value20.ToString();
                    if (!string.IsNullOrEmpty(strValue20))
                    {
                        Path path30 = (Path)this.FindName("L_" + this.strLangPrefix + strValue20);
                        if (path30 != null)
                        {
                            storyboard5.Begin(path30, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value21 in this.AButtonID7Group5)
                {
                    string strValue21 = value21.ToString();
                    if (!string.IsNullOrEmpty(strValue21))
                    {
                        Path path31 = (Path)this.FindName("L_" + this.strLangPrefix + strValue21);
                        if (path31 != null)
                        {
                            storyboard6.Begin(path31, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex value22 in this.AButtonID7Group0)
                {
                    string strValue22 = value22.ToString();
                    if (!string.IsNullOrEmpty(strValue22))
                    {
                        Path path32 = (Path)this.FindName("L_" + this.strLangPrefix + strValue22);
                        if (path32 != null)
                        {
                            storyboard6.Begin(path32, true);
                        }
                    }
                }
            }
        }
    }
}
