using System;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Threading;
using DAO;

namespace DatabaseScriptGenerator
{
	public class AccessDatabaseHandler : IDatabaseHandler
	{
		private const string _kstrTableLinkPrefix="zlink_";
		private const string _kstrPrimaryKeysFileName="PrimaryKeys.xml";
		private const string _kstrScriptOutputFileName="SQLScripts.txt";
		private const string _kstrSummaryOutputFileName="Summary.xml";

		private string _strDatabase1=null;
		private string _strDatabase2=null;

		private bool _bConsiderInsertedRows=true;
		private bool _bConsiderDeletedRows=true;
		private bool _bConsiderUpdatedRows=true;
		private bool _bGenerateScriptFile=true;
		private bool _bGenerateSummaryFile=true;

		private StreamWriter _outputScriptsWriter=null;
		private StreamWriter _outputSummaryWriter=null;

		// status display
		private Thread _statusThread=null;
		private StatusDisplayHandler _statusDisplayHandler=null;		


		public void Initialize()
		{
			// nothing to do
		}

		public void OpenDatabases()
		{
			// get the database names
			frmDatabaseNames frmDatabases=new frmDatabaseNames();
			// Cancelling the dialog aborts the whole run by throwing, so the caller must treat
			// this exception as a user cancel.
			if(DialogResult.OK!=frmDatabases.ShowDialog())
				throw new System.Exception("dummy");

			_strDatabase1=frmDatabases.Database1;
			_strDatabase2=frmDatabases.Database2;

			_bConsiderInsertedRows=frmDatabases.ConsiderInsertedRows;
			_bConsiderDeletedRows=frmDatabases.ConsiderDeletedRows;
			_bConsiderUpdatedRows=frmDatabases.ConsiderUpdatedRows;
			_bGenerateScriptFile=frmDatabases.GenerateScriptFile;
			_bGenerateSummaryFile=frmDatabases.GenerateSummaryFile;
		}

		public void DisplayDatabaseChanges()
		{			
		}

		public void ScriptDatabaseChanges()
		{
			// get all the table names
			string[] tablesNames=GetDatabaseConnection(_strDatabase1).GetTables();

			// ask the user to select which tables should be scripted
			frmSelectTables frmTables=new frmSelectTables();
			frmTables.AppendTablesToBeSelected(tablesNames);
			if(DialogResult.OK!=frmTables.ShowDialog())
				throw new System.Exception("dummy");

			string[] selectedTables=frmTables.GetSelectedTables();

			// link selected tables into one db
			LinkTables(selectedTables);

			//display progress bar to indicate the status
			_statusDisplayHandler=new StatusDisplayHandler();	
			_statusThread = new Thread(new ThreadStart(_statusDisplayHandler.ShowStatusDialog));
			_statusThread.Start();
			// The range is 0 to the last index, e.g. 5 selected tables give 0..4. ScriptDatabase
			// advances it by one per table, scripted or skipped.
			_statusDisplayHandler.InitializeProgressBar(0,selectedTables.GetUpperBound(0));			

			try
			{
				// start scripting tables
				ScriptDatabase(selectedTables);
			}
			finally
			{
				// close progress bar
				_statusDisplayHandler.HideStatusDialog();

				// delete linked tables
				DeleteLinkedTables(selectedTables);
			}
		}

		private DatabaseConnection GetDatabaseConnection(string dbName)
		{
			// create dummy dbconnection
			DatabaseConnection connection=new DatabaseConnection();
			connection.Connect("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbName + ";");	

			return connection;
		}

		private void LinkTables(string[] strTablesToBeLinked)
		{
			// open database 01 using DAO
			DBEngine dao = new DBEngineClass();
			Database database01 = dao.OpenDatabase(_strDatabase1,null,false,null);

			string strExceptions="";

			for(long nIndex=0;nIndex<strTablesToBeLinked.Length;nIndex++)
			{
				try
				{
					// Creates a link named zlink_<table> in the first database that points to the
					// same-named table in the second. The later queries compare [table] (first
					// copy) with [zlink_table] (second copy), so this must run before
					// ScriptDatabase.
					database01.TableDefs.Append(database01.CreateTableDef(_kstrTableLinkPrefix+strTablesToBeLinked[nIndex],0,strTablesToBeLinked[nIndex],";DATABASE=" + _strDatabase2));
				}
				catch(System.Exception ex)
				{
					// A failed link is only recorded, so the remaining tables are still linked and
					// the user decides afterwards whether to go on.
					strExceptions+="\n\nTable: [" + strTablesToBeLinked[nIndex] + "]\n\tError: "+ex.Message;
					continue;
				}
			}		
	
			// close databases
			database01.Close();

			if(strExceptions.Length>0)
			{
				// Answering No aborts by throwing, leaving any links already created in the first
				// database.
				if(DialogResult.No==MessageBox.Show("Following exception occured while linking the tables:\n" + strExceptions+"\n\nDo you want to continue?","Exception",MessageBoxButtons.YesNo,MessageBoxIcon.Error))
					throw new System.Exception("dummy");
			}
		}

		private void DeleteLinkedTables(string[] strLinkedTables)
		{
			// open database01 using DAO
			DBEngine dao = new DBEngineClass();
			Database database01 = dao.OpenDatabase(_strDatabase1,null,false,null);			

			// delete linked tables one-by-one
			string strExceptions="";
			for(long nIndex=0;nIndex<strLinkedTables.Length;nIndex++)
			{
				try
				{
					// Removes only the link definition from the first database; the table in the
					// second database is untouched.
					database01.TableDefs.Delete(_kstrTableLinkPrefix+strLinkedTables[nIndex]);
				}
				catch(System.Exception ex)
				{
					strExceptions+="\n\nTable: [" + _kstrTableLinkPrefix + strLinkedTables[nIndex] + "]\n\tError: "+ex.Message;
					continue;
				}
			}

			// close databases
			database01.Close();

			if(strExceptions.Length>0)
			{
				MessageBox.Show("Following exception occured while deleting linked tables:\n" + strExceptions,"Exception",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void ScriptDatabase(string[] strTablesToBeScripted)
		{			
			// open database using DAO
			DBEngine dao = new DBEngineClass();
			Database database = dao.OpenDatabase(_strDatabase1,null,false,null);

			bool bPrimaryKeysXMLInitialized=false;
			PrimaryKeysXMLReader xmlPrimaryKeysReader=new PrimaryKeysXMLReader();
			try
			{
				// The file name is relative, so it is looked up in the current working directory.
				// On failure only key-less tables are affected; they are listed as not scripted.
				xmlPrimaryKeysReader.Initialize(_kstrPrimaryKeysFileName);
				bPrimaryKeysXMLInitialized=true;
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("Following exception occured while loading PrimaryKeys.xml\n\n------------------------------------------------------------------------------------------\n"+ex.Message+"\n------------------------------------------------------------------------------------------","Loading XML",MessageBoxButtons.OK,MessageBoxIcon.Error);					
			}

			// if scripts should be generated, open the output script file for writing
			if(_bGenerateScriptFile)
				_outputScriptsWriter=File.CreateText(_kstrScriptOutputFileName);		

			// if summary should be generated, open the output summary file
			if(_bGenerateSummaryFile)
			{
				_outputSummaryWriter=File.CreateText(_kstrSummaryOutputFileName);		
				// The summary root and tables elements are opened here and closed after the loop,
				// so every table element nests inside them.
				AppendToSummaryFile("<root>");
				AppendToSummaryFile("\t<tables>");
			}

			string strExceptions="";			

			string strTablesWithNoPrimaryKeys="";			

			// script all the tables one-by-one
			for(long nIndex=0;nIndex<strTablesToBeScripted.Length;nIndex++)
			{
				string strTableToBeScripted=strTablesToBeScripted[nIndex];

				// update the task stating that a table is being scripted
				_statusDisplayHandler.UpdateTask("Analyzing: [" + strTableToBeScripted + "]");

				bool bTableElementOpened=false;
				try {
					// get the tabledef for the table to be scripted
					DAO.TableDef tableToBeScripted=database.TableDefs[strTableToBeScripted];
		
					// get the primary keys of the table to be scripted
					string[] vstrPrimaryFields=GetPrimaryKeys(tableToBeScripted);

					// if primary fields are not specified, check the table PrimaryKeys.xml
					if(null==vstrPrimaryFields)
					{
						if(bPrimaryKeysXMLInitialized) 
						{
							vstrPrimaryFields=xmlPrimaryKeysReader.GetPrimaryKeys(strTableToBeScripted);
							if(null==vstrPrimaryFields)
							{								
								strTablesWithNoPrimaryKeys+="[" + strTableToBeScripted + "], ";
								// Tables with no key from the database or the XML are skipped and
								// collected for the report and the optional PrimaryKeys.xml.
								_statusDisplayHandler.ProgressBarIncrement(1);
								continue;								
							}
						}
						else
						{
							strTablesWithNoPrimaryKeys+="[" + strTableToBeScripted + "], ";
							_statusDisplayHandler.ProgressBarIncrement(1);
							continue;
						}						
					}

					// script the insert statements that need to be applied
					// to bring the database up to date
					AppendToSummaryFile("\t\t<table name=\"" + strTableToBeScripted + "\">");
					bTableElementOpened=true;

					if(_bConsiderInsertedRows)
						ScriptInserts(database,strTableToBeScripted,vstrPrimaryFields);
					
					// script the delete statements that need to be applied
					// to bring the database up to date
					if(_bConsiderDeletedRows)
						ScriptDeletes(database,strTableToBeScripted,vstrPrimaryFields);

					// script the update statements that need to be applied
					// to bring the database up to date
					if(_bConsiderUpdatedRows)
						ScriptUpdates(database,strTableToBeScripted,vstrPrimaryFields);

					AppendToSummaryFile("\t\t</table>");
				}				
				catch(System.Exception ex)
				{
					// One failing table is recorded and the loop continues with the next one; its
					// table element, if opened, is closed.
					if(bTableElementOpened)
						AppendToSummaryFile("\t\t</table>");
					strExceptions+="\n\nTable: [" + strTableToBeScripted + "]\n\tError: "+ex.Message;
				}				

				_statusDisplayHandler.ProgressBarIncrement(1);
			}

			// close the opened files
			if(null!=_outputScriptsWriter)			
				_outputScriptsWriter.Close();
			if(null!=_outputSummaryWriter)			
			{
				AppendToSummaryFile("\t</tables>");
				AppendToSummaryFile("</root>");
				_outputSummaryWriter.Close();
			}

			// if the tables do not have primary keys as keys 
			// and not specified into PrimaryKeys.xml
			// display all the tables which were not scripted
			// also generate a PrimaryKeys.xml with all the fields
			// of the tables without primary keys
			if(strTablesWithNoPrimaryKeys.Length>0)
			{
				// The list text has the form "[a], [b], "; GeneratePrimaryKeysXML relies on the
				// brackets to match names.
				if(DialogResult.Yes==MessageBox.Show("Following tables were not scripted since no primary key was available: \n\t" + strTablesWithNoPrimaryKeys + "\n\nPrimaryKeys.xml is used to specify the fields to uniquely identify the rows while scripting the tables not having any prmiary keys. Click 'Yes' if you want to generate an XML file with all fields in a table. Only the tables from selected list not having primary keys will be written to XML. You should modify and retain only the primary fields. Do you want to generate the PrimaryKeys.xml?","Exception",MessageBoxButtons.YesNo,MessageBoxIcon.Error))
				{
					GeneratePrimaryKeysXML(database,strTablesWithNoPrimaryKeys);
				}
			}

			// close the accessed database
			database.Close();

			// show all the exceptions that occured
			if(strExceptions.Length>0)
			{
				MessageBox.Show("Exceptions occured while scripting:\n" + strExceptions,"Exception",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void ScriptInserts(DAO.Database database01, string strSourceTable, string[] vstrPrimaryFields)
		{
			_statusDisplayHandler.AppendCurrentStepStatus("[" + strSourceTable +"] : Analyzing inserts");

			// Selects rows of the second copy (linked table) whose key has no match in the first
			// copy; these are the rows to insert. With keys A and B the condition is
			// tbl2.[A]=tbl1.[A] and tbl2.[B]=tbl1.[B].
			string strSQLForInserted = "select * from [" + _kstrTableLinkPrefix + strSourceTable + "] tbl1 where not exists (select * from [" + strSourceTable + "] tbl2 where (tbl2.[" + vstrPrimaryFields[0] + "]=tbl1.[" + vstrPrimaryFields[0] + "] ";
			for(long primaryField=vstrPrimaryFields.GetLowerBound(0)+1;primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
			{
				strSQLForInserted+= "and tbl2.[" + vstrPrimaryFields[primaryField] + "]=tbl1.[" + vstrPrimaryFields[primaryField] + "] ";
			}
			strSQLForInserted+= "))";
			
			// open a Recordset that consists of all the records that were appended
			// open snapshot recordset if the summary is to be generated, since we won't need
			// update/delete capabilities as well
			RecordsetTypeEnum recordSetType=_bGenerateSummaryFile?RecordsetTypeEnum.dbOpenSnapshot:RecordsetTypeEnum.dbOpenForwardOnly;
			RecordsetOptionEnum recordSetOption=_bGenerateSummaryFile?RecordsetOptionEnum.dbFailOnError:RecordsetOptionEnum.dbForwardOnly;
			DAO.Recordset recordSetInserted=database01.OpenRecordset(strSQLForInserted,recordSetType,recordSetOption,LockTypeEnum.dbOptimistic);

			// An empty result writes nothing at all, not even an empty inserts element.
			if(recordSetInserted.EOF)
				return;

			// generate the scripts is they need to be generated
			if(_bGenerateScriptFile)
				GenerateInsertScripts(strSourceTable,recordSetInserted);

			// generate a summary of the scripts is they need to be generated
			if(_bGenerateSummaryFile)
			{
				recordSetInserted.MoveFirst();
				GenerateInsertSummary(strSourceTable,recordSetInserted);
			}
		}

		private void GenerateInsertScripts(string strSourceTable, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write a few lines in the output script
			_outputScriptsWriter.WriteLine();
			_outputScriptsWriter.WriteLine();

			// insert into [sourceTable]([fieldName01],[fieldName02]...) values (
			string strInsert = "insert into [" + strSourceTable + "] ([" + recordSet.Fields[0].Name + "]";
			for(long fieldIndex=1;fieldIndex<recordSet.Fields.Count;fieldIndex++)
			{
				strInsert+=", [" + recordSet.Fields[fieldIndex].Name + "]";
			}
			strInsert += ") values (";

			while(!recordSet.EOF)
			{				
				// write a new insert LINE
				string strInsertLine = strInsert + GetFieldValue(recordSet.Fields[0]);
				for(long fieldIndex=1;fieldIndex<recordSet.Fields.Count;fieldIndex++)
				{
					strInsertLine+= ", " + GetFieldValue(recordSet.Fields[fieldIndex]);
				}
				strInsertLine += ");";

				// write the insert LINE to the output document
				_outputScriptsWriter.WriteLine(strInsertLine);

				recordSet.MoveNext();			
			}
		}

		private void GenerateInsertSummary(string strSourceTable, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write the header of inserts in the summary
			AppendToSummaryFile("\t\t\t<inserts>");
			
			while(!recordSet.EOF)
			{				
				// write a new insert row
				AppendToSummaryFile("\t\t\t\t<row>");
				for(long fieldIndex=0;fieldIndex<recordSet.Fields.Count;fieldIndex++)
				{					
					// The type attribute is the .NET type of the value, so a null value reports
					// System.DBNull.
					AppendToSummaryFile("\t\t\t\t\t<field name=\"" + recordSet.Fields[fieldIndex].Name + "\" type=\"" + recordSet.Fields[fieldIndex].Value.GetType().ToString() + "\" value=\"" + GetFieldValueXML(recordSet.Fields[fieldIndex]) + "\"/>");
				}
				AppendToSummaryFile("\t\t\t\t</row>");
				
				// proceed to the next record
				recordSet.MoveNext();			
			}

			// write the footer of inserts in the summary
			AppendToSummaryFile("\t\t\t</inserts>");
		}

		private void ScriptDeletes(DAO.Database database01, string strSourceTable, string[] vstrPrimaryFields)
		{
			_statusDisplayHandler.AppendCurrentStepStatus("[" + strSourceTable +"] : Analyzing deletes");

			// where are the inconsistent rows for DELETE present?
			string strSQLForDeleted = "select * from [" + strSourceTable + "] tbl1 where not exists (select * from [" + _kstrTableLinkPrefix + strSourceTable + "] tbl2 where (tbl2.[" + vstrPrimaryFields[0] + "]=tbl1.[" + vstrPrimaryFields[0] + "] ";
			for(long primaryField=vstrPrimaryFields.GetLowerBound(0)+1;primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
			{
				strSQLForDeleted+= "and tbl2.[" + vstrPrimaryFields[primaryField] + "]=tbl1.[" + vstrPrimaryFields[primaryField] + "] ";
			}
			strSQLForDeleted+= "))";

			// open a Recordset that consists of all the records that were deleted
			// open snapshot recordset if the summary is to be generated, since we won't need
			// update/delete capabilities as well
			RecordsetTypeEnum recordSetType=_bGenerateSummaryFile?RecordsetTypeEnum.dbOpenSnapshot:RecordsetTypeEnum.dbOpenForwardOnly;
			RecordsetOptionEnum recordSetOption=_bGenerateSummaryFile?RecordsetOptionEnum.dbFailOnError:RecordsetOptionEnum.dbForwardOnly;
			DAO.Recordset recordSetDeleted=database01.OpenRecordset(strSQLForDeleted,recordSetType,recordSetOption,LockTypeEnum.dbOptimistic);
	
			if(recordSetDeleted.EOF)
				return;

			// generate the scripts is they need to be generated
			if(_bGenerateScriptFile)
				GenerateDeleteScripts(strSourceTable,vstrPrimaryFields,recordSetDeleted);

			// generate a summary of the scripts is they need to be generated
			if(_bGenerateSummaryFile)
			{
				recordSetDeleted.MoveFirst();
				GenerateDeleteSummary(strSourceTable,vstrPrimaryFields,recordSetDeleted);
			}
		}

		private void GenerateDeleteScripts(string strSourceTable, string[] vstrPrimaryFields, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write a few lines in the output script
			_outputScriptsWriter.WriteLine();
			_outputScriptsWriter.WriteLine();

			// delete from [sourceTable] where ([primaryField01]=value01 and ...
			string strDelete = "delete from [" + strSourceTable + "] where (";

			while(!recordSet.EOF)
			{				
				// write a new delete LINE
				// Only the key fields identify the row; every delete line has the form delete from
				// [T] where ([A]=1 and [B]='x');
				string strDeleteLine = strDelete + "[" + vstrPrimaryFields[0] + "]=" + GetFieldValue(recordSet.Fields[vstrPrimaryFields[0]]);
				for(long primaryField=vstrPrimaryFields.GetLowerBound(0)+1;primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
				{
					strDeleteLine+= " and [" + vstrPrimaryFields[primaryField] + "]=" + GetFieldValue(recordSet.Fields[vstrPrimaryFields[primaryField]]);
				}
				strDeleteLine += ");";

				// write the delete LINE to the output document
				_outputScriptsWriter.WriteLine(strDeleteLine);

				recordSet.MoveNext();			
			}
		}

		private void GenerateDeleteSummary(string strSourceTable, string[] vstrPrimaryFields, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write the header of deletes in the summary
			AppendToSummaryFile("\t\t\t<deletes>");
			
			while(!recordSet.EOF)
			{				
				// write a new delete row
				AppendToSummaryFile("\t\t\t\t<row>");				
				AppendToSummaryFile("\t\t\t\t\t<primaryfields>");

				for(long primaryField=vstrPrimaryFields.GetLowerBound(0);primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
				{					
					AppendToSummaryFile("\t\t\t\t\t\t<field name=\"" + recordSet.Fields[vstrPrimaryFields[primaryField]].Name + "\" type=\"" + recordSet.Fields[vstrPrimaryFields[primaryField]].Value.GetType().ToString() + "\" value=\"" + GetFieldValueXML(recordSet.Fields[vstrPrimaryFields[primaryField]]) + "\"/>");					
				}

				AppendToSummaryFile("\t\t\t\t\t</primaryfields>");
				AppendToSummaryFile("\t\t\t\t</row>");
				
				// proceed to the next record
				recordSet.MoveNext();			
			}

			// write the footer of deletes in the summary
			AppendToSummaryFile("\t\t\t</deletes>");
		}

		private void ScriptUpdates(DAO.Database database01, string strSourceTable, string[] vstrPrimaryFields)
		{
			_statusDisplayHandler.AppendCurrentStepStatus("[" + strSourceTable +"] : Analyzing updates");

			// read the fields of the table
			DAO.Fields fieldsCollectionTableToBeScripted=database01.TableDefs[strSourceTable].Fields;

			// if all the fields were primary keys, then there are no non-primary keys
			// there will be no updated records for the table
			if(fieldsCollectionTableToBeScripted.Count==vstrPrimaryFields.Length)
			{				
				return;
			}

			// get the field collections that are not primary keys
			int nIndex=0;
			string[] vstrNonPrimaryFields=new string[(fieldsCollectionTableToBeScripted.Count-vstrPrimaryFields.Length)];

			foreach(DAO.Field field in fieldsCollectionTableToBeScripted)
			{
				// check if the field is a primary key
				string strFieldName=field.Name;

				bool bFound=false;
				for(long ndx=vstrPrimaryFields.GetLowerBound(0);ndx<=vstrPrimaryFields.GetUpperBound(0);ndx++)
				{
					// Names are compared case-insensitively, so a key listed as "id" still
					// excludes the field "ID".
					if(strFieldName.ToUpper()==vstrPrimaryFields[ndx].ToUpper())
					{
						bFound=true;
						break;
					}
				}
					
				// if the field was not a primary key
				// it is a non primary key, add to the NonPrimaryKeys array
				if(!bFound)
				{
					vstrNonPrimaryFields[nIndex]=strFieldName;
					nIndex++;
				}							
			}

			// generate the scripts for the updates 10 fields at a time
			for(int ndx=0;ndx<vstrNonPrimaryFields.Length;ndx+=10)
			{
				// the next 10 fields, or the fewer that are left
				int arrayLength=10;
				if((vstrNonPrimaryFields.Length-ndx)<10)
					arrayLength=(vstrNonPrimaryFields.Length-ndx);

				string[] fieldsToBeScripted=new string[arrayLength];
				for(int ndxContents=0;ndxContents<arrayLength;ndxContents++)
				{
					fieldsToBeScripted[ndxContents]=vstrNonPrimaryFields[ndx+ndxContents];
				}
				
				// generate the scripts for these fields
				ScriptUpdates(database01,strSourceTable,vstrPrimaryFields,fieldsToBeScripted);
			}
		}

		private void ScriptUpdates(DAO.Database database01, string strSourceTable, string[] vstrPrimaryFields, string[] vstrNonPrimaryFields)
		{
			// write sql that finds matching records from both the databases
			string strSQLForUpdated = "select * from [" + strSourceTable + "] tbl1, [" + _kstrTableLinkPrefix + strSourceTable + "] tbl2 where ((tbl1.[" + vstrPrimaryFields[0] + "]=tbl2.[" + vstrPrimaryFields[0] + "] ";
			for(long primaryField=vstrPrimaryFields.GetLowerBound(0)+1;primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
			{
				strSQLForUpdated+= " and tbl1.[" + vstrPrimaryFields[primaryField] + "]=tbl2.[" + vstrPrimaryFields[primaryField] + "] ";
			}
			// write sql to only look for rows that are updated
			strSQLForUpdated += ") and (";
			for(int nonPrimaryField=vstrNonPrimaryFields.GetLowerBound(0);nonPrimaryField<=vstrNonPrimaryFields.GetUpperBound(0);nonPrimaryField++)
			{
				string strPropertyName=vstrNonPrimaryFields[nonPrimaryField];
				// A plain <> yields null when either side is null, so the null/non-null cases are
				// tested explicitly to catch a value set to or cleared from null.
				strSQLForUpdated+=(nonPrimaryField==0?"":" or ")+"((tbl1.["+strPropertyName+"] is not null and tbl2.["+strPropertyName+"] is not null and tbl1.["+strPropertyName+"]<>tbl2.["+strPropertyName+"]) or (tbl1.["+strPropertyName+"] is null and tbl2.["+strPropertyName+"] is not null) or (tbl1.["+strPropertyName+"] is not null and tbl2.["+strPropertyName+"] is null))";
			}
			strSQLForUpdated +="))";

			// open a Recordset that consists of all the records that were updated
			// open snapshot recordset if the summary is to be generated, since we won't need
			// update/delete capabilities as well
			RecordsetTypeEnum recordSetType=_bGenerateSummaryFile?RecordsetTypeEnum.dbOpenSnapshot:RecordsetTypeEnum.dbOpenForwardOnly;
			RecordsetOptionEnum recordSetOption=_bGenerateSummaryFile?RecordsetOptionEnum.dbFailOnError:RecordsetOptionEnum.dbForwardOnly;
			DAO.Recordset recordSetUpdated=database01.OpenRecordset(strSQLForUpdated,recordSetType,recordSetOption,LockTypeEnum.dbOptimistic);
	
			// if recordset is empty, do not write any script out
			if(recordSetUpdated.EOF)
				return;

			// generate the scripts is they need to be generated
			if(_bGenerateScriptFile)
				GenerateUpdateScripts(strSourceTable,vstrPrimaryFields,vstrNonPrimaryFields,recordSetUpdated);

			// generate a summary of the scripts is they need to be generated
			if(_bGenerateSummaryFile)
			{
				recordSetUpdated.MoveFirst();
				GenerateUpdateSummary(strSourceTable,vstrPrimaryFields,vstrNonPrimaryFields,recordSetUpdated);
			}
		}

		private void GenerateUpdateScripts(string strSourceTable, string[] vstrPrimaryFields, string[] vstrNonPrimaryFields, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write a few lines in the output script
			_outputScriptsWriter.WriteLine();
			_outputScriptsWriter.WriteLine();
			
			// create the first part of the string generates all the scripts
			string strUpdate = "update [" + strSourceTable + "] set ";

			// loop thru all rows creating scripts for every row
			while(!recordSet.EOF)
			{				
				// write a new update LINE
				string strUpdateSet="";
				for(long nonPrimaryField=vstrNonPrimaryFields.GetLowerBound(0);nonPrimaryField<=vstrNonPrimaryFields.GetUpperBound(0);nonPrimaryField++)
				{
					DAO.Field fieldData01=recordSet.Fields["tbl1." + vstrNonPrimaryFields[nonPrimaryField]];
					DAO.Field fieldData02=recordSet.Fields["tbl2." + vstrNonPrimaryFields[nonPrimaryField]];

					// if the two values are equal do not script an update for that field
					if(fieldData01.Value.Equals(fieldData02.Value))
					{
						continue;
					}

					if(0<strUpdateSet.Length)
						strUpdateSet+=", ";
					// The new value comes from tbl2, the second copy, which the first copy is
					// brought up to.
					strUpdateSet+="[" + vstrNonPrimaryFields[nonPrimaryField] + "]=" + GetFieldValue(fieldData02);
				}

				// The key values are equal in tbl1 and tbl2 because of the join condition, so
				// either side identifies the row.
				string strUpdateLine = strUpdate + strUpdateSet + " where ([" + vstrPrimaryFields[0] + "]=" + GetFieldValue(recordSet.Fields["tbl2." + vstrPrimaryFields[0]]);
				for(long primaryField=vstrPrimaryFields.GetLowerBound(0) + 1;primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
				{
					strUpdateLine+= " and [" + vstrPrimaryFields[primaryField] + "]=" + GetFieldValue(recordSet.Fields["tbl2." + vstrPrimaryFields[primaryField]]);
				}
				strUpdateLine += ");";

				// write the update LINE to the output document
				_outputScriptsWriter.WriteLine(strUpdateLine);

				recordSet.MoveNext();			
			}
		}

		private void GenerateUpdateSummary(string strSourceTable, string[] vstrPrimaryFields, string[] vstrNonPrimaryFields, DAO.Recordset recordSet)
		{
			if(recordSet.EOF)
				return;

			// write the header of updates in the summary
			AppendToSummaryFile("\t\t\t<updates>");
			
			while(!recordSet.EOF)
			{				
				// write a new update row
				AppendToSummaryFile("\t\t\t\t<row>");
				AppendToSummaryFile("\t\t\t\t\t<primaryfields>");				
				for(long primaryField=vstrPrimaryFields.GetLowerBound(0);primaryField<=vstrPrimaryFields.GetUpperBound(0);primaryField++)
				{					
					DAO.Field fieldData01=recordSet.Fields["tbl1." + vstrPrimaryFields[primaryField]];

					// write the primary field to the summary
					AppendToSummaryFile("\t\t\t\t\t\t<field name=\"" + vstrPrimaryFields[primaryField] + "\" type=\"" + fieldData01.Value.GetType().ToString() + "\" value=\"" + GetFieldValueXML(fieldData01) + "\"/>");
				}
				AppendToSummaryFile("\t\t\t\t\t</primaryfields>");
				AppendToSummaryFile("\t\t\t\t\t<updatedfields>");

				for(long nonPrimaryField=vstrNonPrimaryFields.GetLowerBound(0);nonPrimaryField<=vstrNonPrimaryFields.GetUpperBound(0);nonPrimaryField++)
				{
					DAO.Field fieldData01=recordSet.Fields["tbl1." + vstrNonPrimaryFields[nonPrimaryField]];
					DAO.Field fieldData02=recordSet.Fields["tbl2." + vstrNonPrimaryFields[nonPrimaryField]];

					// if the two values are equal do not script an update for that field
					if(fieldData01.Value.Equals(fieldData02.Value))
					{
						continue;
					}

					// write the change to the summary
					AppendToSummaryFile("\t\t\t\t\t\t<field" + " name=\"" + vstrNonPrimaryFields[nonPrimaryField] + "\"" + " typeold=\"" + fieldData01.Value.GetType().ToString() + "\"" + " typenew=\"" + fieldData02.Value.GetType().ToString() + "\"" + " valueold=\"" + GetFieldValueXML(fieldData01) + "\"" + " valuenew=\"" + GetFieldValueXML(fieldData02) + "\"" + "/>");
				}
				AppendToSummaryFile("\t\t\t\t\t</updatedfields>");
				AppendToSummaryFile("\t\t\t\t</row>");
				
				// proceed to the next record
				recordSet.MoveNext();			
			}

			// write the footer of updates in the summary
			AppendToSummaryFile("\t\t\t</updates>");
		}

		private void GeneratePrimaryKeysXML(DAO.Database database01, string strTablesWithoutPrimaryKeys)
		{
			StreamWriter swrtMain=File.CreateText(_kstrPrimaryKeysFileName);

			swrtMain.WriteLine("<root>");
			swrtMain.WriteLine("\t<tables>");

			foreach(DAO.TableDef tableDef in database01.TableDefs)
			{
				// check if this table is selected to scripted and we do not know\
				// its primary keys
				if(-1==strTablesWithoutPrimaryKeys.IndexOf("[" + tableDef.Name + "]"))
				{
					continue;
				}

				swrtMain.WriteLine("\t\t<table name=\"" + tableDef.Name + "\">");
				swrtMain.WriteLine("\t\t\t<primarykeyfields>");

				// All fields are written; the user is expected to trim the list down to the key
				// fields.
				foreach(Field field in tableDef.Fields)
					swrtMain.WriteLine("\t\t\t\t<field name=\"" + field.Name + "\"/>");

				swrtMain.WriteLine("\t\t\t</primarykeyfields>");
				swrtMain.WriteLine("\t\t</table>");
			}

			swrtMain.WriteLine("\t</tables>");
			swrtMain.WriteLine("</root>");
				
			swrtMain.Close();	
		}

		private string GetFieldValue(DAO.Field field)
		{			
			// DBNull becomes the literal null. Text, char and memo values are quoted with inner
			// quotes doubled, e.g. O'Brien becomes 'O''Brien'; dates are delimited with #, e.g.
			// #2024-01-31 13:45:00#; other types are written in the invariant culture, e.g. 1.5
			if(Object.Equals(System.DBNull.Value,field.Value))
				return "null";
			else if((short)DAO.DataTypeEnum.dbChar==field.Type || (short)DAO.DataTypeEnum.dbMemo==field.Type || (short)DAO.DataTypeEnum.dbText==field.Type)
				return "'" + field.Value.ToString().Replace("'","''") + "'";
			else if((short)DAO.DataTypeEnum.dbDate==field.Type)
				return "#" + ((DateTime)field.Value).ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture) + "#";
			else
				return Convert.ToString(field.Value,CultureInfo.InvariantCulture);
		}

		private string GetFieldValueXML(DAO.Field field)
		{			
			if(Object.Equals(System.DBNull.Value,field.Value))
				return "null";
			else
			{
				string strValue=field.Value.ToString();
				// The ampersand is replaced first so the entities added afterwards are not escaped
				// a second time.
				strValue=strValue.Replace("&","&amp;");
				strValue=strValue.Replace("<","&lt;");
				strValue=strValue.Replace(">","&gt;");
				strValue=strValue.Replace("'","&apos;");
				strValue=strValue.Replace("\"","&quot;");
				return strValue;
			}
		}

		private string[] GetPrimaryKeys(DAO.TableDef tableToBeScripted)
		{			
			// if the table has only one field, then that field is the primary key of the table
			if(1==tableToBeScripted.Fields.Count)
			{
				return new string[]{tableToBeScripted.Fields[0].Name};
			}

			// iterate thru all the indices of the table to get its primary keys
			foreach(DAO.Index index in tableToBeScripted.Indexes)
			{
				// The fields of the first primary index found are returned in index order; null
				// means no primary key.
				if(!index.Primary)
					continue;

				DAO.IndexFields primaryKeyFields=(DAO.IndexFields)index.Fields;
				string[] vstrPrimaryKeyFieldNames=new string[primaryKeyFields.Count];

				for(long nIndex=0;nIndex<primaryKeyFields.Count;nIndex++)
				{
					vstrPrimaryKeyFieldNames[nIndex]=((DAO.Field)primaryKeyFields[nIndex]).Name;
				}

				return vstrPrimaryKeyFieldNames;
			}
									
			return null;
		}

		private void AppendToSummaryFile(string str)
		{			
			// Lets callers write summary lines unconditionally; nothing is written when no summary
			// file is open.
			if(null==_outputSummaryWriter)
				return;

			_outputSummaryWriter.WriteLine(str);
		}
	}
}
