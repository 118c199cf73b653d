/*
 * Collects one block as a header, an ordered list of data strings and a trailer, and joins them
 * back into a single string. The setters enforce a fixed order: the header first, then any number
 * of AddData calls, then the trailer once. Calling them out of that order throws
 * InvalidOperationException. The header also yields AppID, taken from its characters at positions
 * 10 and 11.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BRIVOVEX.Core.Transmission.CBP
{
    public class BlockData
    {
        private string _appID;
        public string AppID { get { return _appID; } }

        private string _header;
        public string Header { get { return _header; } }

        private string _trailer = "";
        public string Trailer { get { return _trailer; } }

        private List<string> _data = new List<string>();
        public List<string> Data { get { return _data; } }

        private bool _initialized = false;
        public bool Initialized { get { return _initialized; } }

        private bool _finalized = false;
        public bool Finalized { get { return _finalized; } }

        public BlockData()
        {
        }

        public BlockData(string header)
        {
            SetHeader(header);
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list show in
        /// Data and ToString.
        /// </summary>
        public BlockData(string header, List<String> data, string trailer)
        {
            SetHeader(header);
            _data = data;
            SetTrailer(trailer);
        }

        /// <summary>
        /// Concatenates with no separators; until a trailer is set, the trailer part is the empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Header);
            foreach (var seg in this.Data) sb.Append(seg);
            sb.Append(Trailer);
            return sb.ToString();
        }

        public void SetHeader(string header)
        {
            if (Initialized) throw new InvalidOperationException(String.Format("BlockData::SetHeader.  Block header already set.  Original Header: {0}, Invalid Header:{1}", Header, header));
            _header = header;
            // The header must be at least 12 characters long or Substring throws; for a header
            // "ABCDEFGHIJKLMN" the AppID is "KL".
            _appID = header.Substring(10, 2);
            _initialized = true;
        }

        public void SetTrailer(string trailer)
        {
            if (!Initialized) throw new InvalidOperationException(String.Format("BlockData::SetTrailer.  Cannot set Block trailer if header has not been set.  Trailer :{0}", trailer));
            if (Finalized) throw new InvalidOperationException(String.Format("BlockData::SetTrailer.  Block trailer already set.  Header: {0}, Original Trailer: {1}, Invalid Trailer:{2}", Header, Trailer, trailer));
            _trailer = trailer;
            _finalized = true;
        }

        public void AddData(string data)
        {
            if (!Initialized || Finalized) throw new InvalidOperationException(String.Format("BlockData::AddData.  Cannot add data in current state.  Header: {0}, Initialized: {1}, Finialized: {2}", Header, Initialized, Finalized));
            _data.Add(data);
        }
    }
}
