// Stand-in for DAO, the COM library of the Jet engine, which can't be had here (no COM, no
// Windows). It keeps each database in an SQLite file through Mono.Data.Sqlite and has only
// the members that the program calls. A linked table is a TEMP VIEW over the table of an
// ATTACHed file; the links of a file are kept in that file, in the table dao_links.
using System;
using System.Collections;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace DAO
{
	// a field's Type is 0 for any column that is neither text nor a date
	public enum DataTypeEnum { dbText=1, dbMemo, dbChar, dbDate }
	public enum RecordsetTypeEnum { dbOpenSnapshot, dbOpenForwardOnly }
	public enum RecordsetOptionEnum { dbFailOnError, dbForwardOnly }
	public enum LockTypeEnum { dbOptimistic }

	public interface DBEngine
	{
		Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect);
	}

	public class DBEngineClass : DBEngine
	{
		public Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect)
		{
			return new Database(Name);
		}
	}

	public class Database
	{
		// the stand-in's own bookkeeping table of links; no table list shows it
		internal const string kstrLinksTable="dao_links";

		private SqliteConnection _connection;
		// attached file name to schema name
		private Hashtable _attachedFiles=new Hashtable();

		internal Database(string strFileName)
		{
			// a missing file fails, and no new file is made
			_connection=new SqliteConnection("Data Source=" + strFileName + ";FailIfMissing=True");
			_connection.Open();

			// name the fields of a query alias.name, so that Recordset can tell the tables apart
			Execute("PRAGMA short_column_names=OFF; PRAGMA full_column_names=ON");

			// the links kept in the file are read like tables
			if(HasLinksTable())
			{
				DataTable links=new DataTable();
				links.Load(Command("select Name, SourceTable, DatabaseFile from [" + kstrLinksTable + "]").ExecuteReader());
				foreach(DataRow link in links.Rows)
					MakeLink((string)link[0],(string)link[1],(string)link[2]);
			}
		}

		public TableDefs TableDefs
		{
			get { return new TableDefs(this); }
		}

		public TableDef CreateTableDef(string Name, object Attributes, string SourceTableName, string Connect)
		{
			return new TableDef(Name,SourceTableName,Connect.Substring(Connect.IndexOf("DATABASE=")+9),null,null);
		}

		public Recordset OpenRecordset(string Name, object Type, object Options, object LockEdit)
		{
			SqliteDataReader reader=Command(Name).ExecuteReader();
			try
			{
				return new Recordset(reader);
			}
			finally
			{
				reader.Close();
			}
		}

		public void Close()
		{
			_connection.Close();
		}

		internal SqliteCommand Command(string strSQL, params object[] values)
		{
			SqliteCommand command=new SqliteCommand(strSQL,_connection);
			for(int nIndex=0;nIndex<values.Length;nIndex++)
				command.Parameters.AddWithValue("@p" + nIndex,values[nIndex]);
			return command;
		}

		internal int Execute(string strSQL, params object[] values)
		{
			return Command(strSQL,values).ExecuteNonQuery();
		}

		internal long Count(string strSQL, params object[] values)
		{
			return Convert.ToInt64(Command(strSQL,values).ExecuteScalar());
		}

		internal bool HasLinksTable()
		{
			return 0<Count("select count(*) from sqlite_master where type='table' and name=@p0",kstrLinksTable);
		}

		internal void AppendLink(TableDef link)
		{
			if(0<Count("select count(*) from (select name from sqlite_master union all select name from sqlite_temp_master) where name=@p0 collate nocase",link.Name))
				throw new Exception("The name '" + link.Name + "' is already taken.");

			MakeLink(link.Name,link.SourceTableName,link.DatabaseFile);
			Execute("create table if not exists [" + kstrLinksTable + "] (Name text, SourceTable text, DatabaseFile text)");
			Execute("insert into [" + kstrLinksTable + "] values (@p0, @p1, @p2)",link.Name,link.SourceTableName,link.DatabaseFile);
		}

		private void MakeLink(string strName, string strSourceTable, string strFileName)
		{
			// attach each linked file once; an attach of a missing file would make it
			if(!File.Exists(strFileName))
				throw new FileNotFoundException("Could not find file '" + strFileName + "'.");
			string strSchema=(string)_attachedFiles[strFileName];
			if(null==strSchema)
			{
				strSchema="link" + _attachedFiles.Count;
				Execute("ATTACH DATABASE @p0 AS " + strSchema,strFileName);
				_attachedFiles[strFileName]=strSchema;
			}

			if(0==Count("select count(*) from " + strSchema + ".sqlite_master where type='table' and name=@p0 collate nocase",strSourceTable))
				throw new Exception("The table '" + strSourceTable + "' is not in '" + strFileName + "'.");
			Execute("create temp view [" + strName + "] as select * from " + strSchema + ".[" + strSourceTable + "]");
		}

		internal void DeleteLink(string strName)
		{
			if(!HasLinksTable() || 0==Execute("delete from [" + kstrLinksTable + "] where Name=@p0",strName))
				throw new Exception("There is no link named '" + strName + "'.");
			Execute("drop view if exists temp.[" + strName + "]");

			// the file is left as it was before its first link
			if(0==Count("select count(*) from [" + kstrLinksTable + "]"))
				Execute("drop table [" + kstrLinksTable + "]");
		}

		internal TableDef GetTableDef(string strName)
		{
			// the fields in column order; pk gives a field's place in the primary key
			DataTable columns=new DataTable();
			columns.Load(Command("PRAGMA main.table_info([" + strName + "])").ExecuteReader());
			if(0==columns.Rows.Count)
				throw new Exception("The table '" + strName + "' is not in this database.");

			Fields fields=new Fields();
			SortedList primaryKeyFields=new SortedList();
			foreach(DataRow column in columns.Rows)
			{
				Field field=new Field((string)column["name"],Field.TypeOf((string)column["type"]),DBNull.Value);
				fields.Add(field);
				if(0<Convert.ToInt32(column["pk"]))
					primaryKeyFields.Add(Convert.ToInt32(column["pk"]),field);
			}

			ArrayList indexes=new ArrayList();
			if(0<primaryKeyFields.Count)
			{
				IndexFields indexFields=new IndexFields();
				foreach(Field field in primaryKeyFields.Values)
					indexFields.Add(field);
				indexes.Add(new Index(true,indexFields));
			}

			return new TableDef(strName,null,null,fields,indexes);
		}

		internal ArrayList GetTableNames()
		{
			ArrayList tableNames=new ArrayList();
			SqliteDataReader reader=Command("select name from sqlite_master where type='table' and name not like 'sqlite!_%' escape '!' and name<>@p0 order by name",kstrLinksTable).ExecuteReader();
			while(reader.Read())
				tableNames.Add(reader.GetString(0));
			reader.Close();
			return tableNames;
		}
	}

	public class TableDefs : IEnumerable
	{
		private Database _database;

		internal TableDefs(Database database)
		{
			_database=database;
		}

		public TableDef this[object Item]
		{
			get { return _database.GetTableDef((string)Item); }
		}

		public void Append(TableDef Object)
		{
			_database.AppendLink(Object);
		}

		public void Delete(string Name)
		{
			_database.DeleteLink(Name);
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList tableDefs=new ArrayList();
			foreach(string strName in _database.GetTableNames())
				tableDefs.Add(_database.GetTableDef(strName));
			return tableDefs.GetEnumerator();
		}
	}

	public class TableDef
	{
		private string _strName;
		private Fields _fields;
		private ArrayList _indexes;
		// a link: the table of another file
		internal string SourceTableName;
		internal string DatabaseFile;

		internal TableDef(string strName, string strSourceTableName, string strDatabaseFile, Fields fields, ArrayList indexes)
		{
			_strName=strName;
			SourceTableName=strSourceTableName;
			DatabaseFile=strDatabaseFile;
			_fields=fields;
			_indexes=indexes;
		}

		public string Name
		{
			get { return _strName; }
		}

		public Fields Fields
		{
			get { return _fields; }
		}

		public ArrayList Indexes
		{
			get { return _indexes; }
		}
	}

	public class Index
	{
		private bool _bPrimary;
		private IndexFields _fields;

		internal Index(bool bPrimary, IndexFields fields)
		{
			_bPrimary=bPrimary;
			_fields=fields;
		}

		public bool Primary
		{
			get { return _bPrimary; }
		}

		public object Fields
		{
			get { return _fields; }
		}
	}

	public class Fields : IEnumerable
	{
		private ArrayList _fields=new ArrayList();

		internal void Add(Field field)
		{
			_fields.Add(field);
		}

		public short Count
		{
			get { return (short)_fields.Count; }
		}

		// a number is a position, a string a name
		public Field this[object Item]
		{
			get
			{
				if(!(Item is string))
					return (Field)_fields[Convert.ToInt32(Item)];
				foreach(Field field in _fields)
					if(0==String.Compare(field.Name,(string)Item,true))
						return field;
				throw new Exception("Item not found in this collection: " + Item);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _fields.GetEnumerator();
		}
	}

	public class IndexFields : Fields
	{
	}

	public class Field
	{
		private string _strName;
		private short _nType;
		private object _value;

		internal Field(string strName, short nType, object value)
		{
			_strName=strName;
			_nType=nType;
			_value=value;
		}

		// a text column by SQLite's rule for text affinity, or a memo; a date, the declared
		// types whose values Mono.Data.Sqlite gives as DateTime; 0 for any other
		internal static short TypeOf(string strDeclaredType)
		{
			string strType=(null==strDeclaredType?"":strDeclaredType.ToUpper());
			if(strType.IndexOf("CHAR")>=0 || strType.IndexOf("CLOB")>=0 || strType.IndexOf("TEXT")>=0 || strType.IndexOf("MEMO")>=0)
				return (short)DataTypeEnum.dbText;
			if("DATE"==strType || "DATETIME"==strType || "TIME"==strType || "TIMESTAMP"==strType)
				return (short)DataTypeEnum.dbDate;
			return 0;
		}

		public string Name
		{
			get { return _strName; }
		}

		public short Type
		{
			get { return _nType; }
		}

		public object Value
		{
			get { return _value; }
		}
	}

	public class Recordset
	{
		private string[] _vstrNames;
		private short[] _vnTypes;
		private ArrayList _rows=new ArrayList();
		private int _nPosition=0;

		internal Recordset(SqliteDataReader reader)
		{
			// a field keeps its plain name unless the name stands in more than one table of
			// the query, where it is alias.name as the full column names give it
			_vstrNames=new string[reader.FieldCount];
			_vnTypes=new short[reader.FieldCount];
			Hashtable plainNameCounts=new Hashtable();
			for(int nIndex=0;nIndex<reader.FieldCount;nIndex++)
			{
				string strPlainName=PlainName(reader.GetName(nIndex));
				plainNameCounts[strPlainName]=(null==plainNameCounts[strPlainName]?0:(int)plainNameCounts[strPlainName])+1;
				_vnTypes[nIndex]=Field.TypeOf(reader.GetDataTypeName(nIndex));
			}
			for(int nIndex=0;nIndex<reader.FieldCount;nIndex++)
			{
				string strPlainName=PlainName(reader.GetName(nIndex));
				_vstrNames[nIndex]=(1<(int)plainNameCounts[strPlainName]?reader.GetName(nIndex):strPlainName);
			}

			while(reader.Read())
			{
				object[] values=new object[reader.FieldCount];
				reader.GetValues(values);
				_rows.Add(values);
			}
		}

		private static string PlainName(string strName)
		{
			return strName.Substring(strName.IndexOf('.')+1);
		}

		public bool EOF
		{
			get { return _nPosition>=_rows.Count; }
		}

		public void MoveFirst()
		{
			_nPosition=0;
		}

		public void MoveNext()
		{
			_nPosition++;
		}

		public Fields Fields
		{
			get
			{
				// the fields of the current row
				Fields fields=new Fields();
				object[] values=(object[])_rows[_nPosition];
				for(int nIndex=0;nIndex<_vstrNames.Length;nIndex++)
					fields.Add(new Field(_vstrNames[nIndex],_vnTypes[nIndex],values[nIndex]));
				return fields;
			}
		}
	}
}
