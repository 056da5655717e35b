/*
 * Stamps the current user as owner on a session summary and stores it through the session
 * repository.
 */
using System.Threading.Tasks;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Storage.Local;

namespace NeoNatalie.Live.Services;

public class SessionService
{
    private readonly AppSettings _appSettings;
    private readonly SessionRepository _sessionRepository;

    public SessionService(SessionRepository sessionRepository, AppSettings appSettings)
    {
        (_sessionRepository, _appSettings) = (sessionRepository, appSettings);
    }

    public Task<bool> SaveSessionSummary(SessionSummary summary)
    {
        // Changes the caller's summary object, replacing any owner it already had, before it is
        // saved.
        summary.Owner = _appSettings.LastUserId;
        return _sessionRepository.Save(summary);
    }
}
