using System.Drawing;
using System.Windows.Forms;

namespace DatabaseScriptGenerator
{
	/// <summary>
	/// The progress window while tables are scripted: the current task, the steps so far and
	/// a progress bar. StatusDisplayHandler calls its members on the window's own thread.
	/// </summary>
	public class frmStatus : Form
	{
		private Label _lblTask=new Label();
		private TextBox _txtSteps=new TextBox();
		private ProgressBar _prgProgress=new ProgressBar();

		public frmStatus()
		{
			Text="Scripting";
			FormBorderStyle=FormBorderStyle.FixedDialog;
			// the window is closed by the handler when scripting ends
			ControlBox=false;
			StartPosition=FormStartPosition.CenterScreen;
			ClientSize=new Size(400,220);

			_lblTask.Location=new Point(10,10);
			_lblTask.Size=new Size(380,20);
			Controls.Add(_lblTask);

			_txtSteps.Multiline=true;
			_txtSteps.ReadOnly=true;
			_txtSteps.ScrollBars=ScrollBars.Vertical;
			_txtSteps.Location=new Point(10,35);
			_txtSteps.Size=new Size(380,140);
			Controls.Add(_txtSteps);

			_prgProgress.Location=new Point(10,185);
			_prgProgress.Size=new Size(380,20);
			Controls.Add(_prgProgress);
		}

		public void InitializeProgressBar(int nMinimum, int nMaximum)
		{
			_prgProgress.Minimum=nMinimum;
			_prgProgress.Maximum=nMaximum;
			_prgProgress.Value=nMinimum;
		}

		public void UpdateTask(string strTask)
		{
			_lblTask.Text=strTask;
		}

		public void AppendCurrentStepStatus(string strStep)
		{
			_txtSteps.AppendText(strStep + "\r\n");
		}

		public void ProgressBarIncrement(int nStep)
		{
			_prgProgress.Increment(nStep);
		}
	}
}
