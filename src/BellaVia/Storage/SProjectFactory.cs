using System;
using System.Collections.Generic;
using BellaVia.Data;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
  /// <summary>
  /// see ISProjectFactory
  /// <p/>
  /// A project lives in the data path of its repository, in a folder named by its GUID; its
  /// cookie lies in the repository's user path under the hierarchy and the display name.
  /// The textual form of GUIDs is "repository/project/sandbox", each part as long as it is set,
  /// and "project.D/sandbox" for a project in a ".D" directory, whose repository GUID is its own.
  /// </summary>
  public class SProjectFactory : ISProjectFactory
  {
    private const string c_Separator = "/";
    private const string c_DotD = ".D";

    public ParsedInformationFromString ExtractGuids(string textualRepresentation)
    {
      ParsedInformationFromString result = new ParsedInformationFromString();
      string[] parts = (textualRepresentation ?? string.Empty).Split(c_Separator[0]);
      bool dotD = parts[0].EndsWith(c_DotD, StringComparison.Ordinal);
      if (dotD)
      {
        parts[0] = parts[0].Substring(0, parts[0].Length - c_DotD.Length);
      }
      Guid[] guids = new Guid[parts.Length];
      for (int i = 0; i < parts.Length; ++i)
      {
        if (!Guid.TryParse(parts[i], out guids[i]))
        {
          return result;
        }
      }
      if (dotD && parts.Length <= 2)
      {
        result.RepositoryGuid = guids[0];
        result.ProjectGuid = guids[0];
        result.Type = ParsedTypeFromStringValue.ProjectDotD;
        if (parts.Length == 2)
        {
          result.SandboxGuid = guids[1];
          result.Type = ParsedTypeFromStringValue.SandboxDotD;
        }
      }
      else if (!dotD && parts.Length <= 3)
      {
        result.RepositoryGuid = guids[0];
        result.Type = ParsedTypeFromStringValue.Repository;
        if (parts.Length >= 2)
        {
          result.ProjectGuid = guids[1];
          result.Type = ParsedTypeFromStringValue.Project;
        }
        if (parts.Length == 3)
        {
          result.SandboxGuid = guids[2];
          result.Type = ParsedTypeFromStringValue.Sandbox;
        }
      }
      return result;
    }

    public string CreateTextualRepresentation(Guid repositoryGuid, Guid projectGuid, Guid sandboxGuid)
    {
      List<string> parts = new List<string>();
      if (repositoryGuid == projectGuid && Guid.Empty != projectGuid)
      {
        parts.Add(projectGuid.ToString() + c_DotD);
      }
      else
      {
        parts.Add(repositoryGuid.ToString());
        if (Guid.Empty != projectGuid || Guid.Empty != sandboxGuid)
        {
          parts.Add(projectGuid.ToString());
        }
      }
      if (Guid.Empty != sandboxGuid)
      {
        parts.Add(sandboxGuid.ToString());
      }
      return string.Join(c_Separator, parts.ToArray());
    }

    public ISProject OpenProject(Guid repositoryGuid, Guid projectGuid)
    {
      IRepositoryEntry entry = RepositoryManagementFactory.Create().GetRepositoryEntry(repositoryGuid);
      return new SProject(repositoryGuid, entry.RepositoryDataPath, projectGuid, projectGuid.ToString(),
        new MetadataFactory(), new GuidHelper());
    }

    public ISProject CreateProject(Guid repositoryGuid, IProjectMetadata metadata,
      IEnumerable<string> hierarchy, string projectDisplayName)
    {
      IRepositoryEntry entry = RepositoryManagementFactory.Create().GetRepositoryEntry(repositoryGuid);
      Guid projectGuid = Guid.NewGuid();
      // The cookie refuses a display name that exists; written first, a refusal leaves no project.
      ProjectCookie.CreateCookie(projectDisplayName, entry.RepositoryUserPath, projectGuid, metadata, hierarchy);
      return new SProject(repositoryGuid, entry.RepositoryDataPath, projectGuid,
        projectGuid.ToString(), metadata, true, new MetadataFactory(), new GuidHelper());
    }
  }

  /// <summary>
  /// see ISProjectInDotDDirectoryFactory
  /// <p/>
  /// The project files lie in the ".D" directory itself.
  /// </summary>
  public class SProjectInDotDDirectoryFactory : ISProjectInDotDDirectoryFactory
  {
    public ISProject OpenProject(string path)
    {
      Guid projectGuid = Guid.Empty;
      if (ProjectInDotDUtilities.CheckExists(path))
      {
        projectGuid = ProjectInDotDUtilities.GetGuid(path, new GuidHelper(), new MetadataFactory());
      }
      if (Guid.Empty == projectGuid)
      {
        throw new ArgumentException(String.Format(Properties.Resources.ResPrj_ProjectDirectoryDoesNotExist, path));
      }
      return new SProject(projectGuid, path, projectGuid, string.Empty, new MetadataFactory(), new GuidHelper());
    }

    public ISProject CreateProject(string path, IProjectMetadata metadata)
    {
      if (ProjectInDotDUtilities.CheckExists(path))
      {
        throw new ArgumentException(String.Format(Properties.Resources.ResPrj_ProjectFileAlreadyExists, path,
          System.IO.Path.Combine(path, NamingConvention.ProjectFileName + NamingConvention.ExtensionIndex)));
      }
      Guid projectGuid = Guid.NewGuid();
      return new SProject(projectGuid, path, projectGuid, string.Empty, metadata, false,
        new MetadataFactory(), new GuidHelper());
    }
  }
}
