/*
 * Helpers that read ADO.NET results into typed values, turning DBNull into default(T).
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class DataExtensions
    {
        public static TField GetField<TField>(this IDataRecord record, int ordinal)
        {
            // The cast unboxes, so TField must match the column's runtime type; an int column read
            // as long throws InvalidCastException.
            return record.IsDBNull(ordinal)
                ? default(TField)
                : (TField) record.GetValue(ordinal);
        }

        public static TResult ExecuteScalar<TResult>(this IDbCommand command)
        {
            var result = command.ExecuteScalar();
            // Null means no row came back, while DBNull means the first cell was SQL NULL; both
            // give default(TResult).
            return result == DBNull.Value || result == null
                ? default(TResult)
                : (TResult) result;
        }


        public static IList<TResult> Materialize<TResult>(this IDataReader reader,
            Func<IDataRecord, TResult> materializer = null, bool autoCallNextResult = true)
        {
            IList<TResult> result = new List<TResult>();

            if (materializer == null)
                materializer = rec => !rec.IsDBNull(0) ? (TResult) rec.GetValue(0) : default(TResult);

            while (reader.Read())
                result.Add(materializer(reader));

            if (autoCallNextResult)
                reader.NextResult();

            return result;
        }
    }
}
