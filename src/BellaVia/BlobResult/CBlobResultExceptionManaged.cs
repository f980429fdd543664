/*
 * Exception that carries a blob result error code along with its own message text.
 */
using System;


namespace BellaVia.BlobResult
{
    public class CBlobResultExceptionManaged : Exception
    {
        private BELLAVIA.BLOBRESULT.EBlobResultError m_ErrorCode;
        private string m_Message;

        public CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError errorCode, string message)
        {
            m_ErrorCode = errorCode;
            m_Message = message;
        }

        public BELLAVIA.BLOBRESULT.EBlobResultError ErrorCode {
            get { return m_ErrorCode; }
        }

        /// <summary>
        /// The constructor passes nothing to the base, so this override is what makes the given
        /// message visible.
        /// </summary>
        public override String Message
        {
            get { return m_Message; }
        }
    }

}
