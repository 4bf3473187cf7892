/*
 * Overrides the procedure name for an interface method; without it, CacheItem uses the method
 * name.
 */
using System;

namespace SimplifiedDA
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class StoredProcedureAttribute: Attribute
	{
		private string _name;
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
	}
}
