using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BRIVOVEX.Core.Transmission.CBP.Controls
{
    /// <summary>
    /// Interaction logic for Record.xaml
    /// </summary>
    public partial class Record : UserControl
    {
        private bool _isLoaded;

        public Record()
        {
            InitializeComponent();

            MouseDoubleClick += UserControl_MouseDoubleClick;
            Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// Children are built only once. A RecordData DataContext must already be set when the
        /// control first loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return; //this event will be called also when we toggle MetaData visibility
            _isLoaded = true;

            var data = DataContext as RecordData;
            if (data == null) throw new ArgumentException("Record UserControl must use RecordData class as its DataContext");

            //If MetaData are not defined (validator could not find appropriate trnMeta for the current Transmission)
            //generate simple meta data for the transmission
            if (data.MetaData == null)
            {
                for (var i = 0; i < data.Elements.Count; i++)
                {
                    // Both views share one binding, so an edit in either view shows in the other.
                    var binding = new Binding();
                    binding.Source = data;
                    binding.Path = new PropertyPath(string.Format("Elements[{0}]", i));
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;

                    var el = new Element("Undefined Record", "");
                    el.SetBinding(Element.TextProperty, binding);
                    spElements.Children.Add(el);

                    var mEl = new MetaElement(new ElementMetadata("Undefined Record", 0, "", ""));
                    mEl.SetBinding(MetaElement.TextProperty, binding);
                    spMetaElements.Children.Add(mEl);
                }
            }
            else //build elements according to metadata
            {
                var i = 0;
                // Positions are 1-based and cumulative. Example: lengths 3, 1, 2 give "1-3", "4",
                // "5-6".
                var position = 1;
                for (i = 0; i < data.MetaData.Count; i++)
                {
                    //Define element bindings (the same Element for both Data and MetaView)
                    var binding = new Binding();
                    binding.Source = data;
                    binding.Path = new PropertyPath(string.Format("Elements[{0}]", i));
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;

                    //Data View
                    var el = new Element(data.MetaData[i].DataElement, data.MetaData[i].Description);
                    el.SetBinding(Element.TextProperty, binding);
                    spElements.Children.Add(el);

                    //Meta View
                    if (data.MetaData[i].Length == 1)
                        data.MetaData[i].Position = position.ToString();
                    else
                        data.MetaData[i].Position = string.Format("{0}-{1}", position, position + data.MetaData[i].Length - 1);
                    position += data.MetaData[i].Length;

                    var mEl = new MetaElement(data.MetaData[i]);
                    mEl.SetBinding(MetaElement.TextProperty, binding);
                    spMetaElements.Children.Add(mEl);
                }

                //This section is in case that a record contains extra fields or unknown fields at the end which is not reported in TrnMeta
                if (data.Elements.Count > data.MetaData.Count)
                {
                    // i continues from MetaData.Count, so only the trailing elements beyond the
                    // metadata get placeholders.
                    for (; i < data.Elements.Count; i++)
                    {
                        //Define element bindings (the same Element for both Data and MetaView)
                        var binding = new Binding();
                        binding.Source = data;
                        binding.Path = new PropertyPath(string.Format("Elements[{0}]", i));
                        binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        binding.Mode = BindingMode.TwoWay;

                        //Data View
                        var el = new Element("Undefined Element", "");
                        el.SetBinding(Element.TextProperty, binding);
                        spElements.Children.Add(el);

                        //Meta View
                        var mEl = new MetaElement(new ElementMetadata("Undefined Element", 0, "", ""));
                        mEl.SetBinding(MetaElement.TextProperty, binding);
                        spMetaElements.Children.Add(mEl);
                    }
                }
            }
        }

        /// <summary>
        /// Flipping ShowMeta swaps which panel the XAML data triggers show. This cast throws if the
        /// DataContext is not RecordData.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((RecordData)DataContext).ShowMeta = !((RecordData)DataContext).ShowMeta;
        }
    }
}
