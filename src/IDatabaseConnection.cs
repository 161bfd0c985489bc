namespace DatabaseScriptGenerator
{
	public interface IDatabaseConnection
	{
		void Connect(string strConnectionString);
		string[] GetDatabases();
		void ConnectToDatabase(string strDatabase);
		string[] GetTables();
	}
}
