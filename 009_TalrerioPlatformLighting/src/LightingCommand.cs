/*
 * Accumulates one set of LED settings, plus optional colour groups, through a fluent Builder.
 * Settings start from the library defaults. The Pattern step stores the chosen Pattern and copies
 * its fields, and later steps read AssignedPattern, so Pattern must come first. Direction, Speed
 * and Color throw ArgumentNullException without a pattern, and do nothing when the pattern marks
 * that feature unavailable. Ids and OnOff need no pattern. Build returns the same instance the
 * Builder keeps changing, so Builder calls after Build alter that command.
 */
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Lighting
{
    /// <summary>
    /// A command that can be sent to the lighting system.
    /// </summary>
    public class LightingCommand
    {
        /// <summary>
        /// Settings used for the command.
        /// Note: This is a subset of DBs. Removed patterns/device(DevAttr)/ids(DBattr)
        /// </summary>
        private CTLEDMGRCMDPARAM_SetLedSettings ledSettings;

        /// <summary>
        /// Color information
        /// </summary>
        private List<ColorGroup> colorGroups;

        /// <summary>
        /// Returns the settings as built so far, in the form LEDManager.SetLEDSettings takes.
        /// </summary>
        public CTLEDMGRCMDPARAM_SetLedSettings LEDSettings
        {
            get
            {
                return ledSettings;
            }
        }

        public List<ColorGroup> Color
        {
            get
            {
                return colorGroups;
            }
            // With a pattern that has no colour, the value is dropped and the earlier groups stay;
            // that is null from the constructor.
            private set
            {
                if (AssignedPattern == null)
                {
                    throw new ArgumentNullException("Pattern must be assigned when setting Color.");
                }
                if (AssignedPattern.ColorAvailable)
                {
                    colorGroups = value;
                }
            }
        }

        public Pattern AssignedPattern
        {
            get;
            private set;
        }

        public LightingCommand()
        {
            ledSettings = GetDefaultCTLEDMGRCMDPARAM_SetLedSettings();
            colorGroups = null;
        }

        /// <summary>
        /// Replaces AssignedPattern and the pattern fields only; direction, speed and colours set
        /// under an earlier pattern remain.
        /// </summary>
        private void Pattern(Pattern pattern)
        {
            AssignedPattern = pattern;
            ledSettings.fIgnoreGlobalPatternMode = pattern.IgnoreGlobalPatternMode;
            ledSettings.fGlobalPatternMode = pattern.GlobalPatternMode;
            ledSettings.fIgnorePattern = pattern.IgnorePattern;
            ledSettings.patternLed = pattern.PatternLED;
        }

        /// <summary>
        /// All four direction values, including both ignore flags, come from the Direction object,
        /// so one built from Type.None marks both fields to be ignored.
        /// </summary>
        private void Direction(Direction direction)
        {
            if (AssignedPattern == null)
            {
                throw new ArgumentNullException("Pattern must be assigned when setting Direction.");
            }
            if (AssignedPattern.DirectionAvailable)
            {
                ledSettings.fIgnorePatternDirection = direction.IgnorePatternDirection;
                ledSettings.directionLedPattern = direction.PatternDirection;
                ledSettings.fIgnorePatternDirectionFlag = direction.IgnorePatternDirectionFlag;
                ledSettings.flagLedPatternDirection = direction.PatternDirectionFlag;
            }
        }

        private void Speed(uint bpm)
        {
            if (AssignedPattern == null)
            {
                throw new ArgumentNullException("Pattern must be assigned when setting Speed.");
            }
            if (AssignedPattern.SpeedAvailable)
            {
                ledSettings.fIgnorePeriodicTime = false;
                // The periodic time is tied to the pattern current at this call, so a later
                // Pattern call leaves it naming the earlier pattern.
                ledSettings.patternLedThePeriodicTimeIsFor = ledSettings.patternLed;
                ledSettings.directionLedPatternThePeriodicTimeIsFor = CTLED_PatternDirection.CTLED_PatternDirection_Unknown;
                ledSettings.flagLedPatternDirectionThePeriodicTimeIsFor = CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Unknown;
                // Milliseconds are zeroed and the rate is given in cycles per minute, so
                // Speed(120) requests 120 cycles a minute.
                ledSettings.dwPeriodicTimeInMilliseconds = 0;
                ledSettings.dwPeriodicTimeInCyclesPerMinute = bpm; //In BPM
            }
        }

        private void Ids(uint id, uint subId)
        {
            // Clears the ignore flag so the two ids are part of the settings.
            ledSettings.fIgnoreProfileID = false;
            ledSettings.dwProfileIDMain = id;
            ledSettings.dwProfileIDSub = subId;
        }

        private void OnOff(bool onOff)
        {
            ledSettings.fIgnoreMasterLedState = false;
            // On maps to 1 and off to 0, with the ignore flag cleared above.
            ledSettings.dwMasterLedState = onOff ? (uint)1 : 0;
        }

        /// <summary>
        /// Builder for a LightingCommand. Set parameters and finalize with
        /// Build() to get LightingCommand for use.
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// The single command that every call on this Builder changes and Build returns.
            /// </summary>
            private LightingCommand lightingCommand;

            public Builder()
            {
                lightingCommand = new LightingCommand();
            }

            /// <summary>
            /// PRESET_PATTERN (always include in your call)
            /// </summary>
            public Builder Pattern(Pattern.Type type)
            {
                // Each call makes a new Pattern from the type, replacing any earlier one.
                lightingCommand.Pattern(new Pattern(type));
                return this;
            }

            /// <summary>
            /// PRESET_PATTERN_DIRECTION (optional)
            /// </summary>
            public Builder Direction(Direction direction)
            {
                lightingCommand.Direction(direction);
                return this;
            }

            /// <summary>
            /// PRESET_BPM in BPM (optional)
            /// </summary>
            public Builder Speed(uint bpm)
            {
                lightingCommand.Speed(bpm);
                return this;
            }

            /// <summary>
            /// PRESET_COLOR (optional)
            /// </summary>
            public Builder Color(List<ColorGroup> colorGroups)
            {
                lightingCommand.Color = colorGroups;
                return this;
            }

            /// <summary>
            /// PRESET_IDS (optional)
            /// </summary>
            public Builder Ids(uint id, uint subId)
            {
                lightingCommand.Ids(id, subId);
                return this;
            }

            /// <summary>
            /// PRESET_ON_OFF (optional)
            /// </summary>
            public Builder OnOff(bool onOff)
            {
                lightingCommand.OnOff(onOff);
                return this;
            }

            /// <summary>
            /// Create instance of LightingCommand with chosen parameters.
            /// </summary>
            public LightingCommand Build()
            {
                // Returns the shared instance, not a copy, so building twice gives the same
                // object.
                return lightingCommand;
            }
        }
    }
}
