/*
 * Defines two exceptions: one for a type reported as unsupported, and one for a connection name
 * missing from the application configuration, which DatabaseContext raises when a configured
 * connection entry cannot be found.
 */
using System;
using System.Runtime.Serialization;

namespace SimplifiedDA
{
	[Serializable()]
	public class ParameterTypeNotSupportedException : Exception
	{
		public ParameterTypeNotSupportedException(Type type)
			: base(GetMessage(type)) { }

		public ParameterTypeNotSupportedException() : base() { }
		public ParameterTypeNotSupportedException(string message) : base(message) { }
		public ParameterTypeNotSupportedException(string message, Exception inner) : base(message, inner) { }
		protected ParameterTypeNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// A null type throws NullReferenceException here, before the base constructor runs.
		/// </summary>
		private static string GetMessage(Type type)
		{
			return string.Format("OutValue type '{0}' is not implemented.", type.FullName);
		}
	}

	[Serializable()]
	public class ConnectionNameNotFoundException : Exception
	{
		public ConnectionNameNotFoundException(string connectionName)
			: base(string.Format("Connection name '{0}' not found in application configuration file", connectionName)) { }
		public ConnectionNameNotFoundException() : base() { }
		public ConnectionNameNotFoundException(string message, Exception inner) : base(message, inner) { }
		protected ConnectionNameNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
