/*
 * Runs a rescan on a BackgroundWorker behind a modal popup and turns the worker's boolean result
 * into the dialog result. Callers use the static ShowDialog, which builds the dialog, sets the
 * message, shows it modally and disposes it once it returns. Loading the window starts the worker,
 * and the worker's completion handler sets DialogResult, which ends the modal loop.
 */
using IAStorViewModel.StorageActionHelper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace IAStorUI.Pages.Dialogs
{
  public partial class ProgressDialog : BasePopup, IDisposable
  {
    BackgroundWorker mWorker = null;

    IAStorUtil.StorageAction.BaseAction mAction = null; 

    private ProgressDialog() // hide the constructor, this class is not meant to be instantiated with new
    {
      InitializeComponent();
    }

    public static bool ShowDialog(string userMessage, IAStorUtil.StorageAction.BaseAction action)
    {
      bool result = false;
      using (ProgressDialog dlg = new ProgressDialog())
      {
        if (dlg != null)
        {
          dlg.init(userMessage);
          dlg.mAction = action;
          result = dlg.ShowDialog();
        }
      }
      return result;
    }

    private void init(string userMessage)
    {
      if (!string.IsNullOrEmpty(userMessage))
      {
        this.UserMessage.Text = userMessage;
      }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The worker starts only after the window has loaded, so its completion always finds a
      // dialog that is already shown.
      mWorker = new BackgroundWorker();
      mWorker.DoWork += mWorker_DoWork;
      mWorker.RunWorkerCompleted += mWorker_RunWorkerCompleted;
      mWorker.RunWorkerAsync();
    }

    private void mWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // The handler runs back on the UI thread that started the worker. Reading e.Result rethrows
      // any exception from DoWork, and the cast expects DoWork to have stored a bool.
      this.DialogResult = (bool)e.Result;
    }

    private void mWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      e.Result = ActionHelper.ApplyRescanAction();
      // The result is held back two seconds after the rescan returns, so the dialog stays visible
      // for at least that long.
      System.Threading.Thread.Sleep(2000);
    }

    private void BasePopup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      this.DragMove();
    }

    // Disposing
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer calls this with disposing false and leaves the worker alone; mDisposed makes
    /// any later call do nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!mDisposed)
      {
        if (disposing && mWorker != null)
        {
          mWorker.Dispose();
        }
      }
      mDisposed = true;
    }

    // safety net for the dispose
    ~ProgressDialog()
    {
      Dispose(false);
    }

    bool mDisposed = false;
  }
}
