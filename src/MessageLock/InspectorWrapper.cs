/*
 * Tracks one compose window and gives it the add-in's toolbar. The constructor acts only when the
 * window holds a mail item: it wraps the item, registers itself in Connect.itemButtons under the
 * item's hash, picks a version-specific IMailItemButtonsHelper, builds ToolbarButtons and
 * subscribes to the window's activate, deactivate and close events. On the first activation
 * without a ribbon, Activate_2007 uses the helper to find or add a command bar and lays out the
 * buttons. Closing the window disposes everything and removes the hash entry. The three helpers
 * differ in how they name the bar, whether windows share it, and where the command bars come from.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using MessageLock.Classes.Utility;
using ManagedOffice;

namespace MessageLock
{
    /// <summary>
    /// One instance per compose window; if the current item is not a mail item, gItem, buttons,
    /// mi_helper and the event fields stay null and the wrapper is never registered.
    /// </summary>
    public class InspectorWrapper :
                  System.IDisposable
    {
        Stopwatch sw = new Stopwatch();
        private ToolbarButtons buttons = null;
        /// <summary>
        /// Set on the first Activate event, so the toolbar is built once per window however often
        /// the window regains focus.
        /// </summary>
        private bool m_is_activated = false;
        /// <summary>
        /// Checked first and set last in Dispose, so a second call returns at once.
        /// </summary>
        private bool m_is_disposed = false;
        /// <summary>
        /// The container, connection point and sinkCookie are kept because Dispose must Unadvise
        /// the same subscription with the same cookie.
        /// </summary>
        private UCOMIConnectionPointContainer connectionPointContainer;
        private UCOMIConnectionPoint connectionPoint;
        private InspectorEvents_SinkHelper sink;
        private BaseMailItem gItem = null;
        private Inspector m_inspector = null;
        private int sinkCookie;
        private object m_com_inspector;
        private IMailItemButtonsHelper mi_helper = null;
        /// <summary>
        /// Copied from the mail item's InspectorsHash and used as this wrapper's key in
        /// Connect.itemButtons; it outlives Dispose, so sink_OnClose can still remove the entry
        /// after gItem is gone.
        /// </summary>
        private System.Guid m_hash;

        public Inspector MInspector
        {
            get { return m_inspector; }
        }
        // IM: hash for current wrapper
        public System.Guid hash
        {
            get { return m_hash; }
        }

        // IM: COM handler for inspector
        public object comHandler
        {
            // The raw COM inspector, passed to Context.SetActive on activation and to the helper's
            // GetCommandBars; null after Dispose when events were subscribed.
            get { return m_com_inspector; }
        }

        // IM: managed office equivalent of Inspector class -> needed in ribbon
        public Inspector ManagedOfficeInspector
        {
            // Returns the same wrapped inspector as MInspector.
            get { return m_inspector; }
        }

        // IM: returns BaseMailItem instance
        public BaseMailItem mailItem
        {
            get { return gItem; }
        }

        // IM: properties which are needed for ribbon
        public string ribbonDDLabel = "None";
        public Bitmap ribbonDDImage = null;
        public bool _isFRun = true;

        private static readonly ILog Log = LogManager.GetLogger(typeof(InspectorWrapper));
        /// <summary>
        /// Passed to every ScopedStopWatch in this class, so the timing traces follow this one
        /// switch.
        /// </summary>
        private static BooleanSwitch TraceIW =
            new BooleanSwitch("InspectorWrapper", "Inspector Wrapper Trace");

        public InspectorWrapper(object com_inspector)
        {
            // The raw object is kept alongside the wrapper because the connection point lookup and
            // the Redemption-based helper need the COM object itself.
            m_com_inspector = com_inspector;
            // IM: assign inspector wrapper
            m_inspector = COMWrapper.Wrap(m_com_inspector, typeof(Inspector)) as Inspector;

            // IM: checks whether inspector if empty or is meeting request
            if (Helpers.IsMailItem(m_inspector.CurrentItem)) {
                // Every step from here on relies on gItem, which is why the whole setup sits
                // inside the mail-item check.
                gItem = Connect.CreateMailItem(m_inspector.CurrentItem);

                // The item is saved before it is linked only when the version is OL2002 or
                // olVersion is still 0.
                if (Connect.OLVersion.OL2002 == Connect.olVersion
                    || Connect.olVersion == 0)
                {
                    gItem.Save();
                }

                // The mail item gets a back-reference to this wrapper, and its InspectorsHash
                // becomes this wrapper's key.
                gItem.Inspector = this;
                m_hash = gItem.InspectorsHash;

                // Registered before the toolbar and events are set up, so the entry already exists
                // if a later step throws; sink_OnClose removes it.
                Connect.itemButtons.Add(m_hash, this);

                // Version "10" uses the 2002 helper only with a Word-based editor; version "10"
                // with the plain editor, and any version other than "10" or "11", fall through to
                // the 2007 helper.
                if (Connect.versionMajor == "10"                        // check OL version -> its important for Office13 support
                    && m_inspector.IsWordMail())                     // check if we can get word inspector
                {
                    mi_helper = new MailItemButtonHelper_2002();
                }
                else if (Connect.versionMajor == "11")            // office 2003
                {
                    mi_helper = new MailItemButtonHelper_2003();
                }
                else  // Office 2007+
                {
                    mi_helper = new MailItemButtonHelper_2007();
                }

                // IM: create button for mail item
                buttons = new ToolbarButtons(gItem, mi_helper);

                // IM: register inspector events
                connectionPointContainer = com_inspector
                          as UCOMIConnectionPointContainer;
                // The GUID identifies the event interface whose connection point is looked up;
                // Advise hooks the sink to it and returns the cookie that Dispose hands back to
                // Unadvise.
                Guid guidInspectorEvents =
                        new Guid("0006307D-0000-0000-C000-000000000046");
                connectionPointContainer.
                        FindConnectionPoint(ref guidInspectorEvents,
                    out connectionPoint);
                sink = new InspectorEvents_SinkHelper();
                connectionPoint.Advise(sink, out sinkCookie);
                sink.OnActivate +=
                    new InspectorEvents_ActivateEventHandler(sink_OnActivate);
                sink.OnClose +=
                    new InspectorEvents_CloseEventHandler(sink_OnClose);
                sink.OnDeactivate +=
                    new InspectorEvents_DeactivateEventHandler
                            (sink_OnDeactivate);

                // Paired with Context.DelInspector in Dispose.
                Context.AddInspector(this);
            }
        }

        /// <summary>
        /// Releases in a fixed order: mail item, then buttons (removed from the bar, then
        /// disposed), then the wrapped inspector, then the event subscription. Handlers are
        /// detached and Unadvise is called before the connection point and raw inspector are
        /// released.
        /// </summary>
        public void Dispose()
        {
            Log.Debug("InspectorWrapper.Dispose");
            if (m_is_disposed)
                return;
            if (gItem != null)
            {
                gItem.Dispose();
                gItem = null;
            }
            if (buttons != null)
            {
                buttons.Delete();
                buttons.Dispose();
                buttons = null;
            }
            if (m_inspector != null)
            {
                ManagedOffice.COMWrapper.Release(m_inspector);
                m_inspector = null;
            }

            // sink is non-null only when the constructor subscribed, so connectionPoint and
            // sinkCookie are valid inside this block.
            if (sink != null)
            {
                sink.OnActivate
                    -= new InspectorEvents_ActivateEventHandler(sink_OnActivate);
                sink.OnClose
                    -= new InspectorEvents_CloseEventHandler(sink_OnClose);
                sink.OnDeactivate
                    -= new InspectorEvents_DeactivateEventHandler(sink_OnDeactivate);

                connectionPoint.Unadvise(sinkCookie);

                ManagedOffice.COMWrapper.Release(connectionPoint);
                connectionPoint = null;

                ManagedOffice.COMWrapper.Release(m_com_inspector);
                m_com_inspector = null;

                sink = null;
                connectionPointContainer = null;
            }

            // Runs for every wrapper, including one whose item was not a mail item.
            Context.DelInspector(this);
            // Forces a collection so COM references held by wrappers that are no longer reachable
            // are dropped now rather than at some later collection.
            System.GC.Collect();
            m_is_disposed = true;
        }

        // Removes encrypt/zip
        public void ClearEncryptOptions()
        {
            // Turns off the three per-message flags (encrypt message, encrypt attachments,
            // compress attachments) and resets the matching toolbar state. Any failure is logged
            // at debug level and swallowed, so callers never see an exception.
            try
            {
                if (gItem != null)
                {
                    mailItem.EncryptMessageP = false;
                    mailItem.EncryptAttachmentsP = false;
                    mailItem.CompressAttachmentsP = false;
                }

                if (buttons != null)
                {
                    buttons.ClearEncryptOptions();
                }
            }
            catch (System.Exception e)
            {
                Log.Debug(string.Format("InspectorWrapper.ClearEncryptOptions failed: {0}", e.Message));
            }
        }

        /// <summary>
        /// Activates the wrapped inspector; after Dispose m_inspector is null, so a call then
        /// throws NullReferenceException.
        /// </summary>
        public void Sync()
        {
            m_inspector.Activate();
        }

        public void Close(bool save)
        {
            // save true maps to olSave and false to olDiscard.
            m_inspector.Close(save ? OlInspectorClose.olSave : 
                OlInspectorClose.olDiscard);
        }

        /// <summary>
        /// Marks this window as active in Context on every activation, but builds the toolbar only
        /// on the first, and only when Connect.HasRibbon is false.
        /// </summary>
        private void sink_OnActivate()
        {
            Log.Debug("InspectorWrapper.sink_OnActivate");
            Context.SetActive(comHandler);

            if (!m_is_activated)
            {
                m_is_activated = true;

                Stopwatch sw = new Stopwatch();
                using (new ScopedStopWatch(sw, "inspector activate", TraceIW))
                {
                    // IM: check ribbon value
                    if (Connect.HasRibbon == false)
                        Activate_2007();
                }
            }
        } //IM: end of the method

        /// <summary>
        /// Gets the command bars through the helper and takes one of three paths. If the bar and at
        /// least one button are found, FindButtons removes the old buttons and Create builds new
        /// ones. If the bar is found but ButtonNotFoundException is thrown, Create runs directly.
        /// If BarNotFoundException is thrown, a bar is added and then Create runs. AddHandlers runs
        /// last on every path.
        /// </summary>
        private void Activate_2007()
        {
            Stopwatch sw = new Stopwatch();
            // IM: command bar is visible only for 2007 or 2010
            Microsoft.Office.Core.CommandBars wBars = null;
            Microsoft.Office.Core.CommandBar cmdBar = null;
            Microsoft.Office.Core.CommandBarControls cmdBarControls = null;

            try
            {
                try
                {
                    wBars = mi_helper.GetCommandBars(m_inspector, m_com_inspector);

                    using (new ScopedStopWatch(sw, "Finding CmdBar", TraceIW))
                    {
                        // With the 2002 and 2003 helpers this always throws BarNotFoundException,
                        // so each window goes on to add its own numbered bar; with the 2007 helper
                        // it returns the shared bar when it exists.
                        cmdBar = mi_helper.FindCmdBar(wBars, "MessageLock");
                    }

                    cmdBarControls = cmdBar.Controls;

                    try
                    {
                        using (new ScopedStopWatch(sw, "Finding Buttons", TraceIW))
                        {
                            mi_helper.FindButtons(cmdBarControls, buttons);
                        }

                        using (new ScopedStopWatch(sw, "Creating Conrols", TraceIW))
                        {
                            buttons.Create(cmdBarControls);
                        }
                    }
                    catch (ButtonNotFoundException exc)
                    {
                        using (new ScopedStopWatch(sw, "Creating Conrols", TraceIW))
                        {
                            buttons.Create(cmdBarControls);
                        }
                    }
                }
                catch (BarNotFoundException e)
                {
                    using (new ScopedStopWatch(sw, "Adding CommandBar", TraceIW))
                    {
                        // The 2007 helper adds a bar under the plain name; the others add name-N
                        // with their own instance number.
                        cmdBar = mi_helper.AddCommandBar(wBars, "MessageLock");
                    }

                    cmdBarControls = cmdBar.Controls;

                    using (new ScopedStopWatch(sw, "Creating Conrols", TraceIW))
                    {
                        buttons.Create(cmdBarControls);
                    }
                }

                // Released and nulled here so the finally block does not release it again; if an
                // exception skips this line, finally releases it instead.
                ManagedOffice.COMWrapper.Release(wBars);
                wBars = null;

                using (new ScopedStopWatch(sw, "Adding Handlers", TraceIW))
                {
                    buttons.AddHandlers();
                }
            }
            catch (TargetInvocationException e)
            {
                // A TargetInvocationException that the helpers did not turn into a bar or button
                // exception ends here with a message box; any other exception goes to
                // Helpers.ShowException.
                MessageBox.Show("Cannot install toolbars");
            }
            catch (System.Exception e)
            {
                Helpers.ShowException(e, true);
            }
            finally
            {
                // Releases the controls, then the bar, then the bar collection, each only if it
                // was obtained, so a failure at any step still frees what came before.
                if (cmdBarControls != null)
                {
                    ManagedOffice.COMWrapper.Release(cmdBarControls);
                    cmdBarControls = null;
                }
                if (cmdBar != null)
                {
                    ManagedOffice.COMWrapper.Release(cmdBar);
                    cmdBar = null;
                }
                if (wBars != null)
                {
                    ManagedOffice.COMWrapper.Release(wBars);
                    wBars = null;
                }
            }
        } //IM: end of the method

        private void sink_OnDeactivate()
        {
            Log.Debug("InspectorWrapper.sink_OnDeactivate");
        }

        private void sink_OnClose()
        {
            // Dispose releases everything first; m_hash is not cleared by Dispose, so the entry
            // can still be removed afterward.
            Log.Debug("InspectorWrapper.sink_OnClose");
            Dispose();
            Connect.itemButtons.Remove(m_hash);
        }
    }

    /// <summary>
    /// Command bar logic shared by all three helpers.
    /// </summary>
    public static class MailItemButtonHelperCommon
    {
        /// <summary>
        /// Looks up six controls by caption. Each of the first five that exists is deleted and
        /// counted; "Zip Viewer" is only counted and released. A missing caption shows up as
        /// TargetInvocationException and is skipped. For example, with only "Help" and "Options"
        /// present, both are deleted, the count is 2 and the method returns. With none present it
        /// throws ButtonNotFoundException.
        /// </summary>
        public static void FindButtons(Microsoft.Office.Core.CommandBarControls controlsMessageLock, ToolbarButtons buttons)
        {
            int buttonsFoundCount = 0;
            Microsoft.Office.Core.CommandBarControl control;

            #region Buttons

            try
            {
                control = controlsMessageLock["Compress Files"];
                control.Delete(false);
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }

            try
            {
                control = controlsMessageLock["Encrypt Attachments"]; 
                control.Delete(false);
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }
            try
            {
                control = controlsMessageLock["Encrypt Message"]; 
                control.Delete(false);
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }

            try
            {
                control = controlsMessageLock["Help"]; 
                control.Delete(false);
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }
            try
            {
                control = controlsMessageLock["Options"];
                control.Delete(false);
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }
            try
            {
                control = controlsMessageLock["Zip Viewer"]; 
                ManagedOffice.COMWrapper.Release(control); control = null;
                buttonsFoundCount++;
            }
            catch (TargetInvocationException e)
            {
                // Not Found
            }

            // Zero found means the bar has none of the add-in's buttons; Activate_2007 catches
            // this and creates them.
            if (buttonsFoundCount == 0)
                throw new ButtonNotFoundException();

            #endregion
        }

        /// <summary>
        /// Hide the command bars whose names start with the name 
        /// </summary>
        public static Microsoft.Office.Core.CommandBar FindCmdBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            // Never returns a bar. It hides and disables every bar whose name starts with name,
            // for example name-0 and name-1 left by earlier windows, then throws
            // BarNotFoundException. That exception is also thrown if the enumeration raises
            // TargetInvocationException.
            Microsoft.Office.Core.CommandBar cmdBar = null;

            try
            {
                cmdBar = null;
                foreach (object o in wBars)
                {
                    cmdBar = (Microsoft.Office.Core.CommandBar)o;
                    if (cmdBar.Name.StartsWith(name))
                    {
                        cmdBar.Visible = false;
                        cmdBar.Enabled = false;
                    }
                    // Each enumerated bar is released whether it matched or not.
                    ManagedOffice.COMWrapper.Release(cmdBar);
                }
                throw new BarNotFoundException();
            }
            catch (TargetInvocationException e)
            {
                throw new BarNotFoundException();
            }
        }

        public static CommandBarButton CreateButton(CommandBarControls ctrlCmdBarML, 
            string caption, string toolTip, MsoButtonStyle style, string tag)
        {
            // Adds a plain button as a temporary control (the last Add argument is true) and
            // starts a new group before it.
            CommandBarButton tb = (CommandBarButton)
                        ctrlCmdBarML.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        System.Type.Missing,
                        System.Type.Missing,
                        System.Type.Missing, true);

            tb.Caption = caption;
            tb.BeginGroup = true;
            tb.TooltipText = toolTip;
            tb.Style = style;
            return tb;
        }

    }

    
    /// <summary>
    /// All windows share one bar named exactly name. It is reused when the indexer finds it and
    /// created only when the lookup throws.
    /// </summary>
    public class MailItemButtonHelper_2007 : IMailItemButtonsHelper
    {
        public Microsoft.Office.Core.CommandBar FindCmdBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            try
            {
                Microsoft.Office.Core.CommandBar cmdBar = null;
                // The indexer throws TargetInvocationException when no bar has this name; that
                // exception is turned into BarNotFoundException below.
                cmdBar = wBars[name];
                // Shown and enabled again in case an earlier call hid it.
                cmdBar.Visible = true;
                cmdBar.Enabled = true;
                return cmdBar;
            }
            catch (TargetInvocationException e)
            {
                throw new BarNotFoundException();
            }
        }

        public void FindButtons(Microsoft.Office.Core.CommandBarControls controlsMessageLock, ToolbarButtons buttons)
        {
            MailItemButtonHelperCommon.FindButtons(controlsMessageLock, buttons);
        }

        public Microsoft.Office.Core.CommandBar AddCommandBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            Microsoft.Office.Core.CommandBar cmdBar = null;
            // Placed at the top, not as a menu bar, and temporary.
            cmdBar = wBars.Add(name,
                        Microsoft.Office.Core.MsoBarPosition.msoBarTop,
                        false,
                        true);
            cmdBar.Visible = true;
            cmdBar.Enabled = true;
            return cmdBar;
        }

        public CommandBarButton CreateButton(CommandBarControls ctrlCmdBarML,
                                             string caption, string toolTip, MsoButtonStyle style,  string tag)
        {
            return MailItemButtonHelperCommon.CreateButton(ctrlCmdBarML,
                                                           caption, toolTip, style, tag
                                                           );
        }

        public Microsoft.Office.Core.CommandBars GetCommandBars(Inspector inspector, object comInspector)
        {
            return inspector.CommandBars;
        }
    }

    /// <summary>
    /// Each instance takes a number from a static counter and names its bar name-N, so every window
    /// adds its own bar, and the common FindCmdBar hides the earlier ones.
    /// </summary>
    public class MailItemButtonHelper_2003 : IMailItemButtonsHelper
    {
        private object mlock = new object();

        int my_num = 0;
        static int counter = 0;
        private static readonly ILog Log = LogManager.GetLogger(typeof(MailItemButtonHelper_2003));

        public MailItemButtonHelper_2003()
        {
            lock (mlock)
            {
                // The first helper gets 0, the next 1, and so on; numbers are never reused while
                // the process runs.
                my_num = counter;
                counter++;
            }
        }

        public Microsoft.Office.Core.CommandBar FindCmdBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            return MailItemButtonHelperCommon.FindCmdBar(wBars,name);
        }

        public Microsoft.Office.Core.CommandBar AddCommandBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            Microsoft.Office.Core.CommandBar cmdBar = null;
            // For example, name "X" with my_num 3 gives the bar "X-3".
            cmdBar = wBars.Add(String.Format("{0}-{1}",name,my_num.ToString()),
                        Microsoft.Office.Core.MsoBarPosition.msoBarTop,
                        false,
                        true);
            cmdBar.Visible = true;
            cmdBar.Enabled = true;
            // The Id is read only for the debug log.
            int id = cmdBar.Id;
            Log.Debug (string.Format("Created cmd bar with id {0}", id));
            return cmdBar;
        }

        public void FindButtons(Microsoft.Office.Core.CommandBarControls controlsMessageLock, ToolbarButtons buttons)
        {
            MailItemButtonHelperCommon.FindButtons(controlsMessageLock, buttons);
        }

        public CommandBarButton CreateButton(CommandBarControls ctrlCmdBarML, string caption, string toolTip, MsoButtonStyle style, string tag)
        {
            return MailItemButtonHelperCommon.CreateButton(ctrlCmdBarML,
                            caption, toolTip, style, tag);
        }

        public Microsoft.Office.Core.CommandBars GetCommandBars(Inspector inspector, object comInspector)
        {
            return inspector.CommandBars;
        }
    }

    /// <summary>
    /// Uses the same numbered-bar scheme as the 2003 helper, without logging; it differs only in
    /// where the command bars come from.
    /// </summary>
    public class MailItemButtonHelper_2002 : IMailItemButtonsHelper
    {
        private object mlock = new object();

        int my_num = 0;
        static int counter = 0;

        public MailItemButtonHelper_2002()
        {
            lock (mlock)
            {
                my_num = counter;
                counter++;
            }
        }

        public Microsoft.Office.Core.CommandBar FindCmdBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            return MailItemButtonHelperCommon.FindCmdBar(wBars,name);
        }

        public Microsoft.Office.Core.CommandBar AddCommandBar(Microsoft.Office.Core.CommandBars wBars, string name)
        {
            Microsoft.Office.Core.CommandBar cmdBar = null;
            cmdBar = wBars.Add(String.Format("{0}-{1}",name,my_num),
                        Microsoft.Office.Core.MsoBarPosition.msoBarTop,
                        false,
                        true);
            cmdBar.Visible = true;
            cmdBar.Enabled = true;
            return cmdBar;
        }

        public void FindButtons(Microsoft.Office.Core.CommandBarControls controlsMessageLock, ToolbarButtons buttons)
        {
            MailItemButtonHelperCommon.FindButtons(controlsMessageLock, buttons);
        }

        public CommandBarButton CreateButton(CommandBarControls ctrlCmdBarML, string caption, string toolTip, MsoButtonStyle style, string tag)
        {
            return MailItemButtonHelperCommon.CreateButton(ctrlCmdBarML,
                            caption, toolTip, style, tag);
        }

        public Microsoft.Office.Core.CommandBars GetCommandBars(Inspector inspector, object comInspector)
        {
            // For a Word-based editor, the command bars come from the Word application that
            // Redemption's SafeInspector exposes as WordEditor for this COM inspector. Otherwise
            // they come straight from the inspector, as in the other helpers.
            Interop.Redemption.SafeInspector safeinspector = Redemption.RedemptionLoader.new_SafeInspector();
            safeinspector.Item = comInspector;

            if (inspector.IsWordMail()) {
                Microsoft.Office.Interop.Word.Application word = safeinspector.WordEditor as Microsoft.Office.Interop.Word.Application;
                safeinspector = null;
                return word.CommandBars;
            }
            else {
               return inspector.CommandBars;
            }
        }
    }

    /// <summary>
    /// Thrown by FindCmdBar implementations to tell Activate_2007 to add a bar instead; the private
    /// constructor lets instances be deserialized.
    /// </summary>
    [Serializable]
    public sealed class BarNotFoundException : System.Exception, ISerializable
    {
        public BarNotFoundException()
        {
        }

        public BarNotFoundException(string msg) : base(msg)
        {
        }

        public BarNotFoundException(string msg, System.Exception inner) : base(msg, inner)
        {
        }

        private BarNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
