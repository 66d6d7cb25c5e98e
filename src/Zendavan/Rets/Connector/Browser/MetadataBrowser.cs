/*
 * A Windows Forms control for browsing metadata: a tree of nodes on the left and a shared grid
 * with two caption labels on the right. At construction it loads every DLL beside the executing
 * assembly and creates one instance of each BrowserNode subclass, passing itself so plugins can
 * reach Tree, Grid and AddAction. Selecting a tree node hides the four optional toolbar buttons,
 * clears the Action menu and calls the node's Show, which can fill the grid and register new
 * actions. Before each selection change, NodeHistory records the node being left with the grid's
 * selected cell and sorter, so the Back and Forward buttons can replay that state. The
 * walkingHistory flag suppresses this recording while the control changes the selection itself.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Zendavan.Rets.Connector.Browser;

namespace Zendavan.Rets.Connector.Browser {
    /// <summary>
    /// User interface for RETS browser
    /// </summary>
    public class MetadataBrowser : UserControl {
        /// <summary>
        /// Container that owns imageList1; it is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private SplitContainer mainSplitter;
        private SplitContainer dataSplitter;
        private Label lblDataRight;
        private Label lblDataLeft;
        /// <summary>
        /// Tree of browsable nodes; InitializeComponent sets its PathSeparator to ":", which
        /// CreatePath, CreateSubPath and SelectNode rely on.
        /// </summary>
        private LateBindingTreeView mdTree;
        private ToolStrip tools;
        /// <summary>
        /// Button1 to Button4 are four optional slots that AddAction fills in order; each click
        /// goes to OptionalButton_Click, which runs the delegate stored in the button's Tag.
        /// </summary>
        private ToolStripButton Button1;
        private ToolStripButton Button2;
        private ToolStripButton Button3;
        private ToolStripButton Button4;
        private ImageList imageList1;
        private ToolStripButton btnForward;
        private ToolStripButton btnUp;
        private ToolStripButton btnBack;
        /// <summary>
        /// Single grid reused by every node; NodeHistory snapshots its selected cell and sorter.
        /// </summary>
        private MetadataGridView gridView;
        private HelpSupport helper;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuAction;
        private StatusBar barStatus;
        private StatusBarPanel sbpMLLogo;
        private StatusBarPanel sbpStatus;
        private MenuStrip menuStrip1;
        private StatusBarPanel sbpSpacer1;
        private StatusBarPanel sbpResoLogo;
        private StatusBarPanel sbpSpacer2;

        /// <summary>
        /// Exposed so plugin nodes can fill the grid and the tree from their Show and ClickedPath
        /// code.
        /// </summary>
        public MetadataGridView Grid { get { return gridView; } }
        public LateBindingTreeView Tree { get { return mdTree; } }

        /// <summary>
        /// Collected plugins for all available BrowserNodes
        /// </summary>
        Dictionary<Type, BrowserNode> plugins = new Dictionary<Type, BrowserNode>();

        #region User interface management

        /// <summary>
        /// Parameterless callback for an action; buttons keep it in Tag, and menu items reach it
        /// through ActionHandler.
        /// </summary>
        public delegate void ActionMethod();

        ///<summary>
        /// Company logo drawn on the status bar
        ///</summary>
        private readonly Image mlLogo;
        /// <summary>
        /// Either logo stays null when its embedded resource is absent, and barStatus_DrawItem then
        /// draws nothing for that panel.
        /// </summary>
        private readonly Image resoLogo;
        /// <summary>
        /// Back and forward list shared by the tree events, SelectNode and the navigation buttons.
        /// </summary>
        private readonly NodeHistory history = new NodeHistory();

        /// <summary>
        /// The order must match the key order of imageList1 (index 0 to 39). The value is cast to
        /// an int index, so reordering either one swaps the images.
        /// </summary>
        public enum Img {
            /// <summary>
            /// Add has value 0, and each later member is one higher; for example Left3 is 14, which
            /// matches the key "LeftArrow.bmp" set at index 14 in InitializeComponent.
            /// </summary>
            Add,
            Up,
            Down,
            Tools,
            Delete,
            Rets,
            Refresh,
            Save,
            See,
            Help,
            WriteText,
            NewText,
            Copy,
            Check,
            Left3,
            Right3,
            Up3,
            Down3,
            Next,
            Prev,
            NextPg,
            PrevPg,
            Left,
            Right,
            Sort,
            Print,
            Calculator,
            Favorites,
            Magnify,
            Pencil,
            Load,
            Unload,
            Plus,
            RefreshMetadata,
            Edit,
            TestServer,
            Export,
            SaveMetadata,
            AddServer,
            Import
        }

        /// <summary>
        /// Constructor for metadata browser
        /// </summary>
        public MetadataBrowser() {
            
            // Must run first, because it creates the buttons, the tree and imageList1 that the
            // following lines use.
            InitializeComponent();

            // Replaces the designer images of the three navigation buttons with entries from
            // imageList1.
            btnBack.Image = ButtonImage(Img.Left3);
            btnForward.Image = ButtonImage(Img.Right3);
            btnUp.Image = ButtonImage(Img.Up3);

            // Clear treeview first
            mdTree.Nodes.Clear();

            // Load logo images
            using (Stream file = GetType().Assembly.GetManifestResourceStream("Zendavan.Rets.Connector.Browser.Resources.AlmeLio.gif")) {
                // GetManifestResourceStream returns null for a missing resource, so the logo field
                // is simply left unset.
                if (file != null) {
                    mlLogo = new Bitmap(file);
                }
            }
            using (Stream file = GetType().Assembly.GetManifestResourceStream("Zendavan.Rets.Connector.Browser.Resources.ResoCertified.png")) {
                if (file != null) {
                    resoLogo = new Bitmap(file);
                }
            }
            // Runs last, so plugin constructors, which receive this control, find the tree and
            // grid already built.
            LoadPlugins();
        }
        /// <summary>
        /// Adds custom button on toolbar with popup menu item in Action menu
        /// </summary>
        /// <param name="name">Menu item name</param>
        /// <param name="image">Menu item image</param>
        /// <param name="description">Menu item text</param>
        /// <param name="function">Method to call on button or menu item click</param>
        public void AddAction(string name, Image image, string description, ActionMethod function) {
            // The menu item gets name as its key so RemoveAction can find it, and ActionHandler
            // adapts the parameterless delegate to the Click event signature.
            mnuAction.DropDownItems.Add(new ToolStripMenuItem(description, image, new ActionHandler(function).Handler, name));
            // Picks the first hidden slot; with all four shown, btn is null and the action exists
            // only in the Action menu.
            ToolStripButton btn =
                !Button1.Visible ? Button1 :
                !Button2.Visible ? Button2 :
                !Button3.Visible ? Button3 :
                !Button4.Visible ? Button4 :
                null;
            if (btn == null) return;
            btn.Visible = true;
            btn.Name = name;
            btn.Image = image;
            btn.ToolTipText = description;
            // OptionalButton_Click reads the delegate back from Tag.
            btn.Tag = function;
        }

        /// <summary>
        /// Adds custom button on toolbar with popup menu item in Action menu
        /// </summary>
        /// <param name="name">Menu item name</param>
        /// <param name="image">Menu item image</param>
        /// <param name="description">Menu item text</param>
        /// <param name="function">Method to call on button or menu item click</param>
        public void AddAction(string name, Img image, string description, ActionMethod function) {
            // The enum value is used directly as the imageList1 index.
            AddAction(name, imageList1.Images[(int)image], description, function);
        }

        /// <summary>
        /// Removes action with specified name from GUI list
        /// </summary>
        /// <param name="name">Name of the action to remove from popup menu item</param>
        /// <returns>true when action was found and removed</returns>
        public bool RemoveAction(string name) {
            // Only the menu item key is checked; a name that reached a button but no menu item
            // cannot be removed here.
            if (!mnuAction.DropDownItems.ContainsKey(name)) {
                return false;
            }
            mnuAction.DropDownItems.RemoveByKey(name);
            // Hide button
            if (Button1.Name == name) {
                Button1.Visible = false;
            }
            if (Button2.Name == name) {
                Button2.Visible = false;
            }
            if (Button3.Name == name) {
                Button3.Visible = false;
            }
            if (Button4.Name == name) {
                Button4.Visible = false;
            }
            return true;
        }

        /// <summary>
        /// Adds plugin node by pre-defined order
        /// </summary>
        /// <param name="nodes">TreeNodesCollection to what we need to add specified plugin node</param>
        /// <param name="node">Plugin node</param>
        public void AddPluginNode(TreeNodeCollection nodes, BrowserNode node) {
            // Without ordering hints the node is appended at the end.
            if (node.ListsAfter == null) {
                nodes.Add(node);
            } else {
                // The node goes just after the last node of any listed type name, or at position 0
                // when none is present. Example: nodes [A, B, A, C] with ListsAfter {"A"} gives
                // index 3, so the node lands between the second A and C.
                int index = 0;
                foreach (string name in node.ListsAfter) {
                    index = Math.Max(index, FindLastItem(nodes, name));
                }
                nodes.Insert(index, node);
            }
        }

        /// <summary>
        /// Finds the last index in nodes collection of node instance 
        /// with specified node index + 1
        /// </summary>
        /// <param name="nodes">Node collection to search in</param>
        /// <param name="name">Node type name to search for in node collection</param>
        /// <returns>index to next eq</returns>
        private int FindLastItem(TreeNodeCollection nodes, string name) {
            // Scans backwards from the end and returns the position after the last node whose
            // runtime type name equals name, or 0 when none matches; for [A, B, A, C] and "A" it
            // stops at 3.
            int index = nodes.Count;
            while (index > 0 && nodes[index - 1].GetType().Name != name) {
                --index;
            }
            return index;
        }

        /// <summary>
        /// Uses the same enum-to-index mapping as the Img overload of AddAction.
        /// </summary>
        private Image ButtonImage(Img index) {
            return imageList1.Images[(int)index];
        }


        /// <summary>
        /// Raised before a tree node is selected; setting Cancel stops the selection.
        /// </summary>
        public event TreeViewCancelEventHandler BeforeNodeSelect;

        /// <summary>
        /// Raised after a tree node has been selected and shown.
        /// </summary>
        public event TreeViewEventHandler AfterNodeSelect;

        #endregion

        #region Plugin search algorithm

        /// <summary>
        /// Searches for plugins in base directory and loads all found DLL for browser ext.
        /// </summary>
        private void LoadPlugins() {
            // Plugins are looked for only in the folder of the executing assembly, not in
            // subfolders.
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string[] dirs = Directory.GetFiles(dir, "*.dll");
            foreach (string file in dirs) {
                try {
                    // Every DLL there is loaded, including this assembly itself, so built-in
                    // BrowserNode subclasses are registered the same way as external ones.
                    Type[] newTypes = Assembly.LoadFrom(file).GetTypes();
                    foreach (Type type in newTypes) {
                        // Each subclass needs a constructor that takes a MetadataBrowser; without
                        // one, or when Invoke or the dictionary Add throws, the exception aborts
                        // the remaining types of that file, while entries already added stay.
                        if (type.IsSubclassOf(typeof (BrowserNode))) {
                            plugins.Add(type, type.GetConstructor(new[] {typeof (MetadataBrowser)}).Invoke(new object[] {this}) as BrowserNode);
                        }
                    }
                }
                catch (Exception ex) {
                    // The failure is written to the Windows event log as a warning under the
                    // source "Rets Connector", and the loop moves on to the next DLL.
                    EventLog.WriteEntry("Rets Connector", ex.ToString(), EventLogEntryType.Warning);
                }
            }
        }

        #endregion

        #region Main browsing flow

        /// <summary>
        ///  Tree view node just before select event
        /// </summary>
        /// <param name="sender">Who is calling</param>
        /// <param name="e">Input parameters</param>
        private void mdTree_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
            // Outside subscribers run first and can cancel; a cancelled change is not recorded in
            // history.
            if (BeforeNodeSelect != null) BeforeNodeSelect(sender, e);
            if (e.Cancel) return;

            // Records the node being left together with the grid state. This is skipped while
            // walkingHistory is set, because SelectNode and Back/Forward manage history
            // themselves, and skipped when nothing was selected yet.
            if (!walkingHistory && mdTree.SelectedNode!=null) {
                history.Add(mdTree.SelectedNode, gridView);
            }
        }

        /// <summary>
        /// Set to true only around selection changes made by SelectNode and by the Back and Forward
        /// handlers.
        /// </summary>
        private bool walkingHistory;

        /// <summary>
        /// Tree view node selection event.
        /// </summary>
        /// <param name="sender">Who is calling this method</param>
        /// <param name="e">Input parameters for this event</param>
        private void mdTree_AfterSelect(object sender, TreeViewEventArgs e) {
            // The node is shown before AfterNodeSelect is raised, so subscribers see its grid
            // content and actions in place.
            ShowNode(e.Node);
            if (AfterNodeSelect != null) AfterNodeSelect(sender, e);
        }

        /// <summary>
        /// Show tree selected tree node
        /// </summary>
        public void ShowCurrentNode() {
            // Redisplays the selected node without changing the selection or the history.
            ShowNode(Tree.SelectedNode);
        }

        /// <summary>
        /// Metadata node view method
        /// </summary>
        private void ShowNode(TreeNode node) {
            // Reset optional toolbar buttons
            ToolStripButton btn1 = Button1;
            ToolStripButton btn2 = Button2;
            // Hides all optional buttons and empties the Action menu, so only actions that the new
            // node registers via AddAction during Show remain visible.
            Button4.Visible = btn2.Visible = btn1.Visible = Button3.Visible = false;
            mnuAction.DropDownItems.Clear();

            // Reads mdTree.SelectedNode rather than the node argument; Up is disabled for root
            // nodes because they have no parent.
            bool upEnabled = mdTree.SelectedNode.Parent != null;
            btnUp.Enabled = upEnabled;
            // Back and Forward availability comes straight from the history cursor.
            btnBack.Enabled = history.CanGoBack;
            btnForward.Enabled = history.CanGoForward;
            // Nodes that are not BrowserNode leave the labels and the grid as they were.
            if (node is BrowserNode) {
                BrowserNode bNode = (node as BrowserNode);
                lblDataLeft.Text = bNode.LeftText;
                lblDataRight.Text = bNode.RightText;
                // Detaches the previous node's virtual data before the new node fills the grid.
                Grid.VirtualCellsProvider = null;
                bNode.Show();
            }
        }

        /// <summary>
        /// Method which handles double click event on grid view
        /// </summary>
        /// <param name="sender">Grid view who sends this event</param>
        /// <param name="e">Event arguments</param>
        private void gridView_DoubleClick(object sender, MetadataGridViewCellEventArgs e) {
            // Any exception during double-click navigation is swallowed, so a failed lookup leaves
            // the view unchanged.
            try {
                BrowserNode node = (mdTree.SelectedNode as BrowserNode);
                // The node turns the clicked cell into a tree path; a null path makes SelectNode
                // return false.
                if(node!=null) SelectNode(node.ClickedPath(sender as MetadataGridView, e));
            }
            catch (Exception) {
            }
        }

        #endregion

        #region Common metadata node methods

        /// <summary>
        /// Formats node path to node names by specified names
        /// </summary>
        /// <param name="level">Relative level from currently selected node</param>
        /// <param name="nodeNames">Arbitrary list of node names</param>
        /// <returns>Full node path after formatting</returns>
        public string CreatePath(int level, params string[] nodeNames) {
            // Splits the selected node's full path into names using the ':' separator. level is
            // how many leading names are kept, one fewer when the root is "FILES". Example:
            // "SYSTEM:Resource:Class", level 2, nodeNames {"Table"} gives "SYSTEM:Resource:Table",
            // and "FILES:A:B" with level 2 gives "FILES:Table".
            string[] path = mdTree.SelectedNode.FullPath.Split(mdTree.PathSeparator[0]);
            if (path[0] == "FILES") --level;
            string[] res = new string[level + nodeNames.Length];

            // When fewer names exist than level, null is returned, which SelectNode treats as no
            // match.
            if (path.Length < level) return null;

            Array.Copy(path,         0, res, 0,     level);
            Array.Copy(nodeNames, 0, res, level, nodeNames.Length);

            return string.Join(mdTree.PathSeparator, res);
        }

        /// <summary>
        /// Creates sub path for current selected node in Treeview
        /// </summary>
        /// <param name="path">Name of the sub node</param>
        /// <param name="plus">Is it plus sign exists for node</param>
        /// <returns>Sub path string</returns>
        public string CreateSubPath(string path, bool plus) {
            // Example: with "A:B" selected, path "C" and plus true give "A:B:C:"; the trailing
            // empty name makes SelectNode step into the first child of C.
            return mdTree.SelectedNode.FullPath + mdTree.PathSeparator + path + (plus ? mdTree.PathSeparator : "");
        }

        /// <summary>
        /// Selects specified node path in treeview. 
        /// All nodes which are located on path from root to node will be expanded
        /// </summary>
        /// <param name="path">Path of the node to select</param>
        /// <returns>true when matching node was found</returns>
        public bool SelectNode(string path) {
            // A null path or the path already selected returns false without touching history.
            if (path == null) return false;
            TreeNode old = mdTree.SelectedNode;
            if (old.FullPath == path) return false;

            // The Nodes string indexer matches by node key (Name), not by displayed text, and
            // yields null when nothing matches.
            string[] ns = path.Split(mdTree.PathSeparator[0]);
            TreeNode node = mdTree.Nodes[ns[0]];
            if (node == null) return false;

            // The current node is recorded before walking, so a failed lookup can be undone
            // through history.Back below.
            history.Add(old, gridView);
            // Load node one by one
            for (int i = 1; i < ns.Length; ++i) {
                // Expanding a late-binding node builds its children so the next name can be found;
                // it is collapsed again, and only the final node is revealed by EnsureVisible.
                if (node is ILateBindingNode) {
                    node.Expand();
                }
                node.Collapse();
                // An empty name, produced by a trailing separator, selects the first child; when
                // there are no children, the walk stays on the current node.
                if (ns[i].Length == 0) {
                    if (node.Nodes.Count > 0)
                        node = node.Nodes[0];
                } else {
                    node = node.Nodes[ns[i]];
                }

                // An unknown name undoes the walk: Back returns to the entry just recorded for the
                // old node and reselects it, and the method reports no match.
                if (node == null) {
                    history.Back(old, gridView);
                    return false;
                }
            }
            // Found exact node
            walkingHistory = true;
            // The flag keeps mdTree_BeforeSelect from adding a second entry for the node that was
            // already recorded above.
            mdTree.SelectedNode = node;
            walkingHistory = false;
            // Expands the ancestors and scrolls so the selected node is on screen.
            node.EnsureVisible();
            return true;
        }

        #endregion
 
        #region Context navigation

        /// <summary>
        /// Forward navigation event
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Object parameters</param>
        private void btnForward_Click(object sender, EventArgs e) {
            // Prevents the selection made inside history.Forward from being recorded as a new
            // entry, which would discard the forward entries.
            walkingHistory = true;
            btnForward.Enabled = history.Forward();
            walkingHistory = false;
        }

        /// <summary>
        /// Selects parent node in tree view
        /// </summary>
        /// <param name="sender">Who is calling this event</param>
        /// <param name="e">Event parameters</param>
        private void btnUp_Click(object sender, EventArgs e) {
            // Reachable only when ShowNode enabled Up, meaning a parent exists; this change is
            // recorded in history like a click in the tree.
            mdTree.SelectedNode = mdTree.SelectedNode.Parent;
        }
        
        /// <summary>
        /// Back navigation event
        /// </summary>
        /// <param name="sender">Navigation button which sends this event</param>
        /// <param name="e">Event parameters</param>
        private void btnBack_Click(object sender, EventArgs e) {
            walkingHistory = true;
            // Back returns whether further entries remain behind, which sets whether the button
            // stays enabled.
            btnBack.Enabled = history.Back(mdTree.SelectedNode, gridView);
            walkingHistory = false;
        }

        #endregion

        #region Optional buttons

        /// <summary>
        /// Optional button click event
        /// </summary>
        /// <param name="sender">Event sender as ToolStripButton</param>
        /// <param name="e">Event arguments</param>
        private void OptionalButton_Click(object sender, EventArgs e) {
            // A wait cursor is shown during the action; exceptions are reported in a message box
            // and the cursor is restored afterwards.
            Cursor = Cursors.WaitCursor;
            try {
                // Calling node action
                ActionMethod method = (sender as ToolStripButton).Tag as ActionMethod;
                if (method != null) {
                    method();
                }
            } catch(Exception ex) {
                MessageBox.Show(ex.ToString());
            }
            Cursor = Cursors.Default;
        }

        #endregion

        /// <summary>
        /// Adapts an ActionMethod to the EventHandler signature for Action menu items; unlike the
        /// toolbar path, it sets no wait cursor and catches nothing.
        /// </summary>
        private class ActionHandler {
            private readonly ActionMethod function;
            public ActionHandler(ActionMethod function) {
                this.function = function;
            }
            public void Handler(object sender, EventArgs e) {
                function();
            }
        }

        

        #region Menu event handlers

        /// <summary>
        /// File menu item click event
        /// </summary>
        /// <param name="sender">Who sends request</param>
        /// <param name="e">Any object</param>
        private void mnuFile_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Closes the form that hosts this control.
        /// </summary>
        private void mnuFileExit_Click(object sender, EventArgs e) {
            FindForm().Close();
        }

        #endregion


        /// <summary>
        /// Draw certification and company logo images
        /// </summary>
        /// <param name="sender">Status bar sender</param>
        /// <param name="sbdevent">Status bar drawing event arguments container</param>
        private void barStatus_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent) {
            // Only the two logo panels are painted, each stretched to its panel bounds; the
            // owner-drawn spacer panels stay blank.
            if (sbdevent.Panel == sbpMLLogo && mlLogo != null) {
                sbdevent.Graphics.DrawImage(mlLogo, sbdevent.Bounds);
            }
            if(sbdevent.Panel == sbpResoLogo && resoLogo != null) {
                sbdevent.Graphics.DrawImage(resoLogo, sbdevent.Bounds);
            }
        }

        #region Component management

        /// <summary>
        /// Disposes the components container, which owns imageList1, when disposing explicitly.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the left pane holds the toolbar, the tree and the menu docked at the
        /// bottom, and the right pane holds the caption labels above the grid and the status bar;
        /// the imageList1 keys 0 to 39 set here must stay in the order of Img.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MetadataBrowser));
            DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
            mainSplitter = new SplitContainer();
            mdTree = new LateBindingTreeView();
            tools = new ToolStrip();
            Button1 = new ToolStripButton();
            Button2 = new ToolStripButton();
            Button3 = new ToolStripButton();
            Button4 = new ToolStripButton();
            btnForward = new ToolStripButton();
            btnUp = new ToolStripButton();
            btnBack = new ToolStripButton();
            menuStrip1 = new MenuStrip();
            dataSplitter = new SplitContainer();
            lblDataLeft = new Label();
            lblDataRight = new Label();
            gridView = new MetadataGridView();
            barStatus = new StatusBar();
            sbpStatus = new StatusBarPanel();
            sbpMLLogo = new StatusBarPanel();
            sbpSpacer1 = new StatusBarPanel();
            sbpResoLogo = new StatusBarPanel();
            sbpSpacer2 = new StatusBarPanel();
            mnuFile = new ToolStripMenuItem();
            mnuFileExit = new ToolStripMenuItem();
            mnuAction = new ToolStripMenuItem();
            imageList1 = new ImageList(components);
            helper = new HelpSupport();
            mainSplitter.Panel1.SuspendLayout();
            mainSplitter.Panel2.SuspendLayout();
            mainSplitter.SuspendLayout();
            tools.SuspendLayout();
            dataSplitter.Panel1.SuspendLayout();
            dataSplitter.Panel2.SuspendLayout();
            dataSplitter.SuspendLayout();
            ((ISupportInitialize)gridView).BeginInit();
            ((ISupportInitialize)sbpStatus).BeginInit();
            ((ISupportInitialize)sbpMLLogo).BeginInit();
            ((ISupportInitialize)sbpSpacer1).BeginInit();
            ((ISupportInitialize)sbpResoLogo).BeginInit();
            ((ISupportInitialize)sbpSpacer2).BeginInit();
            SuspendLayout();
            // mainSplitter
            mainSplitter.Dock = DockStyle.Fill;
            mainSplitter.FixedPanel = FixedPanel.Panel1;
            helper.SetHelpKeyword(mainSplitter, "44_Metadata.htm");
            helper.SetHelpNavigator(mainSplitter, HelpNavigator.Topic);
            mainSplitter.Location = new Point(0, 0);
            mainSplitter.Name = "mainSplitter";
            mainSplitter.Panel1.Controls.Add(mdTree);
            mainSplitter.Panel1.Controls.Add(tools);
            mainSplitter.Panel1.Controls.Add(menuStrip1);
            mainSplitter.Panel2.Controls.Add(dataSplitter);
            mainSplitter.Panel2.Controls.Add(barStatus);
            helper.SetShowHelp(mainSplitter, true);
            mainSplitter.Size = new Size(755, 547);
            mainSplitter.SplitterDistance = 224;
            mainSplitter.TabIndex = 0;
            // mdTree
            mdTree.Dock = DockStyle.Fill;
            helper.SetHelpKeyword(mdTree, "44_Metadata.htm");
            helper.SetHelpNavigator(mdTree, HelpNavigator.Topic);
            mdTree.HideSelection = false;
            mdTree.Location = new Point(0, 25);
            mdTree.Name = "mdTree";
            mdTree.PathSeparator = ":";
            helper.SetShowHelp(mdTree, true);
            mdTree.Size = new Size(224, 498);
            mdTree.TabIndex = 10;
            mdTree.AfterSelect += mdTree_AfterSelect;
            mdTree.BeforeSelect += mdTree_BeforeSelect;
            // tools
            tools.BackColor = SystemColors.ButtonFace;
            tools.GripStyle = ToolStripGripStyle.Hidden;
            helper.SetHelpKeyword(tools, "44_Metadata.htm");
            helper.SetHelpNavigator(tools, HelpNavigator.Topic);
            tools.Items.AddRange(new ToolStripItem[] { Button1, Button2, Button3, Button4, btnForward, btnUp, btnBack });
            tools.Location = new Point(0, 0);
            tools.Name = "tools";
            helper.SetShowHelp(tools, true);
            tools.Size = new Size(224, 25);
            tools.TabIndex = 9;
            tools.Text = "toolStrip1";
            // Button1
            Button1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            Button1.Image = (Image)resources.GetObject("Button1.Image");
            Button1.ImageTransparentColor = Color.Magenta;
            Button1.Name = "Button1";
            Button1.Size = new Size(23, 22);
            Button1.Text = "toolStripButton1";
            Button1.Click += OptionalButton_Click;
            // Button2
            Button2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            Button2.Image = (Image)resources.GetObject("Button2.Image");
            Button2.ImageTransparentColor = Color.Magenta;
            Button2.Name = "Button2";
            Button2.Size = new Size(23, 22);
            Button2.Text = "toolStripButton1";
            Button2.Click += OptionalButton_Click;
            // Button3
            Button3.DisplayStyle = ToolStripItemDisplayStyle.Image;
            Button3.Image = (Image)resources.GetObject("Button3.Image");
            Button3.ImageTransparentColor = Color.Magenta;
            Button3.Name = "Button3";
            Button3.Size = new Size(23, 22);
            Button3.Text = "toolStripButton1";
            Button3.Click += OptionalButton_Click;
            // Button4
            Button4.DisplayStyle = ToolStripItemDisplayStyle.Image;
            Button4.Image = (Image)resources.GetObject("Button4.Image");
            Button4.ImageTransparentColor = Color.Magenta;
            Button4.Name = "Button4";
            Button4.Size = new Size(23, 22);
            Button4.Text = "toolStripButton1";
            Button4.Click += OptionalButton_Click;
            // btnForward
            btnForward.Alignment = ToolStripItemAlignment.Right;
            btnForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnForward.Image = (Image)resources.GetObject("btnForward.Image");
            btnForward.ImageTransparentColor = Color.Magenta;
            btnForward.Name = "btnForward";
            btnForward.Size = new Size(23, 22);
            btnForward.Text = "Forward";
            btnForward.ToolTipText = "Go forward in history";
            btnForward.Click += btnForward_Click;
            // btnUp
            btnUp.Alignment = ToolStripItemAlignment.Right;
            btnUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnUp.Image = (Image)resources.GetObject("btnUp.Image");
            btnUp.ImageTransparentColor = Color.Magenta;
            btnUp.Name = "btnUp";
            btnUp.Size = new Size(23, 22);
            btnUp.Text = "Up";
            btnUp.ToolTipText = "Go one level up in the metadata structure";
            btnUp.Click += btnUp_Click;
            // btnBack
            btnBack.Alignment = ToolStripItemAlignment.Right;
            btnBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnBack.Image = (Image)resources.GetObject("btnBack.Image");
            btnBack.ImageTransparentColor = Color.Magenta;
            btnBack.Name = "btnBack";
            btnBack.Size = new Size(23, 22);
            btnBack.Text = "Back";
            btnBack.ToolTipText = "Go back in history";
            btnBack.Click += btnBack_Click;
            // menuStrip1
            menuStrip1.BackColor = SystemColors.ButtonFace;
            menuStrip1.Dock = DockStyle.Bottom;
            menuStrip1.Items.AddRange(new ToolStripItem[] { mnuFile, mnuAction });
            menuStrip1.Location = new Point(0, 523);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(224, 24);
            menuStrip1.TabIndex = 11;
            menuStrip1.Text = "menuStrip1";
            // dataSplitter
            dataSplitter.Dock = DockStyle.Fill;
            dataSplitter.FixedPanel = FixedPanel.Panel1;
            dataSplitter.Location = new Point(0, 0);
            dataSplitter.Name = "dataSplitter";
            dataSplitter.Orientation = Orientation.Horizontal;
            dataSplitter.Panel1.Controls.Add(lblDataLeft);
            dataSplitter.Panel1.Controls.Add(lblDataRight);
            helper.SetHelpKeyword(dataSplitter.Panel1, "44_Metadata.htm");
            helper.SetHelpNavigator(dataSplitter.Panel1, HelpNavigator.Topic);
            helper.SetShowHelp(dataSplitter.Panel1, true);
            dataSplitter.Panel2.Controls.Add(gridView);
            dataSplitter.Size = new Size(527, 497);
            dataSplitter.SplitterDistance = 64;
            dataSplitter.TabIndex = 0;
            // lblDataLeft
            lblDataLeft.AutoSize = true;
            lblDataLeft.Location = new Point(3, 0);
            lblDataLeft.Name = "lblDataLeft";
            lblDataLeft.Size = new Size(35, 13);
            lblDataLeft.TabIndex = 0;
            lblDataLeft.Text = "label1";
            // lblDataRight
            lblDataRight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblDataRight.Location = new Point(293, 0);
            lblDataRight.Name = "lblDataRight";
            lblDataRight.Size = new Size(231, 64);
            lblDataRight.TabIndex = 0;
            lblDataRight.Text = "label1";
            lblDataRight.TextAlign = ContentAlignment.TopRight;
            // gridView
            gridView.AllowUserToAddRows = false;
            gridView.AllowUserToDeleteRows = false;
            gridView.AllowUserToOrderColumns = true;
            gridView.CausesValidation = false;
            gridView.Dock = DockStyle.Fill;
            gridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            helper.SetHelpKeyword(gridView, "44_Metadata.htm");
            helper.SetHelpNavigator(gridView, HelpNavigator.Topic);
            helper.SetHelpString(gridView, "44_Metadata.htm");
            gridView.Location = new Point(0, 0);
            gridView.Name = "gridView";
            gridView.ReadOnly = true;
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = SystemColors.Control;
            rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeaderStyle.ForeColor = SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = DataGridViewTriState.False;
            gridView.RowHeadersDefaultCellStyle = rowHeaderStyle;
            gridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
            gridView.ShowEditingIcon = false;
            helper.SetShowHelp(gridView, true);
            gridView.Size = new Size(527, 429);
            gridView.TabIndex = 0;
            gridView.VirtualCellsProvider = null;
            gridView.GridDoubleClick += gridView_DoubleClick;
            // barStatus
            helper.SetHelpKeyword(barStatus, "44_Metadata.htm");
            helper.SetHelpNavigator(barStatus, HelpNavigator.TopicId);
            barStatus.Location = new Point(0, 497);
            barStatus.Name = "barStatus";
            barStatus.Panels.AddRange(new StatusBarPanel[] { sbpStatus, sbpMLLogo, sbpSpacer1, sbpResoLogo, sbpSpacer2 });
            helper.SetShowHelp(barStatus, true);
            barStatus.ShowPanels = true;
            barStatus.Size = new Size(527, 50);
            barStatus.SizingGrip = false;
            barStatus.TabIndex = 1;
            barStatus.Text = "barStatus";
            barStatus.DrawItem += barStatus_DrawItem;
            // sbpStatus
            sbpStatus.AutoSize = StatusBarPanelAutoSize.Spring;
            sbpStatus.BorderStyle = StatusBarPanelBorderStyle.None;
            sbpStatus.Name = "sbpStatus";
            sbpStatus.Width = 387;
            // sbpMLLogo
            sbpMLLogo.Alignment = HorizontalAlignment.Right;
            sbpMLLogo.BorderStyle = StatusBarPanelBorderStyle.None;
            sbpMLLogo.MinWidth = 140;
            sbpMLLogo.Name = "sbpMLLogo";
            sbpMLLogo.Style = StatusBarPanelStyle.OwnerDraw;
            sbpMLLogo.Text = "AlmeLio";
            sbpMLLogo.ToolTipText = "RETS Connector is created by AlmeLio";
            sbpMLLogo.Width = 140;
            // sbpSpacer1
            sbpSpacer1.BorderStyle = StatusBarPanelBorderStyle.None;
            sbpSpacer1.Name = "sbpSpacer1";
            sbpSpacer1.Style = StatusBarPanelStyle.OwnerDraw;
            sbpSpacer1.Width = 10;
            // sbpResoLogo
            sbpResoLogo.BorderStyle = StatusBarPanelBorderStyle.None;
            sbpResoLogo.MinWidth = 36;
            sbpResoLogo.Name = "sbpResoLogo";
            sbpResoLogo.Style = StatusBarPanelStyle.OwnerDraw;
            sbpResoLogo.Text = "Reso Certified";
            sbpResoLogo.ToolTipText = "RETS Conenctor is Reso certified RETS client";
            sbpResoLogo.Width = 36;
            // sbpSpacer2
            sbpSpacer2.BorderStyle = StatusBarPanelBorderStyle.None;
            sbpSpacer2.Name = "sbpSpacer2";
            sbpSpacer2.Style = StatusBarPanelStyle.OwnerDraw;
            sbpSpacer2.Width = 10;
            // mnuFile
            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuFileExit });
            mnuFile.Name = "mnuFile";
            mnuFile.Size = new Size(35, 20);
            mnuFile.Text = "File";
            mnuFile.Click += mnuFile_Click;
            // mnuFileExit
            mnuFileExit.Name = "mnuFileExit";
            mnuFileExit.Size = new Size(92, 22);
            mnuFileExit.Text = "Exit";
            mnuFileExit.Click += mnuFileExit_Click;
            // mnuAction
            mnuAction.Name = "mnuAction";
            mnuAction.Size = new Size(49, 20);
            mnuAction.Text = "Action";
            // imageList1
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "Add.bmp");
            imageList1.Images.SetKeyName(1, "UpArrow1.bmp");
            imageList1.Images.SetKeyName(2, "DownArrow1.bmp");
            imageList1.Images.SetKeyName(3, "Tools.bmp");
            imageList1.Images.SetKeyName(4, "Delete1.bmp");
            imageList1.Images.SetKeyName(5, "RETS.bmp");
            imageList1.Images.SetKeyName(6, "RefreshPage.bmp");
            imageList1.Images.SetKeyName(7, "Save.bmp");
            imageList1.Images.SetKeyName(8, "Search.bmp");
            imageList1.Images.SetKeyName(9, "Help.bmp");
            imageList1.Images.SetKeyName(10, "WriteText.bmp");
            imageList1.Images.SetKeyName(11, "New Text.bmp");
            imageList1.Images.SetKeyName(12, "Copy.bmp");
            imageList1.Images.SetKeyName(13, "Checked.bmp");
            imageList1.Images.SetKeyName(14, "LeftArrow.bmp");
            imageList1.Images.SetKeyName(15, "RightArrow.bmp");
            imageList1.Images.SetKeyName(16, "UpArrow.bmp");
            imageList1.Images.SetKeyName(17, "DownArrow.bmp");
            imageList1.Images.SetKeyName(18, "Next.bmp");
            imageList1.Images.SetKeyName(19, "Previous.bmp");
            imageList1.Images.SetKeyName(20, "NextPage.bmp");
            imageList1.Images.SetKeyName(21, "PreviousPage.bmp");
            imageList1.Images.SetKeyName(22, "LeftArrow1.bmp");
            imageList1.Images.SetKeyName(23, "RightArrow1.bmp");
            imageList1.Images.SetKeyName(24, "Sort.bmp");
            imageList1.Images.SetKeyName(25, "Print.bmp");
            imageList1.Images.SetKeyName(26, "Calculator.bmp");
            imageList1.Images.SetKeyName(27, "Favorites.bmp");
            imageList1.Images.SetKeyName(28, "MagnifyingGlass.bmp");
            imageList1.Images.SetKeyName(29, "Pencil.bmp");
            imageList1.Images.SetKeyName(30, "Load.bmp");
            imageList1.Images.SetKeyName(31, "Unload.bmp");
            imageList1.Images.SetKeyName(32, "Plus.bmp");
            imageList1.Images.SetKeyName(33, "RefreshMetadata.bmp");
            imageList1.Images.SetKeyName(34, "Edit.bmp");
            imageList1.Images.SetKeyName(35, "TestServer.bmp");
            imageList1.Images.SetKeyName(36, "Export.bmp");
            imageList1.Images.SetKeyName(37, "SaveMetadata.bmp");
            imageList1.Images.SetKeyName(38, "AddServer.bmp");
            imageList1.Images.SetKeyName(39, "Import.bmp");
            // helper
            helper.HelpFileName = "RetsConnector";
            helper.HelpNamespace = "C:\\Users\\Administrator\\AppData\\Local\\Microsoft\\VisualStudio\\9.0\\ProjectAssemblies\\csve9e3x01\\RetsConnector.chm";
            // MetadataBrowser
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainSplitter);
            helper.SetHelpKeyword(this, "44_Metadata.htm");
            helper.SetHelpNavigator(this, HelpNavigator.Topic);
            helper.SetHelpString(this, "");
            Name = "MetadataBrowser";
            helper.SetShowHelp(this, true);
            Size = new Size(755, 547);
            mainSplitter.Panel1.ResumeLayout(false);
            mainSplitter.Panel1.PerformLayout();
            mainSplitter.Panel2.ResumeLayout(false);
            mainSplitter.ResumeLayout(false);
            tools.ResumeLayout(false);
            tools.PerformLayout();
            dataSplitter.Panel1.ResumeLayout(false);
            dataSplitter.Panel1.PerformLayout();
            dataSplitter.Panel2.ResumeLayout(false);
            dataSplitter.ResumeLayout(false);
            ((ISupportInitialize)gridView).EndInit();
            ((ISupportInitialize)sbpStatus).EndInit();
            ((ISupportInitialize)sbpMLLogo).EndInit();
            ((ISupportInitialize)sbpSpacer1).EndInit();
            ((ISupportInitialize)sbpResoLogo).EndInit();
            ((ISupportInitialize)sbpSpacer2).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #region Node history management

        /// <summary>
        /// A list of snapshots plus a cursor, current; CanGoBack and CanGoForward are derived from
        /// where current sits in the list.
        /// </summary>
        private class NodeHistory {
            /// <summary>
            /// Snapshot of one visit: the tree node, the grid, its sorter and its first selected
            /// cell.
            /// </summary>
            private class NodeStatus {
                private TreeNode node;
                private MetadataGridView grid;
                private IMdGridViewSorter sorter;
                private int selectedRow, selectedColumn;

                public NodeStatus(TreeNode node, MetadataGridView grid) {
                    this.node = node;
                    this.grid = grid;

                    // Only the first selected cell is kept; with no selection, both indexes become
                    // -1 and nothing is reselected later.
                    if (grid.SelectedCells.Count > 0) {
                        DataGridViewCell cell = grid.SelectedCells[0];
                        selectedRow = cell.RowIndex;
                        selectedColumn = cell.ColumnIndex;
                    } else
                        selectedColumn = selectedRow = -1;
                    // The sorter is kept so that Select can restore the sort order on the refilled
                    // grid.
                    sorter = grid.VirtualCellsProvider != null ? grid.VirtualCellsProvider.Sorter : null;
                }

                /// <summary>
                /// Setting SelectedNode raises the tree's selection events, so the node's Show can
                /// refill the grid before the saved sorter, sort glyphs and cell are applied.
                /// </summary>
                public void Select() {
                    node.TreeView.SelectedNode = node;
                    if (grid.VirtualCellsProvider != null) {
                        grid.VirtualCellsProvider.Sorter = sorter;
                        for (int i = 0; i < grid.Columns.Count; i++) {
                            // Only columns sorted programmatically get their glyph from the
                            // provider's direction for that column.
                            if (grid.Columns[i].SortMode == DataGridViewColumnSortMode.Programmatic) {
                                grid.Columns[i].HeaderCell.SortGlyphDirection = grid.VirtualCellsProvider.SortDirection(i);
                            }
                        }
                        grid.Invalidate();
                    }
                    grid.ClearSelection();
                    // The bounds check guards against a refilled grid with fewer rows or columns
                    // than when the snapshot was taken.
                    if(selectedRow > -1 && selectedRow < grid.Rows.Count &&
                       selectedColumn > -1 && selectedColumn < grid.Rows[selectedRow].Cells.Count) {
                        grid.Rows[selectedRow].Cells[selectedColumn].Selected = true;
                        grid.CurrentCell = grid.Rows[selectedRow].Cells[selectedColumn];
                    }
                }

                /// <summary>
                /// A node removed from the tree has no TreeView, so its snapshot can no longer be
                /// selected.
                /// </summary>
                public bool IsActive {
                    get {
                        return node.TreeView != null;
                    }
                }

                /// <summary>
                /// Compares references to both the node and the grid.
                /// </summary>
                public bool Is(TreeNode node, MetadataGridView grid) {
                    return this.node == node && this.grid == grid;
                }

                public override string ToString() {
                    if (node == null) return "NodeStatus: null";
                    string name = node.Name;
                    return string.Format("NodeStatus: {0}, {1}", name, selectedRow);
                }
            }

            /// <summary>
            /// Cursor into list; moved by Add, Back and Forward.
            /// </summary>
            private int current = 0;
            List<NodeStatus> list = new List<NodeStatus>();
                
            /// <summary>
            /// A null node is ignored. Entries from current onward are discarded before the new
            /// snapshot is appended and current advances; example: [A, B, C] with current 1 becomes
            /// [A, D] with current 2.
            /// </summary>
            public void Add(TreeNode node, MetadataGridView grid) {
                if (node == null) return;
                if (current > -1 && current < list.Count) {
                    list.RemoveRange(current, list.Count-current);
                }
                if(current < 0 || current >= list.Count || !list[current-1].Is(node, grid)) {
                    list.Add(new NodeStatus(node, grid));
                    current++;
               }
            }

            public bool CanGoBack
            {
                // True when at least one entry lies before the cursor.
                get { return current>0; }
            }

            public bool CanGoForward
            {
                // True when an entry exists beyond current + 1.
                get { return current+1 < list.Count;}
            }

            /// <summary>
            /// Saves the node being left at the cursor, overwriting or appending, so Forward can
            /// return to it. It then steps back, removing entries whose nodes have left the tree,
            /// and selects the one it reaches. Example: [A, B] with current 2, viewing C, becomes
            /// [A, B, C] with current 1, and B is selected.
            /// </summary>
            public bool Back(TreeNode node, MetadataGridView lst) {
                NodeStatus xnode = null;
                if (CanGoBack) {
                    if (current < list.Count) {
                        list[current] = new NodeStatus(node, lst);
                    } else {
                        list.Add(new NodeStatus(node, lst));
                    }
                    while (CanGoBack && (xnode = list[--current]).IsActive == false) {
                        list.Remove(xnode);
                    }
                }
                if (xnode.IsActive) {
                    xnode.Select();
                }
                // Reports whether more back steps remain.
                return CanGoBack;
            }


            /// <summary>
            /// Advances the cursor and selects that entry, dropping entries whose nodes are no
            /// longer in a tree; unlike Back, it stores no snapshot of the node being left.
            /// </summary>
            public bool Forward() {
                NodeStatus node = null;
                if (CanGoForward) {
                    node = list[++current];
                    while (CanGoForward && (node = list[current]).IsActive == false) {
                        list.Remove(node);
                    }
                }
                if (node.IsActive) {
                    node.Select();
                }
                return CanGoForward;
            }
        }
        #endregion
    }
}
