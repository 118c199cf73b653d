using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewerLight;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.DataManager;
using System.Data;
using System.ServiceModel;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Windows.Media;

namespace BRIVOVEX.Core.BIE
{
	/// <summary>
	/// Holds one flowchart payload at a time. Open refuses while a payload is held, and Close
	/// releases the server lock only for editable records.
	/// </summary>
	public class BIEManager : ManagerBase, ISupportClose, ISupportOpen, ISupportCreate, ISupportSave
	{
		//Result
		public Nullable<Int64> GridProfileID { get; set; }

		private bool _modal = false;
		private bool _isDeleted = false;
		public bool IsDeleted { get { return _isDeleted; } }
		internal BIE_PAYLOAD _payload;
		internal bool _readOnly;
		public bool TxViewerOpen = false;

		public BIE_PAYLOAD Payload
		{
			get { return this._payload; }
			set { this._payload = value; }
		}

		public bool Modal
		{
			get { return this._modal; }
			set { this._modal = value; }
		}

		public bool ReadOnly
		{
			get { return this._readOnly; }
			set { this._readOnly = value; }
		}

		public override void LaunchViewer()
		{
			this.Viewer = new PopupViewerLight(this);
			this.Viewer.SetValidationData(this._payload.ValidationDataSet, true);

			//Build list of all view source parts..
			ppBIE p = new ppBIE();
			p.Manager = this;

			// Only the first BIEFlowchart row is shown, so the payload needs at least one row. An
			// Added row exists only for a flowchart from Create.
			if (_payload.Data.BIEFlowchart[0].RowState == DataRowState.Added) p.IsNewRow = true;
			else p.IsNewRow = false;

			p.DataContext = _payload.Data.BIEFlowchart[0];

			List<string> _status = new List<string>();
			if (_readOnly) _status.Add("READ ONLY");

			if (Modal)
			{
				// ShowDialog blocks until the dialog closes, so the wait cursor is cleared here
				// rather than waiting for the caller's finally.
				Mouse.OverrideCursor = null;
				this.Viewer.ShowDialog(p, new DataSet[] { _payload.Data }, String.Join(" ", _status.ToArray()));
			}
			else
			{
				//Open a PopupViewerLight window - don't need the result since it is asynchronous.
				this.Viewer.Show(p);

				//Dirty the DataSet's current values - this will detect changed once the user cancels out of the view
				this.Viewer.DirtyMainWindow(new DataSet[] { _payload.Data });

				// Deleted records get a translucent red watermark. Alpha 40 of 255 is about 16%
				// opacity.
				if (IsDeleted)
				{
					WatermarkFormatting wf = new WatermarkFormatting(null, null, 120, 45.0, System.Windows.FlowDirection.LeftToRight);
					wf.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 255, 0, 0));
					this.Viewer.SetWatermark(String.Join(" ", _status.ToArray()), wf);
				}
				else this.Viewer.SetWatermark(String.Join(" ", _status.ToArray()),null);

				this.Viewer.ResizeMainWindow();

				//Minimize the validation window if no validations or has validations
				this.Viewer.MinimizeValidationWindow();
			}
		}

		public override bool Close()
		{
			// Read-only opens hold no lock, and an empty token means none was taken. This always
			// returns true.
			if (!this.ReadOnly && this._payload.LockToken != null && this._payload.LockToken.Length > 0)
			{
				//Unlock the record
				IBIE proxy = WCF.Create<IBIE>();
				proxy.Unlock(Cache.SessionToken, this._payload.LockToken);
			}
			this._payload = null;

			return true;
		}

		public void Open(bool OpenForReadOnly, params object[] Args)
		{
			// A non-null payload means a flowchart is still open in this manager.
			if (this._payload != null)
			{
				MsgBox.Show("Cannot open the Flowchart since another Flowchart has not been closed.", "Open Flowchart Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// Args[0] is the flowchart key; any further arguments are ignored.
			if (Args.Count() <= 0)
			{
				MsgBox.Show("No Flowchart Key supplied - cannot open a Flowchart.", "Open Flowchart Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return; 
			}

			try
			{
				//Lock the record
				Mouse.OverrideCursor = Cursors.Wait;

				this._readOnly = OpenForReadOnly;
				this._payload = new BIE_PAYLOAD();

				IBIE proxy = WCF.Create<IBIE>();
				// Replaces the empty payload created above; the read-only flag is passed so the
				// server knows whether to lock.
				_payload = proxy.Load(Cache.SessionToken, (string)Args[0], OpenForReadOnly);

				//Check validations
				if (this._payload.ValidationDataSet.Validation.Count > 0)
				{
					foreach (dsdValidation.ValidationRow dr in this._payload.ValidationDataSet.Validation)
					{
						// A "Locked" validation means the record is held elsewhere. Yes reloads
						// the same key read-only, and No returns without showing the viewer.
						if (dr.Name == "Locked")
						{
							if (MsgBox.Show(dr.Description + "\r\n\r\nDo you wish to open a read-only copy of the Flowchart?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
							{
								this._readOnly = true;
								this._payload = proxy.Load(Cache.SessionToken, Convert.ToString(Args[0]), true);
							}
							else { this._payload = null; return; }
						}
					}
				}				
				LaunchViewer();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		public void Create()
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				IBIE proxy = WCF.Create<IBIE>();
				this._payload = proxy.CreateNewBIEPayload(Cache.SessionToken);

				// The client adds the flowchart row, so it stays Added until saved. That makes
				// IsNewRow true and the opened key empty.
				dsdSteps.BIEFlowchartRow dr = AddFlowchartRow(this._payload.Data.BIEFlowchart);

				this.ReadOnly = false;
				LaunchViewer();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		public dsdSteps.BIEFlowchartRow AddFlowchartRow(dsdSteps.BIEFlowchartDataTable sourceTable)
		{
			dsdSteps.BIEFlowchartRow newRow = (dsdSteps.BIEFlowchartRow)DataSetHelper.AddRow(sourceTable);

			// Takes the profile of the first user row in the session info. The text columns start
			// as empty strings, not DBNull.
			newRow.ProfileID = Cache.GetSessionInfo().User[0].ProfileID;
			newRow.DiagramData = "";
			newRow.Name = "";
			newRow.Description = "";
			newRow.Schema = "";

			return newRow;
		}

		public string CurrentOpenedFlowchartKey
		{
			get
			{
				// Returns an empty string when there is no data, no row, or an unsaved row with no
				// server key yet.
				if (_payload.Data == null) return "";
				else if (_payload.Data.BIEFlowchart.Count == 0) return "";
				else if (_payload.Data.BIEFlowchart[0].RowState == DataRowState.Added) return "";
				else return this._payload.Data.BIEFlowchart[0].BIEFlowchartKey;
			}
		}

		#region "ValidationBinding"

		public void Bind_AllValidationEvents()
		{
			this.Bind_PermissionEvents();
		}

		public void Unbind_AllValidationEvents()
		{
			this.Unbind_PermissionEvents();
		}

		public void Bind_PermissionEvents()
		{
			this._payload.Data.BIEFlowchart.ColumnChanged += new DataColumnChangeEventHandler(this.BIEFlowchart_ColumnChanged);
		}

		public void Unbind_PermissionEvents()
		{
			this._payload.Data.BIEFlowchart.ColumnChanged -= new DataColumnChangeEventHandler(this.BIEFlowchart_ColumnChanged);
		}

		private void BIEFlowchart_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			//Default
			if (!e.Column.AllowDBNull)
				if (e.Row[e.Column] == DBNull.Value) DataSetHelper.DefaultColumn(e.Row, e.Column);

			//Before we get into it, need to cache some metrics away so we only have to fetch the row and perform the cast one time
			dsdSteps.BIEFlowchartRow dr = (dsdSteps.BIEFlowchartRow)e.Row;

			switch (e.Column.ColumnName)
			{
				case ("ModuleKey"):
					break;
				case ("PermissionKey"):
					break;
				case ("Name"):
					break;
			}
		}

		#endregion "ValidationBinding"

		public bool Save(bool IgnoreWarnings)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				IBIE proxy = WCF.Create<IBIE>();

				BIE_PAYLOAD results = proxy.Save(Cache.SessionToken, this._payload, this._payload.LockToken, false);

				//Do NOT check to see if Validation table is empty - this table is Flushed out since IBIE is a non-sticky Service entity
				//IProblem does not flush out, thus the count check
				DataSetMerge.MergeTables(
					results.ValidationDataSet.Validation,
					this._payload.ValidationDataSet.Validation,
					MergeType.MergeExclusive);

				// On errors the server data is not merged and the lock token is kept, so the user
				// can correct and retry.
				if (results.ValidationDataSet.HasValidationErrors())
				{
					//======================================
					//Data returned MUST be re-associated to the view sources because the ValidationSataSet merge overrode the keyword values!!!
					this._payload.ValidationDataSet.SetRowErrors(_payload.Data, true);

					// Must refresh view sources after a save - in case detail data comes out of sync.
					this.Viewer.RefreshAllPartViewSources();
					//======================================

					this.Viewer.ShowValidationWindow();
					MsgBox.Show("The\u00A0changes cannot be saved with Error Type validations.", "Changes Not Saved!", MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}

				//Save the view source positions BEFORE the entire dataset is overridden..
				this.Viewer.SaveViewSourcePositions();

				//Unbind all events to prevent false dirty triggers..
				Unbind_AllValidationEvents();

				DataSetMerge.MergeDataSet(results.Data, this._payload.Data);

				//Rebind after merging..
				Bind_AllValidationEvents();

				//One more area to restore - source positions have been lost in the Viewer since the merge reset account all tables
				this.Viewer.RestoreViewSourcePositions();

				//Update lockToken from the payload too
				this._payload.LockToken = results.LockToken;

				// Warnings alone do not block the save; the window is shown so they stay visible.
				if (results.ValidationDataSet.Validation.Rows.Count == 0) this.Viewer.MinimizeValidationWindow();
				else this.Viewer.ShowValidationWindow();

				return true;
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		public bool HasChanges()
		{
			// Null data means nothing has been loaded, so there is nothing to save.
			if (this._payload.Data == null) return false;
			else return DataSetHelper.HasChanges(this._payload.Data);
		}
	}
}
