/*
 * Opens an OLE DB connection from a connection string and lists its tables from the provider's
 * schema; Connect must succeed before GetTables, which uses the stored connection.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;

namespace DatabaseScriptGenerator
{
	public class DatabaseConnection : IDatabaseConnection
	{
		OleDbConnection _connection;

		public void Connect(string strConnectionString)
		{
			try
			{
				_connection=new OleDbConnection(strConnectionString);
				_connection.Open();
			}
			catch(OleDbException ex)
			{
				MessageBox.Show(ex.Message);
				// The message is shown, then rethrown so callers still see the failure.
				throw;
			}
		}

		public string[] GetDatabases()
		{
			return null;		
		}

		public void ConnectToDatabase(string strDatabase)
		{

		}

		public string[] GetTables()
		{
			// The fourth restriction, table type, keeps only rows of type TABLE.
			System.Data.DataTable dt=_connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new Object[] {null, null, null, "TABLE"});
			string[] tablesNames=new string[dt.Rows.Count];
			int index=0;
			foreach(System.Data.DataRow row in dt.Rows)
				tablesNames[index++]=row["TABLE_NAME"].ToString();

			return tablesNames;
		}
	}
}
