/*
 * Shows a list of audio profiles as a cover-flow row of 3D cards in a Viewport3D, with a slider
 * and previous/next buttons to move through them. Dependency properties drive the control:
 * assigning ProfileList rebuilds the cards through RefreshProfileList, while SelectedProfile,
 * FocusedProfile, SelectedProfileIndex and CurrentMidIndex update each other in their change
 * callbacks. ReLayoutInteractiveVisual3D gives each card a rotation and X/Z offset based on its
 * distance from CurrentMidIndex and animates it there over 0.3 seconds. Card clicks, the buttons
 * and the slider all lead into ChangeSelectedProfile, which clamps the index and writes all four
 * selection properties. CurrentMidIndex is the card shown in the centre, SelectedProfile is the
 * committed choice, and the background shows the selected profile's large image.
 */
using Talrerio.Platform.Profiles.Audio;
using _3DTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Interaction logic for CoverFlow.xaml
    /// </summary>
    public partial class CoverFlow
    {
        /// <summary>
        /// True between the slider's DragStarted and DragCompleted events; imageSlider_ValueChanged
        /// uses it to move only the centred card while the thumb is dragged, leaving the commit to
        /// the end of the drag.
        /// </summary>
        private bool dragStarted = false;
        /// <summary>
        /// Number of cards built by the last RefreshProfileList; it bounds NextButton_Click and,
        /// when above zero, makes the next rebuild clear the viewport first.
        /// </summary>
        private int TotalItems;

        public CoverFlow()
        {
            InitializeComponent();
        }

        #region DependencyProperties

        /// <summary>
        /// Only assigning a new collection runs the callback; adding or removing items in the
        /// current collection does not rebuild the cards here.
        /// </summary>
        public static readonly DependencyProperty ProfileListProperty =
            DependencyProperty.Register("ProfileList",
               typeof(ObservableCollection<AudioProfile>), typeof(CoverFlow),
               new FrameworkPropertyMetadata(new PropertyChangedCallback(ProfileListPropertyChangedCallback)));

        /// <summary>
        /// Acts only when both the list and a selected profile are present, so a list assigned
        /// before SelectedProfile builds no cards here. The selected profile is matched by Id
        /// rather than by reference, so an equivalent object in a new list is still found; if no Id
        /// matches, FirstOrDefault gives null and the index becomes -1.
        /// </summary>
        private static void ProfileListPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null && win.ProfileList != null && win.SelectedProfile != null)
            {
                win.SelectedProfileIndex = win.ProfileList.IndexOf(win.ProfileList.Where(p => p.Id == win.SelectedProfile.Id).FirstOrDefault());
                win.imageSlider.Maximum = win.ProfileList.Count() - 1;
                win.CurrentMidIndex = win.SelectedProfileIndex;
                win.FocusedProfile = win.SelectedProfile;
                win.RefreshProfileList();
            }
        }

        public ObservableCollection<AudioProfile> ProfileList
        {
            get { return (ObservableCollection<AudioProfile>)GetValue(ProfileListProperty); }
            set { SetValue(ProfileListProperty, value); }
        }

        public static readonly DependencyProperty SelectedProfileProperty =
            DependencyProperty.Register("SelectedProfile",
               typeof(AudioProfile), typeof(CoverFlow),
               new FrameworkPropertyMetadata(new PropertyChangedCallback(SelectedProfilePropertyChangedCallback)));

        /// <summary>
        /// Unlike the ProfileList callback, this matches by reference with IndexOf, so a profile
        /// object that is not itself in the list gives index -1. The background switches to the
        /// profile's large image, and stays empty if GetBitmapImage returns null.
        /// </summary>
        private static void SelectedProfilePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null && win.ProfileList != null && win.SelectedProfile != null)
            {
                win.SelectedProfileIndex = win.ProfileList.IndexOf(win.SelectedProfile);
                win.CurrentMidIndex = win.SelectedProfileIndex;
                win.FocusedProfile = win.SelectedProfile;
                var bitmapImage = win.GetBitmapImage(win.SelectedProfile.ImageLarge);
                win.bkgImg.Source = bitmapImage;
            }
        }

        public AudioProfile SelectedProfile
        {
            get { return (AudioProfile)GetValue(SelectedProfileProperty); }
            set { SetValue(SelectedProfileProperty, value); }
        }

        public static readonly DependencyProperty FocusedProfileProperty =
            DependencyProperty.Register("FocusedProfile",
               typeof(AudioProfile), typeof(CoverFlow),
               new FrameworkPropertyMetadata(new PropertyChangedCallback(FocusedProfilePropertyChangedCallback)));

        /// <summary>
        /// Keeps the centred card in step with the focused profile; a profile not in the list gives
        /// -1, which the CurrentMidIndex callback ignores.
        /// </summary>
        private static void FocusedProfilePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null && win.ProfileList != null && win.FocusedProfile != null)
            {
                
                win.CurrentMidIndex = win.ProfileList.IndexOf(win.FocusedProfile);
            }
        }

        public AudioProfile FocusedProfile
        {
            get { return (AudioProfile)GetValue(FocusedProfileProperty); }
            set { SetValue(FocusedProfileProperty, value); }
        }

        public static readonly DependencyProperty SelectedProfileIndexProperty =
            DependencyProperty.Register("SelectedProfileIndex",
               typeof(double), typeof(CoverFlow),
               new FrameworkPropertyMetadata(new PropertyChangedCallback(SelectedProfileIndexPropertyChangedCallback)));

        /// <summary>
        /// startPanel is shown only while the selection is the first item (index 0); any other
        /// index, including -1, hides it.
        /// </summary>
        private static void SelectedProfileIndexPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null)
            {
                win.ReLayoutInteractiveVisual3D();
                if (win.SelectedProfileIndex != 0)
                {
                    win.startPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    win.startPanel.Visibility = Visibility.Visible;
                }
            }
        }

        public double SelectedProfileIndex
        {
            get { return (double)GetValue(SelectedProfileIndexProperty); }
            set 
            { 
                SetValue(SelectedProfileIndexProperty, value);
                // The button states are updated only in this CLR setter, so a value written by a
                // binding or by SetValue directly leaves them unchanged. With 5 profiles, index 0
                // disables previous and enables next, and index 4 enables previous and disables
                // next.
                if (ProfileList != null)
                {
                    if (SelectedProfileIndex > 0)
                    {
                        previousButton.IsEnabled = true;
                    }
                    else
                    {
                        previousButton.IsEnabled = false;
                    }

                    if (SelectedProfileIndex < ProfileList.Count() - 1)
                    {
                        nextButton.IsEnabled = true;
                    }
                    else
                    {
                        nextButton.IsEnabled = false;
                    }
                }
                
            }
        }

        public static readonly DependencyProperty CurrentMidIndexProperty =
            DependencyProperty.Register("CurrentMidIndex",
               typeof(double), typeof(CoverFlow),
               new FrameworkPropertyMetadata(new PropertyChangedCallback(CurrentMidIndexPropertyChangedCallback)));

        /// <summary>
        /// The (int) cast truncates a fractional index, so 2.7 focuses item 2. Writing
        /// imageSlider.Value raises imageSlider_ValueChanged, which then sees Value equal to
        /// CurrentMidIndex and does nothing. Setting FocusedProfile re-enters its callback, which
        /// writes back the same whole index, so the chain stops there.
        /// </summary>
        private static void CurrentMidIndexPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null && win.ProfileList != null && (int)win.CurrentMidIndex > -1)
            {
                win.ReLayoutInteractiveVisual3D();
                var i = (int)win.CurrentMidIndex;
                if (i > -1 && i < win.ProfileList.Count)
                {
                    win.FocusedProfile = win.ProfileList[(int)win.CurrentMidIndex];
                    win.imageSlider.Value = (int)win.CurrentMidIndex;
                    if (win.CurrentMidIndex != 0)
                    {
                        win.startPanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        win.startPanel.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public double CurrentMidIndex
        {
            get { return (double)GetValue(CurrentMidIndexProperty); }
            set 
            { 
                SetValue(CurrentMidIndexProperty, value);
            }
        }

        /// <summary>
        /// Rotation in degrees about the Y axis, given as +angle to cards left of the centre and
        /// -angle to cards right of it. It defaults to 0, so the cards stay flat until it is set.
        /// </summary>
        public static readonly DependencyProperty ModelAngleProperty =
            DependencyProperty.Register("ModelAngle",
                typeof(double),
                typeof(CoverFlow),
                new FrameworkPropertyMetadata((double)0, new PropertyChangedCallback(ModelAnglePropertyChangedCallback)));

        private static void ModelAnglePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null)
            {
                win.ReLayoutInteractiveVisual3D();
            }
        }

        public double ModelAngle
        {
            get { return (double)GetValue(ModelAngleProperty); }
            set { SetValue(ModelAngleProperty, value); }
        }

        /// <summary>
        /// Per-slot X step for cards three or more slots from the centre, 5 by default.
        /// </summary>
        public static readonly DependencyProperty XDistanceBetweenModelsProperty =
            DependencyProperty.Register("XDistanceBetweenModels",
                typeof(double),
                typeof(CoverFlow),
                new FrameworkPropertyMetadata((double)5, new PropertyChangedCallback(XDistanceBetweenModelsPropertyChangedCallback)));

        private static void XDistanceBetweenModelsPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null)
            {
                win.ReLayoutInteractiveVisual3D();
            }
        }

        public double XDistanceBetweenModels
        {
            get { return (double)GetValue(XDistanceBetweenModelsProperty); }
            set { SetValue(XDistanceBetweenModelsProperty, value); }
        }

        /// <summary>
        /// Z offset given only to the card exactly at the centre, 4 by default; all other cards
        /// stay at Z 0.
        /// </summary>
        public static readonly DependencyProperty ZDistanceBetweenModelsProperty =
            DependencyProperty.Register("ZDistanceBetweenModels",
                typeof(double),
                typeof(CoverFlow),
                new FrameworkPropertyMetadata((double)4, new PropertyChangedCallback(ZDistanceBetweenModelsPropertyChangedCallback)));

        private static void ZDistanceBetweenModelsPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null)
            {
                win.ReLayoutInteractiveVisual3D();
            }
        }

        public double ZDistanceBetweenModels
        {
            get { return (double)GetValue(ZDistanceBetweenModelsProperty); }
            set { SetValue(ZDistanceBetweenModelsProperty, value); }
        }

        /// <summary>
        /// X step for cards one slot from the centre, 2.5 by default. It is also added on top of
        /// the outer spacing for cards further out.
        /// </summary>
        public static readonly DependencyProperty MidModelDistanceProperty =
            DependencyProperty.Register("MidModelDistance",
                typeof(double),
                typeof(CoverFlow),
                new FrameworkPropertyMetadata(2.5, new PropertyChangedCallback(MidModelDistancePropertyChangedCallback)));

        private static void MidModelDistancePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            var win = sender as CoverFlow;
            if (win != null)
            {
                win.ReLayoutInteractiveVisual3D();
            }
        }

        public double MidModelDistance
        {
            get { return (double)GetValue(MidModelDistanceProperty); }
            set { SetValue(MidModelDistanceProperty, value); }
        }

        /// <summary>
        /// Its change callback Changed is empty, so setting this property triggers no layout or
        /// selection work.
        /// </summary>
        public bool IsHeadphone
        {
            get { return (bool)GetValue(IsHeadphoneProperty); }
            set { SetValue(IsHeadphoneProperty, value); }
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty IsHeadphoneProperty =
            DependencyProperty.Register("IsHeadphone",
               typeof(bool),
               typeof(CoverFlow),
               new PropertyMetadata(new PropertyChangedCallback(Changed)));

        #endregion

        List<string> profileImages = new List<string>();
        List<string> profileName = new List<string>();
        List<string> profileCreators = new List<string>();

        /// <summary>
        /// Rebuilds every card from ProfileList and re-centres the row on the selected profile. The
        /// viewport is cleared only when an earlier build made cards, and the ambient light is then
        /// added back as its first child; ReLayoutInteractiveVisual3D skips that light, so card
        /// positions still match list indices.
        /// </summary>
        private void RefreshProfileList()
        {
            if (this.ProfileList == null)
            {
                return;
            }
            else if (TotalItems > 0)
            {
                viewport3D.Children.Clear();
            }
            viewport3D.Children.Add(new ModelVisual3D
            {
                Content = new AmbientLight(Colors.White)
            });

            TotalItems = ProfileList.Count;
            imageSlider.Maximum = TotalItems - 1;
            // Card i is built with index i, which its click handler later passes to
            // ChangeSelectedProfile.
            for (var i = 0; i < TotalItems; i++)
            {
                var profile = this.ProfileList[i];
                var profileImage = profile.ImageSmall;
                var profileName = profile.Name;
                var profileCreator = profile.CreatorName;

                var iv3d = CreateInteractiveVisual3D(profileImage, profileName, profileCreator, i);
                
                viewport3D.Children.Add(iv3d);
            }

            // The index is -1 when nothing is selected or when no profile in the list has the
            // selected Id.
            SelectedProfileIndex = this.SelectedProfile == null ? -1 : this.ProfileList.IndexOf(this.ProfileList.Where(p => p.Id == this.SelectedProfile.Id).FirstOrDefault());

            // Only a valid index re-centres the row and reloads the background; with -1, the row
            // stays centred on the previous CurrentMidIndex.
            if (SelectedProfileIndex > -1 && SelectedProfileIndex < TotalItems)
            {
                CurrentMidIndex = SelectedProfileIndex;
                this.bkgImg.Source = GetBitmapImage(this.SelectedProfile.ImageLarge);
            }
            ReLayoutInteractiveVisual3D();

            imageSlider.Minimum = 0;
            imageSlider.Value = CurrentMidIndex;

            // The start panel shows only when both the selection and the centred card are at index
            // 0.
            if (SelectedProfileIndex != 0 || CurrentMidIndex !=0)
            {
                startPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                startPanel.Visibility = Visibility.Visible;
            }
        }

        #region events

        /// <summary>
        /// Moves the centred card one step right and commits it as the selection, and does nothing
        /// at the last card (index TotalItems - 1). Setting imageSlider.Value to the new
        /// CurrentMidIndex keeps the slider handler from treating the change as user input.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.CurrentMidIndex >= TotalItems - 1)
            {
                return;
            }
            ++this.CurrentMidIndex;
            imageSlider.Value = CurrentMidIndex;
            ChangeSelectedProfile((int)CurrentMidIndex);
        }

        /// <summary>
        /// Mirror of NextButton_Click: moves one step left and stops at index 0.
        /// </summary>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.CurrentMidIndex <= 0)
            {
                return;
            }
            --this.CurrentMidIndex;
            imageSlider.Value = CurrentMidIndex;
            ChangeSelectedProfile((int)CurrentMidIndex);
        }

        /// <summary>
        /// Changes made from code leave Value equal to CurrentMidIndex and are ignored here, so
        /// only user movement gets through. While dragging, each change moves the centred card one
        /// step in the drag direction, however far the thumb jumped. Otherwise, on a track click or
        /// key press, the selection moves one step from SelectedProfileIndex. For example, with
        /// selection 3 and a click that sends the thumb to 7, the difference is 4, so profile 4 is
        /// selected and the thumb is reset to 4.
        /// </summary>
        private void imageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
    
            if (imageSlider.Value != CurrentMidIndex)
            {
                var oldValue = (int)e.OldValue;
                var newValue = (int)e.NewValue;
                var difference = newValue - oldValue;              

                if (dragStarted == true)
                {
                    if (difference > 0)
                    {
                        CurrentMidIndex = CurrentMidIndex + 1;
                    }
                    else
                    {
                        CurrentMidIndex = CurrentMidIndex - 1;
                    }
                    return;
                }
                
                var selectedValue = (int)this.SelectedProfileIndex;

                if (difference > 0)
                {
                    selectedValue = selectedValue + 1;
                }
                else
                {
                    selectedValue = selectedValue - 1;
                }

                ChangeSelectedProfile(selectedValue);
            }
        }

        /// <summary>
        /// Commits the thumb position, truncated to a whole index (3.8 becomes 3), as the
        /// selection, then leaves drag mode.
        /// </summary>
        private void imageSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var value = ((Slider)sender).Value;
            int intValue = (int)value;
            ChangeSelectedProfile(intValue);
            dragStarted = false;
        }

        private void imageSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            dragStarted = true;
        }
        #endregion

        /// <summary>
        /// All user selection passes through here. The value is clamped into 0..Count-1: with 5
        /// profiles, 7 becomes 4 and -1 becomes 0. Then the centred index, selected index, selected
        /// profile and focused profile are set in that order. ProfileList must be non-null and
        /// non-empty, because with no profiles the clamp yields -1 and the indexer throws.
        /// </summary>
        private void ChangeSelectedProfile(int value)
        {
            if (value > this.ProfileList.Count - 1) { value = this.ProfileList.Count - 1; }
            else if (value < 0) { value = 0; }

            this.CurrentMidIndex = value;
            this.SelectedProfileIndex = value;
            this.SelectedProfile = this.ProfileList[value];
            this.FocusedProfile = this.SelectedProfile;
        }

        private Visual CreateVisual(string imageFile, string name, string creator, int index)
        {
            BitmapImage bi = null;

            bi = GetBitmapImage(imageFile);

            var image = new Image { Width = 110, Height = 110 };
            image.Source = bi;

            var tbName = new TextBlock()
            {
                Width = 110,
                Text = name,
                TextAlignment = TextAlignment.Center,
                Height = 14,
                Foreground = Brushes.White,
                FontSize = 10,
                TextTrimming = TextTrimming.CharacterEllipsis,
                FontFamily = (FontFamily)Application.Current.TryFindResource("SBC2Font_Barlow")
            };
            var tbCreator = new TextBlock()
            {
                Width = 110,
                Text = creator,
                TextAlignment = TextAlignment.Center,
                Height = 13,
                Foreground = Brushes.White,
                FontSize = 8,
                TextTrimming = TextTrimming.CharacterEllipsis,
                FontFamily = (FontFamily)Application.Current.TryFindResource("SBC2Font_Barlow")
            };

            StackPanel panel = new StackPanel();
            Color color = Color.FromRgb(51, 51, 51);
            panel.Background = new SolidColorBrush(color);
            panel.Width = 110;
            panel.Height = 137;
            panel.Children.Add(image);
            panel.Children.Add(tbName);
            panel.Children.Add(tbCreator);
            Border border = new Border();
            border.Child = panel;
            // Clicking a card selects the index it was built with, and marking the event handled
            // keeps the press from reaching elements beneath. The mouse is captured to the control
            // and released within the same handler.
            border.PreviewMouseDown += (sender, e) =>
            {
                Mouse.Capture(this);
                ChangeSelectedProfile(index);
                e.Handled = true;
                Mouse.Capture(null);
            };
            return border;
        }

         /// <summary>
         /// A flat quad 2 wide and 2.5 tall, centred at the origin in the Z = 0 plane. Its 0.8
         /// width-to-height ratio is close to the 110 by 137 card (about 0.803), so the face is
         /// barely stretched.
         /// </summary>
         private Geometry3D CreateGeometry3D()
        {
            var mg = new MeshGeometry3D();
            mg.Positions = new Point3DCollection();
            mg.Positions.Add(new Point3D(-1, 1.25, 0));
            mg.Positions.Add(new Point3D(-1, -1.25, 0));
            mg.Positions.Add(new Point3D(1, -1.25, 0));
            mg.Positions.Add(new Point3D(1, 1.25, 0));

            mg.TriangleIndices = new System.Windows.Media.Int32Collection();
            // Two triangles, 0-1-2 and 0-2-3, are wound counter-clockwise as seen from +Z, so the
            // front face points along +Z.
            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(1); mg.TriangleIndices.Add(2);

            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(2); mg.TriangleIndices.Add(3);

            // Texture coordinate (0,0) is the visual's top-left corner and sits on the top-left
            // vertex, so the card appears upright and not mirrored.
            mg.TextureCoordinates = new PointCollection();
            mg.TextureCoordinates.Add(new Point(0, 0));
            mg.TextureCoordinates.Add(new Point(0, 1));
            mg.TextureCoordinates.Add(new Point(1, 1));
            mg.TextureCoordinates.Add(new Point(1, 0));

            return mg;
        }

        /// <summary>
        /// Wraps the card face and quad in an InteractiveVisual3D, which draws the 2D visual on the
        /// mesh and keeps it receiving mouse input, as the click handler needs.
        /// </summary>
        private InteractiveVisual3D CreateInteractiveVisual3D(string imageFile, string name, string creator, int index)
        {
            var iv3d = new InteractiveVisual3D();
            iv3d.Visual = CreateVisual(imageFile, name, creator, index);
            iv3d.Geometry = CreateGeometry3D();
            iv3d.Transform = CreateEmptyTransform3DGroup();
            return iv3d;
        }

        /// <summary>
        /// Child order is fixed because ReLayoutInteractiveVisual3D animates the rotation at
        /// position 0 and the translation at position 1. The Y rotation comes before the
        /// translation, so each card turns about its own centre before it moves; the scale at
        /// position 2 stays at identity.
        /// </summary>
        private Transform3DGroup CreateEmptyTransform3DGroup()
        {
            var group = new Transform3DGroup();
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0)));
            group.Children.Add(new TranslateTransform3D());
            group.Children.Add(new ScaleTransform3D());
            return group;
        }

        /// <summary>
        /// Places card index relative to midIndex. With the defaults (mid distance 2.5, X spacing
        /// 5, Z 4) and ModelAngle A, offset 0 gives X 0, Z 4 and angle 0. Offset 1 gives X 2.5 and
        /// angle -A, offset 2 gives X 4.8, and offset 3 gives 3*5 + 2.5 = 17.5. Offset -3 gives
        /// -17.5 with angle +A.
        /// </summary>
        private void GetTransformOfInteractiveVisual3D(int index, double midIndex, out double angle, out double offsetX, out double offsetZ)
        {
            var tempIndex = index - midIndex;
            angle = 0;
            if (tempIndex < 0)
            {
                angle = this.ModelAngle;
            }
            else if (tempIndex > 0)
            {
                angle = -this.ModelAngle;
            }
 
            offsetX = 0;
            // Cards within two slots use the tighter MidModelDistance step, but a card exactly two
            // slots away is pinned to ±4.8 whatever MidModelDistance is. A fractional offset from
            // a fractional midIndex, such as 0.5, also falls here and gives 1.25 with the default.
            if (Math.Abs(tempIndex) <= 2)
            {
                offsetX = tempIndex * MidModelDistance;
                if (tempIndex == 2)
                {
                    offsetX = 4.8;
                }
                else if (tempIndex == -2)
                {
                    offsetX = -4.8;
                }
            }
            else if (tempIndex != 0)
            {
                // Beyond two slots, spacing switches to XDistanceBetweenModels plus one
                // MidModelDistance, which leaves a gap after the inner group: with the defaults,
                // slot 2 sits at 4.8 and slot 3 at 17.5.
                offsetX = tempIndex * this.XDistanceBetweenModels + (tempIndex > 0 ? this.MidModelDistance : -this.MidModelDistance);
            }

            // for cal Z
            if(Math.Abs(tempIndex) == 2)
            {
                tempIndex = 1;
            }

            // Only the card exactly at midIndex gets a Z offset; when midIndex is fractional, no
            // card matches and all cards stay at Z 0.
            offsetZ = 0;
            if (tempIndex == 0)
            {
                offsetZ = ZDistanceBetweenModels;
            }
        }

        /// <summary>
        /// Animates every card to the transform for its position around CurrentMidIndex. The index
        /// counts only InteractiveVisual3D children, so the ambient light in the viewport does not
        /// shift the positions.
        /// </summary>
        private void ReLayoutInteractiveVisual3D()
        {
            var index = 0;
            for (var i = 0; i < viewport3D.Children.Count; i++)
            {
                var iv3d = viewport3D.Children[i] as InteractiveVisual3D;
                if (iv3d != null)
                {
                    double angle = 0;
                    double offsetX = 0;
                    double offsetZ = 0;
                    this.GetTransformOfInteractiveVisual3D(index++, CurrentMidIndex, out angle, out offsetX, out offsetZ);

                    // A new name scope is set on the control for each card, so the name iv3d can
                    // be registered again and resolve to the current card. Begin(this) looks the
                    // name up in that scope and runs before the next iteration replaces it.
                    NameScope.SetNameScope(this, new NameScope());
                    this.RegisterName("iv3d", iv3d);

                    // With only a target value given, each 0.3-second animation starts from the
                    // card's current animated value, so quick repeated relayouts blend from
                    // mid-motion instead of jumping.
                    Duration d = new Duration(TimeSpan.FromSeconds(.3));
                    DoubleAnimation da1 = new DoubleAnimation(angle, d);
                    DoubleAnimation da2 = new DoubleAnimation(offsetX, d);
                    DoubleAnimation da3 = new DoubleAnimation(offsetZ, d);

                    Storyboard sb = new Storyboard();
                    sb.Children.Add(da1);
                    sb.Children.Add(da2);
                    sb.Children.Add(da3);

                    Storyboard.SetTargetName(da1, "iv3d");
                    Storyboard.SetTargetName(da2, "iv3d");
                    Storyboard.SetTargetName(da3, "iv3d");

                    // These paths depend on the group built in CreateEmptyTransform3DGroup: child
                    // 0 is the Y rotation, and child 1 is the translation that takes both the X
                    // and Z offsets.
                    Storyboard.SetTargetProperty(da1, new PropertyPath("(ModelVisual3D.Transform).(Transform3DGroup.Children)[0].(RotateTransform3D.Rotation).(AxisAngleRotation3D.Angle)"));
                    Storyboard.SetTargetProperty(da2, new PropertyPath("(ModelVisual3D.Transform).(Transform3DGroup.Children)[1].(TranslateTransform3D.OffsetX)"));
                    Storyboard.SetTargetProperty(da3, new PropertyPath("(ModelVisual3D.Transform).(Transform3DGroup.Children)[1].(TranslateTransform3D.OffsetZ)"));

                    sb.Begin(this);
                }
            }
        }

        /// <summary>
        /// Looks resId up as an application resource first, then treats it as an absolute URI. Any
        /// exception, such as from a relative or malformed string or a resource that is not a
        /// BitmapImage, is swallowed and returns null, which leaves the target image empty.
        /// </summary>
        private BitmapImage GetBitmapImage(string resId)
        {
            BitmapImage bi = null;
            try
            {
                bi = (BitmapImage)Application.Current.TryFindResource(resId);
                if (bi == null)
                {
                    bi = new BitmapImage(new Uri(resId));
                }
            }
            catch
            {
                
            }
            return bi;
        }
    }
}
