/*
 * Exception type whose four standard constructors only pass their arguments on to Exception, the
 * protected one restoring an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Manager
{
    public class AlreadyOpenedException : Exception
    {
        #region Constructors

        public AlreadyOpenedException()
        {
        }

        public AlreadyOpenedException(string message)
            : base(message)
        {
        }

        public AlreadyOpenedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AlreadyOpenedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
