namespace DatabaseScriptGenerator
{
	public interface IDatabaseHandler
	{
		void Initialize();
		void OpenDatabases();
		void DisplayDatabaseChanges();
		void ScriptDatabaseChanges();
	}
}
