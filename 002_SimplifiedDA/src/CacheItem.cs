/*
 * Reads, once per interface method, the attributes that map the method to a stored procedure and
 * keeps the results so later calls need no reflection. The constructor fills the procedure name,
 * the column map and one parameter descriptor per argument, and read-only properties expose them.
 * DatabaseContext builds one per method of its interface and stores it by method name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SimplifiedDA
{
	/// <summary>
	/// This class stores method metadata in cache, so access to metadata is fast and invoke method without reflection
	/// </summary>
	internal class CacheItem
	{
		private string _procedureName;
		private ParameterAttribute[] _parameterArray;
		private Dictionary<Type, Dictionary<string, DbColumnMapAttribute>> _map;

		internal CacheItem (MethodInfo method)
		{
			var storedProcedureAttribute = (StoredProcedureAttribute[])method.GetCustomAttributes(typeof(StoredProcedureAttribute), true);
			// Only exactly one attribute supplies the name; otherwise the method name is used,
			// e.g. GetUsers runs procedure GetUsers.
			if (storedProcedureAttribute.Length == 1)
			{
				_procedureName = storedProcedureAttribute[0].Name;
			}
			else
			{
				_procedureName = method.Name;
			}
			var dbColumnMapAttributes = (DbColumnMapAttribute[]) method.GetCustomAttributes(typeof(DbColumnMapAttribute), true);
			_map = new Dictionary<Type, Dictionary<string, DbColumnMapAttribute>>();
			foreach (var dbColumnMapAttribute in dbColumnMapAttributes)
			{
				var resultType = dbColumnMapAttribute.ResultType;
				// Columns are grouped by ResultType, then by column name; a later attribute for
				// the same type and column replaces the earlier one.
				if (!_map.ContainsKey(resultType))
				{
					_map[resultType] = new Dictionary<string, DbColumnMapAttribute>();
				}
				_map[resultType][dbColumnMapAttribute.DbColumnName] = dbColumnMapAttribute;
			}
			var parameters = method.GetParameters();
			_parameterArray = new ParameterAttribute[parameters.Length];
			foreach (var parameter in parameters)
			{
				var parameterAttribute = (ParameterAttribute[])parameter.GetCustomAttributes(typeof(ParameterAttribute), false);
				if (parameterAttribute.Length == 1)
				{
					// Slots are filled by Position, so array order matches argument order; a
					// parameter without exactly one attribute gets a descriptor built from the
					// parameter itself.
					_parameterArray[parameter.Position] = parameterAttribute[0];
					_parameterArray[parameter.Position].LoadFromMethodParameter(parameter);
				}
				else
				{
					_parameterArray[parameter.Position] = new ParameterAttribute(parameter);
				}
			}
		}

		internal ParameterAttribute[] ParameterArray
		{
			get { return _parameterArray; }
		}

		internal string ProcedureName
		{
			get { return _procedureName; }
		}

		internal Dictionary<Type, Dictionary<string, DbColumnMapAttribute>> Map
		{
			get { return _map; }
		}
	}
}
