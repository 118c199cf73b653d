/*
 * A dialog that lets a user edit an X12 interchange as plain text, one segment per line, and send
 * it again as a new EDI record. On load it rebuilds the text from the viewer's SegmentData items
 * and takes a routing prefix from ST02 of the viewer's raw segments. The prefix is read again from
 * the edited text each time the text box loses focus. Transmit loads the source record, clears its
 * links and queue fields, and saves it once to get a new EDIID. It then rewrites the ST, SE, ISA
 * and GS envelope fields, moves the envelope segments to the ends, and saves again with the raw
 * data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Transmission.X12
{
    /// <summary>
    /// Interaction logic for X12EditAndReTransmit.xaml
    /// </summary>
    public partial class X12EditAndReTransmit : Window
    {
        #region Fields

        private X12Viewer _x12Viewer;
        private DataRowView _drvEDI;
        /// <summary>
        /// The element delimiter splits and joins elements everywhere in this window; the segment
        /// delimiter only joins the final raw data.
        /// </summary>
        private Char _segmentDelimiter, _elementDelimiter;

        private string _title = "X12 Edit And ReTransmit";
        /// <summary>
        /// This prefix is put in front of the new EDIID in ST02 and SE02.
        /// </summary>
        private string _routingPrefix = "";
        /// <summary>
        /// Either 1 or 5, chosen on load from ST02 and reused when the text box loses focus.
        /// </summary>
        private Int32 _maxPrefixLength = 1;

        #endregion //Fields


        #region Constructor

        public X12EditAndReTransmit(DataRowView drvEDI, X12Viewer x12Viewer, Char segmentDelimiter, Char elementDelimiter)
        {
            // In the designer the constructor returns before InitializeComponent, so every field
            // keeps its default.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            InitializeComponent();

            _drvEDI = drvEDI;
            _x12Viewer = x12Viewer;
            _segmentDelimiter = segmentDelimiter;
            _elementDelimiter = elementDelimiter;
        }

        #endregion //Constructor


        #region Events

        private void WindowLoaded(Object sender, RoutedEventArgs e)
        {
            ItemCollection icData = _x12Viewer.GetData();
            if (icData != null)
            {
                List<String> lines = new List<String>();
                // Every item must be a SegmentData, or the cast in this loop throws.
                foreach (SegmentData segment in icData)
                {
                    // Elements still holds the segment ID at index 0, so the joined line reads
                    // like the original segment, e.g. "ST*850*0001".
                    lines.Add(String.Join(_elementDelimiter.ToString(), segment.Elements));
                }

                // Drops blank lines, such as the one made from the empty text after a trailing
                // segment delimiter.
                lines.RemoveAll(s => s == String.Empty);

                txtX12.Text = String.Join(Environment.NewLine, lines.ToArray());

                // Uses the first raw segment starting with "ST", not the edited text; if there is
                // none, First throws. Index 2 is ST02.
                List<String> tmpElements = _x12Viewer.RawSegments.Where(s => s.StartsWith("ST")).First().Split(_elementDelimiter).ToList();
                Int32 i;
                // The second character of ST02 picks the prefix length: for "A12345" it is '1',
                // which parses, so the prefix is "A". For "ABCDE123" it is 'B', so the prefix is
                // "ABCDE". ST02 must be long enough for the chosen length, or Substring throws.
                if (Int32.TryParse(tmpElements[2].Substring(1, 1), out i))
                {
                    _maxPrefixLength = 1;
                }
                else
                {
                    _maxPrefixLength = 5;
                }
                _routingPrefix = tmpElements[2].Substring(0, _maxPrefixLength);

                Title =  _title + "     Routing Prefix: " + _routingPrefix;
            }
        }

        private void cmdTransmit_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            // Each text line is taken as one segment; empty lines are dropped next.
            List<String> segs = txtX12.Text.Split(new String[] { Environment.NewLine }, StringSplitOptions.None).ToList();
            segs.RemoveAll(s => s == "");

            EDI.IEDI serviceEDI = Utility.WCF.Create<EDI.IEDI>();
            Int64 parentEDIID = ((EDI.dsdEDI.EDI_EDIRow)this._drvEDI.Row).EDIID;

            EDI.dsdEDI dsdEDI = serviceEDI.Load(Utility.Cache.SessionToken, parentEDIID, false);

            // The loaded original row is turned into a copy by clearing its parent link, queue
            // fields, raw data and timestamps.
            EDI.dsdEDI.EDI_EDIRow newEDI = dsdEDI.EDI_EDI[0];
            newEDI.SetParentEDIIDNull();
            newEDI.SetQueueIDNull();
            newEDI.SetRawDataNull();
            newEDI.SetQueuedOnNull();
            newEDI.SetDeliveredOnNull();
            // This far-future QueueAfter holds only for the first save; the second save clears it
            // after RawData is filled.
            newEDI.QueueAfter = new DateTime(9999, 1, 1);
            newEDI.CreatedOn = DateTime.Now;
            newEDI.CreatedBy = Utility.Cache.GetSessionInfo().User[0].Username + " (Manual)";
            newEDI.ClientVersion = Core.Utility.Cache.DeploymentVersion;
            Utility.DataSetHelper.SetAdded(dsdEDI);

            dsdEDI = serviceEDI.Save(Utility.Cache.SessionToken, dsdEDI);

            // The EDIID returned by the first save is the new record's id, used in ST02 and SE02.
            Int64 ediID = dsdEDI.EDI_EDI[0].EDIID;

            // Counts the body segments only. For ST, BEG, PO1, CTT and SE the count is 3, and
            // UpdateSE turns that into SE01 = 5.
            Int32 segCount = segs.Where(x => !x.StartsWith("ISA") && !x.StartsWith("IEA") && !x.StartsWith("GS") && !x.StartsWith("GE") && !x.StartsWith("ST") && !x.StartsWith("SE")).Count();
            DateTime now = DateTime.Now;

            #region Header Segments
            // Each header is rewritten from its first occurrence. Every copy is then removed, and
            // the three are inserted at index 0 in reverse, giving the order ISA, GS, ST at the
            // top.
            string stSeg = UpdateST(segs.Where(s => s.StartsWith("ST")).First(), ediID);
            string gsSeg = UpdateGS(segs.Where(s => s.StartsWith("GS")).First(), now);
            string isaSeg = UpdateISA(segs.Where(s => s.StartsWith("ISA")).First(), now);
            foreach (String s in segs.Where(x => x.StartsWith("ST")).ToArray()) segs.Remove(s);
            foreach (String s in segs.Where(x => x.StartsWith("GS")).ToArray()) segs.Remove(s);
            foreach (String s in segs.Where(x => x.StartsWith("ISA")).ToArray()) segs.Remove(s);
            segs.Insert(0, stSeg);
            segs.Insert(0, gsSeg);
            segs.Insert(0, isaSeg);
            #endregion //Header Segments

            #region Footer Segments
            string seSeg = UpdateSE(segs.Where(s => s.StartsWith("SE")).First(), ediID, segCount);
            // GE and IEA are moved unchanged; their counts and control numbers are not rewritten.
            string geSeg = segs.Where(s => s.StartsWith("GE")).First();
            string ieaSeg = segs.Where(s => s.StartsWith("IEA")).First();
            foreach (String s in segs.Where(x => x.StartsWith("SE")).ToArray()) segs.Remove(s);
            foreach (String s in segs.Where(x => x.StartsWith("GE")).ToArray()) segs.Remove(s);
            foreach (String s in segs.Where(x => x.StartsWith("IEA")).ToArray()) segs.Remove(s);

            // Appended in the order SE, GE, IEA, so the footers close the text.
            segs.Add(seSeg);
            segs.Add(geSeg);
            segs.Add(ieaSeg);
            #endregion //Footer Segments

            // Lines are joined by the segment delimiter, with one more at the end, so the line
            // breaks of the text box do not reach the stored data.
            String rawData = String.Join(_segmentDelimiter.ToString(), segs) + _segmentDelimiter.ToString();
            dsdEDI.EDI_EDI[0].RawData = Utility.ByteConversions.ConvertStringToBytes(rawData);
            dsdEDI.EDI_EDI[0].SetQueueAfterNull();

            // The second save writes RawData and the cleared QueueAfter to the record created by
            // the first save.
            dsdEDI = serviceEDI.Save(Utility.Cache.SessionToken, dsdEDI);

            Close();
        }

        private void cmdCancel_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #endregion //Events

        #region UpdateSegments
        private String UpdateST(String origSeg, Int64 ediID)
        {
            List<String> tmpElements = origSeg.Split(_elementDelimiter).ToList();
            // ST02 becomes prefix plus id: prefix "A" and EDIID 1234 give "A1234".
            tmpElements[2] = _routingPrefix + ediID.ToString();
            return String.Join(_elementDelimiter.ToString(), tmpElements);
        }

        private String UpdateSE(String origSeg, Int64 ediID, Int32 segCount)
        {
            List<String> tmpElements = origSeg.Split(_elementDelimiter).ToList();
            // Adds 2 so that ST and SE are counted with the body; SE02 gets the same value as
            // ST02.
            tmpElements[1] = (segCount + 2).ToString();
            tmpElements[2] = _routingPrefix + ediID.ToString();
            return String.Join(_elementDelimiter.ToString(), tmpElements);
        }

        private String UpdateISA(String origSeg, DateTime now)
        {
            List<String> tmpElements = origSeg.Split(_elementDelimiter).ToList();
            // ISA09 is the last two digits of the year followed by the zero-padded month and day;
            // ISA10 is hour and minute, so 9:05 gives "0905".
            tmpElements[9] = String.Format("{2}{0}{1}", now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0'), now.Year.ToString().Substring(2, 2));
            tmpElements[10] = String.Format("{0}{1}", now.Hour.ToString().PadLeft(2, '0'), now.Minute.ToString().PadLeft(2, '0'));
            return String.Join(_elementDelimiter.ToString(), tmpElements);
        }

        private String UpdateGS(String origSeg, DateTime now)
        {
            List<String> tmpElements = origSeg.Split(_elementDelimiter).ToList();
            // GS04 uses the full four-digit year, then month and day; GS05 is the same HHMM form
            // as ISA10.
            tmpElements[4] = String.Format("{2}{0}{1}", now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0'), now.Year.ToString());
            tmpElements[5] = String.Format("{0}{1}", now.Hour.ToString().PadLeft(2, '0'), now.Minute.ToString().PadLeft(2, '0'));
            return String.Join(_elementDelimiter.ToString(), tmpElements);
        }
        #endregion
        /// <summary>
        /// Re-reads the prefix from every ST line, so the last one wins, keeping the length chosen
        /// on load.
        /// </summary>
        private void txtX12_LostFocus(object sender, RoutedEventArgs e)
        {
            String[] lines = txtX12.Text.Split(new String[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (String line in lines)
            {
                if (line.StartsWith("ST"))
                {
                    String[] tmpElements = line.Split(_elementDelimiter);
                    // Throws if the edited ST02 is shorter than _maxPrefixLength.
                    _routingPrefix = tmpElements[2].Substring(0, _maxPrefixLength);
                    Title = _title + "     Routing Prefix: " + _routingPrefix;
                }
            }
        }
    }
}
