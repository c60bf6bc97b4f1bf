// A plain stand-in for SQL Server Compact's provider (System.Data.SqlServerCe), whose engine is
// native Windows code that no package registry serves. It holds only the members that Utils calls,
// with no engine behind them: opening a connection or running a command throws
// NotSupportedException.
namespace System.Data.SqlServerCe
{
    public class SqlCeConnection
    {
        public string ConnectionString { get; set; }

        public void Open()
        {
            throw new NotSupportedException("SQL Server Compact is not available: this is a stand-in with no engine.");
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand();
        }
    }

    public class SqlCeCommand
    {
        public string CommandText { get; set; }

        public SqlCeDataReader ExecuteReader()
        {
            throw new NotSupportedException("SQL Server Compact is not available: this is a stand-in with no engine.");
        }
    }

    public class SqlCeDataReader
    {
    }
}
