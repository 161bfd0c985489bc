using System.Drawing;
using System.Windows.Forms;

namespace DatabaseScriptGenerator
{
	/// <summary>
	/// Asks for the two database files and the options of the run: Database 1 is brought up
	/// to Database 2.
	/// </summary>
	public class frmDatabaseNames : Form
	{
		private TextBox _txtDatabase1=new TextBox();
		private TextBox _txtDatabase2=new TextBox();
		private CheckBox _chkConsiderInsertedRows=new CheckBox();
		private CheckBox _chkConsiderDeletedRows=new CheckBox();
		private CheckBox _chkConsiderUpdatedRows=new CheckBox();
		private CheckBox _chkGenerateScriptFile=new CheckBox();
		private CheckBox _chkGenerateSummaryFile=new CheckBox();

		public frmDatabaseNames()
		{
			Text="Databases";
			FormBorderStyle=FormBorderStyle.FixedDialog;
			MaximizeBox=false;
			MinimizeBox=false;
			StartPosition=FormStartPosition.CenterScreen;
			ClientSize=new Size(460,290);

			AddLabel("Database 1 (to be brought up to date):",10);
			AddTextBox(_txtDatabase1,"txtDatabase1",30);
			AddLabel("Database 2 (to bring it up to):",60);
			AddTextBox(_txtDatabase2,"txtDatabase2",80);

			// all options are on at first, as the handler's defaults are
			AddCheckBox(_chkConsiderInsertedRows,"chkConsiderInsertedRows","Consider inserted rows",115);
			AddCheckBox(_chkConsiderDeletedRows,"chkConsiderDeletedRows","Consider deleted rows",140);
			AddCheckBox(_chkConsiderUpdatedRows,"chkConsiderUpdatedRows","Consider updated rows",165);
			AddCheckBox(_chkGenerateScriptFile,"chkGenerateScriptFile","Generate script file",190);
			AddCheckBox(_chkGenerateSummaryFile,"chkGenerateSummaryFile","Generate summary file",215);

			Button btnOK=new Button();
			btnOK.Text="OK";
			btnOK.DialogResult=DialogResult.OK;
			btnOK.Location=new Point(290,250);
			Controls.Add(btnOK);
			AcceptButton=btnOK;

			Button btnCancel=new Button();
			btnCancel.Text="Cancel";
			btnCancel.DialogResult=DialogResult.Cancel;
			btnCancel.Location=new Point(375,250);
			Controls.Add(btnCancel);
			CancelButton=btnCancel;
		}

		private void AddLabel(string strText, int nTop)
		{
			Label lblLabel=new Label();
			lblLabel.Text=strText;
			lblLabel.AutoSize=true;
			lblLabel.Location=new Point(10,nTop);
			Controls.Add(lblLabel);
		}

		private void AddTextBox(TextBox txtTextBox, string strName, int nTop)
		{
			txtTextBox.Name=strName;
			txtTextBox.Location=new Point(10,nTop);
			txtTextBox.Width=440;
			Controls.Add(txtTextBox);
		}

		private void AddCheckBox(CheckBox chkCheckBox, string strName, string strText, int nTop)
		{
			chkCheckBox.Name=strName;
			chkCheckBox.Text=strText;
			chkCheckBox.Checked=true;
			chkCheckBox.AutoSize=true;
			chkCheckBox.Location=new Point(10,nTop);
			Controls.Add(chkCheckBox);
		}

		public string Database1
		{
			get { return _txtDatabase1.Text; }
		}

		public string Database2
		{
			get { return _txtDatabase2.Text; }
		}

		public bool ConsiderInsertedRows
		{
			get { return _chkConsiderInsertedRows.Checked; }
		}

		public bool ConsiderDeletedRows
		{
			get { return _chkConsiderDeletedRows.Checked; }
		}

		public bool ConsiderUpdatedRows
		{
			get { return _chkConsiderUpdatedRows.Checked; }
		}

		public bool GenerateScriptFile
		{
			get { return _chkGenerateScriptFile.Checked; }
		}

		public bool GenerateSummaryFile
		{
			get { return _chkGenerateSummaryFile.Checked; }
		}
	}
}
