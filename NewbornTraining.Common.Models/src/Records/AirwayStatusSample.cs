/*
 * One timestamped airway reading with head tilt, valve state and their combined status, which is
 * stored as set rather than computed from the other two.
 */
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.Records
{
    public class AirwayStatusSample
    {
        public HeadTilt HeadTilt { get; set; }
        public AirwayValveStatus AirwayValveStatus { get; set; }
        public CombinedAirwayStatus CombinedAirwayStatus { get; set; }
        public int TimeStamp { get; set; }
    }
}
