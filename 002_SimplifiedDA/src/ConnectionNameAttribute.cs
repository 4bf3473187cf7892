/*
 * Names, on an interface, the configured connection used by the parameterless DatabaseContext
 * constructor.
 */
using System;

namespace SimplifiedDA
{
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
	public sealed class ConnectionNameAttribute : Attribute
	{
		private string _connectionName;
		public string ConnectionName
		{
			get { return _connectionName; }
			set { _connectionName = value; }
		}
	}
}
