/*
 * Checks that values come back through out parameters. IMockOutValues declares one method per
 * value type; each takes an input and returns a value through an out parameter. Each test opens a
 * DatabaseContext over that interface in a using block, calls the matching method through
 * ctx.Execute and asserts that the out value equals the input. No context or variable is shared
 * between tests, so they do not depend on running in any order.
 */
using System;
using System.Xml;
using SimplifiedDA;
using nUnit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace nUnit
{
    [TestClass]
    public class OutParameterTests
    {
		/// <summary>
		/// No method on this interface carries a StoredProcedure attribute, while IMockRefValues in
		/// the ref tests points its methods at these same method names.
		/// </summary>
		[ConnectionName(ConnectionName = "TestConnection")]
        public interface IMockOutValues
        {
            void MockTestOutInt(int inValue, out int outValue);
            void MockTestOutFloat(float inValue, out float outValue);
            void MockTestOutLong(long inValue, out long outValue);
            void MockTestOutShort(short inValue, out short outValue);
            void MockTestOutDateTime(DateTime inValue, out DateTime outValue);
            /// <summary>
            /// Both the input and the out parameter get Precision 19 and Scale 9; the test value
            /// 123456789.123456789 has nine digits on each side of the point, 18 in all, which fits
            /// within 19 digits with 9 after the point.
            /// </summary>
            void MockTestOutDecimal([Parameter(Precision = 19, Scale = 9)]decimal inValue, [Parameter(Precision = 19, Scale = 9)]out decimal outValue);
            void MockTestOutDouble([Parameter(Precision = 19, Scale = 9)]double inValue, [Parameter(Precision = 19, Scale = 9)]out double outValue);
            void MockTestOutByte(byte inValue, out byte outValue);
            void MockTestOutBool(bool inValue, out bool outValue);
            void MockTestOutString(string inValue, out string outValue);
            void MockTestOutGuid(Guid inValue, out Guid outValue);
            void MockTestOutByteArray(byte[] inValue, out byte[] outValue);
            void MockTestOutXml(XmlNode inValue, out XmlNode outValue);
        }

        [TestMethod]
        public void TestOut_int_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                // The preset 1 is never read: an out argument must be assigned by the callee
                // before it returns, so only the value written back is compared with 55.
                int actualValue = 1;
                int expectedValue = 55;

                ctx.Execute.MockTestOutInt(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Single_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                // The F literal is rounded to the nearest float at compile time, so the expected
                // value is already that rounded number and the assertion compares exact float
                // equality against it.
                float expectedValue = 1234.1234F;
                float actualValue;

                ctx.Execute.MockTestOutFloat(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Long_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                // This 19-digit value stays under long.MaxValue (9223372036854775807) but is far
                // outside the int range.
                long expectedValue = 1234567890123456789L;
                long actualValue;

                ctx.Execute.MockTestOutLong(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Short_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                short expectedValue = 32000;
                short actualValue;

                ctx.Execute.MockTestOutShort(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }
        [TestMethod]
        public void TestOut_DateTime_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                // DateTime.Parse reads "1/2/2010" by the current culture, so month and day may
                // swap between machines; the input and the expected side use the same parsed
                // value, so the comparison holds either way.
                DateTime expectedValue = DateTime.Parse("1/2/2010 18:03:05");
                DateTime actualValue;

                ctx.Execute.MockTestOutDateTime(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }
        [TestMethod]
        public void TestOut_Decimal_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                decimal expectedValue = 123456789.123456789M;
                decimal actualValue = 5M;

                ctx.Execute.MockTestOutDecimal(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Double_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                // The literal has 18 significant digits, more than a double keeps, so it is
                // rounded at compile time and the expected value is that rounded double.
                double expectedValue = 123456789.123456789;
                double actualValue;

                ctx.Execute.MockTestOutDouble(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Byte_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                byte expectedValue = 100;
                byte actualValue;

                ctx.Execute.MockTestOutByte(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Bool_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                bool expectedValue = true;
                bool actualValue;

                ctx.Execute.MockTestOutBool(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_String_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                string expectedValue = "Test String";
                string actualValue;

                ctx.Execute.MockTestOutString(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_Guid_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                Guid expectedValue = new Guid("7ecb2a98-b3a9-42a7-9ad5-13e665614700");
                Guid actualValue;

                ctx.Execute.MockTestOutGuid(expectedValue, out actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestOut_ByteArray_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                byte[] expectedValue = new byte[] { 6, 20, 220, 69 };
                byte[] actualValue;

                ctx.Execute.MockTestOutByteArray(expectedValue, out actualValue);
                // Bytes are compared index by index over the four expected elements: a longer
                // result still passes, and a shorter one throws IndexOutOfRangeException.
                for (int i = 0; i < expectedValue.Length; i++)
                {
                    Assert.AreEqual(expectedValue[i], actualValue[i]);
                }
            }
        }

        [TestMethod]
        public void TestOut_Xml_Test()
        {
            using (DatabaseContext<IMockOutValues> ctx = new DatabaseContext<IMockOutValues>())
            {
                string expectedValue = "<xml test=\"test string\" />";
                XmlDocument expectedDocument = new XmlDocument();
                expectedDocument.LoadXml(expectedValue);
                XmlNode actualValue;

                ctx.Execute.MockTestOutXml(expectedDocument.DocumentElement, out actualValue);
                // The check compares serialized text, so the returned node must produce exactly
                // the source characters, including the quoting and the " />" form of the empty
                // element; a null out value throws NullReferenceException here.
                string actualString = actualValue.OuterXml;
                Assert.AreEqual(expectedValue, actualString);
            }
        }
    }
}
