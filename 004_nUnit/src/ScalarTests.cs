/*
 * Checks bool scalar returns through two IMock methods sharing one Name, one declared bool and one
 * Nullable<bool>. The test passes only if a NullReferenceException escapes. The earlier calls
 * assert that true comes back and that the nullable call with useNull true has no value; the last
 * non-nullable call with useNull true follows those checks.
 */
using System;
using SimplifiedDA;
using nUnit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace nUnit
{
    [TestClass]
    public class ScalarTests
    {
		[ConnectionName(ConnectionName = "TestConnection")]
        public interface IMock
        {
            bool MockTestScalarBool(bool inValue, bool useNull);

            [StoredProcedure(Name = "MockTestScalarBool")]
            Nullable<bool> MockTestScalarBoolNull(bool inValue, Nullable<bool> useNull);
        }

        [TestMethod]
        [ExpectedException(typeof(NullReferenceException))]
        public void Scalar_Bool_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                bool expectedValue = true;

                bool actValue = ctx.Execute.MockTestScalarBool(expectedValue, false);

                Assert.AreEqual(expectedValue, ctx.Execute.MockTestScalarBool(expectedValue, false));
                Assert.IsFalse(ctx.Execute.MockTestScalarBoolNull(expectedValue, true).HasValue);

                actValue = ctx.Execute.MockTestScalarBool(expectedValue, true);
            }
        }
    }
}
