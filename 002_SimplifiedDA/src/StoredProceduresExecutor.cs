/*
 * Runs one stored procedure for a method identified by its signature and turns its outcome into
 * the method's return value. It takes the procedure name, parameter descriptions and column maps
 * from the context's cache entry for that signature. It then builds a command from the call's
 * arguments plus a trailing return-value parameter, and executes it in one of three ways chosen by
 * the result type. Output values are written back into the argument array, the integer return code
 * goes to the context, and reader-based results are wrapped in a ResultSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace SimplifiedDA
{
    internal static class StoredProceduresExecutor
    {
        /// <param name="context">A reference to IDatabaseContext instance.</param>
        /// <param name="parameters">An array of method parameters.</param>
        /// <param name="methodSignature">A unique method signature which identifies the cache item.</param>
        /// <returns>An object representing return value.</returns>
        public static object Execute(IDatabaseContext context,
                                     object[] parameters,
                                     string methodSignature,
                                     Type resultType)
        {
            #region result type checks

            // Generic results are classified by their definition: IEnumerable<Foo> and
            // ResultSet<Foo> read rows, and Nullable<int> allows a null scalar. Any other type,
            // generic or not, is treated as a scalar.
            Type resultTypeDefinition = resultType;
            bool isResultTypeGeneric = resultType.IsGenericType;
            bool isSelectResult = false;
            bool isIEnumerableResult = false;
            bool isNullableResult = false;

            if (isResultTypeGeneric)
            {
                resultTypeDefinition = resultType.GetGenericTypeDefinition();
                isIEnumerableResult = (resultTypeDefinition == typeof(IEnumerable<>));
                isNullableResult = (resultTypeDefinition == typeof(Nullable<>));
                isSelectResult = (resultTypeDefinition == typeof(ResultSet<>));
            }

            #endregion

            object returnValue = null;
            IDataReader returnValueReader = null;

            if (context == null) throw new ArgumentNullException("context");
            if (string.IsNullOrEmpty(methodSignature)) throw new ArgumentNullException("methodSignature");
            if (parameters == null) throw new ArgumentNullException("parameters");

            var cacheItem = context.Methods[methodSignature];
            Type defaultMapKey = typeof(DbColumnMapAttribute);
            var customMap = new Dictionary<string, DbColumnMapAttribute>();

            // Column maps are looked up by the generic definition first, then under the
            // DbColumnMapAttribute type as a default key. With neither, an empty map is used, so
            // columns match properties by name.
            if (isIEnumerableResult || isSelectResult)
            {
                if (cacheItem.Map.ContainsKey(resultTypeDefinition))
                {
                    customMap = cacheItem.Map[resultTypeDefinition];
                }
                else if (cacheItem.Map.ContainsKey(defaultMapKey))
                {
                    customMap = cacheItem.Map[defaultMapKey];
                }
            }

            using (IDbCommand cmd = context.Connection.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = cacheItem.ProcedureName;

                #region add parameters

                // Arguments are paired with parameter descriptions by position, so parameters must
                // hold at least as many entries as ParameterArray.
                var paramArray = cacheItem.ParameterArray;

                for (int i = 0; i < paramArray.Length; ++i)
                {
                    var item = paramArray[i];
                    object param = parameters[i];
                    IDbDataParameter dbParam = item.CreateDbParameter(cmd, param);
                    cmd.Parameters.Add(dbParam);
                }

                #endregion

                #region add return value parameter

                // Added after all method parameters, so it is always the last entry; the
                // write-back loop below depends on that position.
                IDbDataParameter returnParameter = cmd.CreateParameter();
                returnParameter.ParameterName = "@RETURN_VALUE";
                returnParameter.DbType = DbType.Int32;
                returnParameter.Direction = ParameterDirection.ReturnValue;
                returnParameter.Size = 4;
                cmd.Parameters.Add(returnParameter);
                #endregion

                #region execute procedure

                // void runs a non-query, and IEnumerable<> or ResultSet<> opens a reader. Every
                // other type takes the first column of the first row, with DBNull mapped to null.
                if (resultType == typeof(void))
                {
                    cmd.ExecuteNonQuery();
                }
                else if (isResultTypeGeneric && (isIEnumerableResult || isSelectResult))
                {
                    returnValueReader = cmd.ExecuteReader();
                }
                else
                {
                    returnValue = cmd.ExecuteScalar();
                    if (returnValue is DBNull) returnValue = null;
                }

                #endregion

                #region convert parameters

                //skip the return value parameter otherwise the list will throw error.
                for (int i = 0; i < cmd.Parameters.Count - 1; ++i)
                {
                    // Index i lines up with the argument array because parameters were added in
                    // that order, so out and ref values land in their original slots for the
                    // caller to copy back.
                    IDataParameter param = cmd.Parameters[i] as IDataParameter;

                    if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
                    {
                        // XML output arrives as text and is handed back as the root element of a
                        // freshly parsed document; a null or DBNull value gives a null element.
                        if (param.DbType == DbType.Xml)
                        {
                            #region XML param

                            XmlDocument doc = new XmlDocument();
                            if (param.Value != null && !(param.Value is DBNull)) doc.LoadXml((string)param.Value);
                            parameters[i] = doc.DocumentElement;

                            #endregion
                        }
                        else
                        {
                            #region non-XML param

                            parameters[i] = param.Value;

                            #endregion
                        }
                    }
                }
                #endregion

                #region get <Return Value> parameter value

                // Read after execution; a null value skips SetProcedureReturnValue.
                if (returnParameter.Value != null)
                {
                    context.SetProcedureReturnValue((int)returnParameter.Value);
                }

                #endregion
            }

            #region more readers are available

            if (returnValueReader != null)
            {
                if (isIEnumerableResult)
                {
                    // An IEnumerable<Foo> result is served by a ResultSet<Foo> built through its
                    // non-public constructor, and the caller gets its Records sequence; rows are
                    // read only when that sequence is enumerated.
                    Type resultSetType = typeof(ResultSet<>).MakeGenericType(resultType.GetGenericArguments());
                    var item = (IResultSet)Activator.CreateInstance(resultSetType, true);
                    item.Reader = returnValueReader;
                    item.Map = customMap;
                    returnValue = item.Enumerator;
                }
                else if (isSelectResult)
                {
                    // A ResultSet<> result is created directly from the declared type and returned
                    // with the open reader.
                    var item = (IResultSet)Activator.CreateInstance(resultType, true);
                    item.Reader = returnValueReader;
                    item.Map = customMap;
                    returnValue = item;
                }
            }
            #endregion

            // Example: an int result whose scalar is DBNull throws here, while int? returns null
            // and reference types return null as is.
            if ((returnValue == null &&
                 resultType != typeof(void) &&
                 resultType.IsValueType) && // value type returns cannot be null, including Nullable<>
                  !isNullableResult) 
            {
                throw new NullReferenceException(string.Format("Expected return type '{0}', but null is returned.", resultType.Name));
            }

            return returnValue;
        }
    }
}
