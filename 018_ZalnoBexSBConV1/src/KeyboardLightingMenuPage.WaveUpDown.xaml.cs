/*
 * Builds an on-screen preview of a repeating seven-colour wave that moves across six bands of
 * keyboard keys. For each band it makes one SolidColorBrush and one endlessly repeating Storyboard
 * of seven back-to-back ColorAnimations, each lasting `time` ms. Every band runs the same ring of
 * seven colours, started one colour further back than the band before it, so a colour shown on one
 * band reaches the next band `time` ms later. The direction argument only chooses which
 * AButtonID7Group list feeds which band. Each brush is put on the key and glyph Paths, then
 * registered under a fixed name that its animations target, and only after all six names are
 * registered are the storyboards begun.
 */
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
        /// Ctemp0..Ctemp6 form one closed colour ring: Ctemp0 to Ctemp1 and so on, then Ctemp6 back
        /// to Ctemp0. `time` is the length of one colour step in milliseconds, so one full cycle
        /// lasts 7 * time. UTOD and DTOU take the same branch everywhere, and so do LTOR and RTOL.
        /// Any other direction value assigns no brushes and begins no storyboard. The six brush
        /// names are still registered in that case. Calling again unregisters the previous brushes
        /// of the same names and registers new ones.
        /// </summary>
        public void WaveUpDown(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1, System.Windows.Media.Color Ctemp2, System.Windows.Media.Color Ctemp3, System.Windows.Media.Color Ctemp4, System.Windows.Media.Color Ctemp5, System.Windows.Media.Color Ctemp6, int time, CTHIDRpALibrary.CTLED_PatternDirection nDirection)
        {
            // One storyboard per band. They are all created up front, but none is begun until
            // every band's brush has been registered at the end of the method.
            Storyboard band0Storyboard = new Storyboard();
            Storyboard band1Storyboard = new Storyboard();
            Storyboard band2Storyboard = new Storyboard();
            Storyboard band3Storyboard = new Storyboard();
            Storyboard band4Storyboard = new Storyboard();
            Storyboard band5Storyboard = new Storyboard();
            // This single brush is shared by every key in band 0 and its glyphs, so animating its
            // Color recolours the whole band at once.
            SolidColorBrush band0Brush = new SolidColorBrush();
            // Step k of a band starts at k * time and lasts `time`, so the seven steps tile the
            // range from 0 to 7 * time with no gaps or overlaps. Each step's From equals the
            // previous step's To, so the colour never jumps at a hand-off. Duration rejects a
            // negative TimeSpan, so a negative `time` throws here.
            ColorAnimation band0Step0 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band0Step1 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band0Step2 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            // time * k is multiplied in int before it becomes a double. In the default unchecked
            // context, a `time` above int.MaxValue / 6 wraps and gives a negative BeginTime.
            band0Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band0Step3 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band0Step4 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band0Step5 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            // The last step closes the ring by going from Ctemp6 back to Ctemp0. This is the value
            // step 0 starts from when the storyboard repeats, so the loop has no visible seam.
            ColorAnimation band0Step6 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band0Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            // With RepeatBehavior.Forever, the seven steps replay with a period of 7 * time ms
            // until the storyboard is stopped or replaced. For example, time = 500 gives a 3500 ms
            // cycle.
            band0Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // The steps are added in the order they start, so each later-starting step sits after
            // the earlier ones in Children.
            band0Storyboard.Children.Add(band0Step0);
            band0Storyboard.Children.Add(band0Step1);
            band0Storyboard.Children.Add(band0Step2);
            band0Storyboard.Children.Add(band0Step3);
            band0Storyboard.Children.Add(band0Step4);
            band0Storyboard.Children.Add(band0Step5);
            band0Storyboard.Children.Add(band0Step6);
            Storyboard.SetTargetName(band0Step0, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step1, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step2, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step3, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step4, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step5, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band0Step6, "MyAnimatedBrush");
            Storyboard.SetTargetProperty(band0Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // For UTOD or DTOU, band 0 is AButtonID7Group0. For LTOR or RTOL, band 0 is
            // AButtonID7Group5. The later bands follow the same pattern, so the sideways mapping
            // is the vertical one reversed.
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                // The enum values in this group are turned into element names. Each key needs a
                // Path named "L_" + strLangPrefix + name, with an optional glyph Path named "C_" +
                // strLangPrefix + name.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    // Enum.ToString gives the member's name, or its number if the value has no
                    // named member. That text is what must match the element names in the page.
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        // If FindName finds an element of that name that is not a Path, the
                        // explicit cast throws InvalidCastException. If no element has that name,
                        // the key is skipped.
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            // If a key appears in more than one group, this assignment runs once
                            // per band in order 0 to 5. The key then keeps the brush of the last
                            // band that lists it.
                            keyPath.Fill = band0Brush;
                            // The glyph lookup happens only when the key Path exists, so a glyph
                            // without its key shape is never recoloured.
                            Path glyphPath = (Path)this.FindName("C_" + this.strLangPrefix + keyName);
                            if (glyphPath != null)
                            {
                                // The glyph gets the key's brush object itself, so key and glyph
                                // animate together through the one ColorProperty animation.
                                glyphPath.Fill = keyPath.Fill;
                            }
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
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
            // The registered name is what ties the storyboard's target name to this brush object.
            // It must be the same string passed to SetTargetName above.
            string band0BrushName = "MyAnimatedBrush";
            // RegisterName throws if the name is already registered in the namescope, which
            // happens on every call after the first. So an existing registration is removed before
            // the new brush is registered.
            if (base.FindName(band0BrushName) != null)
            {
                base.UnregisterName(band0BrushName);
            }
            // After this line, "MyAnimatedBrush" refers to the brush just created. Any brush
            // registered by an earlier call is no longer reachable by that name.
            base.RegisterName(band0BrushName, band0Brush);
            // Band 1 repeats band 0's setup with the ring started one colour earlier. At t = 0 it
            // is at Ctemp6, and at t = time it reaches Ctemp0, the colour band 0 had at t = 0.
            SolidColorBrush band1Brush = new SolidColorBrush();
            // The start colours shift back one ring position per band. At t = 0, bands 0..5 show
            // Ctemp0, Ctemp6, Ctemp5, Ctemp4, Ctemp3, Ctemp2. So the wave moves from band 0 toward
            // band 5, one band per step.
            ColorAnimation band1Step0 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band1Step1 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band1Step2 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band1Step3 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band1Step4 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band1Step5 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            ColorAnimation band1Step6 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band1Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            band1Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band1Storyboard.Children.Add(band1Step0);
            band1Storyboard.Children.Add(band1Step1);
            band1Storyboard.Children.Add(band1Step2);
            band1Storyboard.Children.Add(band1Step3);
            band1Storyboard.Children.Add(band1Step4);
            band1Storyboard.Children.Add(band1Step5);
            band1Storyboard.Children.Add(band1Step6);
            Storyboard.SetTargetName(band1Step0, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step1, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step2, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step3, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step4, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step5, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band1Step6, "MyAnimatedBrush1");
            Storyboard.SetTargetProperty(band1Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // Band 1 uses the next group inward from band 0's group for the chosen direction. That
            // is AButtonID7Group1 for the vertical directions.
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
                // For LTOR or RTOL, band 1 takes AButtonID7Group4, mirroring the vertical mapping.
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
            // The same unregister-then-register order as band 0 keeps a repeated call from
            // throwing on the already-registered name.
            string band1BrushName = "MyAnimatedBrush1";
            if (base.FindName(band1BrushName) != null)
            {
                base.UnregisterName(band1BrushName);
            }
            base.RegisterName(band1BrushName, band1Brush);
            // Band 2 starts two ring positions behind band 0, at Ctemp5. It reaches Ctemp0 at t =
            // 2 * time.
            SolidColorBrush band2Brush = new SolidColorBrush();
            ColorAnimation band2Step0 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band2Step1 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band2Step2 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band2Step3 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band2Step4 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band2Step5 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            ColorAnimation band2Step6 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band2Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            band2Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band2Storyboard.Children.Add(band2Step0);
            band2Storyboard.Children.Add(band2Step1);
            band2Storyboard.Children.Add(band2Step2);
            band2Storyboard.Children.Add(band2Step3);
            band2Storyboard.Children.Add(band2Step4);
            band2Storyboard.Children.Add(band2Step5);
            band2Storyboard.Children.Add(band2Step6);
            // Each band targets its own name, "MyAnimatedBrush" followed by the band number except
            // for band 0. This keeps the six storyboards from animating the same brush.
            Storyboard.SetTargetName(band2Step0, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step1, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step2, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step3, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step4, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step5, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band2Step6, "MyAnimatedBrush2");
            Storyboard.SetTargetProperty(band2Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // Band 2 is AButtonID7Group2 for the vertical directions.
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
                // For LTOR or RTOL, band 2 takes AButtonID7Group3.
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
            // The name must be registered before band2Storyboard.Begin runs near the end of the
            // method.
            string band2BrushName = "MyAnimatedBrush2";
            if (base.FindName(band2BrushName) != null)
            {
                base.UnregisterName(band2BrushName);
            }
            base.RegisterName(band2BrushName, band2Brush);
            // Band 3 starts three ring positions behind band 0, at Ctemp4. With time = 500, it
            // shows Ctemp0 from t = 1500 ms, one step after band 2 does.
            SolidColorBrush band3Brush = new SolidColorBrush();
            ColorAnimation band3Step0 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band3Step1 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band3Step2 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band3Step3 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band3Step4 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band3Step5 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            ColorAnimation band3Step6 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band3Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            band3Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band3Storyboard.Children.Add(band3Step0);
            band3Storyboard.Children.Add(band3Step1);
            band3Storyboard.Children.Add(band3Step2);
            band3Storyboard.Children.Add(band3Step3);
            band3Storyboard.Children.Add(band3Step4);
            band3Storyboard.Children.Add(band3Step5);
            band3Storyboard.Children.Add(band3Step6);
            Storyboard.SetTargetName(band3Step0, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step1, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step2, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step3, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step4, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step5, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band3Step6, "MyAnimatedBrush3");
            Storyboard.SetTargetProperty(band3Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // Band 3 is AButtonID7Group3 for the vertical directions.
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
                // For LTOR or RTOL, band 3 takes AButtonID7Group2, the middle pair swapped
                // compared with the vertical mapping.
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
            // The unregister-then-register step also gives band 3's brush a fresh registration on
            // every call.
            string band3BrushName = "MyAnimatedBrush3";
            if (base.FindName(band3BrushName) != null)
            {
                base.UnregisterName(band3BrushName);
            }
            base.RegisterName(band3BrushName, band3Brush);
            // Band 4 starts four ring positions behind band 0, at Ctemp3. It reaches Ctemp0 with
            // step 3 at t = 3 * time.
            SolidColorBrush band4Brush = new SolidColorBrush();
            ColorAnimation band4Step0 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band4Step1 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band4Step2 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band4Step3 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band4Step4 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band4Step5 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            ColorAnimation band4Step6 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            band4Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            band4Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band4Storyboard.Children.Add(band4Step0);
            band4Storyboard.Children.Add(band4Step1);
            band4Storyboard.Children.Add(band4Step2);
            band4Storyboard.Children.Add(band4Step3);
            band4Storyboard.Children.Add(band4Step4);
            band4Storyboard.Children.Add(band4Step5);
            band4Storyboard.Children.Add(band4Step6);
            Storyboard.SetTargetName(band4Step0, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step1, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step2, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step3, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step4, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step5, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band4Step6, "MyAnimatedBrush4");
            Storyboard.SetTargetProperty(band4Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // Band 4 is AButtonID7Group4 for the vertical directions.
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
                // For LTOR or RTOL, band 4 takes AButtonID7Group1.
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
            // Registering band 4's brush here, before any Begin call, lets band4Storyboard resolve
            // its target when it starts.
            string band4BrushName = "MyAnimatedBrush4";
            if (base.FindName(band4BrushName) != null)
            {
                base.UnregisterName(band4BrushName);
            }
            base.RegisterName(band4BrushName, band4Brush);
            // Band 5 starts five ring positions behind band 0, at Ctemp2. It reaches Ctemp0 at t =
            // 5 * time. Band 0 has already moved on to Ctemp5 by then.
            SolidColorBrush band5Brush = new SolidColorBrush();
            ColorAnimation band5Step0 = new ColorAnimation(Ctemp2, Ctemp3, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step0.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(0.0));
            ColorAnimation band5Step1 = new ColorAnimation(Ctemp3, Ctemp4, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step1.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time));
            ColorAnimation band5Step2 = new ColorAnimation(Ctemp4, Ctemp5, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step2.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 2));
            ColorAnimation band5Step3 = new ColorAnimation(Ctemp5, Ctemp6, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step3.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 3));
            ColorAnimation band5Step4 = new ColorAnimation(Ctemp6, Ctemp0, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step4.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 4));
            ColorAnimation band5Step5 = new ColorAnimation(Ctemp0, Ctemp1, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step5.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 5));
            ColorAnimation band5Step6 = new ColorAnimation(Ctemp1, Ctemp2, new Duration(TimeSpan.FromMilliseconds(time)));
            band5Step6.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(time * 6));
            band5Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            band5Storyboard.Children.Add(band5Step0);
            band5Storyboard.Children.Add(band5Step1);
            band5Storyboard.Children.Add(band5Step2);
            band5Storyboard.Children.Add(band5Step3);
            band5Storyboard.Children.Add(band5Step4);
            band5Storyboard.Children.Add(band5Step5);
            band5Storyboard.Children.Add(band5Step6);
            Storyboard.SetTargetName(band5Step0, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step1, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step1, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step2, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step3, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step3, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step4, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step5, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step5, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetName(band5Step6, "MyAnimatedBrush5");
            Storyboard.SetTargetProperty(band5Step6, new PropertyPath(SolidColorBrush.ColorProperty));
            // Band 5 is AButtonID7Group5 for the vertical directions.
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
                // For LTOR or RTOL, band 5 takes AButtonID7Group0. The wave therefore runs from
                // Group5 to Group0 in that mode, and from Group0 to Group5 vertically.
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
            // Once this name is registered, all six target names resolve, so the Begin loops below
            // can start.
            string band5BrushName = "MyAnimatedBrush5";
            if (base.FindName(band5BrushName) != null)
            {
                base.UnregisterName(band5BrushName);
            }
            base.RegisterName(band5BrushName, band5Brush);
            if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.UTOD || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.DTOU)
            {
                // The loop repeats the group walk and name lookup, but it starts the storyboard
                // only for keys whose key Path exists. A group with no matching Paths leaves band
                // 0 unanimated.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group0)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            // The key Path is passed only as the element whose namescope resolves
                            // "MyAnimatedBrush". Every call in this loop therefore animates the
                            // same shared band brush, not the key itself. Passing true makes the
                            // storyboard controllable, so it can later be paused or stopped with
                            // the same containing element.
                            band0Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            else if (nDirection == CTHIDRpALibrary.CTLED_PatternDirection.LTOR || nDirection == CTHIDRpALibrary.CTLED_PatternDirection.RTOL)
            {
                // For LTOR or RTOL, band 0's storyboard is begun through AButtonID7Group5, the
                // group that received band 0's brush.
                foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex ledIndex in this.AButtonID7Group5)
                {
                    string keyName = ledIndex.ToString();
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        Path keyPath = (Path)this.FindName("L_" + this.strLangPrefix + keyName);
                        if (keyPath != null)
                        {
                            // The repeated Begin calls all target the one registered brush, so
                            // they do not make the band cycle faster.
                            band0Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
            // Band 1 is begun through the same group that received its brush for the chosen
            // direction.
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
                            // All six storyboards are begun in this one method call, one after
                            // another. Their relative timing therefore comes from the shifted
                            // colour rings, not from staggered start times.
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
            // Band 2's storyboard is begun through AButtonID7Group2 or AButtonID7Group3, matching
            // the brush assignment above.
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
            // Band 3 uses the same swapped middle pair as its brush assignment.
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
            // Band 4 is begun through AButtonID7Group4 vertically or AButtonID7Group1 sideways.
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
            // The final band is begun through AButtonID7Group5 vertically or AButtonID7Group0
            // sideways, which completes the six-band wave.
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
                            // No storyboard is kept in a field. After this method returns, the
                            // running animations can be reached only through the Begin containing
                            // elements or by starting new animations on the same brushes.
                            band5Storyboard.Begin(keyPath, true);
                        }
                    }
                }
            }
        }
    }
}
