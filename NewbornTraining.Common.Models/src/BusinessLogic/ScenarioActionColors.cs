/*
 * Maps scenario action types to the hex color strings used to draw them.
 */
using System.Collections.Generic;
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class ScenarioActionColors
    {
        /// <summary>
        /// Keys are "#rrggbb" strings, mostly lower case. SkinToSkin, Ventilation, Other,
        /// NotBreathing and Gasping have no entry, so the indexer throws KeyNotFoundException for
        /// them and TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<ActionType, string> ActionTypeHexValues = new Dictionary<ActionType, string>
        {
            {ActionType.CheckAirway, "#ff99ff"},
            {ActionType.CheckBreathing, "#7030a0"},
            {ActionType.DryStimulate, "#c09000"},
            {ActionType.ClampCord, "#afafab"},
            {ActionType.CallForHelp, "#ffff00"},
            {ActionType.Suction, "#cc00cc"},
            {ActionType.CheckHeartRate, "#c00000"},
            {ActionType.RepositionHead, "#57d7ff"},
            {ActionType.ImproveVentilation, "#b3e7ff"},
            {ActionType.OpenTheMouth, "#00b0f0"},
            {ActionType.IncreasePressure, "#017fa7"},
            {ActionType.AlternativeAirway, "#1f4e79"},
            {ActionType.Timeout, "#000000"},
            {ActionType.Breathing, "#D2691E"},
            {ActionType.LungsClosed, "#d23258"},
            {ActionType.LungsOpened, "#39d2a2"}
        };
    }
}
