using System;
using System.Threading;
using System.Windows.Forms;

namespace DatabaseScriptGenerator
{
	/// <summary>
	/// Shows frmStatus on a thread of its own; the other members are called from the
	/// scripting thread and are handed to the window's thread.
	/// </summary>
	public class StatusDisplayHandler
	{
		private delegate void RangeHandler(int nMinimum, int nMaximum);
		private delegate void TextHandler(string strText);
		private delegate void StepHandler(int nStep);

		private frmStatus _frmStatus=new frmStatus();
		private ManualResetEvent _eventShown=new ManualResetEvent(false);
		private ManualResetEvent _eventClosed=new ManualResetEvent(false);

		public void ShowStatusDialog()
		{
			// the window does not keep the program alive after Main has ended
			Thread.CurrentThread.IsBackground=true;
			_frmStatus.Load+=new EventHandler(OnStatusLoad);
			_frmStatus.ShowDialog();
			// free the window on the thread that made its handle
			_frmStatus.Dispose();
			_eventClosed.Set();
		}

		private void OnStatusLoad(object sender, EventArgs e)
		{
			_eventShown.Set();
		}

		private void InvokeStatus(Delegate method, params object[] args)
		{
			// a call made before the window is up waits for it
			_eventShown.WaitOne();
			_frmStatus.Invoke(method,args);
		}

		public void InitializeProgressBar(int nMinimum, int nMaximum)
		{
			InvokeStatus(new RangeHandler(_frmStatus.InitializeProgressBar),nMinimum,nMaximum);
		}

		public void UpdateTask(string strTask)
		{
			InvokeStatus(new TextHandler(_frmStatus.UpdateTask),strTask);
		}

		public void AppendCurrentStepStatus(string strStep)
		{
			InvokeStatus(new TextHandler(_frmStatus.AppendCurrentStepStatus),strStep);
		}

		public void ProgressBarIncrement(int nStep)
		{
			InvokeStatus(new StepHandler(_frmStatus.ProgressBarIncrement),nStep);
		}

		public void HideStatusDialog()
		{
			InvokeStatus(new MethodInvoker(_frmStatus.Close));
			// return once the window is gone, so that it ends before the caller shows another
			_eventClosed.WaitOne();
		}
	}
}
