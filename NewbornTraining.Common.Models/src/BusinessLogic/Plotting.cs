/*
 * Supplies settings for OxyPlot session charts: axis tick spacing from the session length, and a
 * fill color per airway status. GetColorForAirwayStatus and ShouldAnnotate agree on the statuses:
 * only OpenAirway is transparent and unannotated.
 */
using System;
using NewbornTraining.Common.Models.Enums;
using OxyPlot;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class Plotting
    {
        /// <summary>
        /// Alpha 200 of 255 keeps the fills partly see-through over the plotted data.
        /// </summary>
        private static OxyColor _red = OxyColor.FromArgb(200, 255, 217, 217);
        private static OxyColor _grey = OxyColor.FromArgb(200, 236, 236, 236);
        private static OxyColor _transparent = OxyColors.Transparent;

        /// <summary>
        /// Returns 10 up to 90 seconds, 30 up to 300, and 60 beyond that. For example, a 120-second
        /// session gets 30, giving four intervals.
        /// </summary>
        public static int GetTickInterval(TimeSpan sessionDuration)
        {
            var durationInSeconds = sessionDuration.TotalSeconds;
            if (durationInSeconds <= 90)
            {
                return 10;
            }
            return durationInSeconds <= 300 ? 30 : 60;
        }

        public static OxyColor GetColorForAirwayStatus(CombinedAirwayStatus status)
        {
            switch (status)
            {
                case CombinedAirwayStatus.NoHeadTilt:
                    return _red;
                case CombinedAirwayStatus.ClosedAirway:
                    return _grey;
                case CombinedAirwayStatus.OpenAirway:
                    return _transparent;
                // An unknown status throws rather than falling back to a color.
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        public static bool ShouldAnnotate(CombinedAirwayStatus status)
        {
            switch (status)
            {
                case CombinedAirwayStatus.NoHeadTilt:
                case CombinedAirwayStatus.ClosedAirway:
                    return true;
                case CombinedAirwayStatus.OpenAirway:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
