/*
 * Training session kinds: ventilation only, or a scenario with or without a manikin.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum TrainingType
    {
        VentilationOnly = 1,
        ScenarioWithManikin = 2,
        ScenarioWithoutManikin = 3
    }
}
