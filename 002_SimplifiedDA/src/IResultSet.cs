/*
 * Ties a data reader to a column map and exposes an IEnumerable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SimplifiedDA
{
	internal interface IResultSet
	{
		IDataReader Reader { get; set; }
		IEnumerable Enumerator { get; }
		IDictionary<string, DbColumnMapAttribute> Map { get; set; }
	}
}
