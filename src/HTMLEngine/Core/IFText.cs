/*
 * Text drawing enums: two flag sets for decoration and font style, plus a text effect and
 * horizontal and vertical alignment.
 */
using System;

namespace HTMLEngine.Core {
[Flags]
internal enum DrawTextDeco {
    None      = 0,
    Underline = 1,
    Strike    = 2,
}

[Flags]
internal enum FontStyle {
    Normal    = 0,
    Bold      = 1,
    Italic    = 2,
    /// <summary>
    /// Underline is 4 here but 1 in DrawTextDeco, so the bits of the two flag sets do not line up.
    /// </summary>
    Underline = 4,
    Strike    = 8,
}

public enum DrawTextEffect {
    None    = 0,
    Shadow  = 1,
    Outline = 2,
}

internal enum TextAlign {
    Left,
    Right,
    Center,
    Justify
}

internal enum VertAlign {
    Top,
    Middle,
    Bottom,
}
}
