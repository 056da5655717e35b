/*
 * One scenario action or event with its timestamp.
 */
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.Records
{
    public class ScenarioAction
    {
        public ActionType Action { get; set; }
        public int TimeStamp { get; set; }
    }
}
