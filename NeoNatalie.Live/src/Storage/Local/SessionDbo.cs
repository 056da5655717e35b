/*
 * Sessions table row holding a whole SessionSummary as JSON.
 */
using NewbornTraining.Common.Models.Records;
using SQLite;

namespace NeoNatalie.Live.Storage.Local
{
    [Table("Sessions")]
    public class SessionDbo : BlobDbo<SessionSummary>
    {
    }
}
