// Stand-in for the outside feature-type database (DatabaseHandler.SqliteDatabaseHandler), on the
// System.Data.SQLite package. The database is made in memory from the schema file that ships
// with the library (FeatureTypes.sql beside it); a host may point SchemaFile at another schema.
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DatabaseHandler
{
    public sealed class SqliteDatabaseHandler
    {
        private static readonly object InstanceLock = new object();
        private static SqliteDatabaseHandler _instance;

        private readonly object _connectionLock = new object();
        private readonly string _schemaFile;
        private readonly SQLiteConnection _connection;

        private SqliteDatabaseHandler(string schemaFile)
        {
            // A missing schema file throws FileNotFoundException.
            var schema = File.ReadAllText(schemaFile);
            _schemaFile = schemaFile;
            _connection = new SQLiteConnection("Data Source=:memory:");
            _connection.Open();
            using (var command = new SQLiteCommand(schema, _connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The schema the database is made from; by default FeatureTypes.sql beside the library.</summary>
        public static string SchemaFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "FeatureTypes.sql");

        /// <summary>The database of the current SchemaFile, made on first use.</summary>
        public static SqliteDatabaseHandler Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null || _instance._schemaFile != SchemaFile)
                    {
                        _instance = new SqliteDatabaseHandler(SchemaFile);
                    }

                    return _instance;
                }
            }
        }

        /// <summary>Throws SQLiteException when the database can't be reached or has no feature-type table.</summary>
        public void ValidateDatabaseConnection()
        {
            lock (_connectionLock)
            {
                if (_connection.State != ConnectionState.Open)
                {
                    _connection.Open();
                }

                using (var command = new SQLiteCommand("SELECT count(*) FROM FeatureType", _connection))
                {
                    command.ExecuteScalar();
                }
            }
        }

        /// <summary>Every row of the feature-type table.</summary>
        public DataTable GetFeatureTypeByFeatures()
        {
            lock (_connectionLock)
            {
                var table = new DataTable("FeatureType");
                using (var adapter = new SQLiteDataAdapter("SELECT * FROM FeatureType", _connection))
                {
                    adapter.Fill(table);
                }

                return table;
            }
        }
    }
}
