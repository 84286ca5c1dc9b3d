/*
 * Builds and starts a colour-wave preview across 21 key columns of the on-screen keyboard.
 * WaveLeftRightBouncing takes seven colours and a step time and adds a CreateMidColor blend
 * between each pair of neighbouring colours. It gives each column its own brush, registered under
 * a name, and builds a 21-step colour sequence for that column. It hands the sequence to
 * WaveBouncingFuntion together with that column's storyboard from storyBoardsWLRB, then begins
 * those storyboards on the key paths. WaveLeftRightAndClockwiseAntiClockwise only turns a
 * direction value into one of the two orders that WaveLeftRightBouncing starts. The storyboards,
 * brush names and Completed handler are class members that outlive a call, so each call first
 * clears the storyboards and replaces earlier brush registrations.
 */
namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Needs storyBoardsWLRB to hold at least 21 storyboards, because the column index runs
        /// from 0 to 20 into it. The parameter time is the length in milliseconds of each single
        /// colour animation, not of the whole wave.
        /// </summary>
        public void WaveLeftRightBouncing(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1, System.Windows.Media.Color Ctemp2, System.Windows.Media.Color Ctemp3, System.Windows.Media.Color Ctemp4, System.Windows.Media.Color Ctemp5, System.Windows.Media.Color Ctemp6, int time, CTHIDRpALibrary.CTLED_PatternDirection nPattern)
        {
            // Clears every storyboard, not only the 21 used below, so animations from an earlier
            // call are gone before the new ones are built.
            for (int i = 0; i < this.storyBoardsWLRB.Length; i++)
            {
                this.storyBoardsWLRB[i].Children.Clear();
            }
            System.Windows.Media.Color Ctemp;
            // Each blend pairs neighbouring input colours, and _Ctemp6Ctemp pairs Ctemp6 back with
            // Ctemp0, so the colour sequence can wrap from the last colour to the first.
            Ctemp = this.CreateMidColor(Ctemp0, Ctemp1);
            System.Windows.Media.Color Ctemp_;
            Ctemp_ = this.CreateMidColor(Ctemp1, Ctemp2);
            System.Windows.Media.Color Ctemp_0;
            Ctemp_0 = this.CreateMidColor(Ctemp2, Ctemp3);
            System.Windows.Media.Color Ctemp_1;
            Ctemp_1 = this.CreateMidColor(Ctemp3, Ctemp4);
            System.Windows.Media.Color Ctemp_2;
            Ctemp_2 = this.CreateMidColor(Ctemp4, Ctemp5);
            System.Windows.Media.Color Ctemp_3;
            Ctemp_3 = this.CreateMidColor(Ctemp5, Ctemp6);
            System.Windows.Media.Color _Ctemp6Ctemp;
            _Ctemp6Ctemp = this.CreateMidColor(Ctemp6, Ctemp0);
            System.Windows.Duration duration;
            // FromMilliseconds turns time into a TimeSpan, e.g. time 250 gives a quarter-second
            // Duration that every animation built below shares.
            duration = new System.Windows.Duration(System.TimeSpan.FromMilliseconds(time));
            System.Windows.Shapes.Path path;
            string AnimatedBrushTagVar;
            // The index in this array is the column position in left-to-right order. The mirrored
            // order reads it from the end, so with right-to-left, column 0 paints the keys of
            // AButtonID21Group20.
            System.Collections.IEnumerable[] buttonGroups = new System.Collections.IEnumerable[]
            {
                this.AButtonID21Group0, this.AButtonID21Group1, this.AButtonID21Group2, this.AButtonID21Group3,
                this.AButtonID21Group4, this.AButtonID21Group5, this.AButtonID21Group6, this.AButtonID21Group7,
                this.AButtonID21Group8, this.AButtonID21Group9, this.AButtonID21Group10, this.AButtonID21Group11,
                this.AButtonID21Group12, this.AButtonID21Group13, this.AButtonID21Group14, this.AButtonID21Group15,
                this.AButtonID21Group16, this.AButtonID21Group17, this.AButtonID21Group18, this.AButtonID21Group19,
                this.AButtonID21Group20
            };
            // Colour stops of each wave column; step n animates from stop n to stop n + 1.
            System.Windows.Media.Color[][] waveColors = new System.Windows.Media.Color[][]
            {
                new System.Windows.Media.Color[] { Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, Ctemp6, _Ctemp6Ctemp },
                new System.Windows.Media.Color[] { _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, Ctemp6 },
                new System.Windows.Media.Color[] { Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6 },
                new System.Windows.Media.Color[] { Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6 },
                new System.Windows.Media.Color[] { Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3 },
                new System.Windows.Media.Color[] { Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5 },
                new System.Windows.Media.Color[] { Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5 },
                new System.Windows.Media.Color[] { Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2 },
                new System.Windows.Media.Color[] { Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4 },
                new System.Windows.Media.Color[] { Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4 },
                new System.Windows.Media.Color[] { Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1 },
                new System.Windows.Media.Color[] { Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3 },
                new System.Windows.Media.Color[] { Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3 },
                new System.Windows.Media.Color[] { Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0 },
                new System.Windows.Media.Color[] { Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2 },
                new System.Windows.Media.Color[] { Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_, Ctemp2 },
                new System.Windows.Media.Color[] { Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1, Ctemp_ },
                new System.Windows.Media.Color[] { Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1, Ctemp1 },
                new System.Windows.Media.Color[] { Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp, Ctemp1 },
                new System.Windows.Media.Color[] { Ctemp1, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0, Ctemp },
                new System.Windows.Media.Color[] { Ctemp1, Ctemp1, Ctemp1, Ctemp1, Ctemp_, Ctemp2, Ctemp2, Ctemp_0, Ctemp3, Ctemp3, Ctemp_1, Ctemp4, Ctemp4, Ctemp_2, Ctemp5, Ctemp5, Ctemp_3, Ctemp6, Ctemp6, _Ctemp6Ctemp, Ctemp0, Ctemp0 }
            };
            // Each pass uses row wave of waveColors and storyboard wave, so buttonGroups, the 21
            // colour rows and storyBoardsWLRB must line up by index.
            for (int wave = 0; wave < buttonGroups.Length; wave++)
            {
                System.Windows.Media.SolidColorBrush animatedBrush;
                animatedBrush = new System.Windows.Media.SolidColorBrush();
                System.Collections.IEnumerable brushGroup = null;
                // Only CTLED_LEFTRIGHT, CTLED_RIGHTLEFT and, for column 19 alone, CTLED_OUTSIDEIN
                // pick a key group. With CTLED_OUTSIDEIN, column 19 maps to group 1 (21 - 1 - 19).
                if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_LEFTRIGHT)
                {
                    brushGroup = buttonGroups[wave];
                }
                else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_RIGHTLEFT || (wave == 19 && nPattern == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_OUTSIDEIN))
                {
                    brushGroup = buttonGroups[buttonGroups.Length - 1 - wave];
                }
                // When no group is picked, the brush is still created, registered and animated,
                // but no key shape shows it.
                if (brushGroup != null)
                {
                    // foreach converts each element to CTKEYBOARD_LEDIndex, so an element that
                    // can't be converted throws here.
                    foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex item in brushGroup)
                    {
                        string buttonMethodVar;
                        // The key's element names come from the enum member's ToString text. For a
                        // member M they are "L_" + strLangPrefix + "M" and "C_" + strLangPrefix +
                        // "M".
                        buttonMethodVar = item.ToString();
                        if (!string.IsNullOrEmpty(buttonMethodVar))
                        {
                            // A key with no element of that name is skipped without error. The
                            // cast still throws if the name belongs to an element that isn't a
                            // Path.
                            path = ((System.Windows.Shapes.Path)this.FindName(("L_" + (this.strLangPrefix + buttonMethodVar))));
                            if ((path != null))
                            {
                                path.Fill = animatedBrush;
                                System.Windows.Shapes.Path CrincularBtnPath;
                                CrincularBtnPath = ((System.Windows.Shapes.Path)this.FindName(("C_" + (this.strLangPrefix + buttonMethodVar))));
                                if ((CrincularBtnPath != null))
                                {
                                    // The C_ shape gets the very same brush object, so when the
                                    // brush's Color changes, both shapes of the key change
                                    // together.
                                    CrincularBtnPath.Fill = path.Fill;
                                }
                            }
                        }
                    }
                }
                // Column 0 uses the bare name and the others append their index, e.g. column 7
                // registers MyAnimatedBrush7. WaveBouncingFuntion receives this name along with
                // the column's animations.
                AnimatedBrushTagVar = (wave == 0) ? "MyAnimatedBrush" : ("MyAnimatedBrush" + wave);
                // RegisterName throws when a name is already registered in the scope. A brush from
                // an earlier call is therefore unregistered first, and the name then refers to
                // this call's brush.
                if ((this.FindName(AnimatedBrushTagVar) != null))
                {
                    this.UnregisterName(AnimatedBrushTagVar);
                }
                this.RegisterName(AnimatedBrushTagVar, animatedBrush);
                // Step n runs from entry n to entry n + 1, so step 20 reads index 21, the last of
                // each 22-entry row. For example, in column 0 step 0 holds Ctemp0 to Ctemp0 and
                // step 1 runs from Ctemp0 to the Ctemp0/Ctemp1 blend.
                System.Windows.Media.Animation.ColorAnimation[] animations = new System.Windows.Media.Animation.ColorAnimation[21];
                for (int step = 0; step < animations.Length; step++)
                {
                    animations[step] = new System.Windows.Media.Animation.ColorAnimation(waveColors[wave][step], waveColors[wave][step + 1], duration);
                }
                // The 21 animations are passed in step order with the column's storyboard, the
                // step time and the brush name.
                this.WaveBouncingFuntion(this.storyBoardsWLRB[wave], animations[0], animations[1], animations[2], animations[3], animations[4], animations[5], animations[6], animations[7], animations[8], animations[9], animations[10], animations[11], animations[12], animations[13], animations[14], animations[15], animations[16], animations[17], animations[18], animations[19], animations[20], time, AnimatedBrushTagVar);
            }
            // Storyboards start only after all 21 brushes are registered and their animations
            // built, and only for CTLED_LEFTRIGHT and CTLED_RIGHTLEFT. For any other direction,
            // CTLED_OUTSIDEIN included, nothing is begun here.
            for (int wave = 0; wave < buttonGroups.Length; wave++)
            {
                System.Collections.IEnumerable beginGroup = null;
                if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_LEFTRIGHT)
                {
                    beginGroup = buttonGroups[wave];
                }
                else if (nPattern == CTHIDRpALibrary.CTLED_PatternDirection.CTLED_RIGHTLEFT)
                {
                    // The storyboard index stays wave while the keys come from the mirrored group,
                    // so column 0's storyboard is begun on the paths of AButtonID21Group20.
                    beginGroup = buttonGroups[buttonGroups.Length - 1 - wave];
                }
                if (beginGroup != null)
                {
                    foreach (CTHIDRpALibrary.CTKEYBOARD_LEDIndex item in beginGroup)
                    {
                        string buttonMethodVar;
                        buttonMethodVar = item.ToString();
                        if (!string.IsNullOrEmpty(buttonMethodVar))
                        {
                            path = ((System.Windows.Shapes.Path)this.FindName(("L_" + (this.strLangPrefix + buttonMethodVar))));
                            if ((path != null))
                            {
                                // Begin runs once for each key path found in the group, with
                                // isControllable true so the storyboard can later be paused,
                                // resumed or stopped through that path. A group in which no path
                                // is found leaves its storyboard unstarted, though the Completed
                                // handler below is still attached.
                                this.storyBoardsWLRB[wave].Begin(path, true);
                            }
                        }
                    }
                    // Attached once per started column; an earlier attachment is removed first.
                    this.storyBoardsWLRB[wave].Completed -= new System.EventHandler(this.storyBoardWLRB_Completed);
                    this.storyBoardsWLRB[wave].Completed += new System.EventHandler(this.storyBoardWLRB_Completed);
                }
            }
        }

        /// <summary>
        /// Previews the left/right and clockwise/anticlockwise waves on the 21 key groups filled by
        /// CollectionKeyForWaveLeftAndRight or CollectionKeyForClockwiseAntiClockwise: forwards for
        /// LeftToRight and Clockwise, mirrored for the other directions.
        /// </summary>
        public void WaveLeftRightAndClockwiseAntiClockwise(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1, System.Windows.Media.Color Ctemp2, System.Windows.Media.Color Ctemp3, System.Windows.Media.Color Ctemp4, System.Windows.Media.Color Ctemp5, System.Windows.Media.Color Ctemp6, int time, CTHIDRpALibrary.CTLED_PatternDirection nPattern)
        {
            // LeftToRight and Clockwise select the forward order, and any other value selects the
            // mirrored order.
            bool forward = nPattern == CTHIDRpALibrary.CTLED_PatternDirection.LeftToRight || nPattern == CTHIDRpALibrary.CTLED_PatternDirection.Clockwise;
            // Only CTLED_LEFTRIGHT or CTLED_RIGHTLEFT is ever passed on, so the column-19
            // CTLED_OUTSIDEIN branch of the first loop is not reached through this method.
            this.WaveLeftRightBouncing(Ctemp0, Ctemp1, Ctemp2, Ctemp3, Ctemp4, Ctemp5, Ctemp6, time,
                forward ? CTHIDRpALibrary.CTLED_PatternDirection.CTLED_LEFTRIGHT : CTHIDRpALibrary.CTLED_PatternDirection.CTLED_RIGHTLEFT);
        }
    }
}
