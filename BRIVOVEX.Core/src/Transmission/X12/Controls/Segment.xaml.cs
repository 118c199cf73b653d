/*
 * Builds, once per load, one pair of controls for each element of the SegmentData in its
 * DataContext: an Element in spElements for the value and a MetaElement in spMetaElements for its
 * metadata. A "*" separator precedes each control. Both controls of a pair share one two-way
 * binding to the same Elements entry, so a change to that entry shows in both. Elements[0] holds
 * the segment id and gets no controls, and MetaData[i] describes Elements[i + 1]. Double-clicking
 * the control toggles the data's ShowMeta flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

using BRIVOVEX.Core.Transmission.X12;

using System.Windows.Media.Animation;

namespace BRIVOVEX.Core.Transmission.X12.Controls
{
    /// <summary>
    /// Interaction logic for Segment.xaml
    /// </summary>
    public partial class Segment : UserControl
    {
        /// <summary>
        /// WPF can raise Loaded again, for example when the control is re-added to the visual tree;
        /// this flag keeps the children from being built twice.
        /// </summary>
        private bool _isLoaded = false;

        public Segment()
        {
            InitializeComponent();
            MouseDoubleClick += new MouseButtonEventHandler(UserControl_MouseDoubleClick);
            Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            SegmentData sd = DataContext as SegmentData;
            // Controls are built from the data on first load, so the DataContext must be a
            // SegmentData by then.
            if (sd == null) throw new ArgumentException("Segment UserControl must use SegmentData class as its DataContext");

            if (sd.MetaData == null)
            {
                // UNDEFINED SEGMENT
                for (int i = 1; i < sd.Elements.Count; i++) //SH-01 element is never shown, as its not a data element, just contains the segment id 
                {
                    Binding b = new Binding();
                    b.Source = sd;
                    b.Path = new PropertyPath(String.Format("Elements[{0}]", i));
                    // Two-way with the PropertyChanged trigger, so each change made through a
                    // control is written back to the data at once rather than on focus loss.
                    b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    b.Mode = BindingMode.TwoWay;

                    var cp = new BRIVOVEX.Core.Transmission.X12.Controls.Element();
                    cp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.Element.TextProperty, b);
                    cp.ToolTip = "Undefined Segment";
                    this.spElements.Children.Add(cp.CreateAsterix());
                    this.spElements.Children.Add(cp);

                    // Placeholder metadata keeps the metadata row aligned with the value row when
                    // the segment has no definition.
                    var mp = new BRIVOVEX.Core.Transmission.X12.Controls.MetaElement(new ElementMetadata("", "", "", "", null, null, "Undefined Segment", false, true));
                    mp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.MetaElement.TextProperty, b);
                    this.spMetaElements.Children.Add(mp.CreateAsterix());
                    this.spMetaElements.Children.Add(mp);
                }
            }
            else
            {
                int i = 0;
                for (; i < sd.MetaData.Count; i++)
                {
                    Binding b = new Binding();
                    b.Source = sd;
                    // Offset by one because Elements[0] is the segment id.
                    b.Path = new PropertyPath(String.Format("Elements[{0}]", i + 1));
                    b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    b.Mode = BindingMode.TwoWay;

                    var cp = new BRIVOVEX.Core.Transmission.X12.Controls.Element();
                    cp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.Element.TextProperty, b);
                    cp.ToolTip = sd.MetaData[i].Description;
                    this.spElements.Children.Add(cp.CreateAsterix());
                    this.spElements.Children.Add(cp);

                    var mp = new BRIVOVEX.Core.Transmission.X12.Controls.MetaElement(sd.MetaData[i]);
                    mp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.MetaElement.TextProperty, b);
                    this.spMetaElements.Children.Add(mp.CreateAsterix());
                    this.spMetaElements.Children.Add(mp);
                }

                // Values beyond the defined metadata still get controls, labelled as undefined.
                // The loop above leaves i equal to MetaData.Count, and the increment moves it to
                // Elements[MetaData.Count + 1], the first unmatched value. With 3 metadata entries
                // and 6 elements, Elements[4] and Elements[5] are added; with 4 elements, none
                // are.
                if (sd.Elements.Count + 1 > sd.MetaData.Count)
                {
                    i++;
                    for (; i < sd.Elements.Count; i++)
                    {
                        Binding b = new Binding();
                        b.Source = sd;
                        b.Path = new PropertyPath(String.Format("Elements[{0}]", i));
                        b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        b.Mode = BindingMode.TwoWay;

                        var cp = new BRIVOVEX.Core.Transmission.X12.Controls.Element();
                        cp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.Element.TextProperty, b);
                        cp.ToolTip = "Undefined Element";
                        this.spElements.Children.Add(cp.CreateAsterix());
                        this.spElements.Children.Add(cp);

                        var mp = new BRIVOVEX.Core.Transmission.X12.Controls.MetaElement(new ElementMetadata("", "", "", "", null, null, "Undefined Element", false, true));
                        mp.SetBinding(BRIVOVEX.Core.Transmission.X12.Controls.MetaElement.TextProperty, b);
                        this.spMetaElements.Children.Add(mp.CreateAsterix());
                        this.spMetaElements.Children.Add(mp);
                    }
                }
            }
        }

        /// <summary>
        /// Casts without checking, so the DataContext must be a SegmentData here too.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((SegmentData)DataContext).ShowMeta = !((SegmentData)DataContext).ShowMeta;
        }
    }
}
