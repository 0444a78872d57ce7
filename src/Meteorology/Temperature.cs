/*
 * Estimates the temperature at a given hour from a daily high and low stored per month through
 * SetMonthlyTemp. Between hours 4 and 13 it rises on a straight line from the low to the high.
 * Outside that span it falls on a second line from the high back to the next morning's low. A
 * month with no stored values gives the default of 15.
 */
using System;
using System.Collections.Generic;

namespace Common.Meteorology
{
    #region ====== CLASS ======

    public class Temperature
    {
        #region ----- Private Class -----

        private struct DailyHighLow
        {
            public double hi;
            public double lo;
            public DailyHighLow(double hi, double lo)
            {
                this.hi = hi;
                this.lo = lo;
            }
        }

        #endregion
        #region ----- Private Fields -----

        private const double DEFAULT_TEMPERATURE = 15;
        private const double MIN_HOUR = 4.0;
        private const double MAX_HOUR = 13.0;
        /// <summary>
        /// Keyed by month as DateTime.Month gives it, 1 to 12; other keys are never looked up.
        /// </summary>
        private Dictionary<int, DailyHighLow> monthlyHighLows;

        #endregion
        #region ----- Constructor -----

        public Temperature()
        {
            monthlyHighLows = new Dictionary<int, DailyHighLow>();
        }

        #endregion
        #region ----- Public Methods -----

        /// <summary>
        /// Uses only the whole hour, so 7:00 and 7:59 give the same value.
        /// </summary>
        public double GetCurrentTemp(DateTime currentDateTime)
        {
            double temp = DEFAULT_TEMPERATURE;

            // get the high and low for the current month
            if (monthlyHighLows.ContainsKey(currentDateTime.Month))
            {
                DailyHighLow values = monthlyHighLows[currentDateTime.Month];
                
                // get the range between hi and lo for the day
                if (currentDateTime.Hour >= MIN_HOUR &&
                    currentDateTime.Hour <= MAX_HOUR)
                {
                    // Slope over the 9 hours from MIN_HOUR to MAX_HOUR, so hour 4 gives lo and
                    // hour 13 gives hi. With hi 25 and lo 10, m is 15/9 ≈ 1.67, and hour 7 gives
                    // 25 − 6·1.67 = 15.
                    double m = (values.hi - values.lo) / 9.0;
                    double b = (values.hi - m * MAX_HOUR);
                    temp = (m * currentDateTime.Hour + b);
                
                }
                else
                {
                    // Hours before 4 count as 24 to 27, so the falling line carries on past
                    // midnight.
                    double hour = currentDateTime.Hour;

                    // late night and early mornings
                    if (currentDateTime.Hour < MIN_HOUR)
                        hour += 24;

                    // we are cooling from the hi at MAX_HOUR to the lo at MIN_HOUR
                    // of the next day
                    double m = -(values.lo - values.hi) / -(24 - 9.0);
                    // The slope works out to −(hi − lo)/15 over the 15 hours from 13 to 28, so
                    // hour 13 gives hi and hour 28 gives lo. With hi 25 and lo 10, m is −1 and b
                    // is 38, so hour 2 (counted as 26) gives 12.
                    double b = (values.hi - m * MAX_HOUR);
                    temp = (m * hour + b);
                }
            }

            return temp;
        }
        /// <summary>
        /// Only the first call for a month takes effect, and later calls for that month are
        /// ignored.
        /// </summary>
        public void SetMonthlyTemp(int month, int high, int low)
        {
            if (!monthlyHighLows.ContainsKey(month)) 
                monthlyHighLows.Add(month, new DailyHighLow(high, low));
        }

        #endregion
    }

    #endregion
}
