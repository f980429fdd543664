namespace BellaVia.Storage
{
    /// <summary>
    /// A simple constant data source
    /// </summary>
    public class DataSource : IDataSource
    {
        /// <summary>
        /// Every field is readonly and set only in the constructor, so an instance never changes
        /// after it is built.
        /// </summary>
        private readonly string m_ProgramName;
        private readonly string m_ProgramVersion;
        private readonly string m_RegUser;
        private readonly string m_RegOrganization;
        private readonly string m_SerialNumber;
        private readonly string m_LicenseNumber;

        /// <summary>
        /// Constructor of a IDataSource
        /// </summary>
        /// <param name="programName">The name of the program</param>
        /// <param name="programVersion">Program version (must be in format x.y.z.w because of MCF version handling)</param>
        /// <param name="registeredUser">Name of the user who registered the program</param>
        /// <param name="registeredOrganization">Name of company</param>
        /// <param name="serialNumber">Serial number of the program</param>
        /// <param name="licenseNumber">License number of the program</param>
        public DataSource(string programName,
                          string programVersion,
                          string registeredUser,
                          string registeredOrganization,
                          string serialNumber,
                          string licenseNumber)
        {
            m_ProgramName = programName;
            // The value is stored unchecked. Its doc requires the x.y.z.w form, but nothing here
            // enforces that; callers that parse it rely on the caller to supply it.
            m_ProgramVersion = programVersion;
            m_RegUser = registeredUser;
            m_RegOrganization = registeredOrganization;
            m_SerialNumber = serialNumber;
            m_LicenseNumber = licenseNumber;
        }

        /// <summary>
        /// Return program name
        /// </summary>
        public string ProgramName
        {
            // Any of these values can be null, since the constructor accepts null.
            get { return m_ProgramName; }
        }

        /// <summary>
        /// Program version, must be in Major.Minor.Build.Revision format
        /// </summary>
        public string ProgramVersion
        {
            get { return m_ProgramVersion; }
        }

        /// <summary>
        /// Registered Users Name
        /// </summary>
        public string RegisteredUser
        {
            get { return m_RegUser; }
        }


        /// <summary>
        /// Registered Organization Name
        /// </summary>
        public string RegisteredOrganization
        {
            get { return m_RegOrganization; }
        }

        /// <summary>
        /// Serial Number of the program
        /// </summary>
        public string SerialNumber
        {
            get { return m_SerialNumber; }
        }


        /// <summary>
        /// License Number of the program
        /// </summary>
        public string LicenseNumber
        {
            get { return m_LicenseNumber; }
        }
    }
}
