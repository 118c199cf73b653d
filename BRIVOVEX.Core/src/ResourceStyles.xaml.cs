/*
 * Code-behind for a resource dictionary of shared styles, supplying the event handlers its
 * templates wire up: a ribbon button that opens hotkey help, focus handlers for the header text
 * box of diagram shapes, and a one-time Loaded handler that caps a bound TextBox's length at its
 * data column's MaxLength.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using Telerik.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core
{
	public partial class ResourceStyles : ResourceDictionary
	{
		public ResourceStyles()
		{
			InitializeComponent();
		}

		private void HotKeyHelpRibbonButton_Click(object sender, RoutedEventArgs e)
		{
			HotkeyHelpWindow.ShowHelp();
		}

		private void HeaderedRadDiagramShapeHeader_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Selecting all the text on focus means typing replaces the whole header at once.
			TextBox tb = (TextBox)sender;
			tb.SelectAll();
		}

		private void HeaderedRadDiagramShapeHeader_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Marks the enclosing RadDiagramShape by setting its Tag to true when its header text
			// box loses focus; a text box outside any shape is ignored.
			Telerik.Windows.Controls.RadDiagramShape shape = UIHelper.TryFindParent<RadDiagramShape>((TextBox)sender);
			if (shape != null)
				shape.Tag = true;
		}

		private void TextBox_Loaded(object sender, RoutedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			try
			{
				// Unsubscribing first makes the column lookup run only on the first load, even if
				// the box is later reloaded.
				tb.Loaded -= TextBox_Loaded;
				BindingExpression binding = tb.GetBindingExpression(TextBox.TextProperty);
				int maxLength = 0;
				// Skips boxes without a Text binding, boxes whose MaxLength is already set, and
				// bindings whose DataItem is a RadDateTimePicker.
				if (binding != null && tb.MaxLength == 0 && !(binding.DataItem is RadDateTimePicker))
				{
					// Indexer paths are stripped to a bare column name, so "[Name]" becomes
					// "Name".
					string fieldName = binding.ParentBinding.Path.Path;
					fieldName = fieldName.Replace("[", "");
					fieldName = fieldName.Replace("]", "");

					if (tb.DataContext is CollectionViewSource)
					{
						CollectionViewSource cvs = (CollectionViewSource)tb.DataContext;
						if (cvs.Source is DataTable) maxLength = ((DataTable)cvs.Source).Columns[fieldName].MaxLength;
						else maxLength = ((DataView)cvs.Source).Table.Columns[fieldName].MaxLength;
					}
					else if (tb.DataContext is CollectionView)
					{
						CollectionView cv = (CollectionView)tb.DataContext;
						if (cv.CurrentItem != null)
						{
							if (cv.CurrentItem is DataRow) maxLength = ((DataRow)cv.CurrentItem).Table.Columns[fieldName].MaxLength;
							else maxLength = ((DataRowView)cv.CurrentItem).Row.Table.Columns[fieldName].MaxLength;
						}
					}
					else if (tb.DataContext is DataRowView)
					{
						maxLength = ((DataRowView)tb.DataContext).Row.Table.Columns[fieldName].MaxLength;
					}
					else if (tb.DataContext is DataRow)
					{
						maxLength = ((DataRow)tb.DataContext).Table.Columns[fieldName].MaxLength;
					}
				}
				// DataColumn.MaxLength is -1 when unlimited, so only a positive length is applied;
				// a DataRowView bound to "[Code]" whose column allows 10 characters gives
				// MaxLength 10. Failures such as a missing column are swallowed below unless a
				// debugger is attached.
				if (maxLength > 0) tb.MaxLength = maxLength;
			}
			catch
			{
				// some form of error, we don;t care about that
				if (Debugger.IsAttached) throw;
			}
		}
	}
}
