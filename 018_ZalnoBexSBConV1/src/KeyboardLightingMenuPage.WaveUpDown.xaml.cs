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
            Storyboard band0Storyboard = new Storyboard();
            Storyboard band1Storyboard = new Storyboard();
            Storyboard band2Storyboard = new Storyboard();
            Storyboard band3Storyboard = new Storyboard();
            Storyboard band4Storyboard = new Storyboard();
            Storyboard band5Storyboard = new Storyboard();
            // Band 0's brush is shared by every key in its group. Its Color is what the storyboard
            // animates, so all of those keys repaint together.
            SolidColorBrush band0Brush = new SolidColorBrush();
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
            band0Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band0Storyboard.Children.Add(colorAnimation);
            band0Storyboard.Children.Add(colorAnimation2);
            band0Storyboard.Children.Add(colorAnimation3);
            band0Storyboard.Children.Add(colorAnimation4);
            band0Storyboard.Children.Add(colorAnimation5);
            band0Storyboard.Children.Add(colorAnimation6);
            band0Storyboard.Children.Add(colorAnimation7);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        // Keys are looked up by "L_" + strLangPrefix + the key name. If an element
                        // with that name is not a Path, the cast throws InvalidCastException. If
                        // no element has that name, the result is null and the key is skipped.
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band0Brush;
                            // The C_ shape gets the very same brush object, so it changes colour
                            // in step with its L_ shape. A C_ shape is only coloured when its L_
                            // shape exists.
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group5)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band0Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            // RegisterName throws if the name is already registered in this scope. For that
            // reason, a brush left from an earlier call is unregistered first, which lets this
            // method run again with new colours or a new direction.
            string band0BrushName = "MyAnimatedBrush";
            if (base.FindName(band0BrushName) != null)
            {
                base.UnregisterName(band0BrushName);
            }
            // The brush must be registered under the name its animations target before any
            // storyboard is begun, because Begin resolves target names at that point. All six
            // registrations come before the first Begin below.
            base.RegisterName(band0BrushName, band0Brush);
            // This band's cycle starts one colour earlier (Ctemp6 to Ctemp0) than band 0's, so it
            // lags band 0 by one step of time. With time = 200, Ctemp0 reaches this band at 200
            // ms, while band 0 shows it at 0 ms and again at 1400 ms.
            SolidColorBrush band1Brush = new SolidColorBrush();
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
            band1Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band1Storyboard.Children.Add(colorAnimation8);
            band1Storyboard.Children.Add(colorAnimation9);
            band1Storyboard.Children.Add(colorAnimation10);
            band1Storyboard.Children.Add(colorAnimation11);
            band1Storyboard.Children.Add(colorAnimation12);
            band1Storyboard.Children.Add(colorAnimation13);
            band1Storyboard.Children.Add(colorAnimation14);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group1)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band1Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group4)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band1Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            string band1BrushName = "MyAnimatedBrush1";
            if (base.FindName(band1BrushName) != null)
            {
                base.UnregisterName(band1BrushName);
            }
            base.RegisterName(band1BrushName, band1Brush);
            // This band starts two colours back (Ctemp5), which puts it 2 × time behind band 0.
            // With time = 200 it reaches Ctemp0 at 400 ms.
            SolidColorBrush band2Brush = new SolidColorBrush();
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
            band2Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band2Storyboard.Children.Add(colorAnimation15);
            band2Storyboard.Children.Add(colorAnimation16);
            band2Storyboard.Children.Add(colorAnimation17);
            band2Storyboard.Children.Add(colorAnimation18);
            band2Storyboard.Children.Add(colorAnimation19);
            band2Storyboard.Children.Add(colorAnimation20);
            band2Storyboard.Children.Add(colorAnimation21);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group2)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band2Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group3)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band2Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            string band2BrushName = "MyAnimatedBrush2";
            if (base.FindName(band2BrushName) != null)
            {
                base.UnregisterName(band2BrushName);
            }
            base.RegisterName(band2BrushName, band2Brush);
            // This band starts three colours back (Ctemp4), so it runs 3 × time behind band 0.
            SolidColorBrush band3Brush = new SolidColorBrush();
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
            band3Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band3Storyboard.Children.Add(colorAnimation22);
            band3Storyboard.Children.Add(colorAnimation23);
            band3Storyboard.Children.Add(colorAnimation24);
            band3Storyboard.Children.Add(colorAnimation25);
            band3Storyboard.Children.Add(colorAnimation26);
            band3Storyboard.Children.Add(colorAnimation27);
            band3Storyboard.Children.Add(colorAnimation28);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group3)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band3Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group2)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band3Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            string band3BrushName = "MyAnimatedBrush3";
            if (base.FindName(band3BrushName) != null)
            {
                base.UnregisterName(band3BrushName);
            }
            base.RegisterName(band3BrushName, band3Brush);
            // This band starts four colours back (Ctemp3), so it runs 4 × time behind band 0.
            SolidColorBrush band4Brush = new SolidColorBrush();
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
            band4Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band4Storyboard.Children.Add(colorAnimation29);
            band4Storyboard.Children.Add(colorAnimation30);
            band4Storyboard.Children.Add(colorAnimation31);
            band4Storyboard.Children.Add(colorAnimation32);
            band4Storyboard.Children.Add(colorAnimation33);
            band4Storyboard.Children.Add(colorAnimation34);
            band4Storyboard.Children.Add(colorAnimation35);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group4)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band4Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group1)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band4Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            string band4BrushName = "MyAnimatedBrush4";
            if (base.FindName(band4BrushName) != null)
            {
                base.UnregisterName(band4BrushName);
            }
            base.RegisterName(band4BrushName, band4Brush);
            // This band starts five colours back (Ctemp2), so it runs 5 × time behind band 0. With
            // time = 200, Ctemp0 arrives here at 1000 ms, the last band to get it before band 0
            // comes round to it again at 1400 ms.
            SolidColorBrush band5Brush = new SolidColorBrush();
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
            band5Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band5Storyboard.Children.Add(colorAnimation36);
            band5Storyboard.Children.Add(colorAnimation37);
            band5Storyboard.Children.Add(colorAnimation38);
            band5Storyboard.Children.Add(colorAnimation39);
            band5Storyboard.Children.Add(colorAnimation40);
            band5Storyboard.Children.Add(colorAnimation41);
            band5Storyboard.Children.Add(colorAnimation42);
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
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group5)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band5Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            keyPath.Fill = band5Brush;
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            string band5BrushName = "MyAnimatedBrush5";
            if (base.FindName(band5BrushName) != null)
            {
                base.UnregisterName(band5BrushName);
            }
            base.RegisterName(band5BrushName, band5Brush);
            // Each band's storyboard is begun once for every L_ key in its group, with that key as
            // the containing object. Every one of those calls drives the same named brush, so all
            // keys of a band show the same colour. Passing true makes the storyboard controllable
            // later through the same key. C_ keys need no Begin of their own because they share
            // the brush.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band0Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                // In each direction, the groups walked here follow the same band order used when
                // the fills were assigned above.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group5)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band0Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            // All six bands are begun within the same call, so they start together. The lag
            // between bands comes only from each storyboard's rotated colour order, not from when
            // it is begun.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group1)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band1Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group4)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band1Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group2)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band2Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group3)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band2Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group3)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band3Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group2)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band3Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group4)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band4Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group1)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band4Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group5)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band5Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            band5Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
        }
    }
}
