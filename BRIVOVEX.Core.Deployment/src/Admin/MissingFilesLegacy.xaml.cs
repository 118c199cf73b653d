/*
 * Lists files on disk under the deployment's root folder that have no matching file row, and adds
 * the ones the user selects to the deployment. SearchMissingFiles walks the root recursively into
 * _filesList and builds a candidate row in the detached _fileTable for each unmatched file. It
 * then joins those candidates to an extension table and binds the result to the grid.
 * okButton_Click matches each selected grid row back to its candidate by path, sets the check type
 * and compression from the extension, imports it with a Public permission and closes. The
 * constructor only stores the data, so SearchMissingFiles must be called to fill the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using BRIVOVEX.Core.Utility;
using System.Windows.Forms;
using System.Linq;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for MissingFilesLegacy.xaml
    /// </summary>
    public partial class MissingFilesLegacy : Window
    {
        /// <summary>
        /// Replaced by the constructor argument, so rows imported in okButton_Click go straight
        /// into the caller's data.
        /// </summary>
        DeploymentData3 _deploymentData = new DeploymentData3();
        /// <summary>
        /// Holds the candidates apart from the deployment, so files the user does not select are
        /// never added.
        /// </summary>
        dsdDeployment3.DeploymentFileDataTable _fileTable = new dsdDeployment3.DeploymentFileDataTable();

        CollectionViewSource _cvsDeploymentFiles = new CollectionViewSource();

        /// <summary>
        /// Full paths of every file found. The list is never cleared, so each call to
        /// SearchMissingFiles appends the whole tree again.
        /// </summary>
        List<string> _filesList = new List<string>();

        public MissingFilesLegacy(DeploymentData3 data)
        {
            InitializeComponent();

            _deploymentData = data;

            _cvsDeploymentFiles = (CollectionViewSource)FindResource("cvsDeploymentFiles");
        }

        public void SearchMissingFiles()
        {
            // The first Deployment row supplies the root folder and the parent for the candidate
            // rows.
            dsdDeployment3.DeploymentRow dr = (dsdDeployment3.DeploymentRow)_deploymentData.Data.Deployment.Rows[0];

            SearchDirectories(dr.RootPath, true);

            bool foundFile = false;

            DataTable dExtension = new DataTable();
            dExtension.Columns.Add("RelativeSourceFilename", typeof(string));
            dExtension.Columns.Add("Extension", typeof(string));

            foreach (string s in _filesList)
            {
                FileInfo fi = new FileInfo(s);
                foreach (dsdDeployment3.DeploymentFileRow fr in _deploymentData.Data.DeploymentFile.Rows)
                {
                    // Paths are compared relative to the root, case-insensitively and without
                    // leading backslashes. Example: root "C:\Root" (length 7) and file
                    // "C:\Root\bin\a.dll" give "bin\a.dll", which matches a row named
                    // "\BIN\A.dll".
                    if (fr.RelativeSourceFilename.ToLower().TrimStart(new char[] { '\\' }) == fi.FullName.Substring(dr.RootPath.Count()).ToLower().TrimStart(new char[] { '\\' }))
                    {
                        foundFile = true;
                        break;
                    }
                }
                bool compressed = true;
                // Every file is compressed except names ending in ".config", and that ending is
                // checked case-sensitively.
                if (fi.Name.EndsWith(".config"))
                    compressed = false;

                if (!foundFile)
                {
                    // The same relative path goes into both tables, so the FileJoin relation can
                    // pair each candidate with its extension.
                    dExtension.Rows.Add(fi.FullName.Substring(dr.RootPath.Count()), fi.Extension);
                    _fileTable.AddDeploymentFileRow(dr, 2, fi.Name, fi.Name, fi.FullName.Substring(dr.RootPath.Count()), fi.FullName.Substring(dr.RootPath.Count()), fi.Length, fi.LastWriteTime, "", "1.0.0.0", compressed, false, true, false, new DateTime(1753, 1, 1));                    
                }

                // Reset for each file, because the inner loop only sets it.
                foundFile = false;
            }

            DataSet d = new DataSet();

            d.Tables.Add(_fileTable);
            d.Tables.Add(dExtension);
            d.EnforceConstraints = false;
            
            DataRelation dr2 = new DataRelation("FileJoin", dExtension.Columns["RelativeSourceFilename"], _fileTable.RelativeSourceFilenameColumn);

            d.Relations.Add(dr2);

            DataTable joined = new DataTable("JoinedTable");
            joined.Columns.Add("Title", typeof(string));
            joined.Columns.Add("Extension", typeof(string));
            joined.Columns.Add("RelativeSourceFilename", typeof(string));
            joined.Columns.Add("FileLength", typeof(int));
            joined.Columns.Add("FileCreatedOn", typeof(DateTime));

            d.Tables.Add(joined);

            // Tables[0] is _fileTable; each candidate's parent row is the extension row with the
            // same relative path.
            foreach (DataRow row in d.Tables[0].Rows)
            {
                DataRow parentRow = row.GetParentRow("FileJoin");
                DataRow newRow = joined.NewRow();
                newRow["Title"] = row["Title"];
                newRow["Extension"] = parentRow["Extension"];
                newRow["RelativeSourceFilename"] = row["RelativeSourceFilename"];
                newRow["FileLength"] = row["FileLength"];
                newRow["FileCreatedOn"] = row["FileCreatedOn"];
                joined.Rows.Add(newRow);
            }

            DataSetHelper.SetDataSource(_cvsDeploymentFiles, d.Tables["JoinedTable"]);
        }

        /// <summary>
        /// Root files are collected once through isRoot, and each subdirectory's files are
        /// collected just before recursing into it. The result is that every folder is read once. A
        /// missing folder shows a message and adds nothing.
        /// </summary>
        private void SearchDirectories(string directory, bool isRoot)
        {
            // Make sure directory exists
            if (!Directory.Exists(directory))
            {
                Utility.MsgBox.MsgBox.Show(this, "The following directory does not exist: " + directory);
                return;
            }

            if (isRoot)
                SearchFiles(directory);

            foreach (string dir in Directory.GetDirectories(directory))
            {
                SearchFiles(dir);
                SearchDirectories(dir, false);
            }
        }

        private void SearchFiles(string directory)
        {
            foreach (string s in Directory.GetFiles(directory))
                _filesList.Add(s);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the window stays open after the message.
            if (missingFilesGrid.SelectedItems.Count == 0)
            {
                Utility.MsgBox.MsgBox.Show(this, "No files have been selected.");
                return;
            }

            foreach (Object o in missingFilesGrid.SelectedItems)
            {
                if (o is DataRowView)
                {
                    DataRow row = ((DataRowView)o).Row;

                    foreach (dsdDeployment3.DeploymentFileRow dr in _fileTable.Rows)
                    {
                        // Finds the candidate for the grid row by a case-insensitive match on the
                        // relative path.
                        if (dr.RelativeSourceFilename.ToLower() == row["RelativeSourceFilename"].ToString().ToLower())
                        {
                            dr.IsActive = true;
                            dr.IsCompressed = true;
                            // The file name decides the check. .dll and .exe use the version
                            // number. .pdb and .config use the checksum, and .config also goes
                            // uncompressed. Any other extension keeps the check type it was
                            // created with and stays compressed.
                            if (dr.Title.ToLower().EndsWith(".dll") || dr.Title.ToLower().EndsWith(".exe"))
                                dr.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.VersionNumber;
                            else if (dr.Title.ToLower().EndsWith(".pdb"))
                                dr.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.MD5Checksum;
                            else if (dr.Title.ToLower().EndsWith(".config"))
                            {
                                dr.IsCompressed = false;
                                dr.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.MD5Checksum;
                            }

                            // ImportRow appends a copy as the last row, which the next line picks
                            // up to attach the permission.
                            _deploymentData.Data.DeploymentFile.ImportRow(dr);

                            // Grab a reference to the row we just imported
                            dsdDeployment3.DeploymentFileRow newRow = _deploymentData.Data.DeploymentFile[_deploymentData.Data.DeploymentFile.Count - 1];

                            // Set some default permissions for the files
                            _deploymentData.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(newRow, "Public");
                            // Stops at the first matching candidate, so each selected row is
                            // imported once.
                            break;
                        }
                    }
                }
            }

            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
