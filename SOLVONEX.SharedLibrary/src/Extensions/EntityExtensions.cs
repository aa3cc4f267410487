using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Dapper;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class EntityExtensions
    {
        /// <summary>
        /// Opens its own connection, runs a text query and hands the open reader to the
        /// materializer; the reader is valid only during that callback.
        /// </summary>
        public static void ExecuteAndMaterializeQuery(this DbContext context, 
            string connectionString,
            string query,
            Action<DbContext, IDataReader> materializer,
            IEnumerable<KeyValuePair<string, object>>? parameters = null)
        {
            try
            {
                // ReSharper disable once UseAwaitUsing
                using (var connection = new SqlConnection(connectionString))
                {
                    // The connection and reader close when the using blocks end, so the
                    // materializer must read everything it needs before it returns.
                    connection.Open();

                    // NOTE: the data reader does not dispose the connection it is using
                    // that's why we create a new connection for the data reader to host
                    // caution: the sharing of a connection for two different commands
                    // requires that one command dispose, before it can be executed with
                    // the other command!

                    // create the db command based on the connection
                    var dbCommand = connection.CreateCommand();
                    // check and prepare the parameters
                    dbCommand.CommandText = query;
                    dbCommand.CommandType = CommandType.Text;

                    if (parameters != null)
                    {
                        foreach (var entry in parameters)
                        {
                            // An int array is expanded into one parameter per element through
                            // AddParametersWithValues, which also rewrites the query text; other
                            // values become a single parameter.
                            if (entry.Value is int[] values)
                                dbCommand.AddParametersWithValues(entry.Key, values);
                            else dbCommand.Parameters.Add(new SqlParameter(entry.Key, entry.Value));
                        }
                    }

                    // execute the command
                    var sp = Stopwatch.StartNew();
                    // The stopwatch timings are measured but never used.
                    using (var reader = dbCommand.ExecuteReader())
                    {
                        sp.Stop();
                        // once we have the data reader, let's materialize ...
                        sp.Restart();
                        // Whatever the materializer attaches to the context stays tracked after
                        // the connection closes.
                        materializer(context, reader);
                        // we need to close the data reader ...
                        sp.Stop();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged with the query text and then rethrown, so callers still see
                // the original exception.
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(e, "Could not materialize query '{query}'", query);
                throw;
            }

        }

        /// <summary>
        /// Generic version that passes the typed context to the materializer; unlike the
        /// non-generic version, array parameters are not expanded here.
        /// </summary>
        public static void ExecuteAndMaterializeQueryDbContext<T>(this T context,
            string connectionString,
            string query,
            Action<T, IDataReader> materializer,
            IEnumerable<KeyValuePair<string, object>>? parameters = null) where T:DbContext
        {
            try
            {
                // ReSharper disable once UseAwaitUsing
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // NOTE: the data reader does not dispose the connection it is using
                    // that's why we create a new connection for the data reader to host
                    // caution: the sharing of a connection for two different commands
                    // requires that one command dispose, before it can be executed with
                    // the other command!

                    // create the db command based on the connection
                    var dbCommand = connection.CreateCommand();
                    // check and prepare the parameters
                    dbCommand.CommandText = query;
                    dbCommand.CommandType = CommandType.Text;

                    if (parameters != null)
                    {
                        foreach (var entry in parameters)
                        {
                            // A null value throws from SqlParameter later; pass DBNull.Value for
                            // SQL NULL.
                            dbCommand.Parameters.Add(new SqlParameter(entry.Key, entry.Value));
                        }
                    }

                    // execute the command
                    var sp = Stopwatch.StartNew();
                    using (var reader = dbCommand.ExecuteReader())
                    {
                        sp.Stop();
                        // once we have the data reader, let's materialize ...
                        sp.Restart();
                        materializer(context, reader);
                        // we need to close the data reader ...
                        sp.Stop();
                    }
                }
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(e, "Could not materialize query '{query}'", query);
                throw;
            }

        }

        /// <summary>
        ///     Executes a stored procedure that returns rows using the data connection.
        /// </summary>
        /// <param name="context">db context to be used for materializing the results, e.g. attaching entities</param>
        /// <param name="connectionString"></param>
        /// <param name="storedProcedureName">Specifies the name of the stored procedure to execute.</param>
        /// <param name="parameters">Specifies optional parameters for the stored procedure.</param>
        /// <param name="materializer">And action for materializing the results, e.g. attaching entities</param>
        public static void ExecuteAndMaterializeStoredProcedure(this DbContext context,
            string connectionString,
            string storedProcedureName,
            Action<DbContext, IDataReader> materializer,
            IEnumerable<KeyValuePair<string, object>>? parameters = null)
        {

            // Parameter names must match the procedure's parameter names.
            try
            {
                // ReSharper disable once UseAwaitUsing
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // NOTE: the data reader does not dispose the connection it is using
                    // that's why we create a new connection for the data reader to host
                    // caution: the sharing of a connection for two different commands
                    // requires that one command dispose, before it can be executed with
                    // the other command!

                    // create the db command based on the connection
                    var dbCommand = connection.CreateCommand();
                    // check and prepare the parameters
                    dbCommand.CommandText = storedProcedureName;
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    if (parameters != null)
                    {
                        foreach (var entry in parameters)
                        {
                            dbCommand.Parameters.Add(new SqlParameter(entry.Key, entry.Value));
                        }
                    }

                    // execute the command
                    var sp = Stopwatch.StartNew();
                    using (var reader = dbCommand.ExecuteReader())
                    {
                        sp.Stop();
                        // once we have the data reader, let's materialize ...
                        sp.Restart();
                        materializer(context, reader);
                        // we need to close the data reader ...
                        sp.Stop();
                    }

                }
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(e, "Could not materialize stored procedure '{storedProcedureName}'", storedProcedureName);
                throw;
            }
        }

        /// <summary>
        ///     Executes a stored procedure that returns rows using the data connection.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="storedProcedureName">Specifies the name of the stored procedure to execute.</param>
        /// <param name="parameters">Specifies optional parameters for the stored procedure.</param>
        /// <param name="materializer">And action for materializing the results, e.g. attaching entities</param>
        public static void ExecuteAndMaterializeStoredProcedureDbContext<T>(T context,
            string connectionString,
            string storedProcedureName,
            Action<T, IDataReader> materializer,
            IEnumerable<KeyValuePair<string, object>>? parameters = null) where T:DbContext
        {

            // Not an extension method, unlike the others, so the context is passed explicitly.
            try
            {
                // ReSharper disable once UseAwaitUsing
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // NOTE: the data reader does not dispose the connection it is using
                    // that's why we create a new connection for the data reader to host
                    // caution: the sharing of a connection for two different commands
                    // requires that one command dispose, before it can be executed with
                    // the other command!

                    // create the db command based on the connection
                    var dbCommand = connection.CreateCommand();
                    // check and prepare the parameters
                    dbCommand.CommandText = storedProcedureName;
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    if (parameters != null)
                    {
                        foreach (var entry in parameters)
                        {
                            dbCommand.Parameters.Add(new SqlParameter(entry.Key, entry.Value));
                        }
                    }

                    // execute the command
                    var sp = Stopwatch.StartNew();
                    using (var reader = dbCommand.ExecuteReader())
                    {
                        sp.Stop();
                        // once we have the data reader, let's materialize ...
                        sp.Restart();
                        materializer(context, reader);
                        // we need to close the data reader ...
                        sp.Stop();
                    }

                }
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(e, "Could not materialize stored procedure '{storedProcedureName}'", storedProcedureName);
                throw;
            }
        }


        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, which is -1 when the procedure uses
        /// SET NOCOUNT ON.
        /// </summary>
        public static int ExecuteStoredProcedureNonQuery(this DbContext context,
            string connectionString,
            string storedProcedureName,
            IEnumerable<KeyValuePair<string, object>>? parameters = null)
        {
            try
            {
                // ReSharper disable once UseAwaitUsing
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // NOTE: the data reader does not dispose the connection it is using
                    // that's why we create a new connection for the data reader to host
                    // caution: the sharing of a connection for two different commands
                    // requires that one command dispose, before it can be executed with
                    // the other command!

                    // create the db command based on the connection
                    var dbCommand = connection.CreateCommand();
                    // check and prepare the parameters
                    dbCommand.CommandText = storedProcedureName;
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    if (parameters != null)
                    {
                        foreach (var entry in parameters)
                        {
                            dbCommand.Parameters.Add(new SqlParameter(entry.Key, entry.Value));
                        }
                    }

                    var sp = Stopwatch.StartNew();
                    var count= dbCommand.ExecuteNonQuery();
                    sp.Stop();

                    return count;
                }

             
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(e, "Could not execute stored procedure '{storedProcedureName}'", storedProcedureName);
                throw;
            }
        }

        #region Additional methods

        /// <summary>
        /// Added, Modified and Deleted entries count as changes.
        /// </summary>
        public static bool HasChanges(this DbContext context)
        {
            return context.ChangeTracker.Entries().Any(x => x.State != EntityState.Unchanged && x.State != EntityState.Detached);
        }

        /// <summary>
        /// Maps the rows with Dapper, then merges them with the entities the context already
        /// tracks, using keySelector to match them.
        /// </summary>
        public static IList<TEntity> TranslateToList<TEntity>(this DbContext context, 
            IDataReader reader,
            Func<TEntity, object> keySelector,
            bool autoCallNextResult = true,
            MergeOption mergeOption = MergeOption.AppendOnly)
            where TEntity : class
        {

            IList<TEntity> result = new List<TEntity>();
            // Dapper matches columns to properties by name; the rows are read completely here,
            // before any merging.
            var fetchedEntities = Dapper.SqlMapper.Parse<TEntity>(reader).ToList();
            var set = context.Set<TEntity>();

            // the returned rows are materialized as idle objects - they are not tracked o related to the context
            if (mergeOption == MergeOption.AppendOnly || mergeOption == MergeOption.OverwriteChanges)
            {
                // a dictionary of locally tracked entities
                var dictionary = set.Local.ToDictionary(keySelector);
                foreach (var item in fetchedEntities)
                {
                    var key = keySelector(item);
                    
                    if (dictionary.TryGetValue(key, out var currentEntity))
                    {
                        // OverwriteChanges replaces the tracked values with the database values
                        // and discards local edits; AppendOnly keeps the tracked instance as it
                        // is.
                        if (mergeOption == MergeOption.OverwriteChanges)
                        {
                            context.Entry(currentEntity).CurrentValues.SetValues(item);
                            context.Entry(currentEntity).State = EntityState.Unchanged;
                        }
                        result.Add(currentEntity);
                    }
                    else
                    {
                        // this is the state when there is no change in the context but the data base
                        set.Attach(item); // attaching those entities that are not tracked yet - are not within the actual context
                        // Attached entities start as Unchanged.
                        result.Add(item);
                    }
                }
            }
            else // no merging - just materialization
                result = fetchedEntities;


            if (autoCallNextResult)
                reader.NextResult();

            return result;
        }
        #endregion
    }
}
