namespace BellaVia.Storage
{
    /// <summary>
    /// Implementation of IDataSourceFactory.
    /// </summary>
    public class DataSourceFactory : IDataSourceFactory
    {
        /// <summary>
        /// Creates a data source from its parts.
        /// </summary>
        public IDataSource Create(string programName,
                                  string programVersion,
                                  string registeredUser,
                                  string registeredOrganization,
                                  string serialNumber,
                                  string licenseNumber)
        {
            return new DataSource(programName, programVersion, registeredUser, registeredOrganization, serialNumber, licenseNumber);
        }
    }
}
