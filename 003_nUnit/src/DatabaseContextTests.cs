/*
 * Tests for DatabaseContext<T>, run against the "TestConnection" configuration entry, where each
 * interface method stands for a stored procedure called through Execute. A context is built from
 * the interface's ConnectionName attribute, from an explicit name, or from an already open
 * connection that the caller keeps. The error tests expect a bad connection name to throw at
 * construction and an unusable interface type to fail during the generic type's static
 * initialization.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using NUnit.Framework;
using SimplifiedDA;

namespace nUnit
{
	[TestFixture]
	public class DatabaseContextTests
	{
		/// <summary>
		/// The attribute is what lets the parameterless constructor find its connection.
		/// </summary>
		[ConnectionName(ConnectionName = "TestConnection")]
		public interface IMockReturnValue
		{
			/// <summary>
			/// A stored function returning inValue * 2; its result reaches ProcedureReturnValue.
			/// </summary>
			void MockTestReturnValue(int inValue);
		}

		/// <summary>
		/// Without a ConnectionName attribute only the constructors taking a name or a connection
		/// can be used.
		/// </summary>
		public interface IMockNoName
		{
			void MockTestOutInt(int inValue, out int outValue);
		}

		public interface IMockUnsupported
		{
			/// <summary>
			/// TimeSpan parameters are rejected, which TypeInitialization_Errors_Test expects.
			/// </summary>
			void MockTestOutInt(TimeSpan inValue, out int outValue);
		}

		public class MockNotAnInterface
		{
		}

		[Test]
		public void ReturnValue_Test()
		{
			using (DatabaseContext<IMockReturnValue> c = new DatabaseContext<IMockReturnValue>())
			{
				c.Execute.MockTestReturnValue(21);
				// The stored function doubles its input, so 21 must come back as 42.
				Assert.AreEqual(42, c.ProcedureReturnValue);
			}
		}

		[Test]
		public void ConnectionName_Test()
		{
			using (DatabaseContext<IMockNoName> c = new DatabaseContext<IMockNoName>("TestConnection"))
			{
				int outValue;
				c.Execute.MockTestOutInt(55, out outValue);
				// The out parameter is expected to echo the input, 55.
				Assert.AreEqual(55, outValue);
			}
		}

		[Test]
		public void OpenConnection_Test()
		{
			var setting = ConfigurationManager.ConnectionStrings["TestConnection"];
			using (IDbConnection connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection())
			{
				connection.ConnectionString = setting.ConnectionString;
				connection.Open();
				using (DatabaseContext<IMockNoName> c = new DatabaseContext<IMockNoName>(connection))
				{
					int outValue;
					c.Execute.MockTestOutInt(55, out outValue);
					Assert.AreEqual(55, outValue);
				}
				// The connection belongs to the caller, so disposing the context leaves it open.
				Assert.AreEqual(ConnectionState.Open, connection.State);
			}
		}

		[Test]
		public void Connection_Errors_Test()
		{
			Assert.Throws<ConnectionNameNotFoundException>(() => new DatabaseContext<IMockNoName>("MissingConnection"));
			// IMockNoName lacks a ConnectionName attribute, so the parameterless constructor has
			// no name to use.
			Assert.Throws<ArgumentException>(() => new DatabaseContext<IMockNoName>());
		}

		[Test]
		public void TypeInitialization_Errors_Test()
		{
			// The type is checked in static initialization, so the real cause arrives as
			// InnerException.
			var notAnInterface = Assert.Throws<TypeInitializationException>(() => new DatabaseContext<MockNotAnInterface>());
			Assert.IsInstanceOf<NotAnInterfaceException<MockNotAnInterface>>(notAnInterface.InnerException);

			var notSupported = Assert.Throws<TypeInitializationException>(() => new DatabaseContext<IMockUnsupported>("TestConnection"));
			Assert.IsInstanceOf<ParameterTypeNotSupportedException>(notSupported.InnerException);
		}
	}
}
