namespace BellaVia.Storage
{
  using Common.Logging;

  using System;
  using System.IO;
  using BellaVia.Storage.Utilities;
  using BellaVia.Data;

  public sealed class ProjectInDotDUtilities
  {
    // private so no one can create one of this class.
    private ProjectInDotDUtilities()
    {
    }

    /// <summary>
    /// Project file name is the naming-convention base name joined with the index extension.
    /// </summary>
    static readonly private string c_SProjectFile = NamingConvention.ProjectFileName + NamingConvention.ExtensionIndex;
        private static readonly ILog m_Log = Common.Logging.LogManager.GetLogger(typeof(ProjectInDotDUtilities));

    /// <summary>
        /// Check whether a project-directory contains a project.
    /// Do not check the integrity of the project.
    /// </summary>
        /// <param name="path">Path to the InProject.dd directory</param>
    /// <returns><c>true</c>, when the Repository contains a project</returns>
    public static bool CheckExists(string path)
    {
        // Only tests that the file exists; the content is not opened or validated.
        var projectFile = Path.Combine(path, c_SProjectFile);
        return File.Exists(projectFile);
    }

    /// <summary>
    /// Returns Guid.Empty on any failure, such as a missing or unreadable file; the error is logged
    /// and not thrown. Callers must treat Empty as "not a project".
    /// </summary>
    public static Guid GetGuid(string path, IGuidHelper guidHelper, IMetadataFactory metadataFactory)
    {
        Guid projectGuid = Guid.Empty;
        var projectFile = Path.Combine(path, c_SProjectFile);
        DatabaseCommon dbCommon = null;
        SharedDisposeReference<DatabaseCommon> srDbCommon = null;
        ISProjectDatabase projectDb = null;
        try
        {
            dbCommon = new DatabaseCommon(projectFile, guidHelper, metadataFactory);
            srDbCommon = new SharedDisposeReference<DatabaseCommon>(dbCommon);
            projectDb = new SProjectDatabase(guidHelper, srDbCommon, true);
            projectGuid = projectDb.GetProjectGuid();
        }
        catch (Exception e)
        {
                    string strMessage = string.Format(Properties.Resources.ResPrj_GetGuidFailed, projectFile, e.Message);
            m_Log.Error(strMessage);
        }
        finally
        {
            // Each object is released only if it was created, so a failure partway through the try
            // block still cleans up what exists.
            if (srDbCommon != null)
                srDbCommon.Release();
            if (projectDb != null)
                projectDb.Dispose();
        }

        return projectGuid;
    }
    
 }
}
