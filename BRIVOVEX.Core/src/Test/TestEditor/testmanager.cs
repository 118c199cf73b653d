/*
 * Drives the test editor and owns the one dataset that every part reads through Data. LaunchViewer
 * accepts pending changes, opens a popup viewer on a ppParent bound to a parent row, and hooks
 * column-changing handlers that set fixed column errors on every edit. Each time the viewer
 * becomes visible, four dock windows with test content are requested. ShowPartByDataRow picks a
 * parent, child or grandchild part by row type, sets its manager and flags, and shows it with OK
 * and Cancel. Save, toolbar and open support return canned results.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.ComponentModel;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Viewer.PopupViewer;
using BRIVOVEX.Core.Utility;


namespace BRIVOVEX.Core.Test.TestEditor
{
	public class TestManager: ManagerBase, ISupportData<dsdTest>, ISupportSave, ISupportToolbar, ISupportOpen
	{
		 #region Members
        /// <summary>
        /// Created with the manager and shared by every part it opens.
        /// </summary>
        dsdTest _testData = new dsdTest();
        bool _isLoaded = false;
        bool _readOnly= false;
        #endregion

        #region CTOR
        public TestManager() : base(){
            ;
        }

        #endregion

        #region ManagerBase Overrides
        /// <summary>
        /// Always permits closing, whether or not HasChanges reports edits.
        /// </summary>
        public override bool Close() { 
            return true; 
        }
        public override void LaunchViewer() {
            ppParent pp = new ppParent();
            pp.Manager = this;
            // Makes the current values the baseline, so HasChanges is false until something is
            // edited.
            _testData.AcceptChanges();
            // Index 1 is the second parent row, so the table must hold at least two rows here or
            // the indexer throws.
            pp.DataContext = _testData.TEST_Parent[1];
            Viewer = new PopupViewer(this);
            Viewer.VisibleChanged += new EventHandler(Viewer_VisibleChanged);
            Viewer.Loaded += new EventHandler(Viewer_Loaded);
            // From here on, every proposed value on a parent or child row triggers the error
            // handlers below before it is stored.
            _testData.TEST_Parent.ColumnChanging +=new DataColumnChangeEventHandler(TEST_Parent_ColumnChanging);
            _testData.TEST_Child.ColumnChanging += new DataColumnChangeEventHandler(TEST_Child_ColumnChanging);
            Viewer.Show(pp);

        }

        void Viewer_Loaded(object sender, EventArgs e) {
            if(_isLoaded) return;
            _isLoaded = true;
        }

        void Viewer_VisibleChanged(object sender, EventArgs e) {
            // Hiding is ignored; each time the viewer becomes visible again, all four dock windows
            // are requested again.
            if(!Viewer.IsViewerVisible) return;

            DOCKINFO doc = new DOCKINFO();
            doc.Caption = "TEST DOCK";
            doc.Description = "TEST DESC";
            doc.Name = "docTestWindow";
            Viewer.ShowDockWindow(doc, new TestEditor.DockControlTest());

            DOCKINFO doc2 = new DOCKINFO();
            doc2.Caption = "TEST DOC2";
            doc2.Description = "TEST DES2";
            doc2.Name = "docTestWindow2";
            Viewer.ShowDockWindow(doc2, new TestEditor.DockControlTest());

            DOCKINFO doc3 = new DOCKINFO();
            // The first two windows leave DockPosition at its default, while this one may only
            // float.
            doc3.DockPosition = Telerik.Windows.Controls.Docking.DockState.FloatingOnly;
            doc3.Caption = "Float Test";
            doc3.Description = "Float Test Desc";
            doc3.Name = "docFloatTest";
            Viewer.ShowDockWindow(doc3, new TestEditor.DockControlTest());

            DOCKINFO doc4 = new DOCKINFO();
            doc4.DockPosition = Telerik.Windows.Controls.Docking.DockState.DockedBottom;
            doc4.Caption = "Doc Bottom Test";
            doc4.Description = "Dock Bottom Desc";
            doc4.Name = "docDockBottom";
            Viewer.ShowDockWindow(doc4, new TestEditor.DockControlTest());
        }

        /// <summary>
        /// Uses the same name and caption as the second window opened on visibility; called from
        /// ppParent's test button.
        /// </summary>
        public void TestDockFocus() {
            DOCKINFO doc = new DOCKINFO();
            doc.Caption = "TEST DOC2";
            doc.Description = "TEST DES2";
            doc.Name = "docTestWindow2";
            this.Viewer.ShowDockWindow(doc, new TestEditor.DockControlTest());
        }



        void TEST_Child_ColumnChanging(object sender, DataColumnChangeEventArgs e) {
            // A change to any child column, not just Test1, puts this error on Test1. Nothing here
            // clears it.
            e.Row.SetColumnError(_testData.TEST_Child.Test1Column, "TEST ERROR!!! 2");
        }

        void TEST_Parent_ColumnChanging(object sender, DataColumnChangeEventArgs e) {
            // Any parent column change flags both of these columns.
            e.Row.SetColumnError(_testData.TEST_Parent.TestDateTimeColumn, "TEST ERROR");
            e.Row.SetColumnError(_testData.TEST_Parent.ProfileIDColumn, "TEST ERROR");
        }
        #endregion

        #region ISupportData
        public dsdTest Data {
			get { return _testData; }
		}
		#endregion

        /// <summary>
        /// Rows of any other table match none of the checks, so nothing is shown.
        /// </summary>
        public void ShowPartByDataRow(DataRow Row, bool IsNewRow) {
            //find the row and part needed
            if (Row is dsdTest.TEST_ParentRow) {
                ppParent pp = new ppParent();
                // IsNewRow and Manager are assigned before ShowPart, so they are ready when the
                // part's Loaded runs.
                pp.IsNewRow = IsNewRow;
                pp.Manager = this;
                pp.DataContext = Row;
                pp.PartTitle = ((dsdTest.TEST_ParentRow)Row).TestString;
                Viewer.ShowPart(pp, MessageBoxButton.OKCancel);
            } else if (Row is dsdTest.TEST_ChildRow) {
                ccChild child = new ccChild();
                child.IsNewRow = IsNewRow;
                child.Manager = this;
                child.DataContext = Row;
                child.PartTitle = ((dsdTest.TEST_ChildRow)Row).Test1;
                Viewer.ShowPart(child, MessageBoxButton.OKCancel);
            } else if (Row is dsdTest.TEST_GrandChildRow) {
                ccGrandChild gchild = new ccGrandChild();
                gchild.IsNewRow = IsNewRow;
                gchild.Manager = this;
                gchild.DataContext = Row;
                gchild.PartTitle = ((dsdTest.TEST_GrandChildRow)Row).Data2;
                Viewer.ShowPart(gchild, MessageBoxButton.OKCancel);
            }



        
        }

		#region ISupportSave
		public bool Save(bool IgnoreWarnings) {
			// Shows an assertion failure in debug builds and is compiled out of release builds;
			// the method returns true in both.
			System.Diagnostics.Debug.Assert(false, "Test Manager Save");
			return true;
		}

        public bool ReadOnly {
            get {
                return _readOnly;
            }
            set {
                _readOnly = value;
            }
        }
        #endregion

         /// <summary>
        /// Returns true if this manager has changes in one or more parts that need to be saved. 
        /// </summary>
        /// <returns>true if there are changes to be saved, false if not.</returns>
        public bool HasChanges() {
            // True after any add, edit or delete since the AcceptChanges in LaunchViewer.
            return _testData.HasChanges();
        }

        #region ISupportToolbar

        public ToolBarInfo[] GetToolbarInfo() {
            List<ToolBarInfo> tbinfo = new List<ToolBarInfo>();
            ToolBarInfo mm = new ToolBarInfo("MainMenu");
            ToolBarItem item1 = new ToolBarItem("Test1", "Test Main Menu Item","TOOLTIP HERE", "", "");
            ToolBarItem item2 = new ToolBarItem("Test2", "Test sub menu item","TOOLTIP HERE", "CTRL+I", "/BRIVOVEX.Core;component/Icons/Small/New.png");
            // item2 is added both under Test1 here and directly to CustomMenu below, so one
            // instance appears in two menus.
            item1.ToolBarItems.Add(item2);
            mm.ToolBarItems.Add(item1);
            tbinfo.Add(mm);

            ToolBarInfo ti2 = new ToolBarInfo("CustomMenu");
            ti2.ToolBarItems.Add(new ToolBarItem("Test3", "Test3 Content", "TEST3 TOOLTIP", "CTRL+J", "/BRIVOVEX.Core;component/Icons/Small/Save.png"));
            ti2.ToolBarItems.Add(item2);
            tbinfo.Add(ti2);
            return tbinfo.ToArray();
        
        
        
        }

        public void ToolbarItemClicked(ToolBarItem ToolbarItemInfo) {
            // Blocks the calling thread for 10000 ms on each click and does nothing else.
            System.Threading.Thread.Sleep(10000);
        }
        #endregion

        #region ISupportOpen
        public void Open(bool ReadOnly, params object[] Args) {
            // Only shows a fixed message.
            Utility.MsgBox.MsgBox.Show("Open Clicked");
        }
        #endregion
	}
}
