/*
 * Contract for a user-written scenario: title, text, its own id and an owner id.
 */
using System;

namespace NewbornTraining.Common.Models.Interfaces
{
    public interface IScenarioDescription
    {
        string Title { get; set; }
        string Text { get; set; }
        Guid UserScenarioId { get; set; }
        Guid Owner { get; set; }
    }
}
