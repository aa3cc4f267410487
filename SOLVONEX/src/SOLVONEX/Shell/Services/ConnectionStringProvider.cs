using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Shell.Services
{
    /// <summary>
    /// Gives the log sink the connection string of the configured database.
    /// </summary>
    public static class ConnectionStringProvider
    {
        /// <summary>
        /// Throws while no database is configured yet (as at start, before the container exists),
        /// so App falls back to logging without the database sink.
        /// </summary>
        public static string GetConnectionString()
        {
            return ServiceLocator.Current.GetInstance<IConfigService>()?.ConnectionString
                ?? throw new InvalidOperationException("Es ist noch keine Datenbank konfiguriert.");
        }
    }
}
