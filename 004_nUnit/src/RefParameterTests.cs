/*
 * Repeats the out-parameter round trips with ref parameters. Each method of IMockRefValues carries
 * a StoredProcedure attribute whose Name equals a method name in IMockOutValues. Each test presets
 * the ref variable to a value different from the expected one, opens its own DatabaseContext in a
 * using block, calls through ctx.Execute and asserts that the variable now holds the input value.
 * Because the preset differs, a variable that came back unchanged fails the assertion.
 */
using System;
using SimplifiedDA;
using nUnit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace nUnit
{
    [TestClass]
    public class RefParameterTests
    {
		[ConnectionName(ConnectionName = "TestConnection")]
        public interface IMockRefValues
        {
            /// <summary>
            /// The Name repeats the out method's name MockTestOutInt while the method is called
            /// MockTestRefInt; every method below follows the same pattern of a Ref method name and
            /// an Out attribute Name.
            /// </summary>
            [StoredProcedure(Name = "MockTestOutInt")]
            void MockTestRefInt(int inValue, ref int outValue);

            [StoredProcedure(Name = "MockTestOutFloat")]
            void MockTestRefFloat(float inValue, ref float outValue);

            [StoredProcedure(Name = "MockTestOutLong")]
            void MockTestRefLong(long inValue, ref long outValue);

            [StoredProcedure(Name = "MockTestOutShort")]
            void MockTestRefShort(short inValue, ref short outValue);

            [StoredProcedure(Name = "MockTestOutDateTime")]
            void MockTestRefDateTime(DateTime inValue, ref DateTime outValue);

            /// <summary>
            /// The same Precision 19 and Scale 9 as the out version apply to both parameters;
            /// 123456789.123456789 uses nine integer and nine fractional digits.
            /// </summary>
            [StoredProcedure(Name = "MockTestOutDecimal")]
            void MockTestRefDecimal([Parameter(Precision = 19, Scale = 9)]decimal inValue, [Parameter(Precision = 19, Scale = 9)]ref decimal outValue);

            [StoredProcedure(Name = "MockTestOutDouble")]
            void MockTestRefDouble([Parameter(Precision = 19, Scale = 9)]double inValue, [Parameter(Precision = 19, Scale = 9)]ref double outValue);

            [StoredProcedure(Name = "MockTestOutByte")]
            void MockTestRefByte(byte inValue, ref byte outValue);

            [StoredProcedure(Name = "MockTestOutBool")]
            void MockTestRefBool(bool inValue, ref bool outValue);

            [StoredProcedure(Name = "MockTestOutString")]
            void MockTestRefString(string inValue, ref string outValue);

            [StoredProcedure(Name = "MockTestOutGuid")]
            void MockTestRefGuid(Guid inValue, ref Guid outValue);

            [StoredProcedure(Name = "MockTestOutByteArray")]
            void MockTestRefByteArray(byte[] inValue, ref byte[] outValue);

            [StoredProcedure(Name = "MockTestOutXml")]
            void MockTestRefXml(System.Xml.XmlNode inValue, ref System.Xml.XmlNode outValue);
        }

        [TestMethod]
        public void TestRef_int_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                // Unlike an out argument, a ref argument must be assigned before the call and its
                // value is passed in; presetting 1 against the expected 55 means the assertion
                // fails if the call leaves the variable as it was.
                int actualValue = 1;
                int expectedValue = 55;

                ctx.Execute.MockTestRefInt(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Single_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                float expectedValue = 1234.1234F;
                // 0.0F differs from the expected 1234.1234F, which is itself rounded to a float at
                // compile time.
                float actualValue = 0.0F;

                ctx.Execute.MockTestRefFloat(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Long_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                long expectedValue = 1234567890123456789L;
                long actualValue = 0L;

                ctx.Execute.MockTestRefLong(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Short_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                short expectedValue = 32000;
                short actualValue = 0;

                ctx.Execute.MockTestRefShort(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }
        [TestMethod]
        public void TestRef_DateTime_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                DateTime expectedValue = DateTime.Parse("1/2/2010 18:03:05");
                // The preset is the current clock time, which differs from the parsed 2010 value;
                // the culture-dependent reading of "1/2/2010" is the same on both sides of the
                // assertion.
                DateTime actualValue = DateTime.Now;

                ctx.Execute.MockTestRefDateTime(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }
        [TestMethod]
        public void TestRef_Decimal_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                decimal expectedValue = 123456789.123456789M;
                // 5M differs from the expected value, so only a written-back value can pass.
                decimal actualValue = 5M;

                ctx.Execute.MockTestRefDecimal(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Double_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                double expectedValue = 123456789.123456789;
                double actualValue = 0;

                ctx.Execute.MockTestRefDouble(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Byte_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                byte expectedValue = 100;
                byte actualValue = 0;

                ctx.Execute.MockTestRefByte(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Bool_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                bool expectedValue = true;
                bool actualValue = false;

                ctx.Execute.MockTestRefBool(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_String_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                string expectedValue = "Test String";
                // Fifteen spaces, longer than the 11-character "Test String"; AreEqual compares
                // the whole string, so any leftover padding or truncation in the returned value
                // fails the test.
                string actualValue = "               ";

                ctx.Execute.MockTestRefString(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }

        [TestMethod]
        public void TestRef_Guid_Test()
        {
            using (DatabaseContext<IMockRefValues> ctx = new DatabaseContext<IMockRefValues>())
            {
                Guid expectedValue = new Guid("7ecb2a98-b3a9-42a7-9ad5-13e665614700");
                // Guid.Empty is all zeros and so differs from the expected Guid.
                Guid actualValue = Guid.Empty;

                ctx.Execute.MockTestRefGuid(expectedValue, ref actualValue);
                Assert.AreEqual(expectedValue, actualValue);
            }
        }
    }
}
