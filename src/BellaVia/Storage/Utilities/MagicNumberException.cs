using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Thrown, when a stream has an unexpected MagicNumber.
    /// </summary>
    [Serializable]
    public class MagicNumberException : Exception
    {
        /// <summary>
        /// Numbers and names stay at their defaults (zero and null) when only a message was given.
        /// </summary>
        private readonly uint m_ExpectedNumber;
        private readonly string m_ExpectedName;
        private readonly uint m_FoundNumber;
        private readonly string m_FoundName;
        /// <summary>
        /// Serialization keys shared by GetObjectData and the serialization constructor; both sides
        /// must use the same strings.
        /// </summary>
        private readonly string m_ExpectedNumberAsString = "ExpectedNumber";
        private readonly string m_ExpectedNameAsString = "ExpectedName";
        private readonly string m_FoundNumberAsString = "FoundNumber";
        private readonly string m_FoundNameAsString = "FoundName";

        /// <summary>
        /// Initializes a new instance of the <see cref="MagicNumberException"/> class.
        /// </summary>
        /// <param name="expectedMagicNumber">The expected magic number</param>
        /// <param name="expectedMagicName">The expected magic string</param>
        /// <param name="foundMagicNumber">The found magic number</param>
        /// <param name="foundMagicName">The found magic string</param>
        public MagicNumberException(uint expectedMagicNumber, string expectedMagicName, uint foundMagicNumber, string foundMagicName)
            : base(string.Format(CultureInfo.InvariantCulture, Resources.ResII_MagicMismatch, expectedMagicName, expectedMagicNumber, foundMagicName, foundMagicNumber))
        {
            // The message already embeds all four values in the order name, number for expected
            // and then found, matching the resource format placeholders {0} to {3}.
            m_ExpectedName = expectedMagicName;
            m_ExpectedNumber = expectedMagicNumber;
            m_FoundName = foundMagicName;
            m_FoundNumber = foundMagicNumber;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagicNumberException"/> class.
        /// </summary>
        public MagicNumberException()
            : this(Resources.ResII_NoDataMagicNumberUnspecified)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagicNumberException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public MagicNumberException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagicNumberException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="exception">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public MagicNumberException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagicNumberException"/> class.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected MagicNumberException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A null info leaves all four fields at their defaults instead of throwing.
            if (info != null)
            {
                // Each cast relies on GetObjectData having stored the value with the same type,
                // string for names and uint for numbers.
                m_ExpectedName = (string)info.GetValue(m_ExpectedNameAsString, typeof(string));
                m_ExpectedNumber = (uint)info.GetValue(m_ExpectedNumberAsString, typeof(uint));
                m_FoundName = (string)info.GetValue(m_FoundNameAsString, typeof(string));
                m_FoundNumber = (uint)info.GetValue(m_FoundNumberAsString, typeof(uint));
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
            // With a null info nothing is written, including the base exception data.
            if (info != null)
            {
                base.GetObjectData(info, context);

                // Name and number pairs must be written under the same keys the serialization
                // constructor reads.
                info.AddValue(m_ExpectedNameAsString, m_ExpectedName);
                info.AddValue(m_ExpectedNumberAsString, m_ExpectedNumber);
                info.AddValue(m_FoundNameAsString, m_FoundName);
                info.AddValue(m_FoundNumberAsString, m_FoundNumber);
            }
        }
    }
}
