/*
 * A plain data holder that describes one element position of a segment: reference designator and
 * number, condition designator, data type, optional minimum and maximum length, a description and
 * two flags. It has no behaviour of its own.
 */
using System;

namespace BRIVOVEX.Core.Transmission.X12
{
    public class ElementMetadata
    {
        #region Properties

        public String RefDesignator { get; set; }
        public String RefNumber { get; set; }
        public String ConDesignator { get; set; }
        public String DataType { get; set; }
        /// <summary>
        /// Nullable, so a length bound can be absent rather than zero.
        /// </summary>
        public Int32? DataMinLen { get; set; }
        public Int32? DataMaxLen { get; set; }
        public String Description { get; set; }
        public Boolean Crossed { get; set; }
        public Boolean Unknown { get; set; }

        #endregion //Properties

        #region Constructor

        /// <summary>
        /// Leaves the strings and lengths null and both flags false.
        /// </summary>
        public ElementMetadata()
        {
        }

        /// <summary>
        /// Crossed and unknown default to false, matching what the parameterless constructor
        /// leaves.
        /// </summary>
        public ElementMetadata(String refDesignator, String refNumber, String conDesignator, String dataType, Int32? dataMinLen, Int32? dataMaxLen, String description, Boolean crossed = false, Boolean unknown = false)
        {
            RefDesignator = refDesignator;
            RefNumber = refNumber;
            ConDesignator = conDesignator;
            DataType = dataType;
            DataMinLen = dataMinLen;
            DataMaxLen = dataMaxLen;
            Description = description;
            Crossed = crossed;
            Unknown = unknown;
        }

        #endregion //Constructor
    }
}
