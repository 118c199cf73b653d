using System;

namespace BRIVOVEX.Core.Transmission.CBP
{
    /// <summary>
    /// Describes one fixed-width element of a CBP record; Record numbers the positions from the
    /// lengths, and MetaElement checks the element's text against them.
    /// </summary>
    public class ElementMetadata
    {
        #region Properties

        public String DataElement { get; set; }
        public String Description { get; set; }
        public Int32 Length { get; set; }
        public String Position { get; set; }
        public String Status { get; set; }
        public String DataType { get; set; }
        public Int32? DataMinLen { get; set; }
        public Int32? DataMaxLen { get; set; }
        public Boolean Crossed { get; set; }
        public Boolean Unknown { get; set; }

        #endregion //Properties

        #region Constructor

        public ElementMetadata(String dataElement, Int32 length, String status, String dataType)
        {
            DataElement = dataElement;
            Length = length;
            Status = status;
            DataType = dataType;
        }

        #endregion //Constructor
    }
}
