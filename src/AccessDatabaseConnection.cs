/*
 * Implements the connection interface with empty bodies: the connect methods do nothing and both
 * array getters return null.
 */
using System.Windows.Forms;
using System.Data.OleDb;

namespace DatabaseScriptGenerator
{
	public class AccessDatabaseConnection : IDatabaseConnection
	{
		public void Connect(string strConnectionString)
		{
			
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
			return null;
		}
	}
}
