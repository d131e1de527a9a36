/*
 * Collects assertion warning entries posted from any thread and shows them in one window, with
 * entries of equal content merged and the rest grouped by category. AddWarning only queues an
 * entry under m_stateLock and asks for the window to be shown. The window's 500 ms timer later
 * drains the queue, merges entries that share a content key, trims the list to 200 entries and
 * rebuilds the tree. The window is created on the container form's thread, and only once the
 * container form can be got from the service provider; until then a background task polls for it.
 * The three static collections are read and changed only inside m_stateLock, and queued entries
 * wait until a window's timer is running.
 */
namespace Agilent.SA.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Agilent.SA.InstInterfaces;

    internal class AssertWarningForm : Form
    {
        /// <summary>
        /// Upper bound on m_warningList; each timer tick that receives entries evicts the entries
        /// with the oldest latest timestamp until the count is back at this value.
        /// </summary>
        private static readonly int          MaxWarningListSize  = 200;
        /// <summary>
        /// Maps a content key to the entry kept for it, so a later entry with the same key is
        /// merged into that entry by Combine instead of adding a new row; it holds the same entries
        /// as m_warningList.
        /// </summary>
        private static Dictionary<int, AssertWarningEntry> m_uniqueWarnings = new Dictionary<int,AssertWarningEntry>();
        /// <summary>
        /// Distinct entries in the order they first arrived; this order sets the order within each
        /// category and the default selection after a rebuild.
        /// </summary>
        private static List<AssertWarningEntry>       m_warningList       = new List<AssertWarningEntry>();
        /// <summary>
        /// Entries queued by AddWarning from any thread; only OnUpdateTimer_Tick empties it, so
        /// entries stay here until a form exists and its timer fires.
        /// </summary>
        private static List<AssertWarningEntry>       m_incomingList       = new List<AssertWarningEntry>();
        /// <summary>
        /// Tree view width as a share of the form width, taken from the designer layout so OnResize
        /// keeps that share; with a share of 0.25, a 1000 pixel wide form gets a 250 pixel tree.
        /// </summary>
        private        double                   m_treeWidthFraction = 0.0;
        private        int                      m_HBorderMargin     = 0;
        private        int                      m_VBorderMargin     = 0;
        private        int                      m_VInteriorBottomMargin = 0;
        /// <summary>
        /// Set while UpdateWarnings clears and refills the tree, so OnWarningTreeView_AfterSelect
        /// ignores the selection changes this causes.
        /// </summary>
        private        bool                     m_updateWarningsInProcess   = false;
        private static object                   m_stateLock         = new object();
        /// <summary>
        /// The single window instance; FormClosing sets it back to null so the next ShowTheForm
        /// builds a new one.
        /// </summary>
        private static AssertWarningForm        m_theForm = null;
        /// <summary>
        /// True while a background task waits for the container form; a second AddWarning in that
        /// time then starts no second task.
        /// </summary>
        private static bool                     m_delayedShowInProcess = false;

        public static readonly char[]       MessageLineDividers = new char[]{'\n', '\r'};

        /// <summary>
        /// Parameterless delegate used to pass the methods here to BeginInvoke.
        /// </summary>
        private delegate void               EmptyDelegate();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView m_warningTreeView;
        private System.Windows.Forms.GroupBox m_messageGroup;
        private System.Windows.Forms.TextBox m_messageTextBox;
        private System.Windows.Forms.GroupBox m_stackTraceGroup;
        private System.Windows.Forms.TextBox m_stackTraceTextBox;
        private System.Windows.Forms.TextBox m_timestampTextBox;
        private System.Windows.Forms.GroupBox m_timestampGroup;
        private System.Windows.Forms.MenuStrip m_menuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_fileMenu;
        private System.Windows.Forms.ToolStripMenuItem m_saveAsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_editMenu;
        private System.Windows.Forms.ToolStripMenuItem m_copyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_copyAllMenuItem;
        private System.Windows.Forms.Timer m_updateTimer;
        private System.Windows.Forms.GroupBox m_countGroupBox;
        private System.Windows.Forms.TextBox m_countTextBox;


        /// <summary>
        /// Captures the designer spacing before any resize; at design size the gap between tree and
        /// details is 228 - (12 + 210) = 6, and the stack trace box's inner bottom margin is 211 -
        /// 19 - 186 = 6.
        /// </summary>
        public AssertWarningForm()
        {
            InitializeComponent();
            m_treeWidthFraction = (double)m_warningTreeView.Width / (double)Width;
            m_HBorderMargin     = m_messageGroup.Left - (m_warningTreeView.Left + m_warningTreeView.Width);
            m_VBorderMargin     = Height - m_warningTreeView.Top - m_warningTreeView.Height;
            m_VInteriorBottomMargin = m_stackTraceGroup.Height - m_stackTraceTextBox.Top - m_stackTraceTextBox.Height;
            Text                = ControlsHelper.AddConfigNameToTitle(Text);
        }

        
        /// <summary>
        /// Can be called from any thread; the entry only becomes visible on the next timer tick,
        /// after ShowTheForm has made sure a window exists.
        /// </summary>
        internal static void AddWarning(AssertWarningEntry warning)
        {
            lock (m_stateLock)
            {
                m_incomingList.Add(warning);
            }
            ShowTheForm();
        }

        /// <summary>
        /// Does nothing until both the window and the container form exist; from another thread it
        /// posts itself to the window's thread and returns at once.
        /// </summary>
        internal static void FormToFront()
        {
            if (m_theForm == null)
            {
                return;
            }
            Form containerForm = InstrumentServiceProvider.GetService<IContainerForm>() as Form;
            if (containerForm == null)
            {
                return;
            }
            if (m_theForm.InvokeRequired)
            {
                m_theForm.BeginInvoke(new EmptyDelegate(FormToFront));
                return;
            }
            else
            {
                if (!m_theForm.Visible)
                {
                    m_theForm.Show();
                }
                m_theForm.BringToFront();
            }
        }
        /// <summary>
        /// Has three stages: wait for the container form, move to the container's UI thread, then
        /// create and place the window once under the lock.
        /// </summary>
        private static void ShowTheForm()
        {
            Form containerForm = null;
            lock (m_stateLock)
            {
                // A waiting task already exists and will call this method again, and the new entry
                // is already queued, so nothing is lost by returning.
                if (m_delayedShowInProcess)
                {
                    return;
                }
                containerForm = InstrumentServiceProvider.GetService<IContainerForm>() as Form;
                if (containerForm == null)
                {
                    m_delayedShowInProcess = true;
                    //Start up a task that will handle showing the form after the main form has been created.
#pragma warning disable 4014  //not going to await this
                    Task.Factory.StartNew(() =>
                    {
                        DelayedShowTheForm();
                    });                    
#pragma warning restore 4014
                    return;
                }
                
            }
            // Re-posted to the container's thread so the form and its timer are created on the UI
            // thread.
            if (containerForm.InvokeRequired)
            {
                containerForm.BeginInvoke(new EmptyDelegate(ShowTheForm));
                return;
            }
            lock (m_stateLock)
            {
                if (m_theForm == null)
                {
                    m_theForm = new AssertWarningForm();
                    m_theForm.StartPosition = FormStartPosition.Manual;
                    m_theForm.CenterToScreen();
                    // CenterToScreen leaves equal space on both sides, so twice Left plus Width is
                    // the far right edge of the area the form was centered in; a 848 wide form
                    // centered at Left 536 gives 1920.
                    int theRightBuffer = m_theForm.Left * 2 + m_theForm.Width;
                    int theBottomBuffer = m_theForm.Top * 2 + m_theForm.Height;
                    Point parentLocation = containerForm.DesktopLocation;
                    // True when the gap left of the container is smaller than the gap to its
                    // right, so the window goes on the wider side; isBelow compares top and bottom
                    // gaps the same way.
                    bool toTheRight = parentLocation.X < (theRightBuffer - parentLocation.X - containerForm.Width);
                    bool isBelow = parentLocation.Y < (theBottomBuffer - parentLocation.Y - containerForm.Height);
                    // By default the window overlaps the container's top-left corner, shifted up
                    // and left by a quarter of its own size and kept at 0 or more.
                    int newLeft = parentLocation.X - m_theForm.Width / 4;
                    if (newLeft < 0)
                    {
                        newLeft = 0;
                    }
                    int newTop = parentLocation.Y - m_theForm.Height / 4;
                    if (newTop < 0)
                    {
                        newTop = 0;
                    }
                    if (toTheRight)
                    {
                        // Overlaps the container's right edge by three quarters of the window
                        // width; with the container at X 100 and 1000 wide and the window 848
                        // wide, newLeft is 1100 - 636 = 464, whose right edge 1312 stays within
                        // 1920.
                        newLeft = parentLocation.X + containerForm.Width - 3 * m_theForm.Width / 4;
                        if (newLeft + m_theForm.Width > theRightBuffer)
                        {
                            newLeft = theRightBuffer - m_theForm.Width;
                        }
                    }
                    if (isBelow)
                    {
                        newTop = parentLocation.Y + containerForm.Height - 3 * m_theForm.Height / 4;
                        if (newTop + m_theForm.Height > theBottomBuffer)
                        {
                            newTop = theBottomBuffer - m_theForm.Height;
                        }
                    }
                    m_theForm.SetDesktopLocation(newLeft, newTop);
                }
            }
            if (!m_theForm.Visible)
            {
                m_theForm.Show();
            }
        }

        /// <summary>
        /// Runs on a pool thread and polls every two seconds until the service provider returns a
        /// container form, then clears the flag and calls ShowTheForm, which moves the work to the
        /// UI thread.
        /// </summary>
        private static void DelayedShowTheForm()
        {
            Form containerForm = null;
            while (containerForm == null)
            {
                Thread.Sleep(2000);
                containerForm = InstrumentServiceProvider.GetService<IContainerForm>() as Form;
            }
            m_delayedShowInProcess = false;
            ShowTheForm();
        }
        /// <summary>
        /// Rebuilds the whole tree from m_warningList: one top-level node per category with sorted
        /// category names, and entries kept in list order under each. The previous selection is
        /// found again by reference; otherwise the first entry is selected. An empty list clears
        /// the details and hides the window.
        /// </summary>
        private void UpdateWarnings()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EmptyDelegate(this.UpdateWarnings));
                return;
            }
            m_updateWarningsInProcess = true;
            SuspendLayout();
            m_warningTreeView.BeginUpdate();
            TreeNode selectedNode = m_warningTreeView.SelectedNode;
            // Category nodes have no Tag, so a selected category gives null here and the first
            // entry is selected instead.
            AssertWarningEntry selectedWarning = ((selectedNode == null) ? null : selectedNode.Tag) as AssertWarningEntry;
            TreeNode newSelectedNode = null;
            Hashtable categoryToNodeMap = new Hashtable();
            List<String> categoryList = new List<String>();

            m_warningTreeView.Nodes.Clear();
            lock (m_stateLock)
            {
                for (int i = 0; i < m_warningList.Count; i++)
                {
                    //One top level node for each category
                    AssertWarningEntry theWarning = m_warningList[i];
                    List<TreeNode> categoryNodeList;
                    if (categoryToNodeMap.Contains(theWarning.Category))
                    {
                        categoryNodeList = categoryToNodeMap[theWarning.Category] as List<TreeNode>;
                    }
                    else
                    {
                        //This is the first node of a new category.  Create a new list for it.
                        categoryNodeList = new List<TreeNode>();
                        categoryToNodeMap.Add(theWarning.Category, categoryNodeList);
                        categoryList.Add(theWarning.Category);
                    }
                    TreeNode warningNode = new TreeNode(this.ShortMessage(theWarning));
                    warningNode.Tag = theWarning;
                    categoryNodeList.Add(warningNode);

                    // Index 0 sets the default choice; a later match with the previously selected
                    // entry replaces it.
                    if (i == 0 || (selectedNode != null && selectedWarning == theWarning))
                    {
                        //Select the first node in the list.
                        //If there was already something selected, try to reselect it.
                        newSelectedNode = warningNode;
                    }
                }
            }
            if (categoryList.Count > 0)
            {
                categoryList.Sort();
                for (int i = 0; i < categoryList.Count; i++)
                {
                    List<TreeNode> warningNodeList = categoryToNodeMap[categoryList[i]] as List<TreeNode>;
                    m_warningTreeView.Nodes.Add(new TreeNode(categoryList[i],warningNodeList.ToArray()));
                }
            }
            else
            {
                m_countTextBox.Text = string.Empty;
                m_messageTextBox.Text = string.Empty;
                m_stackTraceTextBox.Text = string.Empty;
                m_timestampTextBox.Text = string.Empty;
                // Hidden rather than closed, so m_theForm stays set and the next entries reuse
                // this window.
                this.Hide();
            }
            m_warningTreeView.EndUpdate();
            ResumeLayout();
            m_updateWarningsInProcess = false;
            // Set after the flag is cleared so that AfterSelect runs and fills the details panel
            // for the chosen entry.
            m_warningTreeView.SelectedNode = newSelectedNode;
        }
        
        /// <summary>
        /// Tree nodes show a placeholder when the entry has no message text.
        /// </summary>
        private string ShortMessage(AssertWarningEntry warning)
        {
            if (String.IsNullOrEmpty(warning.Message))
            {
                return "<no message>";
            }
            return warning.ShortMessage;
        }

        /// <summary>
        /// Short date followed by 12-hour time with milliseconds and the one-letter AM/PM
        /// designator, for example 3:07:09:045 P.
        /// </summary>
        private string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToShortDateString() + " " + dateTime.ToString(@"h:mm:ss:fff t");
        }
              

        private void AssertWarningForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The next ShowTheForm then builds a new window; entries queued in the meantime wait
            // in m_incomingList.
            m_theForm = null;
        }

        /// <summary>
        /// Fills the details groups from the selected entry; a category node or no selection clears
        /// them.
        /// </summary>
        private void OnWarningTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_updateWarningsInProcess)
            {
                return;
            }
            TreeNode selectedNode = m_warningTreeView.SelectedNode;
            if (selectedNode == null)
            {
                ClearWarningInfo();
                return;
            }
            AssertWarningEntry selectedWarning = selectedNode.Tag as AssertWarningEntry;
            if (selectedWarning == null)
            {
                ClearWarningInfo();
                return;
            }

            m_timestampTextBox.Text = selectedWarning.FormattedTimeStamp;
            // The pattern adds group separators and shows at least one digit, so 1234567 becomes
            // 1,234,567 and 0 becomes 0; the count is shown only when merging produced more than
            // one occurrence.
            m_countTextBox.Text = selectedWarning.Count.ToString("#,###,###,##0");
            m_countGroupBox.Visible = selectedWarning.Count > 1;
            // An inner exception's message is added after a blank line and a heading; the stack
            // trace below is built the same way.
            if (String.IsNullOrEmpty(selectedWarning.InnerMessage))
            {
                m_messageTextBox.Text = selectedWarning.Message;
            }
            else
            {
                StringBuilder messageStrBld = new StringBuilder();
                messageStrBld.AppendLine(selectedWarning.Message);
                messageStrBld.AppendLine();
                messageStrBld.AppendLine("Inner Exception Message:");
                messageStrBld.Append(selectedWarning.InnerMessage);
                m_messageTextBox.Text = messageStrBld.ToString();
            }
            if (String.IsNullOrEmpty(selectedWarning.InnerStackTrace))
            {
                m_stackTraceTextBox.Text = selectedWarning.StackTrace;
            }
            else
            {
                StringBuilder stackTraceStrBld = new StringBuilder();
                stackTraceStrBld.AppendLine(selectedWarning.StackTrace);
                stackTraceStrBld.AppendLine();
                stackTraceStrBld.AppendLine("Inner Exception Stack Trace:");
                stackTraceStrBld.Append(selectedWarning.InnerStackTrace);
                m_stackTraceTextBox.Text = stackTraceStrBld.ToString();
            }
        }

        private void ClearWarningInfo()
        {
            m_timestampTextBox.Text = string.Empty;
            m_countGroupBox.Visible = false;
            // Reset to 1 while the count group is hidden.
            m_countTextBox.Text = "1";
            m_messageTextBox.Text = string.Empty;
            m_stackTraceTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Keeps the tree at its captured share of the width, and each computed size is at least
        /// 100 pixels. With Width 1000 and share 0.25 the tree is 250 wide; with the tree at Left
        /// 12 and a gap of 6, the details start at 268 and are 1000 - 268 - 12 = 720 wide.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            SuspendLayout();
            int theTreeviewWidth = (int)(Width * m_treeWidthFraction);
            if (theTreeviewWidth < 100)
            {
                theTreeviewWidth = 100;
            }
            m_warningTreeView.Width = theTreeviewWidth;
            int theTreeviewHeight = Height - m_warningTreeView.Top - m_VBorderMargin;
            if (theTreeviewHeight < 100)
            {
                theTreeviewHeight = 100;
            }
            m_warningTreeView.Height = theTreeviewHeight;

            int theDetailsLeft = m_warningTreeView.Left + m_warningTreeView.Width + m_HBorderMargin;
            m_timestampGroup.Left = theDetailsLeft;
            m_messageGroup.Left = theDetailsLeft;
            m_stackTraceGroup.Left = theDetailsLeft;

            int theDetailsWidth = Width - theDetailsLeft - m_warningTreeView.Left;
            if (theDetailsWidth < 100)
            {
                theDetailsWidth = 100;
            }
            m_messageGroup.Width = theDetailsWidth;
            m_stackTraceGroup.Width = m_messageGroup.Width;
            // Puts the bottom of the stack trace group level with the bottom of the tree.
            int theStackTraceHeight = m_warningTreeView.Top + m_warningTreeView.Height - m_stackTraceGroup.Top;
            if (theStackTraceHeight < 100)
            {
                theStackTraceHeight = 100;
            }
            m_stackTraceGroup.Height = theStackTraceHeight;
            // The text boxes keep the same inset on both sides, equal to their Left offset inside
            // the group.
            m_messageTextBox.Width = m_messageGroup.Width - 2 * m_messageTextBox.Left;
            m_stackTraceTextBox.Width = m_stackTraceGroup.Width - 2 * m_stackTraceTextBox.Left;
            m_stackTraceTextBox.Height = m_stackTraceGroup.Height - m_stackTraceTextBox.Top - m_VInteriorBottomMargin;
            ResumeLayout();
        }

        private void OnCopyAll_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(WriteWarnings());
        }


        /// <summary>
        /// Copies the selected entry with a category line in front, in the same form WriteWarnings
        /// uses per entry; category nodes have no Tag and copy nothing.
        /// </summary>
        private void OnCopy_Click(object sender, EventArgs e)
        {
            if (m_warningTreeView.SelectedNode != null)
            {
                AssertWarningEntry warning = m_warningTreeView.SelectedNode.Tag as AssertWarningEntry;
                if (warning != null)
                {
                    Clipboard.SetText("Category: " + warning.Category + Environment.NewLine  + warning.ToExpandedString());
                }
            }
        }

        /// <summary>
        /// Saves the same text as Copy All to the chosen file; filter index 1 picks the txt filter,
        /// and RestoreDirectory puts the current directory back after the dialog.
        /// </summary>
        private void OnSaveAs_Click(object sender, EventArgs e)
        {
            Stream myStream;
            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
            {
                saveFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                saveFileDialog1.FilterIndex = 1;
                saveFileDialog1.RestoreDirectory = true;

                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    if ((myStream = saveFileDialog1.OpenFile()) != null)
                    {
                        using (StreamWriter writer = new StreamWriter(myStream))
                        {
                            writer.WriteLine(WriteWarnings());
                            writer.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each entry starts with its category line, followed by its expanded text, and entries are
        /// separated by a rule line with blank lines around it; an empty list gives an empty
        /// string.
        /// </summary>
        internal static string WriteWarnings()
        {
            StringBuilder warningsStrBld = new StringBuilder();
            lock (m_stateLock)
            {
                for (int i = 0; i < m_warningList.Count; i++)
                {
                    AssertWarningEntry theWarning = m_warningList[i];
                    if (i > 0)
                    {
                        warningsStrBld.AppendLine();
                        warningsStrBld.AppendLine(@"===================");
                        warningsStrBld.AppendLine();
                    }
                    warningsStrBld.Append("Category: ");
                    warningsStrBld.AppendLine(theWarning.Category);
                    warningsStrBld.AppendLine(theWarning.ToExpandedString());
                }
            }
            return warningsStrBld.ToString();
        }

        /// <summary>
        /// Runs on the UI thread every 500 ms. The queue is drained oldest first, then the list is
        /// trimmed and the tree rebuilt, and all of this happens under the lock; a tick with
        /// nothing queued changes nothing.
        /// </summary>
        private void OnUpdateTimer_Tick(object sender, EventArgs e)
        {
            lock (m_stateLock)
            {
                if (m_incomingList.Count > 0)
                {
                    while (m_incomingList.Count > 0)
                    {
                        AssertWarningEntry newWarning = m_incomingList[0];
                        m_incomingList.RemoveAt(0);
                        int contentKey = newWarning.GenerateContentKey();
                        if (m_uniqueWarnings.ContainsKey(contentKey))
                        {
                            m_uniqueWarnings[contentKey].Combine(newWarning);
                        }
                        else
                        {
                            m_uniqueWarnings.Add(contentKey, newWarning);
                            m_warningList.Add(newWarning);
                        }

                    }
                    // Each pass scans for the smallest LatestTimeStamp and removes it, and on ties
                    // the earliest index wins because the test is strict; 203 entries take three
                    // passes.
                    while (m_warningList.Count > MaxWarningListSize)
                    {
                        DateTime oldestStamp = m_warningList[0].LatestTimeStamp;
                        int oldestIndex = 0;
                        for (int i = 0; i < m_warningList.Count; ++i)
                        {
                            if (oldestStamp > m_warningList[i].LatestTimeStamp)
                            {
                                oldestStamp = m_warningList[i].LatestTimeStamp;
                                oldestIndex = i;
                            }
                        }
                        int contentKey = m_warningList[oldestIndex].GenerateContentKey();
                        if (m_uniqueWarnings.ContainsKey(contentKey))
                        {
                            m_uniqueWarnings.Remove(contentKey);
                        }
                        m_warningList.RemoveAt(oldestIndex);
                    }
                    // Called while holding m_stateLock; UpdateWarnings takes it again, which works
                    // because the lock is re-entrant on the same thread, and on the UI thread the
                    // rebuild runs inline.
                    UpdateWarnings();
                }
            }
        }

        /// <summary>
        /// Counts distinct entries after merging, not total occurrences, and leaves out entries
        /// still waiting in the queue.
        /// </summary>
        public static int WarningCount
        {
            get
            {
                int warningCount = 0;
                lock (m_stateLock)
                {
                    warningCount = m_warningList.Count;
                }
                return warningCount;
            }
        }

        /// <summary>
        /// Leaves the incoming queue alone, so pending entries appear on the next tick; the rebuild
        /// on the now empty list hides the window.
        /// </summary>
        public static void Clear()
        {
            lock (m_stateLock)
            {
                m_warningList.Clear();
                m_uniqueWarnings.Clear();
            }
            if (m_theForm != null)
            {
                m_theForm.UpdateWarnings();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssertWarningForm));
            this.m_warningTreeView = new System.Windows.Forms.TreeView();
            this.m_messageGroup = new System.Windows.Forms.GroupBox();
            this.m_messageTextBox = new System.Windows.Forms.TextBox();
            this.m_stackTraceGroup = new System.Windows.Forms.GroupBox();
            this.m_stackTraceTextBox = new System.Windows.Forms.TextBox();
            this.m_timestampTextBox = new System.Windows.Forms.TextBox();
            this.m_timestampGroup = new System.Windows.Forms.GroupBox();
            this.m_menuStrip = new System.Windows.Forms.MenuStrip();
            this.m_fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_saveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_editMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_copyAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_updateTimer = new System.Windows.Forms.Timer(this.components);
            this.m_countGroupBox = new System.Windows.Forms.GroupBox();
            this.m_countTextBox = new System.Windows.Forms.TextBox();
            this.m_messageGroup.SuspendLayout();
            this.m_stackTraceGroup.SuspendLayout();
            this.m_timestampGroup.SuspendLayout();
            this.m_menuStrip.SuspendLayout();
            this.m_countGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_warningTreeView
            // 
            this.m_warningTreeView.Location = new System.Drawing.Point(12, 29);
            this.m_warningTreeView.Name = "m_warningTreeView";
            this.m_warningTreeView.Size = new System.Drawing.Size(210, 375);
            this.m_warningTreeView.TabIndex = 0;
            this.m_warningTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnWarningTreeView_AfterSelect);
            // 
            // m_messageGroup
            // 
            this.m_messageGroup.Controls.Add(this.m_messageTextBox);
            this.m_messageGroup.Location = new System.Drawing.Point(228, 73);
            this.m_messageGroup.Name = "m_messageGroup";
            this.m_messageGroup.Size = new System.Drawing.Size(592, 114);
            this.m_messageGroup.TabIndex = 2;
            this.m_messageGroup.TabStop = false;
            this.m_messageGroup.Text = "Message";
            // 
            // m_messageTextBox
            // 
            this.m_messageTextBox.Location = new System.Drawing.Point(6, 19);
            this.m_messageTextBox.Multiline = true;
            this.m_messageTextBox.Name = "m_messageTextBox";
            this.m_messageTextBox.ReadOnly = true;
            this.m_messageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_messageTextBox.Size = new System.Drawing.Size(580, 89);
            this.m_messageTextBox.TabIndex = 2;
            // 
            // m_stackTraceGroup
            // 
            this.m_stackTraceGroup.Controls.Add(this.m_stackTraceTextBox);
            this.m_stackTraceGroup.Location = new System.Drawing.Point(228, 193);
            this.m_stackTraceGroup.Name = "m_stackTraceGroup";
            this.m_stackTraceGroup.Size = new System.Drawing.Size(592, 211);
            this.m_stackTraceGroup.TabIndex = 3;
            this.m_stackTraceGroup.TabStop = false;
            this.m_stackTraceGroup.Text = "Stack Trace";
            // 
            // m_stackTraceTextBox
            // 
            this.m_stackTraceTextBox.Location = new System.Drawing.Point(6, 19);
            this.m_stackTraceTextBox.Multiline = true;
            this.m_stackTraceTextBox.Name = "m_stackTraceTextBox";
            this.m_stackTraceTextBox.ReadOnly = true;
            this.m_stackTraceTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_stackTraceTextBox.Size = new System.Drawing.Size(580, 186);
            this.m_stackTraceTextBox.TabIndex = 2;
            this.m_stackTraceTextBox.WordWrap = false;
            // 
            // m_timestampTextBox
            // 
            this.m_timestampTextBox.Location = new System.Drawing.Point(6, 16);
            this.m_timestampTextBox.Name = "m_timestampTextBox";
            this.m_timestampTextBox.ReadOnly = true;
            this.m_timestampTextBox.Size = new System.Drawing.Size(274, 20);
            this.m_timestampTextBox.TabIndex = 6;
            // 
            // m_timestampGroup
            // 
            this.m_timestampGroup.Controls.Add(this.m_timestampTextBox);
            this.m_timestampGroup.Location = new System.Drawing.Point(228, 25);
            this.m_timestampGroup.Name = "m_timestampGroup";
            this.m_timestampGroup.Size = new System.Drawing.Size(286, 42);
            this.m_timestampGroup.TabIndex = 7;
            this.m_timestampGroup.TabStop = false;
            this.m_timestampGroup.Text = "Time";
            // 
            // m_menuStrip
            // 
            this.m_menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_fileMenu,
            this.m_editMenu});
            this.m_menuStrip.Location = new System.Drawing.Point(0, 0);
            this.m_menuStrip.Name = "m_menuStrip";
            this.m_menuStrip.Size = new System.Drawing.Size(832, 24);
            this.m_menuStrip.TabIndex = 8;
            this.m_menuStrip.Text = "menuStrip1";
            // 
            // m_fileMenu
            // 
            this.m_fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_saveAsMenuItem});
            this.m_fileMenu.Name = "m_fileMenu";
            this.m_fileMenu.Size = new System.Drawing.Size(35, 20);
            this.m_fileMenu.Text = "File";
            // 
            // m_saveAsMenuItem
            // 
            this.m_saveAsMenuItem.Name = "m_saveAsMenuItem";
            this.m_saveAsMenuItem.Size = new System.Drawing.Size(124, 22);
            this.m_saveAsMenuItem.Text = "Save As";
            this.m_saveAsMenuItem.Click += new System.EventHandler(this.OnSaveAs_Click);
            // 
            // m_editMenu
            // 
            this.m_editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_copyMenuItem,
            this.m_copyAllMenuItem});
            this.m_editMenu.Name = "m_editMenu";
            this.m_editMenu.Size = new System.Drawing.Size(37, 20);
            this.m_editMenu.Text = "Edit";
            // 
            // m_copyMenuItem
            // 
            this.m_copyMenuItem.Name = "m_copyMenuItem";
            this.m_copyMenuItem.Size = new System.Drawing.Size(139, 22);
            this.m_copyMenuItem.Text = "Copy Entry";
            this.m_copyMenuItem.Click += new System.EventHandler(this.OnCopy_Click);
            // 
            // m_copyAllMenuItem
            // 
            this.m_copyAllMenuItem.Name = "m_copyAllMenuItem";
            this.m_copyAllMenuItem.Size = new System.Drawing.Size(139, 22);
            this.m_copyAllMenuItem.Text = "Copy All";
            this.m_copyAllMenuItem.Click += new System.EventHandler(this.OnCopyAll_Click);
            // 
            // m_updateTimer
            // 
            this.m_updateTimer.Enabled = true;
            this.m_updateTimer.Interval = 500;
            this.m_updateTimer.Tick += new System.EventHandler(this.OnUpdateTimer_Tick);
            // 
            // m_countGroupBox
            // 
            this.m_countGroupBox.Controls.Add(this.m_countTextBox);
            this.m_countGroupBox.Location = new System.Drawing.Point(520, 25);
            this.m_countGroupBox.Name = "m_countGroupBox";
            this.m_countGroupBox.Size = new System.Drawing.Size(108, 42);
            this.m_countGroupBox.TabIndex = 8;
            this.m_countGroupBox.TabStop = false;
            this.m_countGroupBox.Text = "Occurance Count";
            // 
            // m_countTextBox
            // 
            this.m_countTextBox.Location = new System.Drawing.Point(6, 16);
            this.m_countTextBox.Name = "m_countTextBox";
            this.m_countTextBox.ReadOnly = true;
            this.m_countTextBox.Size = new System.Drawing.Size(96, 20);
            this.m_countTextBox.TabIndex = 6;
            // 
            // AssertWarningForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(832, 416);
            this.Controls.Add(this.m_countGroupBox);
            this.Controls.Add(this.m_timestampGroup);
            this.Controls.Add(this.m_stackTraceGroup);
            this.Controls.Add(this.m_messageGroup);
            this.Controls.Add(this.m_warningTreeView);
            this.Controls.Add(this.m_menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.m_menuStrip;
            this.Name = "AssertWarningForm";
            this.Text = "Debug Assert Warnings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AssertWarningForm_FormClosing);
            this.Resize += new System.EventHandler(this.OnResize);
            this.m_messageGroup.ResumeLayout(false);
            this.m_messageGroup.PerformLayout();
            this.m_stackTraceGroup.ResumeLayout(false);
            this.m_stackTraceGroup.PerformLayout();
            this.m_timestampGroup.ResumeLayout(false);
            this.m_timestampGroup.PerformLayout();
            this.m_menuStrip.ResumeLayout(false);
            this.m_menuStrip.PerformLayout();
            this.m_countGroupBox.ResumeLayout(false);
            this.m_countGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Pairs a description with a Guid; the constructor sets Description from its argument and
    /// gives Guid the default value of new Guid().
    /// </summary>
    public struct AmpcorInfo
    {
        public string Description;
        public Guid Guid;
        public AmpcorInfo(string desc)
        {
            this.Description = desc;
            this.Guid = new Guid();
        }
    }
}
