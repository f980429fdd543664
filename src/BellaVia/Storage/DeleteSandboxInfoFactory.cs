/*
 * Creates sandbox deletion records. The internal overload takes the date text as given. The public
 * one formats the current local time with the invariant culture and passes it to the internal
 * overload.
 */
namespace BellaVia.Storage
{
    public class DeleteSandboxInfoFactory : IDeleteSandboxInfoFactoryInternal, IDeleteSandboxInfoFactory
    {
        #region IDeleteSandboxInfoFactoryInternal Members

        public IDeleteSandboxInfo Create(string dateTime)
        {
            return new DeleteSandboxInfo(dateTime);
        }

        #endregion

        #region IDeleteSandboxInfoFactory Members

        /// <summary>
        /// Builds an empty sandbox deletion record dated now.
        /// </summary>
        public IDeleteSandboxInfo Create()
        {
            return Create(System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
