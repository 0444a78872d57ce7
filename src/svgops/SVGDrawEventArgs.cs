/*
 * Carries one settable DrawDefault flag, true until a handler changes it.
 */
using System;

namespace Common.svgops
{
	public class SVGDrawEventArgs : EventArgs
	{
		public bool DrawDefault { get; set; }

		public SVGDrawEventArgs()
		{
			DrawDefault = true;
		}
	}
}
