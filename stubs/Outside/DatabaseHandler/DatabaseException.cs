// Stand-in for the outside database error (DatabaseHandler.DatabaseException).
using System;

namespace DatabaseHandler
{
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
