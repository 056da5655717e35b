/*
 * One heart rate reading paired with its timestamp.
 */
namespace NewbornTraining.Common.Models.Records
{
    public class HeartRateSample
    {
        public int HeartRate { get; set; }
        public int TimeStamp { get; set; }
    }
}
