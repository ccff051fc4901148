using Microsoft.Maui.Storage;
using SQLite;

namespace PelveTra.DataAccess
{
    /// <summary>
    /// Rows of one type kept in the app's local database.
    /// </summary>
    /// <typeparam name="T">stored type</typeparam>
    public interface IBaseRepository<T> where T : new()
    {
        /// <summary>
        /// Gets every row.
        /// </summary>
        List<T> GetItems();

        /// <summary>
        /// Inserts a new row or updates the row the item was read from.
        /// </summary>
        /// <returns>rows written</returns>
        int SaveItem(T item);

        /// <summary>
        /// Saves each item, as SaveItem does, in one transaction.
        /// </summary>
        /// <returns>rows written</returns>
        int SaveAll(IEnumerable<T> items);

        /// <summary>
        /// Deletes every row.
        /// </summary>
        /// <returns>rows deleted</returns>
        int DeleteAll();

        /// <summary>
        /// Deletes the row the item was read from.
        /// </summary>
        /// <returns>rows deleted</returns>
        int DeleteItem(T item);
    }

    /// <summary>
    /// The app's local SQLite database, shared by every repository.
    /// </summary>
    public static class LocalDatabase
    {
        #region Private Members

        private const string DATABASE_FILE_NAME = "PelveTra.db3";

        private static SQLiteConnection connection;

        private static string databasePath;

        #endregion

        /// <summary>
        /// Guards the statements that read and then write.
        /// </summary>
        public static readonly object Locker = new();

        /// <summary>
        /// Gets or sets the database file; by default PelveTra.db3 in the app data folder. Setting
        /// another file makes the repositories use it from their next call.
        /// </summary>
        public static string DatabasePath
        {
            get => databasePath ??= Path.Combine(FileSystem.AppDataDirectory, DATABASE_FILE_NAME);
            set => databasePath = value;
        }

        /// <summary>
        /// Gets the open connection to the database file, opening it on first use.
        /// </summary>
        public static SQLiteConnection Connection
        {
            get
            {
                lock (Locker)
                {
                    var path = DatabasePath;
                    if (connection is null || connection.DatabasePath != path)
                    {
                        connection?.Dispose();
                        connection = new SQLiteConnection(path);
                    }

                    return connection;
                }
            }
        }
    }

    /// <summary>
    /// Repository of one stored type over sqlite-net; its table is created on first use.
    /// </summary>
    /// <typeparam name="T">stored type</typeparam>
    public class BaseRepository<T> : IBaseRepository<T> where T : new()
    {
        #region Private Members

        private SQLiteConnection tableConnection;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the connection, with the table of T created in it.
        /// </summary>
        protected SQLiteConnection Database
        {
            get
            {
                var database = LocalDatabase.Connection;
                if (!ReferenceEquals(database, tableConnection))
                {
                    lock (LocalDatabase.Locker)
                    {
                        database.CreateTable<T>();
                        tableConnection = database;
                    }
                }

                return database;
            }
        }

        #endregion

        #region IBaseRepository

        public List<T> GetItems()
        {
            return Database.Table<T>().ToList();
        }

        public int SaveItem(T item)
        {
            var database = Database;
            lock (LocalDatabase.Locker)
            {
                return Upsert(database, item);
            }
        }

        public int SaveAll(IEnumerable<T> items)
        {
            if (items is null)
            {
                return 0;
            }

            var database = Database;
            var count = 0;
            lock (LocalDatabase.Locker)
            {
                database.RunInTransaction(() =>
                {
                    foreach (var item in items)
                    {
                        count += Upsert(database, item);
                    }
                });
            }

            return count;
        }

        public int DeleteAll()
        {
            return Database.DeleteAll<T>();
        }

        public int DeleteItem(T item)
        {
            return Database.Delete(item);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A row that has no key yet (auto-increment key 0) is inserted, and gets its key; a row
        /// with a key is updated, or inserted again when it was deleted meanwhile.
        /// </summary>
        private static int Upsert(SQLiteConnection database, T item)
        {
            var primaryKey = database.GetMapping<T>().PK;
            if (primaryKey is null)
            {
                return database.Insert(item);
            }

            if (primaryKey.IsAutoInc)
            {
                var key = Convert.ToInt64(primaryKey.GetValue(item));
                return key == 0 ? database.Insert(item) : database.Update(item) > 0 ? 1 : database.Insert(item);
            }

            return database.InsertOrReplace(item);
        }

        #endregion
    }
}
