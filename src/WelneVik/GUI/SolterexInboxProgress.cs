/*
 * Progress window of "receive all": the same window as a send's, reused for every run; the inbox
 * synchronization reads Canceled between messages.
 */
namespace WelneVik.GUI
{
    public class SolterexInboxProgress : SolterexProgress
    {
        public SolterexInboxProgress()
        {
            this.Name = "SolterexInboxProgress";
            this.Text = "Solterex Inbox";
        }
    }
}
