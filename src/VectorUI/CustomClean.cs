/*
 * String transform delegate that takes the text and returns the replacement string.
 */
using System;

namespace Common.VectorUI
{
    public delegate string CustomClean(String toClean);
}
