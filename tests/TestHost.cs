/*
 * What the test classes share to play Outlook: its UI thread with a message loop, and the ribbon
 * control that Outlook hands to the ribbon callbacks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// Outlook's UI thread: a message loop that runs the add-in.
/// </summary>
class UiThread
{
    Control control;

    public UiThread()
    {
        ManualResetEvent ready = new ManualResetEvent(false);
        Thread thread = new Thread(() =>
        {
            control = new Control();
            control.CreateControl();
            ready.Set();
            Application.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        ready.WaitOne();
    }

    public T Run<T>(Func<T> f)
    {
        return (T)control.Invoke(f);
    }

    /// <summary>
    /// Starts f on the UI thread without waiting, so the test can answer its dialogs.
    /// </summary>
    public Task<T> Begin<T>(Func<T> f)
    {
        TaskCompletionSource<T> done = new TaskCompletionSource<T>();
        control.BeginInvoke((Action)(() =>
        {
            try { done.SetResult(f()); }
            catch (Exception e) { done.SetException(e); }
        }));
        return done.Task;
    }

    public void Post(Action a)
    {
        control.BeginInvoke(a);
    }

    public void Invoke(Control target, Action a)
    {
        target.Invoke(a);
    }
}

class RibbonControl : MessageLock.Classes.GUI.IRibbonControl
{
    public RibbonControl(string id, object context = null) { Id = id; Context = context; }
    public string Id { get; private set; }
    public object Context { get; private set; }
    public string Tag { get { return null; } }
}
