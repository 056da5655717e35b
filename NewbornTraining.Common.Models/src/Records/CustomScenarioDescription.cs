/*
 * A user-defined scenario description. Each new instance gets a fresh random UserScenarioId, which
 * remains settable. Created and DisabledTime stay null until assigned.
 */
using System;
using NewbornTraining.Common.Models.Interfaces;

namespace NewbornTraining.Common.Models.Records
{
    public class CustomScenarioDescription : IScenarioDescription
    {
        public CustomScenarioDescription()
        {
            UserScenarioId = Guid.NewGuid();
        }
        public Guid UserScenarioId { get; set; }
        public Guid Owner { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }
        public DateTimeOffset? Created { get; set; }
        public DateTimeOffset? DisabledTime { get; set; }
    }
}
