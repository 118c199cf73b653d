/*
 * Runs the editor for one validation record, held in a ValidationEditorPayload made of a data set,
 * a list of validation messages and a lock token. Create, Open and OpenFromDataSet each fill
 * _payload and then call LaunchViewer, so _payload and Viewer must exist before Save,
 * ValidateServer or the merge helpers run. Save first runs the client-side required-field check,
 * then the service's checks. It merges the returned data back while viewer bindings are detached
 * and keeps the new lock token, which Close later uses to unlock. The class also shows side parts
 * for adding module and editor reference rows and passes their saves to the service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using MsgBox = BRIVOVEX.Core.Utility.MsgBox;
using PopupViewerLight = BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.Validations.Admin
{
  /// <summary>
  /// The Viewer property used throughout comes from ManagerBase, the only base class.
  /// </summary>
  public class ValidationManager : ManagerBase, ISupportClose, ISupportCreate, ISupportSave, ISupportOpen, ISupportDelete
  {
    /// <summary>
    /// Stays null until Create, Open or OpenFromDataSet runs; HasChanges and ClearValidationEvents
    /// check for that.
    /// </summary>
    internal ValidationEditorPayload            _payload;
    internal bool                               _readOnly = false;

    bool _modal = false;
    ValidationHelper _valHelper = new ValidationHelper();
    string _iconPath = "/BRIVOVEX.Core;component/Icons/Large/Validate.png";
    /// <summary>
    /// Evaluated once, when the manager is constructed; Open uses it to decide whether a locked
    /// validation may still be opened for editing.
    /// </summary>
    bool _openLockedDocs = Roles.HasAccess("CanOpenLockedDocuments");
    private ppValidationEditor _validationPart = null;

    public bool                       Modal
    {
      get { return _modal; }
      set { _modal = value; }
    }

    /// <summary>
    /// Set by LaunchViewer to the same part as _validationPart.
    /// </summary>
    private ppValidationEditor _ValidationEditor;
    public ppValidationEditor ValidationEditor
    {
      get { return _ValidationEditor; }
    }

    /// <summary>
    /// Each call builds a new popup viewer and binds a new editor part to the first row of the
    /// Validation table, so that table must hold at least one row. IsNewRow is true only when the
    /// row state is Added, as for the blank row Create adds.
    /// </summary>
    public override void LaunchViewer()
    {
      Viewer = new PopupViewerLight.PopupViewerLight(this);
      Viewer.ValReservedHeight = 150;


      _validationPart = new ppValidationEditor();
      _validationPart.Manager = this;
      _validationPart.IsNewRow = this._payload.ValidationDataSet.Validation[0].RowState == DataRowState.Added;
      _validationPart.DataContext = this._payload.ValidationDataSet.Validation[0];


      // Messages are formatted under module "SBNET" and editor "ValidationAdmin", the same keys
      // ValidateServer uses when it adds items.
      ValidationHelper _valHelper = new ValidationHelper();

      //Viewer widgets
      dsdValidation valDataSet = _valHelper.FormatValidations(this._payload.ValidationDataSet, this._payload.ValidationList, "SBNET", "ValidationAdmin", "");
      Viewer.SetValidationData(valDataSet, true);

      _ValidationEditor = _validationPart;
      List<string> unlockable = new List<string>();
      // Read-only mode is shown only as watermark text; when the record is editable the watermark
      // is an empty string.
      if (this.ReadOnly == true)
        unlockable.Add("READ ONLY");

      _validationPart.PartTitle += " Editor";
      this.Viewer.SetIcon(_iconPath);


      if (_modal)
      {
        // Clears the wait cursor set by Create or Open before the dialog opens, so it does not
        // stay on while the dialog is up.
        System.Windows.Input.Mouse.OverrideCursor = null;
        Viewer.ShowDialog(_validationPart, new DataSet[] { this._payload.ValidationDataSet }, string.Join(" ", unlockable.ToArray()), null);
        

      } else
      {
        // In the non-modal path, the viewer starts dirty tracking on the data set, applies the
        // watermark, and starts with the validation window minimized.
        Viewer.Show(_validationPart);

        Viewer.DirtyMainWindow(this._payload.ValidationDataSet);
        Viewer.SetWatermark(string.Join(" ", unlockable.ToArray()));

        Viewer.ResizeMainWindow();
        Viewer.MinimizeValidationWindow();
      }

    }

    /// <summary>
    /// Unlocks when the record is editable or holds a non-empty lock token, then always returns
    /// true. A failing service call propagates out of Close.
    /// </summary>
    public override bool Close()
    {
      if (ReadOnly == false || (this._payload.LockToken != null && this._payload.LockToken.Length > 0))
        WCF.Create<IValidation>().Unlock(Cache.SessionToken, this._payload.LockToken  );
      return true;
    }

    public void Create()
    {
      try
      {
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        // A new record starts with an empty lock token, an empty message list and a fresh data
        // set.
        this._payload = new ValidationEditorPayload() 
        {
          LockToken = "",
          ValidationDataSet = new dsdValidationData(),
          ValidationList = new ValidationCollection()
        };


        
        
        // The added row is in the Added state, which LaunchViewer reads as a new record.
        dsdValidationData.ValidationRow r = this.AddValidationRow(this._payload.ValidationDataSet.Validation);


        this._readOnly = false;


        InitValidationEvents();

        LaunchViewer();

      }
      finally
      {
        System.Windows.Input.Mouse.OverrideCursor = null;
      }
    }

    /// <summary>
    /// Returns false without saving if the client check finds an Error-level item. After the
    /// service call it also returns false, without merging, if the service's list has one.
    /// Otherwise the returned data is merged in and true is returned. The finally block clears the
    /// busy flag and the cursor on every exit, including early returns and exceptions.
    /// </summary>
    public bool Save(bool IgnoreWarnings)
    {
      try
      {
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        Viewer.IsBusy = true;

        // Rebuilds the required-field items first, so the loop below sees only errors for the
        // current values.
        this.ValidateServer();
        foreach( ValidationPayload p in this._payload.ValidationList.ValidationItems)
        {
          if (p.ValidationLevel == ValidationType.Error)
          {
            this.Viewer.ShowValidationWindow();
            MsgBox.MsgBox.Show("The changes cannot be saved with Error Type validations."
                              , "Changes Not Saved!"
                              , MessageBoxButton.OK
                              , MessageBoxImage.Hand);
            return false;
          }
        }

        IValidation wcfValidation   = WCF.Create<IValidation>();
        ValidationEditorPayload data = wcfValidation.Save(Cache.SessionToken, this._payload, false);
        // The service's list replaces the local one, so from here on only server-returned items
        // are shown.
        this._payload.ValidationList = data.ValidationList;

        foreach (ValidationPayload p in this._payload.ValidationList.ValidationItems)
        {
          if (p.ValidationLevel == ValidationType.Error)
          {
            ConvertAndSetViewerValidations();
            Viewer.RefreshAllPartViewSources();
            Viewer.ShowValidationWindow();
            MsgBox.MsgBox.Show("The changes cannot be saved with Error Type validations."
                               , "Changes Not Saved!"
                               , MessageBoxButton.OK
                               , MessageBoxImage.Hand);
            return false;
          }
        }

        // Viewer positions, dirty state and validation display are detached before the merge and
        // rebuilt after it, in that order. This keeps the viewer from reacting to the half-merged
        // data set.
        UnbindEventsForDataMerge();

        DataSetMerge.MergeDataSet(data.ValidationDataSet, this._payload.ValidationDataSet);


        BindEventsForDataMerge();


        // The lock token is taken from the response so that a later Close unlocks with the current
        // token.
        this._payload.LockToken = data.LockToken;



        //We've saved.  Check if we have warnings.  If not, minimize validation window
        if (this._payload.ValidationList.ValidationItems.Count == 0)
          Viewer.MinimizeValidationWindow();
        else
        {
          ConvertAndSetViewerValidations();
          Viewer.ShowValidationWindow();
        }

        return true;

      }
      finally
      {
        Viewer.IsBusy = false;
        System.Windows.Input.Mouse.OverrideCursor = null;
      }
    }

    public bool ReadOnly
    {
      get { return _readOnly; }
      set { _readOnly = value; }
    }


    /// <summary>
    /// Returns false before any record has been created or loaded; otherwise it defers to
    /// DataSetHelper.
    /// </summary>
    public  bool HasChanges()
    {
      if (this._payload == null)
        return false;
      return DataSetHelper.HasChanges(this._payload.ValidationDataSet);
    }


    /// <summary>
    /// This method is used to open an existing validation from the database.
    /// </summary>
    /// <param name="OpenForReadOnly"></param>
    /// <param name="Args">These argument are required : Module, Editor, Validation</param>
    public void Open(bool OpenForReadOnly, params object[] Args)
    {
      // Args are read by position as module, editor and validation, each through ToString, so a
      // null entry throws. Fewer than three arguments only shows a message, and extra arguments
      // are ignored.
      if (Args.Count() < 3)
      {
        MsgBox.MsgBox.Show("Invalid number of arguments - cannot open validation."
                           , "Open Validation Error"
                           , MessageBoxButton.OK
                           , MessageBoxImage.Exclamation);
      }
      else
      {
        try
        {

          System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
          this._readOnly = OpenForReadOnly;
          IValidation wcfValidation = WCF.Create<IValidation>();
          // The first load uses the read-only flag the caller asked for.
          this._payload = wcfValidation.Load(Cache.SessionToken, Args[0].ToString(), Args[1].ToString(), Args[2].ToString(), _readOnly);


          //See if we're locked from elsewhere, if so, ask them what they want to do.
          if (this._payload.ValidationList.ValidationItems.Count > 0)
          {
            // A list item keyed "Locked" means the record is locked elsewhere. With the
            // permission, Yes keeps the requested mode, No forces read-only, and Cancel returns
            // without a viewer. Both Yes and No reload the record with the read-only flag true.
            // Without the permission, Yes reloads it read-only and No returns. Each return still
            // runs the finally block that resets the cursor.
            foreach (ValidationPayload p in this._payload.ValidationList.ValidationItems)
            {
              if (p.ValidationKey == "Locked")
              {
                if (this._openLockedDocs)
                {
                  MessageBoxResult r = MsgBox.MsgBox.Show(p.ValidationText + "\r\n\r\nWould you like to open it anyway?\r\n\r\nAnswer YES to open normally, NO to open a read-only copy, or CANCEL to not open the Validation"
                                          , "Open Normal / Read-Only / Cancel"
                                          , MessageBoxButton.YesNoCancel
                                          , MessageBoxImage.Question);

                  if (r == MessageBoxResult.No)
                  {
                    _readOnly = true;
                  }
                  else if (r == MessageBoxResult.Cancel)
                  {
                    return ;
                  }

                  this._payload = wcfValidation.Load(Cache.SessionToken, Args[0].ToString(), Args[1].ToString(), Args[2].ToString(), true);

                }
                else
                {
                  if (MsgBox.MsgBox.Show(p.ValidationText + "\r\n\r\nDo you wish to open a read-only copy of the validation?"
                                          , "Open as Read-Only"
                                          , MessageBoxButton.YesNo
                                          , MessageBoxImage.Question) == MessageBoxResult.Yes)
                  {
                    _readOnly = true;
                    this._payload = wcfValidation.Load(Cache.SessionToken, Args[0].ToString(), Args[1].ToString(), Args[2].ToString(), true);
                  }
                  else
                  {
                    return;
                  }
                }
              }
            }
          }


          // Reached only when no lock was reported or the user chose to open the record anyway.
          LaunchViewer();


        }
        finally
        {
          System.Windows.Input.Mouse.OverrideCursor = null;
        }
      }
    }

    /// <summary>
    /// This method is used to delete an existing validation from the database.
    /// </summary>
    /// <param name="Args">These argument are required : Module, Editor, Validation </param>
    public void Delete(params object[] Args)
    {
      // Uses the same three positional arguments as Open. The outcome is reported by message only,
      // for example "SBNET/ValidationAdmin/X has been deleted."; _payload and the viewer are not
      // touched.
      if (Args.Count() < 3)
      {
        MsgBox.MsgBox.Show("Invalid number of arguments - cannot open validation."
                           , "Open Validation Error"
                           , MessageBoxButton.OK
                           , MessageBoxImage.Exclamation);
      }
      else
      {
        try
        {

          System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
          IValidation wcfValidation = WCF.Create<IValidation>();
          bool b = wcfValidation.Delete(Cache.SessionToken, Args[0].ToString(), Args[1].ToString(), Args[2].ToString());
          if (b == true)
            MsgBox.MsgBox.Show(Args[0].ToString()+ "/" + Args[1].ToString() + "/" + Args[2].ToString() + " has been deleted."
                               , "Validation Record Deleted"
                               , MessageBoxButton.OK
                               , MessageBoxImage.Asterisk);
          else
            MsgBox.MsgBox.Show(Args[0].ToString() + "/" + Args[1].ToString() + "/" + Args[2].ToString() + " was not deleted."
                               , "Error Deleting Validation Record"
                               , MessageBoxButton.OK
                               , MessageBoxImage.Exclamation);

        }
        finally
        {
          System.Windows.Input.Mouse.OverrideCursor = null;
        }
      }

    }


    /// <summary>
    /// Fetches the module and editor reference data from the service on every call; nothing is
    /// cached here.
    /// </summary>
    public dsdValidationReference LoadReferenceData()
    {
      IValidation wcfValidation = WCF.Create<IValidation>();
      
      return wcfValidation.LoadReferenceData(Cache.SessionToken);
    }


    /// <summary>
    /// Does nothing before LaunchViewer has created a viewer. Otherwise it replaces the viewer's
    /// validation display with the current payload's messages.
    /// </summary>
    private void ConvertAndSetViewerValidations()
    {
      if (Viewer != null)
      {
        dsdValidation valDataSet = new dsdValidation();
        valDataSet = _valHelper.FormatValidations(this._payload.ValidationDataSet, this._payload.ValidationList, "SBNET", "ValidationAdmin", "");
        Viewer.SetValidationData(valDataSet, true);
      }

    }


    /// <summary>
    /// Fills every column with a non-null value. The empty strings are exactly what ValidateServer
    /// tests, so a blank row gives four required-field errors on its first check. Both timestamps
    /// use local time.
    /// </summary>
    public dsdValidationData.ValidationRow AddValidationRow(dsdValidationData.ValidationDataTable sourceTable)
    {
      dsdValidationData.ValidationRow newRow = (dsdValidationData.ValidationRow)sourceTable.NewRow();
      newRow.ValidationKey                    = "";
      newRow.ValidationApplicationKey         = "";
      newRow.ValidationEditorKey              = "";
      newRow.Language                         = "en-US";
      newRow.ValidationText                   = "";
      newRow.IsServerValidation               = false;
      newRow.CreatedBy                        = "";
      newRow.CreatedOn                        = DateTime.Now;
      newRow.ModifiedBy                       = "";
      newRow.ModifiedOn                       = DateTime.Now;
      sourceTable.Rows.Add(newRow);
      return newRow;
    }

    /// <summary>
    /// Edits data the caller already holds: no lock is taken, and inactiveDataset sets read-only
    /// mode. The data must contain at least one Validation row for LaunchViewer.
    /// </summary>
    public void OpenFromDataSet(dsdValidationData data, bool inactiveDataset)
    {
      this._payload = new ValidationEditorPayload()
      {
        LockToken = "",
        ValidationDataSet = data,
        ValidationList = new ValidationCollection()
      };

      this._readOnly = inactiveDataset;


      this.InitValidationEvents();

      this.LaunchViewer();
    }

    /// <summary>
    /// Checks the four required columns of the first row on the client. For each column it first
    /// clears both the row's column error and any earlier list item for that column, so repeated
    /// calls do not stack duplicates. Each empty column then adds one Error item carrying the table
    /// name, row index and column. It needs an existing Viewer because the refresh at the end is
    /// unconditional. Example: a row fresh from AddValidationRow yields four errors, so Save
    /// returns false.
    /// </summary>
    internal void ValidateServer()
    {
      dsdValidationData.ValidationRow valRow = this._payload.ValidationDataSet.Validation[0];

      System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

      valRow.SetColumnError("ValidationApplicationKey", null);
      this._payload.ValidationList.ClearValidation(valRow, "ValidationApplicationKey");

      valRow.SetColumnError("ValidationEditorKey", null);
      this._payload.ValidationList.ClearValidation(valRow, "ValidationEditorKey");

      valRow.SetColumnError("ValidationKey", null);
      this._payload.ValidationList.ClearValidation(valRow, "ValidationKey");

      valRow.SetColumnError("ValidationText", null);
      this._payload.ValidationList.ClearValidation(valRow, "ValidationText");

      //Part validations
      if (valRow.ValidationApplicationKey == "")
      {
        _payload.ValidationList.AddValidation(
            "SBNET"
            , "ValidationAdmin"
            ,"ValidationApplicationKey_Required"                                    //Server message key
            , valRow.Table.TableName
            , valRow.Table.Rows.IndexOf(valRow)                       //Row
            , "ValidationApplicationKey"                                    //Column
            , ValidationType.Error                                            //Validation type
            , "Validation Module is required."
            , false
            , false
            , ""
            , new ValidationToken[] { }
        );
      }

      if (valRow.ValidationEditorKey == "")
      {
        _payload.ValidationList.AddValidation(
            "SBNET"
            , "ValidationAdmin"
            , "ValidationEditorKey_Required"                                         //Server message key
            , valRow.Table.TableName
            , valRow.Table.Rows.IndexOf(valRow)                                //Row
            , "ValidationEditorKey"                                         //Column
            , ValidationType.Error
            , "Validation Editor is required."
            , false
            , false
            , ""
            , new ValidationToken[] { }
        );
      }

      if (valRow.ValidationKey == "")
      {
        _payload.ValidationList.AddValidation(
            "SBNET"
            , "ValidationAdmin"
            , "ValidationKey_Required"                                              //Server message key
            , valRow.Table.TableName
            , valRow.Table.Rows.IndexOf(valRow)                               //Row
            , "ValidationKey"                                               //Column
            , ValidationType.Error
            , "Validation Name is required."
            , false
            , false
            , ""
            , new ValidationToken[] { }
        );
      }

      if (valRow.ValidationText == "")
      {
        _payload.ValidationList.AddValidation(
            "SBNET"
            , "ValidationAdmin"
            , "ValidationText_Required"                                            //Server message key
            , valRow.Table.TableName
            , valRow.Table.Rows.IndexOf(valRow)                              //Row
            , "ValidationText"                                             //Column
            , ValidationType.Error
            , "Validation Text is required."
            , false
            , false
            , ""
            , new ValidationToken[] { }
        );
      }




      ConvertAndSetViewerValidations();
      Viewer.RefreshAllPartViewSources();

      System.Windows.Input.Mouse.OverrideCursor = null;

    }

    /// <summary>
    /// Chooses the side part by the row's type. Any other row type shows nothing.
    /// </summary>
    public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
    {
      if (Row is dsdValidationReference.ValidationApplicationRow )
      {
        ccNewModule checkinPart = new ccNewModule();
        checkinPart.Manager = this;
        checkinPart.IsNewRow = IsNewRow;
        checkinPart.DataContext = Row;

        Viewer.ShowPart(checkinPart, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
      }
      else if (Row is dsdValidationReference.ValidationEditorRow)
      {
        ccNewEditor checkinPart = new ccNewEditor();
        checkinPart.Manager = this;
        checkinPart.IsNewRow = IsNewRow;
        checkinPart.DataContext = Row;

        Viewer.ShowPart(checkinPart, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
      }

    }

    public dsdValidationReference.ValidationApplicationRow AddValidationModuleRecord(dsdValidationReference.ValidationApplicationDataTable sourceTable)
    {
      // The typed Add method creates the row with three empty strings and adds it to the table
      // passed in.
      dsdValidationReference.ValidationApplicationRow newRow = sourceTable.AddValidationApplicationRow("", "", "");

      return newRow;
    }
    public dsdValidationReference.ValidationEditorRow AddValidationEditorRecord(dsdValidationReference.ValidationEditorDataTable sourceTable)
    {
      dsdValidationReference.ValidationEditorRow newRow = sourceTable.AddValidationEditorRow("", "", "");
      
      return newRow;
    }



    /// <summary>
    /// Sends the whole reference data set to the service and returns its result unchanged;
    /// SaveEditorRecord below does the same for editor rows.
    /// </summary>
    public bool SaveModuleRecord(dsdValidationReference Data)
    {
      IValidation service = WCF.Create<IValidation>();
      bool result = service.SaveModuleRecord(Cache.SessionToken, Data);

      return result;
    }


    public bool SaveEditorRecord(dsdValidationReference Data)
    {
      IValidation service = WCF.Create<IValidation>();
      bool result = service.SaveEditorRecord(Cache.SessionToken, Data);

      return result;
    }

    
    #region events
 
    /// <summary>
    /// Clearing before binding keeps handlers from being attached twice when the record is reopened
    /// in the same manager.
    /// </summary>
    internal void InitValidationEvents()
    {
      ClearValidationEvents();
      Bind_AllValidationEvents();
    }

    internal void ClearValidationEvents()
    {
      // Skipped when there is no payload or data set yet, as on the first Create or Open.
      if (this._payload == null || this._payload.ValidationDataSet == null )
        return;
      Unbind_AllValidationEvents();
    }


    public void UnbindEventsForDataMerge()
    {

      try
      {
        // Saves positions before the data changes, so BindEventsForDataMerge can restore them
        // afterwards. The cast below requires the PopupViewerLight that LaunchViewer creates.
        Viewer.SaveViewSourcePositions();
        Viewer.UnDirtyMainWindow();
        ((PopupViewerLight.PopupViewerLight)Viewer).ClearValidationData();

        Unbind_AllValidationEvents();
      }
      catch
      {
        throw;
      }

    }

    public void BindEventsForDataMerge()
    {
      try
      {
        // Reverses UnbindEventsForDataMerge: dirty tracking and validations are rebuilt against
        // the merged data set, and positions are restored last, once the data and bindings are
        // back.
        Viewer.DirtyMainWindow(this._payload.ValidationDataSet);

        ConvertAndSetViewerValidations();

        Bind_AllValidationEvents();

        Viewer.RestoreViewSourcePositions();


      }
      catch
      {
        throw;
      }
    }



    public void Bind_AllValidationEvents()
    {
      Bind_ValidationEvents();

      Bind_ValidationApplicationEvents();
      Bind_ValidationEditorEvents();
    }


    public void Unbind_AllValidationEvents()
    {
      Unbind_ValidationEvents();

      Unbind_ValidationApplicationEvents();
      Unbind_ValidationEditorEvents();


    }



    // Bind and Unbind of events
    public void Bind_ValidationEvents()
    {
    }

    public void Unbind_ValidationEvents()
    {
    }


    public void Bind_ValidationApplicationEvents()
    {

    }


    public void Unbind_ValidationApplicationEvents()
    {

    }


    public void Bind_ValidationEditorEvents()
    {

    }


    public void Unbind_ValidationEditorEvents()
    {

    }




    #endregion




  }



  /// <summary>
  /// Data contract for the record as it travels to and from the validation service.
  /// ValidationDataSet defaults to null, and every path in ValidationManager sets it before use.
  /// </summary>
  [DataContract]
  public class ValidationEditorPayload
  {
    [DataMember]
    public ValidationCollection   ValidationList = new ValidationCollection();
    [DataMember]
    public dsdValidationData       ValidationDataSet = null;
    [DataMember]
    public string                 LockToken = "";

  }
}
