/*
 * Delimiter strings of the simple text format; MessageEndIndicator marks where the framer ends
 * each frame.
 */
using System;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public static class SimpleTextMessageConstants
    {
        
        public const String Colon = ":";
        public const String Comma = ",";

        public const String MessageEndIndicator = "<EOF>";
    }
}
