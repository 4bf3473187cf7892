/*
 * What a proxy hands to StoredProceduresExecutor: cached method data, the connection, and the
 * procedure's return value.
 */
using System.Collections.Generic;
using System.Data;

namespace SimplifiedDA
{
	internal interface IDatabaseContext
	{
		Dictionary<string, CacheItem> Methods { get; }
		IDbConnection Connection { get; }
		int ProcedureReturnValue { get; }
		void SetProcedureReturnValue(int value);
	}
}
