using System.Collections.Generic;

namespace BellaVia.Storage
{
    /// <summary>
    /// A class growing an object with globally, errorneous conditions.
    /// This allows to find errors, for which no exception has been thrown.
    /// Those will, for example, occur if we corrupt file IDs.
    /// </summary>
    public class InternalErrorLog
    {
        /// <summary>
        /// The singleton pattern for the error log
        /// </summary>
        private static readonly InternalErrorLog s_Instance = new InternalErrorLog();

        /// <summary>
        /// the singleton
        /// </summary>
        public static InternalErrorLog Instance
        {
            get
            {
                return s_Instance;
            }
        }

        /// <summary>
        /// Nothing here locks the list, so calls from several threads at once are not synchronised.
        /// </summary>
        private readonly List<string> m_FatalErrors = new List<string>(3);

        private InternalErrorLog()
        {
        }

        /// <summary>
        /// Add a fatal error message to the database for later situation inspections
        /// </summary>
        /// <param name="errorDescription">The description for the error. It will be appended to the error list</param>
        public void AddFatalError(string errorDescription)
        {
            m_FatalErrors.Add(errorDescription);
        }

        /// <summary>
        /// resets all fatal errors which ever happend
        /// </summary>
        public void ResetFatalErrors()
        {
            m_FatalErrors.Clear();
        }

        /// <summary>
        /// count of fatal errors
        /// </summary>
        public int FatalCount
        {
            get
            {
                return m_FatalErrors.Count;
            }
        }

        /// <summary>
        /// Error message for error at index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetErrorDescription(int index)
        {
            // Throws ArgumentOutOfRangeException when index is negative or at least FatalCount.
            return m_FatalErrors[index];
        }
    }
}
