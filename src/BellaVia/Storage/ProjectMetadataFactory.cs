using System.IO;

namespace BellaVia.Storage
{
    /// <summary>
    /// Implementation of IProjectMetadataFactory.
    /// </summary>
    public class ProjectMetadataFactory : IProjectMetadataFactory
    {
        /// <summary>
        /// Creates empty project metadata.
        /// </summary>
        public IProjectMetadata Create()
        {
            return new ProjectMetadata();
        }

        /// <summary>
        /// Creates project metadata read from a stream.
        /// </summary>
        public IProjectMetadata CreateFromStream(Stream source)
        {
            return ProjectMetadata.CreateFromStream(source);
        }
    }
}
