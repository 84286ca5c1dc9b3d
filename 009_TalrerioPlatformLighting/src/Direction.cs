/*
 * Translates between a four-way movement choice (right-to-left or left-to-right, each looping or
 * bouncing) and the two native settings the lighting library reads: pattern direction and
 * direction flag. The constructor turns a Type into those two values plus matching ignore flags,
 * which LightingCommand copies into its LED settings. The static GetType reads a native pair back
 * into a Type. Anything outside the four known moves becomes None, and None sets both values to be
 * ignored.
 */
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;

namespace Talrerio.Platform.Lighting
{
    public class Direction
    {
        /// <summary>
        /// None is -1, so the four real moves are numbered 0 to 3 in declaration order.
        /// </summary>
        public enum Type : int
        {
            None = -1,
            RightToLeft = 0,
            LeftToRight,
            RightToLeftBounce,
            LeftToRightBounce
        }

        /// <summary>
        /// Pattern Direction is ignored
        /// </summary>
        public bool IgnorePatternDirection { get; private set; }

        public CTLED_PatternDirection PatternDirection { get; private set; }

        /// <summary>
        /// Pattern Direction Flag is ignored
        /// </summary>
        public bool IgnorePatternDirectionFlag { get; private set; }

        public CTLED_PatternDirectionFlag PatternDirectionFlag { get; private set; }

        /// <summary>
        /// Checks the four known combinations in turn and returns None for any other pair.
        /// Non-bouncing moves are recognised only when the flag is exactly zero. For example,
        /// RightToLeft with flag zero gives Type.RightToLeft, while RightToLeft with any flag other
        /// than zero or Bouncing gives None.
        /// </summary>
        public static Type GetType(CTLED_PatternDirection patternDirection, CTLED_PatternDirectionFlag patternDirectionFlag)
        {
            if (patternDirection == CTLED_PatternDirection.CTLED_PatternDirection_RightToLeft &&
                patternDirectionFlag == 0)
                return Type.RightToLeft;
            if (patternDirection == CTLED_PatternDirection.CTLED_PatternDirection_LeftToRight &&
                patternDirectionFlag == 0)
                return Type.LeftToRight;
            if (patternDirection == CTLED_PatternDirection.CTLED_PatternDirection_RightToLeft &&
                patternDirectionFlag == CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Bouncing)
                return Type.RightToLeftBounce;
            if (patternDirection == CTLED_PatternDirection.CTLED_PatternDirection_LeftToRight &&
                patternDirectionFlag == CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Bouncing)
                return Type.LeftToRightBounce;
            return Type.None;
        }

        /// <summary>
        /// Each known Type clears both ignore flags so the chosen values are applied. The plain
        /// moves use the Looping flag and the Bounce moves use the Bouncing flag.
        /// </summary>
        public Direction(Type type)
        {
            switch (type)
            {
                case Type.RightToLeft:
                    IgnorePatternDirection = false;
                    PatternDirection = CTLED_PatternDirection.CTLED_PatternDirection_RightToLeft;
                    IgnorePatternDirectionFlag = false;
                    PatternDirectionFlag = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Looping;
                    break;
                case Type.LeftToRight:
                    IgnorePatternDirection = false;
                    PatternDirection = CTLED_PatternDirection.CTLED_PatternDirection_LeftToRight;
                    IgnorePatternDirectionFlag = false;
                    PatternDirectionFlag = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Looping;
                    break;
                case Type.RightToLeftBounce:
                    IgnorePatternDirection = false;
                    PatternDirection = CTLED_PatternDirection.CTLED_PatternDirection_RightToLeft;
                    IgnorePatternDirectionFlag = false;
                    PatternDirectionFlag = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Bouncing;
                    break;
                case Type.LeftToRightBounce:
                    IgnorePatternDirection = false;
                    PatternDirection = CTLED_PatternDirection.CTLED_PatternDirection_LeftToRight;
                    IgnorePatternDirectionFlag = false;
                    PatternDirectionFlag = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Bouncing;
                    break;
                // None, or any integer cast to Type outside the four moves, lands here. Both
                // values become Unknown and both ignore flags are set.
                default:
                    IgnorePatternDirection = true;
                    PatternDirection = CTLED_PatternDirection.CTLED_PatternDirection_Unknown;
                    IgnorePatternDirectionFlag = true;
                    PatternDirectionFlag = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Unknown;
                    break;
            }
        }
    }
}
