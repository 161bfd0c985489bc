using System.Collections;
using System.Xml;

namespace DatabaseScriptGenerator
{
	/// <summary>
	/// Reads the key fields of tables without a primary key from a file of the form that
	/// GeneratePrimaryKeysXML writes: root, tables, table name, primarykeyfields, field name.
	/// </summary>
	public class PrimaryKeysXMLReader
	{
		private XmlDocument _xmlDocument=null;

		public void Initialize(string strFileName)
		{
			// a missing or malformed file throws, and the caller shows the message
			_xmlDocument=new XmlDocument();
			_xmlDocument.Load(strFileName);
		}

		public string[] GetPrimaryKeys(string strTableName)
		{
			foreach(XmlElement table in _xmlDocument.SelectNodes("/root/tables/table"))
			{
				if(table.GetAttribute("name")!=strTableName)
					continue;

				// the fields in file order
				ArrayList fieldNames=new ArrayList();
				foreach(XmlElement field in table.SelectNodes("primarykeyfields/field"))
					fieldNames.Add(field.GetAttribute("name"));

				return (string[])fieldNames.ToArray(typeof(string));
			}

			// the table is not listed
			return null;
		}
	}
}
