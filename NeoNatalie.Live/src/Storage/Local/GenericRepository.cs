/*
 * Stores domain objects of type T in a local SQLite table of row type TD and tracks whether each
 * row still needs to be sent to the cloud. Objects are converted to and from rows by
 * MappingService, and each row's CloudStatus and timestamps are set here rather than by callers.
 * Save inserts new rows as NotPosted or updates existing ones, while MarkSynced,
 * OverrideWithRemoteData, OverrideOwner and Disable move rows between states. A sync process can
 * then fetch rows by status. Every instance connects to the same database file, and the
 * constructor creates the TD table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using NeoNatalie.Live.Services;
using NewbornTraining.Common.Models;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Interfaces;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace NeoNatalie.Live.Storage.Local
{
	public class GenericRepository<T, TD> where TD : class, IStorageStatus, new()
    {
	    private readonly SQLiteAsyncConnection _connection;

	    protected readonly AppSettings AppSettings;
		private readonly MappingService _mappingService;
		
	    protected GenericRepository(AppSettings appSettings, MappingService mappingService)
	    {
		    AppSettings = appSettings;
		    _mappingService = mappingService;
		    _connection = MakeConnection();
		    // Blocks until the table exists, so any query made right after construction finds it.
		    _connection.CreateTableAsync<TD>().Wait();
	    }

	    /// <summary>
	    /// The base version throws, so Save works only in subclasses that override this to return
	    /// the row's key.
	    /// </summary>
	    protected virtual Guid GetId(T item) => throw new NotImplementedException();

	    //CORE

	    private static SQLiteAsyncConnection MakeConnection()
	    {
		    var docsDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		    // DateTime values are stored as ticks rather than as text.
		    return new SQLiteAsyncConnection(Path.Combine(docsDir, "local_storage.db3"), storeDateTimeAsTicks: true);
	    }

	    public async Task<bool> Save(T dataset)
		{
			var id = GetId(dataset);
			// FindAsync looks up by primary key, so this needs TD's key to be the Guid that GetId
			// returns.
			var existingDbo = await GetById(id);
			if (existingDbo != null)
				return await Update(existingDbo, dataset);

			await Insert(dataset);
			return true;
		}

	    public Task<List<TD>> GetAll() => _connection.Table<TD>().ToListAsync();

	    /// <summary>
	    /// Returns null when no row has this key.
	    /// </summary>
	    protected Task<TD> GetById(Guid id) => _connection.FindAsync<TD>(id);

	    private async Task Insert(T content)
	    {
		    var dbo = ToDbo(content);
		    dbo.CloudStatus = CloudStatus.NotPosted;
		    dbo.Inserted = Now();
		    await _connection.InsertAsync(dbo);
	    }

	    private async Task<bool> Update(TD existingDbo, T content)
	    {
		    // From the existing row only CloudStatus is carried over. All other columns come from
		    // the newly mapped content.
		    var dbo = ToDbo(content);
		    dbo.Updated = Now();
		    // A record that was already synced becomes UpdatedLocally so the edit is uploaded again,
		    // while NotPosted, UpdatedLocally and Disabled keep their state.
		    dbo.CloudStatus = existingDbo.CloudStatus == CloudStatus.Synced ? CloudStatus.UpdatedLocally : existingDbo.CloudStatus;
		    // UpdateAsync returns the number of rows changed, so this is true only when exactly
		    // one row was written.
		    return await _connection.UpdateAsync(dbo) == 1;
	    }

	    public async Task<bool> OverrideWithRemoteData(T content)
	    {
		    var dbo = ToDbo(content);
		    dbo.Updated = Now();
		    // Server data is taken as already synced, except a record the server reports as
		    // disabled, which is marked Disabled. InsertOrReplace creates the row or
		    // overwrites the local one.
		    dbo.CloudStatus = dbo.Disabled != null ? CloudStatus.Disabled : CloudStatus.Synced;
		    return await _connection.InsertOrReplaceAsync(dbo) == 1;
	    }

	    public async Task<int> OverrideOwner(Guid oldOwner, Guid newOwner)
	    {
		    // Each matching row is changed in memory, then all of them are written in one call.
		    var items = await GetAllWhere(i => i.Owner == oldOwner);

		    foreach (var item in items)
		    {
			    item.Owner = newOwner;
			    // Reassigned rows go back to NotPosted so they are uploaded again under the new
			    // owner. Returns the number of rows updated, which is 0 when no row matches.
			    item.CloudStatus = CloudStatus.NotPosted;
		    }

		    return await _connection.UpdateAllAsync(items);
	    }
	    
	    public Task<List<TD>> GetAllWithCloudStatus(CloudStatus status)
		    => _connection.Table<TD>().Where(s => s.CloudStatus == status).ToListAsync();

	    public async Task<bool> MarkSynced(Guid id)
	    {
		    // An unknown id returns false without writing anything.
		    var dbo = await _connection.FindAsync<TD>(id);
		    if (dbo == null)
			    return false;

		    dbo.Synced = Now();
		    dbo.CloudStatus = CloudStatus.Synced;
		    return await _connection.UpdateAsync(dbo) == 1;
	    }

	    public async Task<bool> Disable(Guid id)
	    {
		    var dbo = await _connection.FindAsync<TD>(id);
		    if (dbo == null)
			    return false;

		    // Sets both the Disabled timestamp and the Disabled status. OverrideWithRemoteData
		    // uses the timestamp to tell disabled rows apart.
		    dbo.Disabled = Now();
		    dbo.CloudStatus = CloudStatus.Disabled;
		    return await _connection.UpdateAsync(dbo) == 1;
	    }

	    public async Task<bool> CanDisable(Guid id)
	    {
		    var dbo = await _connection.FindAsync<TD>(id);
		    if (dbo == null)
			    return false;
		    // Only NotPosted records can be disabled. An unknown id returns false.
		    return dbo.CloudStatus == CloudStatus.NotPosted;
	    }

	    public Task<List<TD>> GetAllWhere(Expression<Func<TD, bool>> predicate)
		    => _connection.Table<TD>().Where(predicate).ToListAsync();

	    public Task<List<TD>> GetAllWhereOrderedDescending(Expression<Func<TD, bool>> predicate)
		    => _connection.Table<TD>().Where(predicate).OrderByDescending(e => e.Inserted).ToListAsync();

	    /// <summary>
	    /// Returns the number of rows deleted.
	    /// </summary>
	    public Task<int> RemoveWhere(Expression<Func<TD, bool>> predicate) => _connection.Table<TD>().DeleteAsync(predicate);

	    private TD ToDbo(T content) => _mappingService.Map<TD>(content);
	    protected T FromDbo(TD dbo) => _mappingService.Map<T>(dbo);
	    
	    /// <summary>
	    /// Uses local time, not UTC, for all of the Inserted, Updated, Synced and Disabled
	    /// timestamps.
	    /// </summary>
	    private DateTime Now() => DateTime.Now;
	}
}
