using System.Linq;
using NewbornTraining.Common.Models.Records;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class RawDataCorrections
    {
        /// <summary>
        ///     For some reason there is often a delay between session start and first airway sample.
        /// </summary>
        public static void CorrectFirstAirwaySampleDelay(SessionSummary summary)
        {
            // An empty list is left as is.
            if (!summary.AirwaySamples.Any())
            {
                return;
            }

            var firstSample = summary.AirwaySamples.First();

            // This is a total heuristic, no idea when and why this occurs.
            if (firstSample.TimeStamp < 2000)
            {
                firstSample.TimeStamp = 0;
            }
        }
    }
}
