/*
 * Static Create returns a new RepositoryManagement; the private constructor prevents instantiating
 * the factory.
 */
using BellaVia.Storage.Properties;

namespace BellaVia.Storage
{
  public sealed class RepositoryManagementFactory
  {
    RepositoryManagementFactory()
    {
    }

    public static IRepositoryManagement Create()
    {
      return new RepositoryManagement();
    }
  }
}
