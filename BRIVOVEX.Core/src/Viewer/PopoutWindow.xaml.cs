/*
 * Shows part of a page in a separate window. SetPopout moves the first child of a given Grid into
 * this window and hides the button that opened it, and closing the window moves that child back
 * and shows the button again. A RadGridView found inside the moved content is freed to stretch
 * with the window while popped out, and its sizes are restored on close. Callers can read back the
 * parent, the content and the names passed as descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Viewer
{
	/// <summary>
	/// Interaction logic for PopoutWindow.xaml
	/// </summary>
	public partial class PopoutWindow : Window
	{
		private Grid _parent;
		private FrameworkElement _content;
		private List<UserControl> _openParts = new List<UserControl>();
		private Button _popoutButton;
		private List<string> _descendants;
		private Telerik.Windows.Controls.RadGridView _radGV;
		/// <summary>
		/// Size limits of the RadGridView as they were before popping out, restored in
		/// Window_Closing.
		/// </summary>
		private double _gridViewHeight, _gridViewWidth, _gridViewMaxHeight, _gridViewMaxWidth;

		public PopoutWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Assigns the content control to the window.
		/// </summary>
		public void SetPopout(Grid parent, Button popoutButton, params string[] descendants)
		{
			_parent = parent;
			// The parent must have at least one child, and only its first child is moved; it is
			// removed from the parent before being added here because an element can have only one
			// parent.
			_content = parent.Children[0] as FrameworkElement;
			_popoutButton = popoutButton;
			_descendants = descendants.ToList();
			_parent.Children.Remove(_content);
			content.Children.Add(_content);

			_radGV = UIHelper.FindVisualChild<Telerik.Windows.Controls.RadGridView>(_content);
			if (_radGV != null)
			{
				_gridViewHeight = _radGV.Height;
				_gridViewWidth = _radGV.Width;
				_gridViewMaxHeight = _radGV.MaxHeight;
				_gridViewMaxWidth = _radGV.MaxWidth;
				// NaN width and height mean automatic sizing and infinite maximums lift the caps,
				// so the grid fills the window.
				_radGV.Height = double.NaN;
				_radGV.Width = double.NaN;
				_radGV.MaxHeight = double.PositiveInfinity;
				_radGV.MaxWidth = double.PositiveInfinity;
			}
			_popoutButton.Visibility = Visibility.Hidden;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (content.Children.Count > 1)
			{
				// Popup containers stacked above the content are cancelled, walking from the last
				// child down to index 1 so the moved content at index 0 is left alone.
				for (int i = content.Children.Count - 1; i > 0; i--)
				{
					if (content.Children[i] is BRIVOVEX.Core.Viewer.PopupViewerLight.PopupContainer)
						((BRIVOVEX.Core.Viewer.PopupViewerLight.PopupContainer)content.Children[i]).Cancel();
					else if (content.Children[i] is BRIVOVEX.Core.Viewer.PopupViewer.PopupContainer)
						((BRIVOVEX.Core.Viewer.PopupViewer.PopupContainer)content.Children[i]).Cancel();
				}
			}
			if (_radGV != null)
			{
				_radGV.Height = _gridViewHeight;
				_radGV.Width = _gridViewWidth;
				_radGV.MaxHeight = _gridViewMaxHeight;
				_radGV.MaxWidth = _gridViewMaxWidth;
			}

			// The content is appended to the end of the parent's children when it goes back.
			FrameworkElement newContent = GetContent();
			content.Children.Remove(newContent);
			_parent.Children.Add(newContent);
			_popoutButton.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Assign a corrected string path to a pack application specific file (with the correct file extension).
		/// </summary>
		public void SetIcon(string iconPath)
		{
			// correct the path
			Uri u = new Uri("pack://application:,,," + iconPath.Replace("pack://application:,,,", ""), UriKind.RelativeOrAbsolute);

			// get the extension
			System.IO.FileInfo fi = new System.IO.FileInfo(u.AbsolutePath);

			switch (fi.Extension)
			{
				case ".ico":
					var icoframe = new System.Windows.Media.Imaging.IconBitmapDecoder(u, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.Default);
					// Only the first frame of the image file becomes the window icon.
					Icon = icoframe.Frames[0];
					break;
				case ".png":
					var pngFrame = new System.Windows.Media.Imaging.PngBitmapDecoder(u, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.Default);
					Icon = pngFrame.Frames[0];
					break;
			}
		}

		public FrameworkElement GetContent()
		{
			return _content;
		}

		public List<string> GetParts()
		{
			return _descendants;
		}

		public Grid GetParent()
		{
			return _parent;
		}

		public List<UserControl> OpenParts
		{
			get { return _openParts; }
		}
	}
}
