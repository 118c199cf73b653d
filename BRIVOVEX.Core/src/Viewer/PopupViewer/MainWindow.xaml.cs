/*
 * Hosts a document for a PopupViewer: the window binds the standard Print, Open, New, Save and
 * Save As commands, builds toolbar and menu entries from the manager's ToolBarInfo, docks side
 * panes on request, and marks unsaved edits with a star in its title. Each command is enabled only
 * when its Allow flag is set and the viewer's Manager implements the matching ISupport interface.
 * Executing a command refreshes the hosted parts' data contexts (before the call for most
 * commands, after it for Open) and calls the manager inside a loop that asks the user whether to
 * retry when it throws. Viewer must be assigned before any command query or click handler runs,
 * because they all read Viewer.Manager. Closing first asks to save pending changes, then closes
 * the manager, then closes every hosted part, and cancels the close if any step declines.
 */
namespace BRIVOVEX.Core.Viewer.PopupViewer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BRIVOVEX.Core.Manager;
    using BRIVOVEX.Core.Part;
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.MsgBox;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Docking;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variables and Objects
        // WaterMarks
        private string _watermarkText = "";
        /// <summary>
        /// Watermark text and optional formatting are held here as given to SetWatermark; both
        /// start out empty or null.
        /// </summary>
        private WatermarkFormatting _watermarkFormatting = null;
        /// <summary>
        /// Data sets whose tables DirtyMainWindow subscribed to; UnDirtyMainWindow unsubscribes
        /// them and resets this to null, so it refers to at most one batch at a time.
        /// </summary>
        private DataSet[] _dirtyDataSets = null;
        /// <summary>
        /// Backing field for Viewer; the toolbar CanExecute handler reads it directly instead of
        /// going through the property.
        /// </summary>
        private PopupViewer _viewer = null;
        #endregion
        #region Constructors
        /// <summary>
        /// Basic Constructor
        /// </summary>
        public MainWindow()
        {
            // All five command flags start true, so by default each command depends only on which
            // interfaces the manager implements; a caller can turn a flag off to veto that
            // command.
            this.AllowSaveAs = true;
            this.AllowSave = true;
            this.AllowPrint = true;
            this.AllowOpen = true;
            this.AllowNew = true;

            InitializeComponent();
            // Attaches the five standard command handlers to this window's CommandBindings, so
            // those commands raised from any element inside the window route here.
            this.WireRoutedCommands();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Holds the Viewer that calls this window
        /// </summary>
        internal PopupViewer Viewer
        {
            get
            {
                return _viewer;
            }
            // Assigning a viewer immediately builds toolbar and menu entries from its manager, so
            // the value must be non-null. A second assignment adds the new manager's entries next
            // to the existing ones, because AddToolbarInfo only adds and merges by name.
            set
            {
                _viewer = value;
                this.SetToolbarItems();
            }
        }
        #endregion
        #region Routed Commands

        /// <summary>
        /// Each binding pairs an Executed handler with a CanExecute handler. WPF queries CanExecute
        /// to enable or disable any control bound to the command, so those handlers run whenever
        /// the command state is re-evaluated.
        /// </summary>
        private void WireRoutedCommands()
        {
            // Print////////
            CommandBinding printCommand = new CommandBinding(ApplicationCommands.Print,
                                                            this.PrintCmdExecuted, this.PrintCmdCanExecute);
            this.CommandBindings.Add(printCommand);
            // Open ///////
            CommandBinding openCommand = new CommandBinding(ApplicationCommands.Open,
                                                            this.OpenCmdExecuted, this.OpenCmdCanExecute);
            this.CommandBindings.Add(openCommand);
            // New/////////
            CommandBinding newCommand = new CommandBinding(ApplicationCommands.New,
                                                           this.NewCmdExecuted, this.NewCmdCanExecute);
            this.CommandBindings.Add(newCommand);
            // Save//////////////
            CommandBinding saveCommand = new CommandBinding(ApplicationCommands.Save,
                                                            this.SaveCmdExecuted, this.SaveCmdCanExecute);
            this.CommandBindings.Add(saveCommand);
            // Save As//////////////
            CommandBinding saveAsCommand = new CommandBinding(ApplicationCommands.SaveAs,
                                                            this.SaveAsCmdExecuted, this.SaveAsCmdCanExecute);
            this.CommandBindings.Add(saveAsCommand);
        }
        #region Print
        /// <summary>
        /// Caller-set switch that can disable printing even when the manager implements
        /// ISupportPrint.
        /// </summary>
        internal bool AllowPrint { get; set; }

        /// <summary>
        /// The bool from ManagerPrint is ignored; a Cancel in its retry prompt simply ends the
        /// command.
        /// </summary>
        private void PrintCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ManagerPrint();
        }

        /// <summary>
        /// Enabled only when AllowPrint is true and the manager implements ISupportPrint; every
        /// other case disables the command.
        /// </summary>
        private void PrintCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(!this.AllowPrint)
                e.CanExecute = false;
            else if(this.Viewer.Manager is ISupportPrint)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion
        #region Open
        /// <summary>
        /// Caller-set switch that can disable Open even when the manager implements ISupportOpen.
        /// </summary>
        internal bool AllowOpen { get; set; }

        private void OpenCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ManagerOpen();
        }

        /// <summary>
        /// Enabled only when AllowOpen is true and the manager implements ISupportOpen.
        /// </summary>
        private void OpenCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(!this.AllowOpen)
                e.CanExecute = false;
            else if(this.Viewer.Manager is ISupportOpen)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion
        #region New
        /// <summary>
        /// Caller-set switch that can disable New even when the manager implements ISupportCreate.
        /// </summary>
        internal bool AllowNew { get; set; }

        private void NewCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ManagerCreate();
        }

        /// <summary>
        /// Enabled only when AllowNew is true and the manager implements ISupportCreate.
        /// </summary>
        private void NewCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(!this.AllowNew)
                e.CanExecute = false;
            else if(this.Viewer.Manager is ISupportCreate)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion
        #region Save
        /// <summary>
        /// Caller-set switch that can disable Save even when the manager implements ISupportSave.
        /// </summary>
        internal bool AllowSave { get; set; }

        private void SaveCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ManagerSave();
        }

        /// <summary>
        /// Save needs three conditions: AllowSave is true, the manager implements ISupportSave, and
        /// its ReadOnly is false. A read-only manager keeps Save disabled, while Save As has no
        /// read-only check.
        /// </summary>
        private void SaveCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(!this.AllowSave)
                e.CanExecute = false;
            else if(this.Viewer.Manager is ISupportSave)
            {
                if(((ISupportSave)this.Viewer.Manager).ReadOnly)
                    e.CanExecute = false;
                else
                    e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }
        #endregion
        #region Save As
        /// <summary>
        /// Caller-set switch that can disable Save As even when the manager implements
        /// ISupportSaveAs.
        /// </summary>
        internal bool AllowSaveAs { get; set; }

        private void SaveAsCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ManagerSaveAs();
        }

        private void SaveAsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(!this.AllowSaveAs)
                e.CanExecute = false;
            else if(this.Viewer.Manager is ISupportSaveAs)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion
        #region Toolbar
        /// <summary>
        /// Expects the command target to be a RadButton whose Tag holds its ToolBarItem, which is
        /// how AddToolbarItems builds buttons. That item is passed back to the manager.
        /// </summary>
        private void ToolbarGestureCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            ((ISupportToolbar)this.Viewer.Manager).ToolbarItemClicked((ToolBarItem)((RadButton)target).Tag);
        }

        /// <summary>
        /// Enabled whenever the manager implements ISupportToolbar; no Allow flag applies here.
        /// </summary>
        private void ToolbarGestureCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(_viewer.Manager is ISupportToolbar)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion
        #endregion
        #region Methods
        /// <summary>
        /// Sets the toolbar items if supported by the current manager
        /// </summary>
        private void SetToolbarItems()
        {
            // Managers without ISupportToolbar add nothing, so the window keeps only its
            // XAML-defined bars and menu.
            if(!(this.Viewer.Manager is ISupportToolbar))
                return;

            ToolBarInfo[] toolInfo =
                ((ISupportToolbar)this.Viewer.Manager).GetToolbarInfo();

            this.AddToolbarInfo(toolInfo);
        }

        /// <summary>
        /// Removes Toolbars, Groups and Buttuns from a Bar
        /// </summary>
        /// <param name="toolbarInfos"></param>
        internal void RemoveToolbarInfo(ToolBarInfo[] toolbarInfos)
        {
            Dictionary<string, RadToolBar> bars = new Dictionary<string, RadToolBar>();
            foreach(RadToolBar toolBar in MainToolbarTray.Items)
            {
                bars.Add(toolBar.Name, toolBar);
            }

            foreach(ToolBarInfo toolbarInfo in toolbarInfos)
            {
                if(bars.ContainsKey(toolbarInfo.Name))
                    this.MainToolbarTray.Items.Remove(bars[toolbarInfo.Name]);
            }
        }

        /// <summary>
        /// Populates the Toolbar, Groups and Buttons for a Bar
        /// </summary>
        /// <param name="toolbarInfos"></param>
        internal void AddToolbarInfo(ToolBarInfo[] toolbarInfos)
        {
            // Merges the infos into the existing UI. An info named MainMenu adds to the menu bar;
            // any other info adds to the toolbar of the same name, creating that toolbar if it is
            // missing. Items with children become submenus or drop-downs.
            Dictionary<string, RadToolBar> bars = new Dictionary<string, RadToolBar>();
            Dictionary<string, RadButton> buttons = new Dictionary<string, RadButton>();
            Dictionary<string, RadMenuItem> menuButtons = new Dictionary<string, RadMenuItem>();

            // Top-level menu items are indexed by Name, so a ToolBarItem with the same Name merges
            // its children under that menu instead of creating a second one.
            foreach(RadMenuItem menuItem in MainMenu.Items)
                menuButtons.Add(menuItem.Name, menuItem);

            foreach(RadToolBar toolBar in MainToolbarTray.Items)
            {
                bars.Add(toolBar.Name, toolBar);
                // Buttons are keyed as toolbar name, underscore, button name; for example bar
                // "Edit" with button "Copy" gives "Edit_Copy".
                for(int i = 0; i < toolBar.Items.Count; i++)
                {
                    object item = toolBar.Items[i];
                    if(item is RadButton)
                        buttons.Add(toolBar.Name + "_" + ((RadButton)item).Name, (RadButton)item);
                }
            }



            foreach(ToolBarInfo toolbarInfo in toolbarInfos)
            {
                // The name MainMenu sends the info's items to the window's menu bar instead of to
                // a toolbar.
                if(toolbarInfo.Name == "MainMenu")
                {
                    foreach(ToolBarItem toolBarItem in toolbarInfo.ToolBarItems)
                    {
                        RadMenuItem newMenu;
                        if(menuButtons.ContainsKey(toolBarItem.Name))
                        {
                            newMenu = menuButtons[toolBarItem.Name];
                        }
                        else
                        {
                            newMenu = new RadMenuItem();
                            newMenu.Name = toolBarItem.Name;
                            newMenu.Header = toolBarItem.Content.ToString();
                            if(toolBarItem.ToolTip != "")
                                newMenu.ToolTip = toolBarItem.ToolTip;
                            if(toolBarItem.Glyph != null)
                            {
                                newMenu.Icon = new Image();
                                ((Image)newMenu.Icon).Source = toolBarItem.Glyph;
                            }
                            newMenu.Tag = toolBarItem;
                            // Only a top-level item without children gets a Click handler, so a
                            // top-level menu with children opens its submenu and does not report a
                            // click to the manager.
                            if(toolBarItem.ToolBarItems.Count == 0)
                                newMenu.Click += new RadRoutedEventHandler(menuItem_Click);
                            // Inserting at Count - 1 places the new menu before the last existing
                            // item, so the final menu item from XAML stays at the end. This
                            // assumes the menu already contains at least one item.
                            this.MainMenu.Items.Insert(this.MainMenu.Items.Count - 1, newMenu);
                            // Registering the new menu lets a later info in the same call, with
                            // the same item name, add its children under this menu.
                            menuButtons.Add(toolBarItem.Name, newMenu);
                        }
                        // Runs for new and reused menus alike, so each call appends the item's
                        // children under the menu even if it already had some.
                        this.AddMenuItems(toolBarItem, newMenu);
                    }
                }
                else
                {

                    RadToolBar tb;
                    // An existing bar with this name gets a separator, and the new items are
                    // appended after its current ones.
                    if(bars.ContainsKey(toolbarInfo.Name))
                    {
                        tb = bars[toolbarInfo.Name];
                        tb.Items.Add(new RadToolBarSeparator());
                    }
                    else
                    {
                        tb = new RadToolBar();
                        tb.Name = toolbarInfo.Name;
                        tb.Band = 0;
                        // New bars go in band 0 at the next index: with two bars already in the
                        // tray, the new one gets BandIndex 2. Adding it to bars raises the count
                        // for any further new bar in this call.
                        tb.BandIndex = bars.Count;
                        bars.Add(tb.Name, tb);
                        this.MainToolbarTray.Items.Add(tb);
                    }
                    foreach(ToolBarItem toolBarItem in toolbarInfo.ToolBarItems)
                    {
                        // A null parent makes each item a top-level entry on the bar; nested items
                        // are placed by the recursion inside AddToolbarItems.
                        this.AddToolbarItems(tb, toolBarItem, null);
                    }
                }
            }
        }

        /// <summary>
        /// If a pane whose Name equals DockInfo.Name exists, it is unhidden and brought forward and
        /// Content is ignored. Otherwise a new RadPane is built around Content and docked at
        /// DockInfo.DockPosition. Content must be non-null only in that second case.
        /// </summary>
        public void ShowDockWindow(DOCKINFO DockInfo, object Content)
        {
            foreach(RadPane pane in this.dockManager.Panes)
            {
                if(pane.Name == DockInfo.Name)
                {
                    if(pane.IsHidden)
                    {
                        pane.IsHidden = false;
                    }
                    // An unpinned pane is focused and selected directly. A pinned pane is selected
                    // through its parent, which must be a RadPaneGroup or the cast throws.
                    if(!pane.IsPinned)
                    {
                        pane.Focus();
                        pane.IsSelected = true;
                    }
                    else
                    {
                        RadPaneGroup panneGroup = (RadPaneGroup)pane.Parent;
                        panneGroup.SelectedItem = pane;
                        panneGroup.Focus();
                    }
                    return;
                }
            }

            if(Content == null)
                throw new ApplicationException("You must provide a control to be docked.");

            RadPane newPane = new RadPane();

            newPane.Name = DockInfo.Name;
            // A non-null Header must be a StackPanel or the cast throws InvalidCastException; when
            // it is null, the Caption text serves as the header.
            if(DockInfo.Header == null)
                newPane.Header = DockInfo.Caption;
            else
            {
                newPane.Header = (System.Windows.Controls.StackPanel)DockInfo.Header;
            }
            newPane.Title = DockInfo.Caption;
            newPane.CanUserClose = DockInfo.AllowClose;
            newPane.CanFloat = DockInfo.AllowFloat;
            newPane.Content = Content;
            // Keeps the pane out of the document host, so it can only dock along the window edges
            // or float if AllowFloat permits.
            newPane.CanDockInDocumentHost = false;
            newPane.IsPinned = DockInfo.IsPinned;



            RadSplitContainer splitContainer = null;
            // Panes with the same DockPosition share one split container, and the first container
            // whose InitialPosition matches is reused. Every item in dockManager.Items must be a
            // RadSplitContainer for this loop's cast.
            foreach(RadSplitContainer container in this.dockManager.Items)
            {
                if(DockInfo.DockPosition == container.InitialPosition)
                {
                    splitContainer = container;
                    break;
                }
            }

            // A new container holds one pane group with the new pane, and it is sized to the
            // content before it is added to the dock manager.
            if(splitContainer == null)
            {
                splitContainer = new RadSplitContainer();
                splitContainer.InitialPosition = DockInfo.DockPosition;
                RadPaneGroup group = new RadPaneGroup();
                group.Items.Add(newPane);
                splitContainer.Items.Add(group);
                // Size the container to fit the docked control
                this.SizeDockedControls(newPane.Content, newPane, group, splitContainer);
                this.dockManager.Items.Add(splitContainer);
            }
            else
            {
                // In an existing container, the pane joins the first item, which must be a
                // RadPaneGroup. No sizing runs here, so the container keeps its current size.
                RadPaneGroup group = (RadPaneGroup)splitContainer.Items[0];
                group.Items.Add(newPane);
            }
        }

        /// <summary>
        /// Only UserControl content changes the size. For top or bottom docking, the container's
        /// Height grows to the control's Height; for left or right docking, its Width grows to the
        /// control's Width. An unset (NaN) container size is replaced. Example: a container Height
        /// of 150 with a control Height of 200 becomes 200, and a control Height of 100 leaves it
        /// at 150.
        /// </summary>
        private void SizeDockedControls(object UC, RadPane Pane, RadPaneGroup RPG, RadSplitContainer RSC)
        {
            if(!(UC is UserControl))
                return;

            UserControl uc = (UserControl)UC;

            // Top && Bottom
            if(RSC.InitialPosition == DockState.DockedBottom || RSC.InitialPosition == DockState.DockedTop)
            {
                if(uc.Height > RSC.Height || double.IsNaN(RSC.Height))
                    RSC.Height = uc.Height;
            }
            // Left && Right
            if(RSC.InitialPosition == DockState.DockedRight || RSC.InitialPosition == DockState.DockedLeft)
            {
                if(uc.Width > RSC.Width || double.IsNaN(RSC.Width))
                {
                    RSC.Width = uc.Width;
                }
            }
        }

        /// <summary>
        /// Builds the submenu depth-first. Unlike top-level items, every child gets a Click
        /// handler, including children that have their own children, and an Icon Image is created
        /// even when Glyph is null.
        /// </summary>
        private void AddMenuItems(ToolBarItem toolBarItem, RadMenuItem menuItem)
        {
            foreach(ToolBarItem childBarItem in toolBarItem.ToolBarItems)
            {
                RadMenuItem newMenu = new RadMenuItem();
                newMenu.Name = childBarItem.Name;
                newMenu.Header = childBarItem.Content.ToString();
                newMenu.ToolTip = childBarItem.ToolTip;
                newMenu.Icon = new Image();
                ((Image)newMenu.Icon).Source = childBarItem.Glyph;
                newMenu.Tag = childBarItem;
                newMenu.Click += new RadRoutedEventHandler(menuItem_Click);
                menuItem.Items.Add(newMenu);
                this.AddMenuItems(childBarItem, newMenu);
            }
        }

        /// <summary>
        /// Items with children become RadDropDownButtons and leaves become RadButtons. On the bar
        /// itself, an item shows only its glyph. Inside a drop-down, it shows glyph, description
        /// and key text in a horizontal StackPanel added to the parent's DropDownContent.
        /// </summary>
        private void AddToolbarItems(RadToolBar currentBar, ToolBarItem toolBarItem, RadDropDownButton parentItem)
        {
            if(toolBarItem.ToolBarItems.Count > 0)
            {
                RadDropDownButton newMenu = new RadDropDownButton();
                Image image = new Image();
                newMenu.DropDownContent = new StackPanel();
                // WPF element names must start with a letter or underscore and cannot contain
                // hyphens, so the GUID gets an "n" prefix and its hyphens become underscores. This
                // gives each element a unique, valid Name.
                newMenu.Name = "n" + Guid.NewGuid().ToString().Replace('-', '_');
                newMenu.Tag = toolBarItem;
                newMenu.Click += new RoutedEventHandler(barItem_ItemClick);
                // The tooltip shows the item's Content, which matters because top-level items
                // display only an image.
                newMenu.ToolTip = toolBarItem.Content;
                if(parentItem != null)
                {
                    TextBlock textBlock = GetDescriptionElement(toolBarItem.Content.ToString());
                    TextBlock keyCombo = GetKeyComboElement(toolBarItem.KeyGesture);

                    image.Source = toolBarItem.Glyph;
                    newMenu.Content = new StackPanel();
                    ((StackPanel)newMenu.Content).Orientation = Orientation.Horizontal;
                    ((StackPanel)newMenu.Content).Children.Add(image);
                    ((StackPanel)newMenu.Content).Children.Add(textBlock);
                    ((StackPanel)newMenu.Content).Children.Add(keyCombo);
                    ((StackPanel)parentItem.DropDownContent).Children.Add(newMenu);
                }
                else
                {
                    image.Source = toolBarItem.Glyph;
                    newMenu.Content = image;
                    currentBar.Items.Add(newMenu);
                }
                // Passing newMenu as the parent places each child, and recursively its
                // descendants, inside this button's drop-down panel.
                foreach(ToolBarItem childBarItem in toolBarItem.ToolBarItems)
                    this.AddToolbarItems(currentBar, childBarItem, newMenu);
            }
            else
            {
                RadButton newButton = new RadButton();
                Image image = new Image();
                newButton.Name = "n" + Guid.NewGuid().ToString().Replace('-', '_');
                newButton.Tag = toolBarItem;
                newButton.Click += new RoutedEventHandler(barItem_ItemClick);
                newButton.ToolTip = toolBarItem.Content;
                if(parentItem != null)
                {
                    TextBlock textBlock = GetDescriptionElement(toolBarItem.Content.ToString());
                    TextBlock keyCombo = GetKeyComboElement(toolBarItem.KeyGesture);

                    image.Source = toolBarItem.Glyph;
                    newButton.Content = new StackPanel();
                    ((StackPanel)newButton.Content).Orientation = Orientation.Horizontal;
                    ((StackPanel)newButton.Content).Children.Add(image);
                    ((StackPanel)newButton.Content).Children.Add(textBlock);
                    ((StackPanel)newButton.Content).Children.Add(keyCombo);
                    ((StackPanel)parentItem.DropDownContent).Children.Add(newButton);

                }
                else
                {
                    image.Source = toolBarItem.Glyph;
                    newButton.Content = image;
                    currentBar.Items.Add(newButton);
                }

            }
        }

        /// <summary>
        /// Reads the ToolBarItem from the Tag of the clicked RadButton and forwards it to the
        /// manager. Marking the event handled stops the routed Click from reaching further handlers
        /// along its route.
        /// </summary>
        private void barItem_ItemClick(object sender, RoutedEventArgs e)
        {
            ((ISupportToolbar)this.Viewer.Manager).ToolbarItemClicked((ToolBarItem)((RadButton)e.Source).Tag);
            e.Handled = true;
        }

        /// <summary>
        /// Forwards the clicked menu item's ToolBarItem to the manager. Because e.Source stays the
        /// clicked item as the event bubbles, marking it handled keeps parent menu items, which
        /// also carry this handler, from reporting the same item again.
        /// </summary>
        private void menuItem_Click(object sender, RadRoutedEventArgs e)
        {
            ((ISupportToolbar)this.Viewer.Manager).ToolbarItemClicked((ToolBarItem)((RadMenuItem)e.Source).Tag);
            e.Handled = true;
        }

        private void mnuExit_Click(object sender, RadRoutedEventArgs e)
        {
            // Close raises Closing, so the save prompt and part shutdown in wndMain_Closing still
            // apply and can keep the window open.
            this.Close();
        }

        private void mnuAbout_Click(object sender, RadRoutedEventArgs e)
        {
            MsgBox.Show(this, "DEBUG: AboutBox Not Implemented");
        }

        /// <summary>
        /// Creates the TextBlock used to display information to users while they use the application
        /// </summary>
        /// <param name="Description"></param>
        /// <returns></returns>
        private TextBlock GetDescriptionElement(string Description)
        {
            TextBlock newTextBlock = new TextBlock();
            newTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            newTextBlock.Text = Description;
            newTextBlock.Width = 250;
            newTextBlock.Margin = new Thickness(2, 0, 5, 0);
            return newTextBlock;
        }

        /// <summary>
        /// Creates the TextBlock used to display Key Combinations for actions that are supported by keyboard combinations
        /// </summary>
        /// <param name="Gesture"></param>
        /// <returns></returns>
        private TextBlock GetKeyComboElement(KeyGesture Gesture)
        {
            TextBlock comboTextBlock = new TextBlock();
            comboTextBlock.TextWrapping = TextWrapping.NoWrap;

            if(Gesture != null)
            {
                // Only a single modifier adds a prefix; for example, Control with Key.S gives
                // "CTRL+S".
                switch(Gesture.Modifiers)
                {
                    case ModifierKeys.Alt:
                        comboTextBlock.Text += "ALT+";
                        break;
                    case ModifierKeys.Control:
                        comboTextBlock.Text += "CTRL+";
                        break;
                    case ModifierKeys.Shift:
                        comboTextBlock.Text += "SHIFT+";
                        break;
                    case ModifierKeys.Windows:
                        comboTextBlock.Text += "WIN+";
                        break;
                    case ModifierKeys.Alt | ModifierKeys.Control:
                        break;
                    default:
                        break;
                }
                // Key names the digit keys D0 to D9, so they are mapped to bare digits. Any other
                // key appends its enum name; for example, Key.F5 gives "F5".
                switch(Gesture.Key)
                {
                    case Key.D0: comboTextBlock.Text += "0";
                        break;
                    case Key.D1: comboTextBlock.Text += "1";
                        break;
                    case Key.D2: comboTextBlock.Text += "2";
                        break;
                    case Key.D3: comboTextBlock.Text += "3";
                        break;
                    case Key.D4: comboTextBlock.Text += "4";
                        break;
                    case Key.D5: comboTextBlock.Text += "5";
                        break;
                    case Key.D6: comboTextBlock.Text += "6";
                        break;
                    case Key.D7: comboTextBlock.Text += "7";
                        break;
                    case Key.D8: comboTextBlock.Text += "8";
                        break;
                    case Key.D9: comboTextBlock.Text += "9";
                        break;
                    default:
                        comboTextBlock.Text += Gesture.Key;
                        break;
                }
            }

            comboTextBlock.Width = 50;
            comboTextBlock.Margin = new Thickness(5, 0, 0, 0);
            return comboTextBlock;
        }

        private void wndMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ManagerClose runs first (save prompt, then the manager's Close), and the parts are
            // closed only if it succeeds. A false from either step sets Cancel and keeps the
            // window open.
            e.Cancel = !ManagerClose();

            if(!e.Cancel)
            {
                e.Cancel = !CloseAllOpenParts();
            }
        }
        #endregion

        #region ManagerHelper Methods
        /// <summary>
        /// Refreshes the view source of each IPart's DataContext in controlContainer, then that of
        /// the initial part. It runs before save, save-as, print and close, and after open, so the
        /// data contexts are refreshed around the manager's work.
        /// </summary>
        private void CommitAllData()
        {
            // Loop through the parts and commit the data
            IPart thisPart;
            foreach(UIElement child in controlContainer.Children)
            {
                if(child is IPart)
                {
                    thisPart = (IPart)child;

                    if(thisPart is FrameworkElement)
                        DataSetHelper.RefreshViewSource(((FrameworkElement)thisPart).DataContext);
                }
            }

            // The initial container's first child is always processed without a type check, so it
            // must exist and be an IPart that is a FrameworkElement.
            thisPart = (IPart)initialControlContainer.Children[0];
            DataSetHelper.RefreshViewSource(((FrameworkElement)thisPart).DataContext);
        }

        /// <summary>
        /// Asks each part in controlContainer to close, then the initial part. It stops and returns
        /// false at the first part that refuses, and parts already closed stay closed.
        /// </summary>
        private bool CloseAllOpenParts()
        {
            IPart thisPart;
            foreach(UIElement child in controlContainer.Children)
            {
                if(child is IPart)
                {
                    thisPart = (IPart)child;

                    if(!thisPart.ClosePart())
                        return false;
                }
            }

            thisPart = (IPart)initialControlContainer.Children[0];

            if(!thisPart.ClosePart())
                return false;

            return true;
        }
        /// <summary>
        /// Returns true when the window may close. The save prompt appears only if the manager
        /// implements ISupportSave, reports changes and is not read-only.
        /// </summary>
        private bool ManagerClose()
        {
            CommitAllData();

            if(this.Viewer.Manager is ISupportSave && ((ISupportSave)this.Viewer.Manager).HasChanges()
                && !((ISupportSave)this.Viewer.Manager).ReadOnly)
            {
                MessageBoxResult result = MsgBox.Show(this, "There are changes, do you wish to save these changes?",
                                                        "Save Changes", MessageBoxButton.YesNoCancel);
                // Cancel aborts the close. Yes saves and aborts if the save returns false. After
                // Yes or No, the change listeners are removed and the title star is cleared.
                if(result == MessageBoxResult.Cancel)
                    return false;

                if(result == MessageBoxResult.Yes)
                    if(!ManagerSave())
                        return false;
                UnDirtyMainWindow();
            }

            // A false from Manager.Close passes straight through. On an exception, Yes retries, No
            // treats the close as done and returns true, and Cancel returns false.
            bool returnResult;
            while(true)
            {
                try
                {
                    returnResult = this.Viewer.Manager.Close();
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during close:\r\n{0}\r\n\r\nWould you like to try and close again?", ex.Message),
                        "Retry CloseMPDashboard Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                    {
                        returnResult = true;
                        break;
                    }
                    if(response == MessageBoxResult.Cancel)
                    {
                        returnResult = false;
                        break;
                    }
                    continue;
                }
                break;
            }
            return returnResult;
        }

        /// <summary>
        /// A manager without ISupportSave counts as saved. On an exception, Yes retries, No returns
        /// true, and Cancel returns false; after No, a caller such as ManagerClose goes on without
        /// the save.
        /// </summary>
        private bool ManagerSave()
        {
            if(!(this.Viewer.Manager is ISupportSave))
                return true;

            CommitAllData();

            bool returnResult;
            while(true)
            {
                try
                {
                    returnResult = ((ISupportSave)this.Viewer.Manager).Save(false);
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during save:\r\n{0}\r\n\r\nWould you like to try and save again?", ex.Message),
                        "Retry Save Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                    {
                        returnResult = true;
                        break;
                    }
                    if(response == MessageBoxResult.Cancel)
                    {
                        returnResult = false;
                        break;
                    }
                    continue;
                }
                break;
            }
            return returnResult;
        }

        /// <summary>
        /// SaveAs returns nothing, so completing without an exception counts as success. The retry
        /// prompt works as in ManagerSave: Yes retries, No returns true, and Cancel returns false.
        /// </summary>
        private bool ManagerSaveAs()
        {
            if(!(this.Viewer.Manager is ISupportSaveAs))
                return true;

            CommitAllData();

            while(true)
            {
                try
                {
                    ((ISupportSaveAs)this.Viewer.Manager).SaveAs();
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during save as:\r\n{0}\r\n\r\nWould you like to try and save as again?", ex.Message),
                        "Retry Save As Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                        return true;

                    if(response == MessageBoxResult.Cancel)
                        return false;

                    if(response == MessageBoxResult.Yes)
                        continue;
                }
                break;
            }
            return true;
        }

        /// <summary>
        /// Unlike the other operations, Create runs without refreshing the parts' data first. The
        /// retry prompt follows the same Yes, No and Cancel rules.
        /// </summary>
        private bool ManagerCreate()
        {
            if(!(this.Viewer.Manager is ISupportCreate))
                return true;

            while(true)
            {
                try
                {
                    ((ISupportCreate)this.Viewer.Manager).Create();
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during create:\r\n{0}\r\n\r\nWould you like to try and create again?", ex.Message),
                        "Retry Create Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                        return true;

                    if(response == MessageBoxResult.Cancel)
                        return false;

                    if(response == MessageBoxResult.Yes)
                        continue;
                }
                break;
            }
            return true;
        }

        /// <summary>
        /// The data contexts are refreshed after a successful Open rather than before it, so the
        /// parts reflect what was just opened. If the user answers No or Cancel after an error, the
        /// method returns before that refresh.
        /// </summary>
        private bool ManagerOpen()
        {
            if(!(this.Viewer.Manager is ISupportOpen))
                return true;

            while(true)
            {
                try
                {
                    ((ISupportOpen)this.Viewer.Manager).Open(false, new object[0]);
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during open:\r\n\r\n{0}\r\n\r\nWould you like to try and open again?", ex.Message),
                        "Retry Open Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                        return true;

                    if(response == MessageBoxResult.Cancel)
                        return false;

                    if(response == MessageBoxResult.Yes)
                        continue;
                }
                CommitAllData();
                break;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the parts' data, then calls Print with an empty PRINTINFO array, using the
        /// same retry rules.
        /// </summary>
        private bool ManagerPrint()
        {
            if(!(this.Viewer.Manager is ISupportPrint))
                return true;

            CommitAllData();

            while(true)
            {
                try
                {
                    ((ISupportPrint)this.Viewer.Manager).Print(new PRINTINFO[0]);
                }
                catch(Exception ex)
                {
                    MessageBoxResult response = MsgBox.Show(this,
                        string.Format("An error was returned during print:\r\n\r\n{0}\r\n\r\nWould you like to try and print again?", ex.Message),
                        "Retry Print Operation?", MessageBoxButton.YesNoCancel);
                    if(response == MessageBoxResult.No)
                        return true;

                    if(response == MessageBoxResult.Cancel)
                        return false;

                    if(response == MessageBoxResult.Yes)
                        continue;
                }
                break;
            }
            return true;

        }
        #endregion
        #region BRIVOVEX.Core Interface
        /// <summary>
        /// Only stores the values; formatting defaults to null when omitted.
        /// </summary>
        public void SetWatermark(string watermarkText,
            WatermarkFormatting watermarkFormatting = null)
        {
            _watermarkText = watermarkText;
            _watermarkFormatting = watermarkFormatting;
        }

        /// <summary>
        /// Subscribes to RowChanged, RowDeleted and TableNewRow on every table of each non-null
        /// data set, then sets the title star from the manager's current HasChanges. Any exception,
        /// including a manager that is not ISupportSave or a null array, is caught, and
        /// UnDirtyMainWindow undoes the subscriptions and clears the star.
        /// </summary>
        public void DirtyMainWindow(params DataSet[] dirtyDataSets)
        {
            try
            {
                _dirtyDataSets = dirtyDataSets;

                foreach(var ds in _dirtyDataSets)
                {
                    if(ds != null)
                    {
                        foreach(DataTable tbl in ds.Tables)
                        {
                            tbl.RowChanged += tbl_RowChanged;
                            tbl.RowDeleted += tbl_RowDeleted;
                            tbl.TableNewRow += tbl_TableNewRow;
                        }
                    }
                }

                this.IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
            }
            catch
            {
                UnDirtyMainWindow();
            }
        }

        /// <summary>
        /// Unsubscribes every hooked table, clears the stored data sets and removes the first star
        /// from the title. A second call finds nothing stored and no star, and changes nothing.
        /// </summary>
        public void UnDirtyMainWindow()
        {
            if(_dirtyDataSets != null)
            {
                foreach(var ds in _dirtyDataSets)
                {
                    if(ds != null)
                    {
                        foreach(DataTable tbl in ds.Tables)
                        {
                            tbl.RowChanged -= tbl_RowChanged;
                            tbl.RowDeleted -= tbl_RowDeleted;
                            tbl.TableNewRow -= tbl_TableNewRow;
                        }
                    }
                }

                _dirtyDataSets = null;
            }

            if(this.Title.Contains("*"))
                this.Title = this.Title.Remove(this.Title.IndexOf("*"), 1);
        }

        /// <summary>
        /// TableNewRow fires when NewRow creates a row, before that row is added to the table. The
        /// title therefore follows whatever HasChanges reports at that moment.
        /// </summary>
        private void tbl_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            this.IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
        }

        private void tbl_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            this.IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
        }

        private void tbl_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            this.IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
        }

        /// <summary>
        /// Appends one star when dirty and removes the first star when clean; for example, "Orders"
        /// becomes "Orders*" and returns to "Orders". Repeated calls with the same value change
        /// nothing.
        /// </summary>
        private void IsDirty(bool isDirty)
        {
            if(isDirty && !this.Title.Contains("*"))
                this.Title += "*";
            else if(!isDirty && this.Title.Contains("*"))
                this.Title = this.Title.Remove(this.Title.IndexOf("*"), 1);
        }
        #endregion
        #region Process/UI Methods
        /// <summary>
        /// Fits the window to the hosted part. Phase one computes the space around the scroller:
        /// current size plus the viewer's reserved size, minus the scroll viewport, plus the part's
        /// margins and 40. Phase two adds the part's actual size, caps it at the primary screen and
        /// centres the window.
        /// </summary>
        public void ResizeMainWindow()
        {
            Debug.WriteLine("ResizeMainWindow()");
            // The first child of initialControlContainer must be a UserControl, or this cast
            // throws.
            UserControl childControl = (UserControl)initialControlContainer.Children[0];

            #region Phase One
            // Calc new Mainwindow Height
            double newHeight = this.Height;
            newHeight += this.Viewer.ReservedHeight;
            newHeight -= this.scrollContainer.ViewportHeight;
            if(!(childControl.Margin.Top == Double.NaN))
                newHeight += childControl.Margin.Top;
            if(!(childControl.Margin.Bottom == Double.NaN))
                newHeight += childControl.Margin.Bottom;

            // Calc new Mainwindow Width
            double newWidth = this.Width;
            newWidth += this.Viewer.ReservedWidth;
            newWidth -= this.scrollContainer.ViewportWidth;
            if(!(childControl.Margin.Left == Double.NaN))
                newWidth += childControl.Margin.Left;
            if(!(childControl.Margin.Right == Double.NaN))
                newWidth += childControl.Margin.Right;

            newWidth += 40.0;
            newHeight += 40.0;
            #endregion
            #region Phase Two
            double ccHeight = childControl.ActualHeight;
            double ccWidth = childControl.ActualWidth;

            // Worked example: Height 600, ReservedHeight 20, viewport 500, margins 5 and 5 give
            // 600 + 20 - 500 + 10 + 40 = 170. A part ActualHeight of 400 then sets Height to 570
            // when the screen area is taller than that.
            if(ccHeight + newHeight < SystemParameters.FullPrimaryScreenHeight)
                this.Height = ccHeight + newHeight;
            else
                this.Height = SystemParameters.FullPrimaryScreenHeight;

            if(ccWidth + newWidth < SystemParameters.FullPrimaryScreenWidth)
                this.Width = ccWidth + newWidth;
            else
                this.Width = SystemParameters.FullPrimaryScreenWidth;

            // Centres on the primary screen's full-screen client area; for example, a screen
            // height of 1050 and Height 570 give Top = floor(480 / 2) = 240.
            this.Left = Math.Floor((SystemParameters.FullPrimaryScreenWidth - this.Width) / 2.0);
            this.Top = Math.Floor((SystemParameters.FullPrimaryScreenHeight - this.Height) / 2.0);
            #endregion
        }
        #endregion

        public void BringToTop()
        {
            // Only a minimized window is restored; a maximized one stays maximized before Activate
            // brings it to the front.
            if(this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            this.Activate();
        }

        private void wndMain_SourceInitialized(object sender, EventArgs e)
        {
            // Runs once the window handle exists, before the first layout pass, so the part and
            // the scroller still measure zero and this first size holds the chrome alone.
            ResizeMainWindow();
        }

        private void wndMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Layout has measured the part and the scroller by now, so the window is fitted to
            // the part's real size.
            ResizeMainWindow();
        }

        #region Menu Buttons
        private void mnuAudit_Click(object sender, RadRoutedEventArgs e)
        {
            // Managers without ISupportAudit get a message box instead of an audit view.
            if(this.Viewer.Manager is ISupportAudit)
                ((ISupportAudit)this.Viewer.Manager).ShowAudit();
            else
                MsgBox.Show(this, "Auditing not supported on this document.");
        }
        #endregion
    }
}
