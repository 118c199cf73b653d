/*
 * Finds files under a chosen build folder that the current deployment does not yet list, and lets
 * the user add the selected ones as deployment file rows. SearchMissingFiles reads the
 * BuildDefinitionName property of the first deployment row and asks BuildSelection for a build. It
 * then walks that build's path through SearchDirectories and SearchFiles into _filesList and binds
 * the files it has not already matched to the grid. okButton_Click turns each selected grid row
 * into a DeploymentFileRow with a "Public" permission, inside the DeploymentData3 passed to the
 * constructor. The grid stays empty until SearchMissingFiles has run, and each of its return paths
 * clears Mouse.OverrideCursor.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Missing Files Window
    /// </summary>
    public partial class MissingFiles : Window
    {
        /// <summary>
        /// The constructor replaces this instance with the caller's object, so rows added in
        /// okButton_Click land in the caller's data.
        /// </summary>
        private DeploymentData3 _deploymentData = new DeploymentData3();
        private dsdDeployment3.DeploymentFileDataTable _fileTable = new dsdDeployment3.DeploymentFileDataTable();

        /// <summary>
        /// The constructor replaces this with the "cvsDeploymentFiles" resource that the XAML grid
        /// binds to.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _cvsDeploymentFiles = new System.Windows.Data.CollectionViewSource();

        /// <summary>
        /// Holds the full paths gathered by SearchFiles and is cleared at the start of each search.
        /// </summary>
        private List<string> _filesList = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingFiles" /> class.
        /// </summary>
        public MissingFiles(DeploymentData3 data)
        {
            InitializeComponent();

            _deploymentData = data;

            // FindResource throws if the XAML does not define this key.
            _cvsDeploymentFiles = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsDeploymentFiles");

            this.Loaded += new RoutedEventHandler(MissingFiles_Loaded);
        }

        /// <summary>
        /// Handles the Loaded event of the MissingFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MissingFiles_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the handler run once, even if the window is loaded again.
            this.Loaded -= new RoutedEventHandler(MissingFiles_Loaded);
            // Clears any wait cursor once the window has appeared.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Searches the missing files.
        /// </summary>
        /// <returns></returns>
        public bool SearchMissingFiles()
        {
            string BuildPath;

            // Get the primary deployment header
            dsdDeployment3.DeploymentRow deploymentRow = (dsdDeployment3.DeploymentRow)_deploymentData.Data.Deployment.Rows[0];

            // Fetch the BuildDefinition name
            string BuildDefinitionName = deploymentRow.GetDeploymentPropertyRows().Where(x => x.PropertyName == "BuildDefinitionName").Select(x => x.PropertyValue).FirstOrDefault();

            // Check for valid value
            if (BuildDefinitionName == null)
            {
                // Throw alert
                MsgBox.Show("You must specify a BuildDefinitionName property for this deployment.", "Missing Deployment Property", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // The cursor is reset before returning false so that the caller does not keep a
                // busy cursor.
                Mouse.OverrideCursor = null;
                return false;
            }

            // Query the user for the build version
            BuildSelection buildSelection = new BuildSelection();
            buildSelection.BuildDefinitionName = BuildDefinitionName;

            // ShowDialog returns a nullable bool, and both null and false are treated as a cancel.
            if (buildSelection.ShowDialog() != true)
            {
                Mouse.OverrideCursor = null;
                return false;
            }

            // Get the path
            BuildPath = buildSelection.SelectedBuild.BuildPath;

            // okButton_Click and the grid read these column names, so renaming one here breaks
            // both.
            DataTable newTable = new DataTable("JoinedTable");

            txtBuildPath.Text = "Build Path: " + BuildPath;

            newTable.Columns.Add("Title", typeof(string));
            newTable.Columns.Add("RelativeSourceDirectory", typeof(string));
            newTable.Columns.Add("RelativeSourceFilename", typeof(string));
            newTable.Columns.Add("FullSourceFilename", typeof(string));
            newTable.Columns.Add("FileLength", typeof(Int64));
            newTable.Columns.Add("FileCreatedOn", typeof(DateTime));

            // Search the directory tree
            _filesList.Clear();
            // isRoot true makes the files sitting directly in the build path get collected as
            // well; subfolders collect their own files during recursion.
            SearchDirectories(BuildPath, true);

            // Populate the table
            foreach (string file in _filesList)
            {
                FileInfo fileInfo = new FileInfo(file);

                // Check to see if we already have this file
                int matchingFiles = deploymentRow.GetDeploymentFileRows().Where(x => (BuildPath.ToLower() + @"\" + x.RelativeSourceFilename.TrimStart(new char[] { '\\' }).ToLower()) == fileInfo.FullName.ToLower()).Count();
                // A file is skipped when a deployment row already points at it, compared
                // case-insensitively. For example, build path C:\B and stored name \bin\a.dll give
                // c:\b\bin\a.dll.
                if (matchingFiles > 0) continue;

                string updatedFileInfo = "";

                // StartsWith is case-sensitive, so a path differing only in letter case from
                // BuildPath is skipped. Otherwise the remainder keeps its leading backslash, e.g.
                // \bin\x\a.dll.
                if (fileInfo.FullName.StartsWith(BuildPath))
                    updatedFileInfo = fileInfo.FullName.Substring(BuildPath.Length);
                else
                {
                    continue;
                }

                // Add a row
                var newRow = newTable.NewRow();
                newRow["Title"] = fileInfo.Name;

                // Splitting into at most three parts keeps up to two directory levels.
                // \bin\x\a.dll and \bin\x\y\a.dll both give \bin\x, while \a.dll gives an empty
                // directory.
                string[] words = updatedFileInfo.Split("\\".ToArray(), 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 1)
                    newRow["RelativeSourceDirectory"] = @"";
                else if (words.Length == 2)
                    newRow["RelativeSourceDirectory"] = @"\" + words[0];
                else
                    newRow["RelativeSourceDirectory"] = @"\" + words[0] + @"\" + words[1];

                // This column keeps the full relative path; okButton_Click may trim the directory
                // off it later.
                newRow["RelativeSourceFilename"] = updatedFileInfo;
                newRow["FullSourceFilename"] = fileInfo.FullName;
                newRow["FileLength"] = fileInfo.Length;
                // The FileCreatedOn column is filled from the last write time, not the creation
                // time.
                newRow["FileCreatedOn"] = fileInfo.LastWriteTime;

                newTable.Rows.Add(newRow);
            }

            // Set data context
            DataSetHelper.SetDataSource(_cvsDeploymentFiles, newTable);

            Mouse.OverrideCursor = null;
            return true;
        }

        /// <summary>
        /// Searches the directories.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="isRoot">if set to <c>true</c> [is root].</param>
        private void SearchDirectories(string directory, bool isRoot)
        {
            // A missing folder shows a message and stops this branch; if it is the root, the table
            // ends up empty and the method still returns true.
            if (!Directory.Exists(directory))
            {
                MsgBox.Show(this, "The following directory does not exist: " + directory);
                return;
            }

            if (isRoot)
                SearchFiles(directory);

            // Search directories
            foreach (string subdirectory in Directory.GetDirectories(directory))
            {
                // Each subfolder's own files are added here, and the recursive call with isRoot
                // false only descends further, so no folder is listed twice.
                SearchFiles(subdirectory);
                SearchDirectories(subdirectory, false);
            }
        }

        /// <summary>
        /// Searches the files.
        /// </summary>
        /// <param name="directory">The directory.</param>
        private void SearchFiles(string directory)
        {
            // GetFiles returns only this folder's files; SearchDirectories supplies the depth.
            foreach (string file in Directory.GetFiles(directory))
                _filesList.Add(file);
        }

        /// <summary>
        /// Handles the Click event of the okButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is added and the window stays open when no row is selected.
            if (missingFilesGrid.SelectedItems.Count == 0)
            {
                MsgBox.Show(this, "No files have been selected.");
                return;
            }

            // This value is passed as both date arguments of every new file row.
            DateTime dbNullValue = new DateTime(1753, 1, 1, 0, 0, 0);

            foreach (var item in missingFilesGrid.SelectedItems)
            {
                // Only data rows are handled; any other grid item is skipped.
                if (item is DataRowView)
                {
                    DataRow row = ((DataRowView)item).Row;

                    // When the checkbox is ticked, the directory part is cut from the relative
                    // name, e.g. \bin\x\a.dll with directory \bin\x becomes \a.dll. The unstripped
                    // value is still passed as the argument before it.
                    string relativeSourceFilename;

                    // Strip out the directory
                    relativeSourceFilename = (chkStripRelativeDirectory.IsChecked == true ?
                        row["RelativeSourceFilename"].ToString().Substring(row["RelativeSourceDirectory"].ToString().Length) :
                        row["RelativeSourceFilename"].ToString());

                    // The new row is attached to the first deployment row, the same row
                    // SearchMissingFiles read its properties from.
                    dsdDeployment3.DeploymentFileRow deploymentFileRow = _deploymentData.Data.DeploymentFile.AddDeploymentFileRow(
                        _deploymentData.Data.Deployment[0],
                        2,
                        row["Title"].ToString(),
                        row["Title"].ToString(),
                        row["RelativeSourceFilename"].ToString(),
                        relativeSourceFilename,
                        0,
                        dbNullValue,
                        "",
                        "",
                        true,
                        false,
                        true,
                        false,
                        dbNullValue);

                    // Set defaults
                    if (deploymentFileRow.Title.ToLower().EndsWith(".dll") || deploymentFileRow.Title.ToLower().EndsWith(".exe"))
                        deploymentFileRow.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.VersionNumber;
                    else if (deploymentFileRow.Title.ToLower().EndsWith(".pdb"))
                        deploymentFileRow.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.MD5Checksum;
                    else if (deploymentFileRow.Title.ToLower().EndsWith(".config"))
                    {
                        // .config files are stored uncompressed and checked by MD5, .dll and .exe
                        // by version number, and .pdb by MD5. Any other extension keeps the values
                        // given to AddDeploymentFileRow.
                        deploymentFileRow.IsCompressed = false;
                        deploymentFileRow.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.MD5Checksum;
                    }

                    // Add permissions
                    _deploymentData.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(deploymentFileRow, "Public");

                    // Copy to target deployment file
                    foreach (DataRow fileRow in _fileTable.Rows)
                    {
                        // Names are compared case-insensitively, and only the first matching row
                        // is used because of the break below.
                        if (((dsdDeployment3.DeploymentFileRow)fileRow).RelativeSourceFilename.ToLower() == row["RelativeSourceFilename"].ToString().ToLower())
                        {
                            ((dsdDeployment3.DeploymentFileRow)fileRow).IsActive = true;
                            ((dsdDeployment3.DeploymentFileRow)fileRow).IsCompressed = true;

                            // Set defaults
                            if (((dsdDeployment3.DeploymentFileRow)fileRow).Title.ToLower().EndsWith(".dll") || ((dsdDeployment3.DeploymentFileRow)fileRow).Title.ToLower().EndsWith(".exe"))
                                ((dsdDeployment3.DeploymentFileRow)fileRow).DeploymentCheckTypeID = 1;
                            else if (((dsdDeployment3.DeploymentFileRow)fileRow).Title.ToLower().EndsWith(".pdb"))
                                ((dsdDeployment3.DeploymentFileRow)fileRow).DeploymentCheckTypeID = 4;
                            else if (((dsdDeployment3.DeploymentFileRow)fileRow).Title.ToLower().EndsWith(".config"))
                            {
                                ((dsdDeployment3.DeploymentFileRow)fileRow).IsCompressed = false;
                                ((dsdDeployment3.DeploymentFileRow)fileRow).DeploymentCheckTypeID = 4;
                            }

                            // Import row
                            _deploymentData.Data.DeploymentFile.ImportRow(fileRow);

                            // Now add permissions
                            dsdDeployment3.DeploymentFileRow newRow = _deploymentData.Data.DeploymentFile[_deploymentData.Data.DeploymentFile.Count - 1];
                            // ImportRow appends the copied row, so the last index of the table is
                            // that row, and it receives its own "Public" permission.
                            _deploymentData.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(newRow, "Public");

                            break;
                        }
                    }
                }
            }

            // The window closes without setting DialogResult, and the added rows stay in the
            // shared data.
            Close();
        }

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching the deployment data.
            Close();
        }
    }
}
