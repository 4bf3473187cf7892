/*
 * Maps one database column to a property name for a result type; one method may carry many.
 */
using System;

namespace SimplifiedDA
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	public sealed class DbColumnMapAttribute: Attribute
	{
		/// <summary>
		/// Unset, this defaults to the attribute's own type, which becomes the map key.
		/// </summary>
		public Type ResultType { get; set; } = typeof (DbColumnMapAttribute);

		private string _dbColumnName;
		public string DbColumnName
		{
			get { return _dbColumnName; }
			set { _dbColumnName = value; }
		}

		private string _propertyName;
		public string PropertyName
		{
			get { return _propertyName; }
			set { _propertyName = value; }
		}
	}
}
