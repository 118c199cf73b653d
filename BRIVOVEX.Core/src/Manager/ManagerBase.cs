/*
 * Abstract base for managers. It holds the viewer, and a title and description that raise their
 * change events on every set. ShowPart attaches a part to the manager and has the viewer display
 * it with OK and Cancel buttons. Subclasses supply LaunchViewer and Close.
 */
using System;
using System.Windows;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Manager
{
    public abstract class ManagerBase
    {
        public ViewerBase Viewer { get; set; }


        private string _title;
        public event EventHandler TitleChanged;
        public virtual void OnTitleChanged()
        {
            if (TitleChanged != null)
                TitleChanged(this, new System.EventArgs());
        }

        public abstract void LaunchViewer();

        private string _description;
        public event EventHandler DescriptionChanged;
        public virtual void OnDescriptionChanged()
        {
            if (DescriptionChanged != null)
                DescriptionChanged(this, new System.EventArgs());
        }


        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Raised on every set, even when the value is unchanged.
                OnTitleChanged();
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnDescriptionChanged();
            }
        }

        public virtual void ShowPart(IPart Part)
        {
            // The manager is assigned before the viewer shows the part, because a part such as
            // ppModule reads its manager when it loads. Viewer must already be set.
            Part.Manager = this;
            Viewer.ShowPart(Part, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
        }


        public abstract bool Close();

    }
}
