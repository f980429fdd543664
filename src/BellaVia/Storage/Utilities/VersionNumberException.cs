using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Thrown, when a stream has an unexpected version.
    /// </summary>
    [Serializable]
    public class VersionNumberException : Exception
    {
        /// <summary>
        /// Both fields stay zero when the exception is built from a message only, so zero here
        /// cannot be told apart from a real version 0.
        /// </summary>
        private readonly ushort m_Expected;
        private readonly ushort m_Found;
        /// <summary>
        /// Key under which the expected version is stored in the serialization info; it must match
        /// between GetObjectData and the serialization constructor or round-tripping fails.
        /// </summary>
        private readonly string m_ExpectedAsString = "Expected";
        private readonly string m_FoundAsString = "Found";

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionNumberException"/> class.
        /// </summary>
        /// <param name="expected">The expected version</param>
        /// <param name="found">The found version</param>
        public VersionNumberException(ushort expected, ushort found)
            : base(string.Format(CultureInfo.InvariantCulture, Resources.ResII_VersionMismatch, expected, found))
        {
            m_Expected = expected;
            m_Found = found;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionNumberException"/> class.
        /// </summary>
        public VersionNumberException()
            : this(Resources.ResII_NoDataVersionUnspecified)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionNumberException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public VersionNumberException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionNumberException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="exception">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public VersionNumberException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionNumberException"/> class.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected VersionNumberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A null info is tolerated here so the fields simply keep their default of zero
            // instead of throwing.
            if (info != null)
            {
                // GetValue returns object, so the cast back to ushort relies on GetObjectData
                // having stored a ushort under the same key.
                m_Expected = (ushort)info.GetValue(m_ExpectedAsString, typeof(ushort));
                m_Found = (ushort)info.GetValue(m_FoundAsString, typeof(ushort));
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // With a null info nothing is written, not even the base data, so the call is silently
            // a no-op.
            if (info != null)
            {
                base.GetObjectData(info, context);

                // These keys are read back by the protected constructor; renaming one side alone
                // breaks deserialization.
                info.AddValue(m_ExpectedAsString, m_Expected);
                info.AddValue(m_FoundAsString, m_Found);
            }
        }
    }
}
