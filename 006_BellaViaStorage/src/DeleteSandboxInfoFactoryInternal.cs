namespace BellaVia.Storage
{
    public class DeleteSandboxInfoFactoryInternal : IDeleteSandboxInfoFactoryInternal
    {
        #region IDeleteSandboxInfoFactoryInternal Members

        /// <summary>
        /// Builds a sandbox deletion record from the given date-time text, passed through
        /// unchanged.
        /// </summary>
        public IDeleteSandboxInfo Create(string dateTime)
        {
            return new DeleteSandboxInfo(dateTime);
        }

        #endregion
    }
}
