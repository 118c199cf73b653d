/*
 * Declares eight delegates, each with the (object sender, EventArgs e) shape, one per changed
 * wizard setting: show flags for Finish, Cancel, Delete, Back and Next, the header title, the
 * header description, and resize.
 */
using System;
using System.Windows;

namespace BRIVOVEX.Core.Viewer.WizardViewer
{
    public delegate void evtShowFinishChanged(object sender, EventArgs e);
    public delegate void evtShowCancelChanged(object sender, EventArgs e);
    public delegate void evtShowDeleteChanged(object sender, EventArgs e);

    public delegate void evtHeaderDescriptionChanged(object sender, EventArgs e);
    public delegate void evtHeaderTitleChanged(object sender, EventArgs e);
    public delegate void evtShowBackChanged(object sender, EventArgs e);
    public delegate void evtShowNextChanged(object sender, EventArgs e);

    public delegate void evtResizeChanged(object sender, EventArgs e);
}
