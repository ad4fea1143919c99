/*
 * Stand-in for Office's command bars as an Outlook window holds them: bars with controls
 * (buttons and popups) kept in lists. Buttons keep their state and faces; CopyFace/PasteFace go
 * through the system clipboard (System.Windows.Forms.Clipboard), as Office's do; Execute raises
 * Click, then calls the sinks advised on the button's connection point (as a COM button does),
 * handing the CancelDefault flag on from one to the next.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;

    public class CommandBarsClass : CommandBars
    {
        private static int nextId = 1;
        private readonly List<CommandBarClass> bars = new List<CommandBarClass>();

        public int Count
        {
            get { return bars.Count; }
        }

        public CommandBar this[object Index]
        {
            get { return Find(bars, Index, b => b.Name, "No command bar "); }
        }

        /// <summary>
        /// By name or 1-based position; a missing one throws TargetInvocationException, as COM's
        /// late-bound indexers do.
        /// </summary>
        internal static T Find<T>(List<T> list, object Index, Func<T, string> name, string missing) where T : class
        {
            T found = Index is string ? list.Find(x => name(x) == (string)Index)
                : (int)Index >= 1 && (int)Index <= list.Count ? list[(int)Index - 1] : null;
            if (found == null)
                throw new TargetInvocationException(new ArgumentException(missing + Index));
            return found;
        }

        /// <summary>
        /// The first bar added as a menu bar.
        /// </summary>
        public CommandBar ActiveMenuBar
        {
            get { return bars.Find(b => b.IsMenuBar); }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            CommandBarClass bar = new CommandBarClass((string)Name, nextId++);
            bar.IsMenuBar = MenuBar is bool && (bool)MenuBar;
            bars.Add(bar);
            return bar;
        }

        public IEnumerator GetEnumerator()
        {
            return bars.ToArray().GetEnumerator();
        }
    }

    public class CommandBarClass : CommandBar
    {
        private readonly CommandBarControlsClass controls = new CommandBarControlsClass();
        private readonly int id;
        internal bool IsMenuBar;

        internal CommandBarClass(string name, int id)
        {
            Name = name;
            this.id = id;
            Enabled = true;
        }

        public CommandBarControls Controls
        {
            get { return controls; }
        }

        public bool Enabled { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }

        public int Id
        {
            get { return id; }
        }
    }

    public class CommandBarControlsClass : CommandBarControls
    {
        internal readonly List<CommandBarControl> list = new List<CommandBarControl>();

        /// <summary>
        /// Type msoControlPopup adds a popup, any other a button; Before is a 1-based position.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control = Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup
                ? (CommandBarControl)new CommandBarPopupClass(this) : new CommandBarButtonClass(this);
            int before = Before is int ? (int)Before : 0;
            list.Insert(before >= 1 && before <= list.Count ? before - 1 : list.Count, control);
            return control;
        }

        /// <summary>
        /// By caption or 1-based position; a missing control throws TargetInvocationException.
        /// </summary>
        public CommandBarControl this[object Index]
        {
            get { return CommandBarsClass.Find(list, Index, Caption, "No control "); }
        }

        private static string Caption(CommandBarControl c)
        {
            return c is CommandBarButton ? ((CommandBarButton)c).Caption : ((CommandBarPopup)c).Caption;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class CommandBarButtonClass : Microsoft.Office.Interop.Outlook.ConnectionPointContainer, CommandBarButton
    {
        public const string EventsIID = "000C0351-0000-0000-C000-000000000046";
        private readonly CommandBarControlsClass owner;

        internal CommandBarButtonClass(CommandBarControlsClass owner)
        {
            this.owner = owner;
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public string Caption { get; set; }
        public bool BeginGroup { get; set; }
        public string TooltipText { get; set; }
        public MsoButtonStyle Style { get; set; }
        public MsoButtonState State { get; set; }
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// The face that CopyFace puts on the clipboard and PasteFace takes from it.
        /// </summary>
        public System.Drawing.Image Face { get; set; }

        public void CopyFace()
        {
            if (Face != null)
                System.Windows.Forms.Clipboard.SetImage(Face);
            else
                System.Windows.Forms.Clipboard.Clear();
        }

        public void PasteFace()
        {
            Face = System.Windows.Forms.Clipboard.GetImage();
        }

        public void Delete(object Temporary)
        {
            owner.list.Remove(this);
        }

        public void Execute()
        {
            bool cancel = false;
            _CommandBarButtonEvents_ClickEventHandler handler = Click;
            if (handler != null)
                handler(this, ref cancel);
            RaiseComEvent(EventsIID, 1, this, cancel);
        }
    }

    public class CommandBarPopupClass : CommandBarPopup
    {
        private readonly CommandBarControlsClass owner;
        private readonly CommandBarControlsClass controls = new CommandBarControlsClass();

        internal CommandBarPopupClass(CommandBarControlsClass owner)
        {
            this.owner = owner;
        }

        public string Caption { get; set; }

        public CommandBarControls Controls
        {
            get { return controls; }
        }

        public void Delete(object Temporary)
        {
            owner.list.Remove(this);
        }
    }
}
