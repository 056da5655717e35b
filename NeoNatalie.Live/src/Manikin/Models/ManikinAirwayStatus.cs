/*
 * Parses an airway status response into head tilt at byte 1 and air valve status at byte 2; byte 0
 * is the response type.
 */
using NewbornTraining.Common.Models.Enums;

namespace NeoNatalie.Live.Manikin.Models
{
    public class ManikinAirwayStatus
    {
        public ManikinAirwayStatus(byte[] response)
        {
            HeadTilt = (HeadTilt) response[1];
            AirwayValveStatus = (AirwayValveStatus) response[2];
        }

        public AirwayValveStatus AirwayValveStatus { get; }

        public HeadTilt HeadTilt { get; }
    }
}
