using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Queue;
using BRIVOVEX.Core.Queue.Admin;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// A text box with a button that opens the dynamic picker window over the items of its context:
    /// the queue listener or processor definitions, or the property definitions of the listener or
    /// processor whose service file is given. Text is the chosen item's name and ObjectData the item
    /// (a QueueDefinition or a Property); typing a name picks the item of that name.
    /// </summary>
    public partial class DynamicRefPicklistPicker : UserControl, ISupportDynamicPickerWindow
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DynamicRefPicklistPicker),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ServiceFileProperty = DependencyProperty.Register("ServiceFile", typeof(string), typeof(DynamicRefPicklistPicker));

        private dsdDynamicRefPicklistPickerData _data = null;
        private List<object> _items = new List<object>();

        public DynamicRefPicklistPicker()
        {
            InitializeComponent();
        }

        #region Properties

        public DynamicRefPicklistContexts Context { get; set; }

        /// <summary>
        /// The service file of the listener or processor whose properties the property contexts list.
        /// </summary>
        public string ServiceFile
        {
            get { return (string)GetValue(ServiceFileProperty); }
            set { SetValue(ServiceFileProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public object ObjectData { get; private set; }

        public string Title { get; set; }
        public bool ShowCol1 { get; set; }
        public bool ShowCol2 { get; set; }
        public bool ShowCol3 { get; set; }

        public dsdDynamicRefPicklistPickerData Data
        {
            get { return _data; }
        }

        /// <summary>The row of the item shown now, so that the window selects it.</summary>
        public Nullable<long> SelectedRefID
        {
            get
            {
                int index = _items.IndexOf(ObjectData);
                return index < 0 ? (long?)null : index;
            }
        }

        #endregion

        public void LaunchWindow(object sender, RoutedEventArgs e)
        {
            LoadData();

            DynamicRefPicklistPickerWindow window = new DynamicRefPicklistPickerWindow(this);
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog() == true && window.DataRow != null)
            {
                object item = _items[Convert.ToInt32(window.DataRow["DynRefPicklistDataID"])];
                Text = GetName(item);
                ObjectData = item;
            }

            txtText.Focus();
        }

        private void txtText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ObjectData != null && GetName(ObjectData) == Text)
                return;

            ObjectData = GetItems().FirstOrDefault(x => String.Equals(GetName(x), Text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Fills Data from the context's items: the row ID is the item's position, Name its name and
        /// Col1 the definition's description.
        /// </summary>
        private void LoadData()
        {
            _items = GetItems().ToList();
            _data = new dsdDynamicRefPicklistPickerData();

            DataTable table = _data.DynRefPicklistData;
            table.Columns["Name"].Caption = "Name";
            table.Columns["Col1"].Caption = "Description";
            for (int i = 0; i < _items.Count; i++)
            {
                QueueDefinition def = _items[i] as QueueDefinition;
                DataRow row = table.NewRow();
                row["DynRefPicklistDataID"] = (long)i;
                row["Name"] = GetName(_items[i]);
                row["Col1"] = def == null ? "" : def.Description ?? "";
                row["Col2"] = "";
                row["Col3"] = "";
                row["DisplayOrder"] = i;
                table.Rows.Add(row);
            }

            switch (Context)
            {
                case DynamicRefPicklistContexts.Listener: Title = "Listener"; break;
                case DynamicRefPicklistContexts.Processor: Title = "Processor"; break;
                case DynamicRefPicklistContexts.ListenerProperties: Title = "Listener Property"; break;
                default: Title = "Processor Property"; break;
            }
            ShowCol1 = Context == DynamicRefPicklistContexts.Listener || Context == DynamicRefPicklistContexts.Processor;
        }

        private IEnumerable<object> GetItems()
        {
            switch (Context)
            {
                case DynamicRefPicklistContexts.Listener:
                    return new QueueDefinitionListenersViewModel();
                case DynamicRefPicklistContexts.Processor:
                    return new QueueDefinitionProcessorsViewModel();
                default:
                    if (String.IsNullOrEmpty(ServiceFile))
                        return new object[0];
                    QueueDefinition def = QueueDefinition.GetQueueDefByServiceFile(ServiceFile);
                    return def == null || def.PropertyDefinitions == null ? new object[0] : def.PropertyDefinitions;
            }
        }

        private static string GetName(object item)
        {
            Property property = item as Property;
            return property != null ? property.Name : item.ToString();
        }
    }
}
