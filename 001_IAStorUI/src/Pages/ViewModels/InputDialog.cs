/*
 * Base for modal Metro dialogs that produce a typed result through a one-shot
 * TaskCompletionSource. ShowDialog shows the dialog on the owning window's dispatcher, waits for
 * WaitForButtonPressAsync, then hides it. Derived classes wire their controls in
 * SubscribeHandlers, detach them in CleanUpHandlers and supply the cancel value through
 * CreateNegativeResult. The negative button, Escape, cancellation and CloseDialog paths all detach
 * handlers and then complete with the negative result, while the affirmative handlers only detach.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using L10N = L10N.IAStorUI;

namespace IAStorUI.Pages.ViewModels
{
    public abstract class InputDialog<TResult> : BaseMetroDialog, IDisposable
    {
        private bool isDisposed;

        /// <summary>
        /// Every setter uses TrySetResult, so the first result wins and later attempts, such as a
        /// cancellation after a button press, are ignored.
        /// </summary>
        private readonly TaskCompletionSource<TResult> taskCompletionSource = new TaskCompletionSource<TResult>();

        protected CompositeDisposable CleanUp { get; } = new CompositeDisposable();

        protected InputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(parentWindow, settings) => DataModel = dataModel;

        protected Task<TResult> CompletionTask { get => taskCompletionSource.Task; }

        protected SystemDataViewModel DataModel { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task<TResult> ShowDialog()
        {
            // Returned unchanged when there is no owning window or dispatcher, so the caller gets
            // the negative result without any dialog being shown.
            TResult dialogResult = CreateNegativeResult();
            if (OwningWindow?.Dispatcher != null)
            {
                // Invoke runs the async lambda on the UI thread and hands back its Task, which is
                // awaited so dialogResult is assigned before it is returned.
                await OwningWindow.Dispatcher.Invoke(
                    async () =>
                    {
                        await DialogManager.ShowMetroDialogAsync(OwningWindow, this, DialogSettings)
                            .ConfigureAwait(true);

                        await WaitForButtonPressAsync()
                            .ContinueWith(
                                task =>
                            {
                                // The continuation runs only after the button wait has completed;
                                // the hide call is started on the dispatcher but not awaited.
                                dialogResult = task.Result;
                                OwningWindow.Dispatcher.Invoke(() => DialogManager.HideMetroDialogAsync(OwningWindow, this));
                            }, TaskScheduler.Current)
                            .ConfigureAwait(true);
                    }).ConfigureAwait(true);
            }

            return dialogResult;
        }

        public virtual Task<TResult> WaitForButtonPressAsync() => WaitForButtonPressAsync(null);

        /// <summary>
        /// Only detaches handlers; an override has to call SetResult, otherwise the task returned
        /// by WaitForButtonPressAsync stays pending.
        /// </summary>
        protected virtual void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            CleanUpHandlers();
        }

        protected virtual void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            CleanUpHandlers();
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls do nothing; the subscriptions held in CleanUp
        /// are released only through Dispose(true), not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    CleanUp.Dispose();
                }

                isDisposed = true;
            }
        }

        protected virtual void EscapeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }

            CleanUpHandlers();
            taskCompletionSource.TrySetResult(CreateNegativeResult());
        }

        protected virtual void NegativeHandler(object sender, RoutedEventArgs e)
        {
            CleanUpHandlers();
            taskCompletionSource.TrySetResult(CreateNegativeResult());
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        protected void CloseDialog()
        {
            CleanUpHandlers();
            SetResult(CreateNegativeResult());
        }

        protected void CloseDialogWithError()
        {
            CloseDialog();
            // The dialog is closed with the negative result before the error dialog is shown, with
            // a localized message and an empty second text.
            DataModel.DialogProvider.ShowErrorDialog(L10N.U_8_0_140, string.Empty);
        }

        protected virtual void NegativeKeyHandler(object sender, KeyEventArgs e)
            => EscapeKeyHandler(sender, e);

        protected void SetResult(TResult result) => taskCompletionSource.TrySetResult(result);

        protected Task<TResult> WaitForButtonPressAsync(params FrameworkElement[] elementsToFocus)
        {
            // Focus is queued on the dispatcher rather than applied at once; the dialog is focused
            // first, then each listed element in turn, so the last one ends up focused.
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        Focus();

                        if (elementsToFocus == null)
                        {
                            return;
                        }

                        foreach (FrameworkElement element in elementsToFocus)
                        {
                            element.Focus();
                        }
                    }));

            // A cancellation from the dialog settings closes the dialog the same way the negative
            // button does.
            CancellationTokenRegistration registration = DialogSettings.CancellationToken.Register(
                () =>
                {
                    CleanUpHandlers();
                    SetResult(CreateNegativeResult());
                });

            try
            {
                SubscribeHandlers();

                return CompletionTask;
            }
            finally
            {
                // Released once the dialog completes, so a cancellation while it waits still
                // completes it.
                CompletionTask.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
            }
        }

        protected abstract void CleanUpHandlers();

        protected abstract TResult CreateNegativeResult();

        protected abstract void SubscribeHandlers();
    }
}
