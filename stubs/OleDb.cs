// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0) of System.Data.OleDb, which
// can't be had here (no Windows). The database that Data Source names is an SQLite file,
// opened through the DAO stand-in; only the members that the program calls are here.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		private string _strFileName;
		private DAO.Database _database;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder=new DbConnectionStringBuilder();
			builder.ConnectionString=connectionString;
			_strFileName=(builder.ContainsKey("Data Source")?(string)builder["Data Source"]:"");
		}

		public void Open()
		{
			if(0==_strFileName.Length)
				throw new OleDbException("No database file name was given.");
			if(!File.Exists(_strFileName))
				throw new OleDbException("Could not find file '" + Path.GetFullPath(_strFileName) + "'.");
			try
			{
				_database=new DAO.Database(_strFileName);
			}
			catch(SqliteException ex)
			{
				// a file that is no database
				throw new OleDbException("Could not open '" + _strFileName + "': " + ex.Message);
			}
		}

		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			// a row for each of the user's tables: restrictions[3] is "TABLE", the one type that
			// the program asks for
			DataTable dt=new DataTable();
			dt.Columns.Add("TABLE_NAME");
			foreach(string strName in _database.GetTableNames())
				dt.Rows.Add(strName);
			return dt;
		}
	}

	public sealed class OleDbSchemaGuid
	{
		public static readonly Guid Tables=Guid.NewGuid();
	}

	public class OleDbException : Exception
	{
		public OleDbException(string message) : base(message)
		{
		}
	}
}
