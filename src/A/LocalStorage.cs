/*
 * Keeps a local SQLite cache keyed by a box identifier (the BoxMac column): downloaded media
 * files, event lists, per-box configuration and cache preferences, project user settings and a
 * MAC-to-UDID map. All access goes through one lazily opened connection held by the private nested
 * Database class. The database work in each method runs under a lock on that connection object, so
 * calls from different threads run one at a time. SetFileName must come before the first call that
 * opens the connection, CheckTables included. Database failures are caught and logged through
 * IrasBasic.Database.LogExeption and the console; reads then fall back to null, zero or an empty
 * list. Media lookups key rows by URL plus an optional snapshot suffix together with the box
 * identifier, and download and store the data on a miss.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

using IrasBasic;
using IrasBasic.Db;

namespace A
{
    /// <summary>
    /// Inside this class, an unqualified Database means the private nested class below, which owns
    /// the connection. IrasBasic.Database is a separate class, used for logging, space checks, the
    /// language string and the library folder.
    /// </summary>
    internal static class LocalStorage
    {
        static object syncObject = new Object();
        internal static void SetFileName(string fileName)
        {
            // Only the nested class's field changes here; no connection is opened.
            Database.FileName = fileName;
        }
        /// <summary>
        /// Runs the schema check for the six stored types in turn, starting with ConfigurationID.
        /// Each checkTableObject call catches its own exceptions, so one failing type does not stop
        /// the later ones.
        /// </summary>
        internal static void CheckTables()
        {
            try
            {
                checkTableObject<ConfigurationID>();
                checkTableObject<FileDBEntry>();
                checkTableObject<IrasProjectUserSettings>();
                checkTableObject<EventInfoDB>();
                checkTableObject<CachePreferences>();
                checkTableObject<MacAndUDIDMap>();
            }
            catch (Exception ex)
            {
                IrasBasic.Database.LogExeption(ex);
                Console.WriteLine(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Compares the public properties of T with the columns SQLite reports for the table named
        /// by T's TableAttribute. It calls CreateTable when any property has no column of the same
        /// name. Names are matched case-sensitively, and table columns with no matching property
        /// are ignored. A type without a TableAttribute gets no table work, because the loop acts
        /// only on that attribute.
        /// </summary>
        private static void checkTableObject<T>()
        {
            try
            {
                // The whole check runs under the connection lock, so no other storage call touches
                // the table while it is being created or changed.
                lock (Database.Connection)
                {

                    // The true argument includes inherited attributes; only a
                    // SQLite.TableAttribute among them leads to any table work.
                    var SQLTableAttributes = typeof(T).GetCustomAttributes(true);
                    Logger.Write(A.LogChannel.Debug, "Checking " + typeof(T).Name);
                    foreach (var sqltabattrib in SQLTableAttributes)
                    {
                        if (sqltabattrib is SQLite.TableAttribute)
                        {

                            var props = typeof(T).GetProperties();

                            // GetTableInfo returns one entry per existing column, or none when the
                            // table does not exist yet, which is how an absent table is detected
                            // below.
                            var getCurrentColumnsInObject = Database.Connection.GetTableInfo((sqltabattrib as SQLite.TableAttribute).Name);
                            // An empty column list means no table of that name exists.
                            // ConfigurationID is then created directly, and the break leaves the
                            // attribute loop so the property comparison is skipped. Any other type
                            // falls through, fails the lookup for its first property and is
                            // created there.
                            if (getCurrentColumnsInObject.Count == 0)
                            {
                                if (typeof(T).Name == "ConfigurationID")
                                {
                                    Database.Connection.DropTable<T>();
                                    // BoxMac is its key; ImplicitPK would make ID a second primary key and the table would fail.
                                    Database.Connection.CreateTable<T>();
                                    break;
                                }
                            }

                            // At most one CreateTable call is made per type, at the first property
                            // that has no column; the break skips the remaining properties.
                            foreach (var prop in props)
                            {
                                Logger.Write(A.LogChannel.Debug, "Properties: " + prop.Name + "\n");
                                var bFound = false;
                                foreach (var objectcolumn in getCurrentColumnsInObject)
                                {
                                    if (prop.Name == objectcolumn.Name)
                                    {
                                        Logger.Write(A.LogChannel.Debug, "Column name match.");
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound)
                                {
                                    Logger.Write(A.LogChannel.Debug, "Column not found on data object, rebuilding table object, losing data.");
                                    Database.Connection.CreateTable<T>(CreateFlags.ImplicitPK);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IrasBasic.Database.LogExeption(ex);
                Console.WriteLine(ex.Message + ex.StackTrace);
            }
        }



        /// <summary>
        /// Returns the cached row for sURL (plus a snapshot suffix) and the project's box. It
        /// downloads snapshotURL and stores the result when the row is missing, has null Data, or
        /// snapshotURL equals Defaults.JPSnapshotReplacementString, but only when
        /// bDownloadIfNecessary is true. It returns null for an empty sURL, or when nothing is
        /// stored and no download succeeds. The lock is held only for the lookup, not for the
        /// download.
        /// </summary>
        internal static FileDBEntry GetFileIfNeeded(IrasProject projectRef, string sURL, bool bDownloadIfNecessary, string snapshotURL)
        {
            if (string.IsNullOrEmpty(sURL)) return null;
            FileDBEntry dbFileEntry = null;
            string sSnapshotSuffix = string.Empty;
            // The suffix keeps photo and video snapshots of the same sURL in separate rows. A
            // snapshotURL containing both markers gets the photo suffix, because that test comes
            // first; one with neither uses sURL alone. snapshotURL must not be null, since it is
            // read here outside any try block.
            if (snapshotURL.Contains("photo=snapshot"))
            {
                sSnapshotSuffix = Defaults.PhotoSnapshotSuffix;
            }
            else if (snapshotURL.Contains("video=snapshot"))
            {
                sSnapshotSuffix = Defaults.VideoSnapshotSuffix;
            }

            lock (Database.Connection)
            {
                try
                {
                    // The key is the suffixed URL plus UserSettings.BoxIdentifier, the same pair
                    // used when a download is stored below, so a later call finds that row. A
                    // query failure leaves dbFileEntry null, which the next step treats as a miss.
                    dbFileEntry = Database.Connection.CreateCommand("SELECT * FROM [FileStore] WHERE [Url]=? AND [BoxMac]=?", sURL + sSnapshotSuffix, projectRef.UserSettings.BoxIdentifier).ExecuteQuery<FileDBEntry>().FirstOrDefault<FileDBEntry>();
                    Logger.Write(A.LogChannel.Debug, "Retrieved file entry for: " + sURL);
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + "," + ex.StackTrace + "\n" + sURL + "\n" + projectRef.UserSettings.BoxIdentifier + "\n" + projectRef.ProjectName);
                }
            }

            // Example: with bDownloadIfNecessary true, a row whose Data is null is refetched. A
            // row with data is returned as it is, unless snapshotURL is the replacement string,
            // which forces a fresh download. With bDownloadIfNecessary false, the lookup result is
            // returned untouched, even when it is null.
            if ((snapshotURL.Equals(Defaults.JPSnapshotReplacementString) || dbFileEntry == null || dbFileEntry.Data == null) && bDownloadIfNecessary)
            {
                try
                {
                    // Only values starting with "http" are fetched, which also covers https, and
                    // the test is case-sensitive. Any other value leaves the lookup result
                    // unchanged.
                    if (snapshotURL.StartsWith("http"))
                    {
                        var data = projectRef.WebAccess.GetImageSynchronous(snapshotURL, 0);
                        if (data != null)
                        {
                            Logger.Write(A.LogChannel.Debug, "Downloaded file entry for: " + snapshotURL + ", storing in database.");
                            // The new entry is returned even when StoreFile drops it for lack of
                            // space, so the caller still gets the downloaded data.
                            dbFileEntry = new FileDBEntry(sURL + sSnapshotSuffix, projectRef.UserSettings.BoxIdentifier, data);
                            LocalStorage.StoreFile(dbFileEntry, projectRef);
                        }
                        else
                        {
                            // After a failed download, the method returns whatever the lookup
                            // found, which may be null or a row without data.
                            Logger.Write(A.LogChannel.Debug, "Could not download " + snapshotURL + ".");
                        }
                    }
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
            return dbFileEntry;
        }

        /// <summary>
        /// Background-task form of GetFileIfNeeded. Unlike GetFileIfNeeded, an existing row with
        /// null Data is not refetched here.
        /// </summary>
        internal static async Task<FileDBEntry> GetFileIfNeededAsync(IrasProject projectRef, string sURL, bool bDownloadIfNecessary, string snapshotURL)
        {
            if (string.IsNullOrEmpty(sURL)) return null;
            // The body runs in a task started by Task.Factory.StartNew, and the method awaits it.
            // The empty-sURL check above returns before any task is created, and the lock is taken
            // inside the task.
            return await Task.Factory.StartNew<FileDBEntry>(() =>
            {
                FileDBEntry dbFileEntry = null;
                string sSnapshotSuffix = string.Empty;
                if (snapshotURL.Contains("photo=snapshot"))
                {
                    sSnapshotSuffix = Defaults.PhotoSnapshotSuffix;
                }
                else if (snapshotURL.Contains("video=snapshot"))
                {
                    sSnapshotSuffix = Defaults.VideoSnapshotSuffix;
                }

                lock (Database.Connection)
                {
                    try
                    {
                        dbFileEntry = Database.Connection.CreateCommand("SELECT * FROM [FileStore] WHERE [Url]=? AND [BoxMac]=?", sURL + sSnapshotSuffix, projectRef.UserSettings.BoxIdentifier).ExecuteQuery<FileDBEntry>().FirstOrDefault<FileDBEntry>();
                        Logger.Write(A.LogChannel.Debug, "Retrieved file entry for: " + sURL);
                    }
                    catch (Exception ex)
                    {
                        IrasBasic.Database.LogExeption(ex);
                        Console.WriteLine(ex.Message + "," + ex.StackTrace + "\n" + sURL + "\n" + projectRef.UserSettings.BoxIdentifier + "\n" + projectRef.ProjectName);
                    }
                }

                if ((snapshotURL.Equals(Defaults.JPSnapshotReplacementString) || dbFileEntry == null) && bDownloadIfNecessary)
                {
                    try
                    {
                        if (snapshotURL.StartsWith("http"))
                        {
                            Logger.Write(A.LogChannel.Debug, "Downloaded file entry for: " + snapshotURL + ", storing in database.");
                            var data = projectRef.WebAccess.GetImageSynchronous(snapshotURL, 0);
                            if (data != null)
                            {
                                Logger.Write(A.LogChannel.Debug, "Downloaded file entry for: " + snapshotURL + ", storing in database.");
                                dbFileEntry = new FileDBEntry(sURL + sSnapshotSuffix, projectRef.UserSettings.BoxIdentifier, data);
                                LocalStorage.StoreFile(dbFileEntry, projectRef);
                            }
                            else
                            {
                                Logger.Write(A.LogChannel.Debug, "Could not download " + snapshotURL + ".");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IrasBasic.Database.LogExeption(ex);
                        Console.WriteLine(ex.Message + ex.StackTrace);
                    }
                }
                return dbFileEntry;
            });
        }

        /// <summary>
        /// Stores an entry only while Database.FreeSpace() exceeds Database.TotalSpace(); otherwise the entry is
        /// dropped without error and the size counter is unchanged.
        /// </summary>
        internal static void StoreFile(FileDBEntry f, IrasProject currentProjectRef)
        {
            if (IrasBasic.Database.FreeSpace() > IrasBasic.Database.TotalSpace())
            {


                lock (Database.Connection)
                {
                    try
                    {
                        // These column names differ in case from the lookup query, but SQLite
                        // matches column names without regard to case. ExecuteScalar<string>
                        // yields null when no row matches; TryParse then leaves 0 and the insert
                        // branch is taken. An unparsable value is treated the same way.
                        var sItemInDB = Database.Connection.CreateCommand("SELECT rowid FROM [FileStore] WHERE [URL]=? AND [BoxMAC]=?", f.Url, f.BoxMac).ExecuteScalar<string>();
                        var iMatches = 0L;
                        Int64.TryParse(sItemInDB, out iMatches);
                        if (iMatches == 0)
                        {
                            Database.Connection.Insert(f);
                        }
                        else
                        {
                            // A stored pair gets the new data, so a refetch replaces a stale or
                            // empty row.
                            f.ID = (int)iMatches;
                            // Update finds the row by the entity's primary key, which is why ID is
                            // first set to the matched rowid.
                            Database.Connection.Update(f);
                        }
                        // Runs only after a successful write. The counter grows by the new data
                        // length on both insert and update, with no subtraction for a replaced
                        // row; CachedFileSize recomputes the total from the stored rows.
                        currentProjectRef.CachedMediaFileSize += f.Data.Length;
                    }
                    catch (Exception ex)
                    {
                        IrasBasic.Database.LogExeption(ex);
                        Console.WriteLine(ex.Message, ex.StackTrace);
                    }
                }
            }
        }


        /// <summary>
        /// Rewrites a box's stored card ID while keeping its stored route card ID, so the overload
        /// never sees a route change and never purges the cache. Nothing is written when no
        /// configuration row exists for sURL. Example: stored card 3 with route card 7, called with
        /// iCardID 5, leads to UpdateConfiguration(sURL, 5, 7, ...). That call updates the row from
        /// (sURL, 5, 7).
        /// </summary>
        internal static void UpdateConfiguration(string sURL, int iCardID)
        {
            ConfigurationID currentConfigurationRouteCardID = null;
            lock (Database.Connection)
            {
                try
                {
                    // Get throws when no row has this key. The catch then leaves the value null,
                    // so an unknown box is skipped rather than inserted.
                    currentConfigurationRouteCardID = Database.Connection.Get<ConfigurationID>(sURL);    //get calling card ID
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }


            bool bInProject = false;
            // The overload runs after this method's lock is released and takes the lock again
            // itself; its bInProject result is discarded.
            if (currentConfigurationRouteCardID != null) UpdateConfiguration(sURL, iCardID, currentConfigurationRouteCardID.RouteCardID, out bInProject);//if we have an entry, we have something we need to do something with (instance of cacheing or on the same card call)
        }

        /// <summary>
        /// Returns the sum of LENGTH(Data) over every FileStore row of the project's box. SUM over
        /// no rows yields NULL, which comes back as a null string that TryParse turns into 0. A
        /// query failure also returns 0.
        /// </summary>
        internal static long CachedFileSize(IrasProject currentProjectRef)
        {
            lock (Database.Connection)
            {
                try
                {
                    var dbSize = Database.Connection.CreateCommand("SELECT SUM (LENGTH (Data)) FROM [FileStore] WHERE BoxMAC = ?", currentProjectRef.BoxIdentifier).ExecuteScalar<string>();

                    var iMatches = 0L;
                    Int64.TryParse(dbSize, out iMatches);

                    return iMatches;
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine("Failed During DB Calculations: " + ex.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Deletes every stored file and event of the project's box and zeroes its size counter;
        /// configuration, cache preference and device rows stay. No transaction wraps the steps, so
        /// if the event delete fails, the files are already gone and the counter is already 0.
        /// </summary>
        internal static void ClearProjectCache(IrasProject currentProjectRef)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.CreateCommand("DELETE FROM [FileStore] WHERE BoxMAC = ?", currentProjectRef.BoxIdentifier).ExecuteNonQuery();
                    currentProjectRef.CachedMediaFileSize = 0;
                    Database.Connection.CreateCommand("DELETE FROM [EventStore] WHERE [BoxMac] = ?", currentProjectRef.BoxIdentifier).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }

        }
        /// <summary>
        /// Same deletion as ClearProjectCache for a bare box identifier, with no project counter to reset.
        /// </summary>
        internal static void ClearBoxCache(string sBoxMac)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.CreateCommand("DELETE FROM [FileStore] WHERE BoxMAC = ?", sBoxMac).ExecuteNonQuery();
                    Database.Connection.CreateCommand("DELETE FROM [EventStore] WHERE [BoxMac] = ?", sBoxMac).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }

        }


        /// <summary>
        /// Records the card and route card a box was last loaded with, and sets bInProject true
        /// only when a stored row had a different route card. In that case every FileStore and
        /// EventStore row of the box is deleted first. The row is then inserted if absent, or
        /// rewritten from the arguments when its ID or route card differs; matching values cause no
        /// write. Example: stored card 3 and route card 7, called with 4 and 9, purges the box's
        /// files and events, sets bInProject true and updates the row from (sURL, 4, 9).
        /// </summary>
        internal static void UpdateConfiguration(string sURL, int iCardID, int iCallingCard, out bool bInProject)
        {
            lock (Database.Connection)
            {
                ConfigurationID currentConfigurationRouteCardID = null;
                bInProject = false;
                try
                {
                    // sURL is the box identifier matched against BoxMAC. This rowid probe comes
                    // before Get because Get throws when nothing matches.
                    var configCardCheck = Database.Connection.CreateCommand("SELECT rowid FROM [ConfigurationID] WHERE BoxMAC = ?", sURL).ExecuteScalar<string>();
                    var iMatches = 0L;
                    Int64.TryParse(configCardCheck, out iMatches);

                    if (iMatches > 0)   //if we have any entry for this sURL
                    {
                        currentConfigurationRouteCardID = Database.Connection.Get<ConfigurationID>(sURL);    //get calling card ID


                        if (currentConfigurationRouteCardID.RouteCardID != iCallingCard)
                        {
                            bInProject = true;
                            //different calling card id: from different calling cards we have loaded a different project
                            //this invalidates the database cache because we had started in card A and gone to card B, etc.
                            //calling card will never change if within the project

                            //ALERT NOTICE: THIS WILL DELETE **ALL** cache entries for a given project whenever the project changes outside of route cards! use with caution!

                            Database.Connection.CreateCommand("DELETE FROM [FileStore] WHERE BoxMAC = ?", sURL).ExecuteNonQuery();
                            Database.Connection.CreateCommand("DELETE FROM [EventStore] WHERE [BoxMac] = ?", sURL).ExecuteNonQuery();

                        }
                    }
                    // The value is null here only when no row was found above, so a missing row
                    // always reaches the insert branch.
                    if (currentConfigurationRouteCardID == null || (currentConfigurationRouteCardID.ID != iCardID || currentConfigurationRouteCardID.RouteCardID != iCallingCard))//if no entry or the card isn't in the file store
                    {
                        // Only the row count is used: zero leads to Insert, exactly one to Update
                        // by key, and more than one to no write.
                        var Query = Database.Connection.Query<ConfigurationID>("SELECT rowid FROM [ConfigurationID] WHERE BoxMAC = ?", sURL);
                        if (Query != null)
                        {
                            if (Query.Count == 0)    //if no configuration is set
                            {
                                Database.Connection.Insert(new ConfigurationID(sURL, iCardID, iCallingCard));   //config card store
                            }
                        }
                        if (Query != null)
                        {
                            if (Query.Count == 1)
                            {
                                Database.Connection.Update(new ConfigurationID(sURL, iCardID, iCallingCard)); //config card update
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns, as a new list, the events stored for the box whose Server column contains the
        /// string from IrasBasic.Database.PhoneLanguage(). A null or empty box identifier, or a
        /// failing query, gives an empty list. LIKE with % on both sides matches that text anywhere
        /// in Server, ignoring ASCII case.
        /// </summary>
        internal static List<EventInfo> LoadEvents(string sBoxMac)
        {
            lock (Database.Connection)
            {
                List<EventInfo> eventInfoList = new List<EventInfo>();
                if (sBoxMac != null) if (sBoxMac != string.Empty)
                {
                    try
                    {
                        string query = "SELECT * FROM [EventStore] WHERE [BoxMac] = ? AND [Server] LIKE ?";
                        var dbItems = Database.Connection.Query<EventInfoDB>(query, sBoxMac, "%" + IrasBasic.Database.PhoneLanguage() + "%");
                        // The EventInfoDB rows are added to a List<EventInfo>, so callers receive
                        // them through EventInfo.
                        eventInfoList.AddRange(dbItems);
                    }
                    catch (Exception ex)
                    {
                        IrasBasic.Database.LogExeption(ex);
                        Logger.Write(A.LogChannel.Error, ex.ToString());
                    }
                }
                return eventInfoList;
            }
        }

        /// <summary>
        /// Replaces the stored copy of one event. Rows for the same box and language whose EventID
        /// matches eventInfo.OrderID are deleted, then a new EventInfoDB row tagged with the
        /// language is inserted. The delete runs before BeginTransaction, so Rollback after a
        /// failed insert does not restore the old row. LIKE compares EventID ignoring ASCII case,
        /// and any % or _ in OrderID acts as a wildcard.
        /// </summary>
        internal static void StoreEvent(string sBoxMac, EventInfo eventInfo)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.CreateCommand("DELETE FROM [EventStore] WHERE [BoxMac] = ? AND [Server] LIKE ? AND [EventID] LIKE ?", sBoxMac, "%" + IrasBasic.Database.PhoneLanguage() + "%", eventInfo.OrderID).ExecuteNonQuery();
                    var eventMapObject = new EventInfoDB(eventInfo, sBoxMac, IrasBasic.Database.PhoneLanguage());

                    Database.Connection.BeginTransaction();
                    Database.Connection.Insert(eventMapObject);
                    Database.Connection.Commit();
                }
                catch (Exception ex)
                {
                    Database.Connection.Rollback();
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Removes the box's events for every language, whereas StoreEvent and LoadEvents filter by
        /// the current language string.
        /// </summary>
        internal static void DeleteEvents(string sBoxMac)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.CreateCommand("DELETE FROM [EventStore] WHERE [BoxMac] = ?", sBoxMac).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }






        /// <summary>
        /// Reads every settings row with no filter. On failure, the empty list created first is
        /// returned, so callers never get null.
        /// </summary>
        internal static List<IrasProjectUserSettings> LoadUserSettings()
        {
            lock (Database.Connection)
            {
                var storedProjectSettingsToFillWith = new List<IrasProjectUserSettings>();
                try
                {
                    storedProjectSettingsToFillWith = new List<IrasProjectUserSettings>(Database.Connection.Table<IrasProjectUserSettings>().ToArray());//gets all objects in table, no limits
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + "," + ex.StackTrace);
                    IrasBasic.Database.LogExeption(ex);
                }
                return storedProjectSettingsToFillWith;
            }
        }

        /// <summary>
        /// Replaces the whole settings table with the given list inside one transaction: drop,
        /// recreate with ImplicitPK, then insert all. SQLite DDL takes part in transactions, so
        /// Rollback after a failure restores the previous table and rows. An empty list leaves an
        /// empty table.
        /// </summary>
        internal static void SaveUserSettings(List<IrasProjectUserSettings> list)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.BeginTransaction();
                    Database.Connection.DropTable<IrasProjectUserSettings>();
                    Database.Connection.CreateTable<IrasProjectUserSettings>(CreateFlags.ImplicitPK);
                    // Passing false keeps the inserts inside the transaction opened above, instead
                    // of asking InsertAll to run its own.
                    Database.Connection.InsertAll(list, false);
                    Database.Connection.Commit();
                }
                catch (Exception ex)
                {
                    Database.Connection.Rollback();
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }
        /// <summary>
        /// Writes one settings object over the stored row with the same primary key. Update changes
        /// only existing rows, so an object with no stored row is not added.
        /// </summary>
        internal static void UpdateUserSettings(IrasProjectUserSettings settings)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.BeginTransaction();
                    Database.Connection.Update(settings);
                    Database.Connection.Commit();
                }
                catch (Exception ex)
                {
                    Database.Connection.Rollback();
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns the CacheStore row for the box, or null. The rowid probe comes first because Get
        /// throws when the key is absent. A failure in either query also returns null.
        /// </summary>
        internal static CachePreferences GetCachePreferences(string sBoxUrl)
        {
            lock (Database.Connection)
            {
                CachePreferences cachePreferences = null;
                try
                {
                    var query = Database.Connection.CreateCommand("SELECT rowid FROM [CacheStore] WHERE [BoxMAC] = ?", sBoxUrl).ExecuteScalar<string>();
                    var matches = 0L;
                    Int64.TryParse(query, out matches);
                    if (matches != 0)
                    {
                        cachePreferences = Database.Connection.Get<CachePreferences>(sBoxUrl);
                    }
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
                return cachePreferences;
            }
        }


        /// <summary>
        /// Replaces the preferences of cacheResult's box by deleting its row and inserting the new
        /// one. No transaction wraps the pair, so a failed insert leaves the box with no stored
        /// preferences.
        /// </summary>
        internal static void SetCachePreferences(CachePreferences cacheResult)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.CreateCommand("DELETE FROM [CacheStore] WHERE [BoxMAC] = ?", cacheResult.BoxMac).ExecuteNonQuery();
                    Database.Connection.Insert(cacheResult);
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Deletes the stored file row for one URL and box, and returns at once for an empty URL.
        /// The URL is matched as given, so a snapshot row is reached only with its suffixed URL.
        /// Get with a predicate throws when nothing matches, so a missing row ends in the catch and
        /// is logged as an error. CachedMediaFileSize is not reduced.
        /// </summary>
        internal static void DeleteCachedFile(string sURL, string sBoxMac)
        {
            if (string.IsNullOrEmpty(sURL)) return;
            lock (Database.Connection)
            {
                try
                {
                    var dbFileEntry = Database.Connection.Get<FileDBEntry>(f => f.Url == sURL && f.BoxMac == sBoxMac);
                    if (dbFileEntry != null)
                    {
                        Database.Connection.Delete(dbFileEntry);
                    }
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Logger.Write(A.LogChannel.Error, "Could not remove file entry: " + ex);
                }
            }
        }



        /// <summary>
        /// Returns the UDID row stored for a box, or null when none is stored or reading fails.
        /// </summary>
        internal static MacAndUDIDMap GetDevice(string sBoxMac)
        {
            lock (Database.Connection)
            {
                try
                {
                    // Find looks up by primary key and returns null when the key is absent,
                    // whereas Get throws.
                    return Database.Connection.Find<MacAndUDIDMap>(sBoxMac);
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
                return null;
            }
        }

        /// <summary>
        /// Stores the UDID for a box; the MAC is the key, so an earlier row of that box is replaced.
        /// </summary>
        internal static void SetDevice(MacAndUDIDMap device)
        {
            lock (Database.Connection)
            {
                try
                {
                    Database.Connection.InsertOrReplace(device);
                }
                catch (Exception ex)
                {
                    IrasBasic.Database.LogExeption(ex);
                    Console.WriteLine(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Holds the single SQLite connection that every LocalStorage method uses and locks on.
        /// </summary>
        private sealed class Database
        {
            /// <summary>
            /// Created on the first read of Connection and kept afterwards; nothing in this class
            /// closes or replaces it.
            /// </summary>
            static SQLite.SQLiteConnection connection;

            /// <summary>
            /// Must be set through SetFileName before the first Connection access; later changes have no
            /// effect once the connection exists.
            /// </summary>
            public static string FileName = "";

            /// <summary>
            /// LocalStorage locks on the object this getter returns, so the getter creates the
            /// connection on demand before any lock can be taken.
            /// </summary>
            public static SQLite.SQLiteConnection Connection
            {
                get
                {
                    if (connection == null)
                    {
                        // An empty FileName falls back to the default database file in the Database.LibraryPath
                        // folder.
                        var filename = (FileName.Length == 0 ? "IrasCacheDB.db3" : FileName);
                        // FullMutex opens the connection in SQLite's serialized threading mode.
                        // ReadWrite together with Create makes the file if it does not exist, and
                        // the final true stores DateTime values as ticks.
                        connection = new SQLite.SQLiteConnection(System.IO.Path.Combine(IrasBasic.Database.LibraryPath, filename), SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create, true);
                    }
                    return connection;
                }
            }
        }
    }
}
