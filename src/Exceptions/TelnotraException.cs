using System;
using System.Runtime.Serialization;
using Telnotra.Data.Properties;

namespace Telnotra.Exceptions
{
    /// <summary>
    /// Base of the Telnotra exceptions.
    /// </summary>
    [Serializable()]
    public class TelnotraException : Exception
    {
        #region Constructores
        /// <summary>
        /// Excepción con el mensaje dado.
        /// </summary>
        public TelnotraException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message names the inner exception's type, message and source; the inner exception is
        /// kept as InnerException.
        /// </summary>
        public TelnotraException(Exception innerException)
            : base(string.Format(Resources.ExceptionMessage, innerException.GetType(), innerException.Message, innerException.Source), innerException)
        {
        }

        /// <summary>
        /// Constructor para deserializar la Excepción.
        /// </summary>
        protected TelnotraException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion Constructores
    }
}
