/*
 * Builds the key groups that a wave lighting effect steps through, and blends two colors into
 * their midpoint. CollectionKeyForWaveUPAndDown empties the AButtonID7 groups and then fills
 * Group0 to Group5 with one keyboard row each, top to bottom, keys listed left to right.
 * CollectionKeyForWaveLeftAndRight empties its groups through ClearWavebuttonStringForLRAndAnti
 * and then fills AButtonID21Group0 to Group20 with keys that sit at about the same horizontal
 * position, from the left edge to the right. The groups are fields of the page, so other members
 * read whatever the most recent collection call left in them. Each collection method clears its
 * groups before adding, so calling it again rebuilds the groups instead of adding the same keys a
 * second time.
 */
using CTHIDRpALibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZalnoBex.SBConV1
{
	public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged, IComponentConnector
	{
		/// <summary>
		/// Empties the given list in place and keeps the same List instance, so any other code
		/// holding a reference to that field sees it empty rather than pointing at a replaced list.
		/// The method never assigns to the parameter, so the ref only passes the field itself.
		/// </summary>
		private void ClearButtonList(ref List<CTKEYBOARD_LEDIndex> AbuttonList)
		{
			// A null group is skipped without error. The Add calls in the collection methods still
			// need every group field to exist, or they throw a NullReferenceException.
			if (AbuttonList != null)
			{
				// Removes from the last index down to zero, so no element shifts after a removal
				// and the loop never skips an item. For a list of 3 it removes index 2, then 1,
				// then 0.
				for (int i = AbuttonList.Count - 1; i >= 0; i--)
				{
					AbuttonList.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Clears all seven up-and-down groups, Group0 through Group6, before
		/// CollectionKeyForWaveUPAndDown refills them. That method adds keys only to Group0 through
		/// Group5, so Group6 is empty after a rebuild.
		/// </summary>
		private void ClearWavebuttonString()
		{
			this.ClearButtonList(ref this.AButtonID7Group0);
			this.ClearButtonList(ref this.AButtonID7Group1);
			this.ClearButtonList(ref this.AButtonID7Group2);
			this.ClearButtonList(ref this.AButtonID7Group3);
			this.ClearButtonList(ref this.AButtonID7Group4);
			this.ClearButtonList(ref this.AButtonID7Group5);
			this.ClearButtonList(ref this.AButtonID7Group6);
		}
		/// <summary>
		/// Rebuilds the row groups for a vertical wave. The group index is the row, counted from
		/// the top: Group0 is the row with Escape and the function keys, and Group5 is the row with
		/// the Ctrl keys and the space bar. Within a group, keys are added in left-to-right order,
		/// from the main block through the navigation keys to the keypad. A key belongs to exactly
		/// one group, so each key lights once as the wave passes. Group sizes differ, for example
		/// 17 keys in Group0 and 14 in Group5.
		/// </summary>
		public void CollectionKeyForWaveUPAndDown()
		{
			// Clearing first is what stops a second call from doubling every group's contents.
			this.ClearWavebuttonString();
			// Row 0 holds Escape, F1 to F12, the Print Screen, Scroll Lock and Pause cluster, and
			// the BACK_LIGHT index.
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.ESCAPE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_ONE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_TWO);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_THREE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_FOUR);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_FIVE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_SIX);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_SEVEN);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_EIGHT);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_NINE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_TEN);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_ELEVEN);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.F_TWELVE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.PRINTSCREEN);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.SCROLLLOCK);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.PAUSE);
			this.AButtonID7Group0.Add(CTKEYBOARD_LEDIndex.BACK_LIGHT);
			// Row 1 is the number row. It also holds the INTERNATIONAL_3 index beside Backspace,
			// the Insert, Home and Page Up cluster, and the top keypad row.
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.TILDE);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D1);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D2);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D3);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D4);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D5);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D6);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D7);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D8);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D9);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.D0);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.MINUS);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.EQUALS);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_3);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.BACK_SPACE);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.INSERT);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.HOME);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.PAGEUP);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.KP_NUMLOCK);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.KP_FORWARDSLASH);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.KP_ASTERIKS);
			this.AButtonID7Group1.Add(CTKEYBOARD_LEDIndex.KP_MINUS);
			// Row 2 starts at Tab and includes ISO_ENTER, the Delete, End and Page Down cluster,
			// keypad 7 to 9, and keypad plus.
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.TAB);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.Q);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.W);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.E);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.R);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.T);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.Y);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.U);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.I);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.O);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.P);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.OPEN_BRACE);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.CLOSE_BRACE);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.BACKSLASH);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.ISO_ENTER);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.DELETE);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.END);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.PAGEDOWN);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.KP_SEVEN);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.KP_EIGHT);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.KP_NINE);
			this.AButtonID7Group2.Add(CTKEYBOARD_LEDIndex.KP_PLUS);
			// Row 3 starts at Caps Lock and includes the KP_NONUS_POUND and EUROPE_1 indices
			// before Enter, then keypad 4 to 6.
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.CAPSLOCK);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.A);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.S);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.D);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.F);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.G);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.H);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.J);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.K);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.L);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.SEMICOLON);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.APOSTROPHE);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.KP_NONUS_POUND);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.EUROPE_1);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.ENTER);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.KP_FOUR);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.KP_FIVE);
			this.AButtonID7Group3.Add(CTKEYBOARD_LEDIndex.KP_SIX);
			// Row 4 runs from left Shift to right Shift, then EUROPE_2, the up arrow, keypad 1 to
			// 3, and keypad Enter.
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.LEFT_SHIFT);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.Z);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.X);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.C);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.V);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.B);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.N);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.M);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.COMMA);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.PERIOD);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.FORWARD_SLASH);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_1);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.RIGHT_SHIFT);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.EUROPE_2);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.UP_ARROW);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.KP_ONE);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.KP_TWO);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.KP_THREE);
			this.AButtonID7Group4.Add(CTKEYBOARD_LEDIndex.KP_ENTER);
			// Row 5 is the bottom row: modifiers, space bar, the left, down and right arrows,
			// keypad zero and keypad delete.
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.LEFT_CTRL);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.LEFT_GUI);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.LEFT_ALT);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_5);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.SPACEBAR);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.RIGHT_ALT);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.RIGHT_FUNCTION);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.APPLICATION);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.RIGHT_CTRL);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.LEFT_ARROW);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.DOWN_ARROW);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.RIGHT_ARROW);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.KP_ZERO);
			this.AButtonID7Group5.Add(CTKEYBOARD_LEDIndex.KP_DEL);
		}
		/// <summary>
		/// Rebuilds the column groups for a horizontal wave. The group index is the column, counted
		/// from the left: Group0 holds the leftmost keys, Tilde down to left Ctrl, and Group20
		/// holds keypad minus, plus and Enter. A wide key that spans several columns appears only
		/// once, in the group whose position the code assigns to it. For example, SPACEBAR is in
		/// Group6 together with the F5 to M keys. Group sizes vary from 3 to 8 keys.
		/// </summary>
		public void CollectionKeyForWaveLeftAndRight()
		{
			// This uses a different clear routine from the vertical build, so the AButtonID21
			// groups are the ones emptied before refilling.
			this.ClearWavebuttonStringForLRAndAnti();
			// In Group0, Escape is not next to Tilde. It is placed one column to the right, in
			// Group1, so the top-left key lights one step later than the keys below it.
			this.AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.TILDE);
			this.AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.TAB);
			this.AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.CAPSLOCK);
			this.AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.LEFT_SHIFT);
			this.AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.LEFT_CTRL);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.ESCAPE);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.D1);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.Q);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.A);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.Z);
			this.AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.LEFT_GUI);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.F_ONE);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.D2);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.D3);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.W);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.S);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.C);
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.LEFT_ALT);
			// X is added after LEFT_ALT in this group. The order inside a group does not change
			// which step the key belongs to.
			this.AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.X);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.F_TWO);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.D4);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.E);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.D);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.V);
			this.AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_5);
			this.AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.F_THREE);
			this.AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.D5);
			this.AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.R);
			this.AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.F);
			this.AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.B);
			this.AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.F_FOUR);
			this.AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.D6);
			this.AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.T);
			this.AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.G);
			this.AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.N);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.F_FIVE);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.D7);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.Y);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.U);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.H);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.J);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.M);
			this.AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.SPACEBAR);
			this.AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.F_SIX);
			this.AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.D8);
			this.AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.I);
			this.AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.K);
			this.AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.COMMA);
			this.AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.F_SEVEN);
			this.AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.D9);
			this.AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.O);
			this.AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.L);
			this.AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.PERIOD);
			this.AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.F_EIGHT);
			this.AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.D0);
			this.AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.P);
			this.AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.SEMICOLON);
			this.AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.FORWARD_SLASH);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.F_NINE);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.MINUS);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.EQUALS);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.OPEN_BRACE);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.APOSTROPHE);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_1);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.RIGHT_SHIFT);
			this.AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.RIGHT_ALT);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.F_TEN);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.INTERNATIONAL_3);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.CLOSE_BRACE);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.BACKSLASH);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.EUROPE_1);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.KP_NONUS_POUND);
			this.AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.RIGHT_FUNCTION);
			// Group12 starts with APPLICATION before F_ELEVEN. Within a group the order only
			// matters to code that walks the list.
			this.AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.APPLICATION);
			this.AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.F_ELEVEN);
			this.AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.BACK_SPACE);
			this.AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.EUROPE_2);
			this.AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.F_TWELVE);
			this.AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.ISO_ENTER);
			this.AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.RIGHT_CTRL);
			this.AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.ENTER);
			// Groups 14 to 16 hold the three columns of the navigation cluster, with the arrow
			// keys split among them.
			this.AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.PRINTSCREEN);
			this.AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.INSERT);
			this.AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.DELETE);
			this.AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.LEFT_ARROW);
			this.AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.SCROLLLOCK);
			this.AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.HOME);
			this.AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.END);
			this.AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.UP_ARROW);
			this.AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.DOWN_ARROW);
			this.AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.PAUSE);
			this.AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.PAGEUP);
			this.AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.PAGEDOWN);
			this.AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.RIGHT_ARROW);
			// Groups 17 to 20 hold the keypad columns. BACK_LIGHT shares Group18 with the middle
			// keypad column.
			this.AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.KP_NUMLOCK);
			this.AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.KP_SEVEN);
			this.AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.KP_FOUR);
			this.AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.KP_ONE);
			this.AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.KP_ZERO);
			this.AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.BACK_LIGHT);
			this.AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.KP_FORWARDSLASH);
			this.AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.KP_EIGHT);
			this.AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.KP_FIVE);
			this.AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.KP_TWO);
			this.AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.KP_ASTERIKS);
			this.AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.KP_NINE);
			this.AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.KP_SIX);
			this.AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.KP_THREE);
			this.AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.KP_DEL);
			this.AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.KP_MINUS);
			this.AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.KP_PLUS);
			this.AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.KP_ENTER);
		}
		/// <summary>
		/// Returns the color halfway between two colors by averaging each channel, alpha included,
		/// with integer division. For example, R values 255 and 0 give 255 / 2 = 127, and an opaque
		/// color mixed with a fully transparent one gives alpha 127. The result does not depend on
		/// argument order.
		/// </summary>
		private Color CreateMidColor(Color Ctemp0, Color Ctemp1)
		{
			// Each sum is at most 510, so the halved value is at most 255 and Convert.ToByte
			// cannot overflow. Odd sums round down, so 3 and 4 give 3.
			return Color.FromArgb(Convert.ToByte((Ctemp0.A + Ctemp1.A) / 2), Convert.ToByte((Ctemp0.R + Ctemp1.R) / 2), Convert.ToByte((Ctemp0.G + Ctemp1.G) / 2), Convert.ToByte((Ctemp0.B + Ctemp1.B) / 2));
		}
	}
}
