using System;
using NUnit.Framework;
using SimplifiedDA;

namespace nUnit
{
	[TestFixture]
	public class ScalarTests
	{
		[ConnectionName(ConnectionName = "TestConnection")]
		public interface IMock
		{
			/// <summary>
			/// Without a StoredProcedure attribute this calls the procedure named
			/// MockTestScalarBool; the second method reaches the same procedure with a nullable
			/// result.
			/// </summary>
			bool MockTestScalarBool(bool inValue, bool useNull);

			[StoredProcedure(Name = "MockTestScalarBool")]
			bool? MockTestScalarBoolNull(bool inValue, bool? useNull);

			/// <summary>
			/// With a null inValue the procedure selects NULL.
			/// </summary>
			[StoredProcedure(Name = "MockTestScalarBool")]
			bool? MockTestScalarBoolNullValue(bool? inValue, bool useNull);
		}

		[Test]
		[ExpectedException(typeof(System.NullReferenceException))]
		public void Scalar_Bool_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				bool value = true;
				bool executeResult = c.Execute.MockTestScalarBool(value, false);

				//Test using executeResult as scaler
				Assert.AreEqual(value, c.Execute.MockTestScalarBool(value, false));

				//Test using executeResult as nullable-scaler
				//false test will set useNull to false return resultset value which when set to True will always be Null per SP
				Assert.IsFalse(c.Execute.MockTestScalarBoolNull(value, true).HasValue);
				Assert.IsFalse(c.Execute.MockTestScalarBoolNullValue(null, false).HasValue);

				//this should throw ExpectedExeption because of reading null
				executeResult = c.Execute.MockTestScalarBool(value, true);
			}
		}
	}
}
