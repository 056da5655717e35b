/*
 * Maps patient cases, feedback codes, action types and airway states to localized display strings
 * from AppResources. Most lookups are single switches; GetFeedback combines several of them. It
 * builds a compliment for a problem that was corrected and a next-time hint for the newest
 * problem, then rewrites the hint when the session timed out. Unknown patient cases throw in most
 * lookups, while unknown feedback codes and actions fall back to an empty string or the generic
 * "other" action text.
 */
using System;
using NeoNatalie.Live.Localization;
using NewbornTraining.Common.Models.Enums;

namespace NeoNatalie.Live.FeedBack
{
    public static class TextResolver
    {
        /// <summary>
        /// Random gets its own label; every other case is labeled with the PatientCase text, a
        /// space and the enum's numeric value.
        /// </summary>
        public static string GetPatientCaseTitle(PatientCase patientCase)
        {
            if (patientCase == PatientCase.Random)
                return AppResources.Random;
            // Format "D" writes the underlying integer in plain decimal with no padding, so a
            // member whose value is 3 gives "3" and the title reads the PatientCase text followed
            // by " 3".
            var patientCaseNumber = ((int)patientCase).ToString("D");
            return $"{AppResources.PatientCase} {patientCaseNumber}";
        }

        public static string GetHeartRateDescription(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal: case PatientCase.StiffLungs:
                    return AppResources.Normal;
                case PatientCase.LowHeartRate: case PatientCase.LowHeartRateAndStiffLungs:
                    return AppResources.Low;
                case PatientCase.Random:
                    // Random deliberately shows an unknown value rather than a localized word.
                    return "?";
                // Any case not listed, including NotSelected, throws instead of returning a blank
                // value.
                default:
                    throw new Exception($"Missing heart rate text for {patientCase}");
            }
        }
        
        public static string GetPatientResponseDescription(PatientCase patientCase)
        {
            var qualifier = GetPatientResponseQualifier(patientCase);
            // The qualifier from GetPatientResponseQualifier is inserted into the template's
            // format placeholder, so the template must contain a {0} slot for the qualifier to
            // appear.
            return string.Format(AppResources.XResponseToVentilationsTemplate, qualifier);
        }

        /// <summary>
        /// The response speed follows the lungs more than the heart rate: only stiff lungs slow it,
        /// to Moderate alone and to Slow together with a low heart rate.
        /// </summary>
        private static string GetPatientResponseQualifier(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal: case PatientCase.LowHeartRate:
                    return AppResources.Quick;
                case PatientCase.StiffLungs:
                    return AppResources.Moderate;
                case PatientCase.LowHeartRateAndStiffLungs:
                    return AppResources.Slow;
                case PatientCase.Random:
                    return AppResources.Unknown;
                default:
                    throw new Exception($"Missing heart rate text for {patientCase}");
            }
        }
        
        /// <summary>
        /// Uses the same "?" convention as GetHeartRateDescription for Random; NotSelected and
        /// other unlisted cases throw.
        /// </summary>
        public static string GetLungComplianceQualifier(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal: case PatientCase.LowHeartRate:
                    return AppResources.Normal;
                case PatientCase.StiffLungs: case PatientCase.LowHeartRateAndStiffLungs:
                    return AppResources.Difficult;
                case PatientCase.Random:
                    return "?";
                default:
                    throw new Exception($"Missing lung text for {patientCase}");
            }
        }

        /// <summary>
        /// Turns a feedback hint into its "next time" form when isImprovement is true, for use
        /// beside a compliment from GetImprovementCompliment.
        /// </summary>
        private static string GetFeedbackText(Feedback feedback, bool isImprovement)
        {
            string baseText = GetFeedbackText(feedback);
            // The empty check stops the baseText[0] index from throwing, so unlisted feedback
            // values pass through as an empty string.
            if (isImprovement && !string.IsNullOrEmpty(baseText))
            {
                // An Ok result after a compliment gives no hint, so WellDone is not shown a second
                // time as a next-time text.
                if (feedback == Feedback.Ok)
                    return string.Empty;
                
                // Lower-cases only the first character and joins the hint to the prefix; a hint
                // "Tilt the head" becomes the NextTimePrefix text followed by " tilt the head".
                baseText = $"{AppResources.NextTimePrefix} {char.ToLower(baseText[0])}{baseText.Substring(1)}";
            }
            return baseText;
        }

        /// <summary>
        /// Plain hint text for each feedback code; Ok maps to the WellDone praise rather than a
        /// hint.
        /// </summary>
        private static string GetFeedbackText(Feedback feedback)
        {
            switch (feedback)
            {
                case Feedback.ForgotHeadTilt:
                    return AppResources.HintForgotHeadTilt;
                case Feedback.OpeningVentilationsSufficientPressure:
                    return AppResources.HintOpeningVentilationsSufficientPressure;
                case Feedback.NotEnoughVentilationTime:
                    return AppResources.HintNotEnoughVentilationTime;
                case Feedback.MaskLeakage:
                    return AppResources.HintMaskLeakage;
                case Feedback.PopOffBlocked:
                    return AppResources.HintPopOffBlocked;
                case Feedback.VentilationRateTooHigh:
                    return AppResources.HintVentilationRateTooHigh;
                case Feedback.VentilationRateTooLow:
                    return AppResources.HintVentilationRateTooLow;
                case Feedback.Ok:
                    return AppResources.WellDone;
                // An empty string here means "nothing to say", and both GetFeedbackText overloads
                // and GetFeedback rely on that.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Compliment for having fixed the previous problem; an empty result tells GetFeedback
        /// there was nothing to praise.
        /// </summary>
        private static string GetImprovementCompliment(Feedback previous)
        {
            switch (previous)
            {
                case Feedback.ForgotHeadTilt: 
                    return AppResources.ImprovementForgotHeadTilt;
                case Feedback.OpeningVentilationsSufficientPressure: 
                    return AppResources.ImprovementOpeningVentilationsSufficientPressure;
                case Feedback.NotEnoughVentilationTime: 
                    return AppResources.ImprovementNotEnoughVentilationTime;
                case Feedback.MaskLeakage: 
                    return AppResources.ImprovementMaskLeakage;
                case Feedback.PopOffBlocked: 
                    return AppResources.ImprovementPopOffBlocked;
                // Too high and too low share one compliment, so fixing either rate problem is
                // praised the same way.
                case Feedback.VentilationRateTooHigh: 
                    return AppResources.ImprovementVentilationRate;
                case Feedback.VentilationRateTooLow: 
                    return AppResources.ImprovementVentilationRate;
                case Feedback.Ok: 
                    return AppResources.WellDone;
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Unlike the patient-case lookups, an unknown action never throws and falls back to the
        /// generic "other" text.
        /// </summary>
        public static string GetActionDescription( ActionType action)
        {
            switch (action)
            {
                case ActionType.SkinToSkin:
                    return AppResources.ActionSkinToSkin;
                case ActionType.DryStimulate:
                    return AppResources.ActionDryStimulate;
                case ActionType.Suction:
                    return AppResources.ActionSuction;
                case ActionType.Ventilation:
                    return AppResources.ActionVentilation;
                case ActionType.ImproveVentilation:
                    return AppResources.ActionImproveVentilation;
                case ActionType.Other:
                    return AppResources.ActionOther;
                case ActionType.NotBreathing:
                    return AppResources.ActionNotBreathing;
                case ActionType.Gasping:
                    return AppResources.ActionGasping;
                case ActionType.Breathing:
                    return AppResources.ActionBreathing;
                case ActionType.ClampCord:
                    return AppResources.ActionClampCord;
                case ActionType.CheckHeartRate:
                    return AppResources.ActionCheckHeartRate;
                case ActionType.AlternativeAirway:
                    return AppResources.ActionAlternativeAirway;
                case ActionType.CallForHelp:
                    return AppResources.ActionCallForHelp;
                case ActionType.RepositionHead:
                    return AppResources.ActionRepositionHead;
                case ActionType.OpenTheMouth:
                    return AppResources.ActionOpenMouth;
                case ActionType.IncreasePressure:
                    return AppResources.ActionIncreasePressure;
                case ActionType.Timeout:
                    return AppResources.ActionTimeout;
                case ActionType.CheckAirway:
                    return AppResources.ActionCheckAirway;
                case ActionType.CheckBreathing:
                    return AppResources.ActionCheckBreathing;
                case ActionType.LungsClosed:
                    return AppResources.ActionLungsClosed;
                case ActionType.LungsOpened:
                    return AppResources.ActionLungsOpen;
                default:
                    return AppResources.ActionOther;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any status other than the three listed.
        /// </summary>
        public static string GetAirwayStatusAnnotation(CombinedAirwayStatus status)
        {
            switch (status)
            {
                case CombinedAirwayStatus.NoHeadTilt:
                    return AppResources.AnnotationNoHeadTilt;
                case CombinedAirwayStatus.ClosedAirway:
                    return AppResources.AnnotationClosedAirway;
                case CombinedAirwayStatus.OpenAirway:
                    return AppResources.AnnotationOpenAirway;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        /// <summary>
        /// Returns the introductory tip for the chosen case; the four fixed cases map in order to
        /// tips 1 to 4.
        /// </summary>
        public static string GetPatientCaseTip(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal:
                    return AppResources.SkillIntroductionPatientCase1;
                case PatientCase.LowHeartRate:
                    return AppResources.SkillIntroductionPatientCase2;
                case PatientCase.StiffLungs:
                    return AppResources.SkillIntroductionPatientCase3;
                case PatientCase.LowHeartRateAndStiffLungs:
                    return AppResources.SkillIntroductionPatientCase4;
                case PatientCase.Random:
                    return AppResources.SkillIntroductionPatientCaseRandom;
                // NotSelected has no tip and throws.
                case PatientCase.NotSelected:
                default:
                    throw new ArgumentOutOfRangeException(nameof(patientCase), patientCase, null);
            }
        }

        /// <summary>
        /// Example: the previous code was MaskLeakage, the new one is Ok and there was no timeout;
        /// this gives the mask-leakage compliment and an empty next-time text.
        /// </summary>
        public static VentilationFeedbackMessages GetFeedback(Feedback improvedFromLast, Feedback newFeedback, bool timedOut)
        {
            // This must run first, because whether the compliment is empty decides which form of
            // the next-time text is built.
            var improvement = GetImprovementCompliment(improvedFromLast);
            // The next-time text takes the "next time" form only when a compliment exists and the
            // session did not time out, as the timeout text brings its own next-time phrase.
            var nextTime = GetFeedbackText(newFeedback, !timedOut && !string.IsNullOrEmpty(improvement));
            // On timeout the hint was built without the prefix, so it can be appended after the
            // timeout intro and the timeout next-time phrase.
            if (timedOut)
            {
                // An Ok result on timeout shows only the intro, without any hint.
                if (newFeedback == Feedback.Ok)
                    nextTime = AppResources.TimeoutMessageIntro;
                else
                    nextTime = AppResources.TimeoutMessageIntro + AppResources.TimeoutMessageNextTime + nextTime;

                // A timed-out session never shows a compliment, even when the previous problem was
                // corrected.
                improvement = string.Empty;
            }
            return new VentilationFeedbackMessages
            {
                NextTimeMessage = nextTime,
                ImprovementFromBeforeMessage = improvement
            };
        }

        /// <summary>
        /// Holds the pair of texts GetFeedback returns; either can be empty when there is nothing
        /// to show.
        /// </summary>
        public class VentilationFeedbackMessages
        {
            public string ImprovementFromBeforeMessage { get; set; }

            public string NextTimeMessage { get; set; }
        }
    }
}
