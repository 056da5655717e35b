/*
 * Action and event types recorded in a scenario. The explicit numbers, not the declaration order,
 * identify each member: LungsClosed is 35 but listed last.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum ActionType
    {
        SkinToSkin = 1,
        DryStimulate = 2,
        Suction = 3,
        Ventilation = 4,
        ImproveVentilation = 5,
        Other = 20,
        NotBreathing = 30,
        Gasping = 31,
        Breathing = 32,
        ClampCord = 40,
        CheckHeartRate = 41,
        AlternativeAirway = 45,
        CallForHelp = 50,
        RepositionHead = 55,
        OpenTheMouth = 60,
        IncreasePressure = 65,
        Timeout = 70,
        CheckAirway = 75,
        CheckBreathing = 80,
        LungsClosed = 35,
        LungsOpened = 36,
    }
}
