/*
 * Stores session summaries as JSON rows, reading one back by id or deleting it.
 */
using AutoMapper;
using NeoNatalie.Live.Services;
using NewbornTraining.Common.Models.Records;
using System;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Storage.Local
{
    public class SessionRepository : GenericRepository<SessionSummary, SessionDbo>
    {
        public SessionRepository(AppSettings appSettings, MappingService mappingService) : base(appSettings, mappingService)
        {
        }

        protected override Guid GetId(SessionSummary session)
        {
            return session.SessionId;
        }

        public async Task<SessionSummary> GetSummaryById(Guid sessionId)
        {
            SessionDbo sessionDbo = await GetById(sessionId);
            // Deserializes the stored JSON into a new SessionSummary on each call.
            return sessionDbo.Instance;
        }

        public Task DeleteSessionById(Guid sessionId)
        {
            // Matches the row key Id, which holds the summary's SessionId.
            return RemoveWhere(i => i.Id == sessionId);
        }
    }
}
