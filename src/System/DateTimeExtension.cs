namespace System
{
    /// <summary>
    /// Provides extension methods for the <see cref="System.DateTime"/> type.
    /// </summary>
	public static class DateTimeExtension
	{
        /// <summary>
        /// Adds a value to the minute part of the <see cref="System.DateTime"/>, and
        /// returns the maximimum value if the addition overflows.
        /// </summary>
        /// <param name="dt">An instance of <see cref="System.DateTime"/>.</param>
        /// <param name="value">The value to add.</param>
        /// <returns>A new <see cref="System.DateTime"/>.</returns>
        public static DateTime AddMinutesSafe(this DateTime dt, double value)
		{
			DateTime rtn = dt;

            // Compares against the remaining minutes before MaxValue. Any addition that would
            // overflow returns MaxValue instead of throwing. A negative value that underflows
            // still throws from AddMinutes.
            if ((DateTime.MaxValue - dt).TotalMinutes <= value)
            {
                rtn = DateTime.MaxValue;
            }
            else
            {
				rtn = dt.AddMinutes(value);
            }

			return rtn;
		}

        /// <summary>
        /// Adds a value to the second part of the <see cref="System.DateTime"/>, and
        /// returns the maximimum value if the addition overflows.
        /// </summary>
        /// <param name="dt">An instance of <see cref="System.DateTime"/>.</param>
        /// <param name="value">The value to add.</param>
        /// <returns>A new <see cref="System.DateTime"/>.</returns>
		public static DateTime AddSecondsSafe(this DateTime dt, double value)
		{
			DateTime rtn = dt;

            // Same clamp as AddMinutesSafe, counted in seconds.
            if ((DateTime.MaxValue - dt).TotalSeconds <= value)
            {
                rtn = DateTime.MaxValue;
            }
            else
            {
				rtn = dt.AddSeconds(value);
            }

			return rtn;
		}
	}
}
