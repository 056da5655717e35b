/*
 * Hint values ordered so that higher means better, as IsImprovement compares them; NotApplicable
 * ranks above Ok.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum Feedback
    {
        ForgotHeadTilt = 1,
        OpeningVentilationsSufficientPressure = 2,
        NotEnoughVentilationTime = 3,
        MaskLeakage = 4,
        PopOffBlocked = 5,
        VentilationRateTooHigh = 6,
        VentilationRateTooLow = 7,
        Ok = 8,
        NotApplicable = 9
    }
}
