/*
 * Expands one placeholder into a list of numbered parameters, one per value.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class SqlCommandExtensions
    {
        public static void AddParametersWithValues<T>(this SqlCommand cmd, string parameterName, params T[] values)
        {
            var paramNames = new List<string>();

            for (var i = 0; i < values.Length; i++)
            {
                var paramName = string.Format("@{0}{1}", parameterName, i);
                cmd.Parameters.AddWithValue(paramName, values.ElementAt(i));
                paramNames.Add(paramName);
            }

            // Replaces every occurrence of parameterName in the text; for "Ids" and {3, 7}, it
            // adds @Ids0 = 3 and @Ids1 = 7, and "Ids" becomes "@Ids0,@Ids1".
            cmd.CommandText = cmd.CommandText.Replace(parameterName, string.Join(",", paramNames));
        }
    }
}
