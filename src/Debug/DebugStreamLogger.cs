/*
 * Declares a three-level Severity enum and a LogUpdate delegate that receives a StreamLogger and
 * text.
 */
using System;

namespace Common.Debug
{
    public enum Severity { Information, Normal, Critical }

    public delegate void LogUpdate(StreamLogger sender, String text);
}
