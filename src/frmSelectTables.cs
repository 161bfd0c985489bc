using System.Drawing;
using System.Windows.Forms;

namespace DatabaseScriptGenerator
{
	/// <summary>
	/// Asks which tables of Database 1 are to be scripted.
	/// </summary>
	public class frmSelectTables : Form
	{
		private CheckedListBox _lstTables=new CheckedListBox();

		public frmSelectTables()
		{
			Text="Select Tables";
			FormBorderStyle=FormBorderStyle.FixedDialog;
			MaximizeBox=false;
			MinimizeBox=false;
			StartPosition=FormStartPosition.CenterScreen;
			ClientSize=new Size(300,330);

			_lstTables.Name="lstTables";
			_lstTables.CheckOnClick=true;
			_lstTables.Location=new Point(10,10);
			_lstTables.Size=new Size(280,270);
			Controls.Add(_lstTables);

			Button btnOK=new Button();
			btnOK.Text="OK";
			btnOK.DialogResult=DialogResult.OK;
			btnOK.Location=new Point(130,295);
			Controls.Add(btnOK);
			AcceptButton=btnOK;

			Button btnCancel=new Button();
			btnCancel.Text="Cancel";
			btnCancel.DialogResult=DialogResult.Cancel;
			btnCancel.Location=new Point(215,295);
			Controls.Add(btnCancel);
			CancelButton=btnCancel;
		}

		public void AppendTablesToBeSelected(string[] vstrTables)
		{
			_lstTables.Items.AddRange(vstrTables);
		}

		public string[] GetSelectedTables()
		{
			// the checked names in list order
			string[] vstrSelectedTables=new string[_lstTables.CheckedItems.Count];
			_lstTables.CheckedItems.CopyTo(vstrSelectedTables,0);
			return vstrSelectedTables;
		}
	}
}
