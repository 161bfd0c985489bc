using System;

namespace DatabaseScriptGenerator
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			IDatabaseHandler databaseHandler=new AccessDatabaseHandler();
			try
			{
				databaseHandler.Initialize();
				databaseHandler.OpenDatabases();
				databaseHandler.ScriptDatabaseChanges();
			}
			catch(Exception)
			{
				// the handler throws to end a run: a cancelled dialog, a 'no' to continue
				// or a failed connect that was already shown, so end quietly
			}
		}
	}
}
