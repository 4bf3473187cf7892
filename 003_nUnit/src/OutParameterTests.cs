/*
 * Checks that each value type, string, byte array and XML node can come back through an out
 * parameter of a stored procedure call. Each test opens its own DatabaseContext over
 * IMockOutValues and calls the matching method through c.Execute with a known input. It then
 * asserts that the out argument equals that input, so each procedure is expected to copy its input
 * to its output. The tail of the XML test and the last test cover NULL coming back: a null node
 * for XmlNode, and an InvalidCastException for string.
 */
using System;
using NUnit.Framework;
using SimplifiedDA;
using System.Xml;

namespace nUnit
{
	[TestFixture]
	public class OutParameterTests
	{
		/// <summary>
		/// Every test runs against the connection named here. No method carries a StoredProcedure
		/// attribute, and the ref fixture points its methods at these same names, so both fixtures
		/// run the same procedures.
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
			/// The in and out parameters both carry Precision 19 and Scale 9, so the value is
			/// described the same way going in and coming back; the decimal test's value is built
			/// with scale 9 to match.
			/// </summary>
			void MockTestOutDecimal([Parameter(Precision = 19, Scale = 9)] decimal inValue, [Parameter(Precision = 19, Scale = 9)] out decimal outValue);
			void MockTestOutDouble([Parameter(Precision = 19, Scale = 9)] double inValue, [Parameter(Precision = 19, Scale = 9)] out double outValue);
			void MockTestOutByte(byte inValue, out byte outValue);
			void MockTestOutBool(bool inValue, out bool outValue);
			void MockTestOutString(string inValue, out string outValue);
			void MockTestOutGuid(Guid inValue, out Guid outValue);
			void MockTestOutByteArray(byte[] inValue, out byte[] outValue);
			void MockTestOutXml(XmlNode inValue, out XmlNode outValue);
		}

		[Test]
		public void TestOut_int_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// Starts at 1 rather than 55, so the assertion can only pass if the call wrote the
				// output.
				int outValue = 1;
				var testValue = 55;
				c.Execute.MockTestOutInt(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Single_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// No tolerance is given to AreEqual, so any rounding of the float on its way
				// through fails the test.
				var testValue = 1234.1234f;
				float outValue = 0f;
				c.Execute.MockTestOutFloat(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Long_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// Far beyond the int range, so the full 64 bits must survive the round trip.
				long testValue = 1234567890123456789L;
				long outValue = 0;
				c.Execute.MockTestOutLong(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Short_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				short testValue = 32000;
				short outValue;
				c.Execute.MockTestOutShort(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_DateTime_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// DateTime.Parse reads this string with the current culture; either reading works,
				// since only the value sent and the value returned are compared, and no fraction
				// of a second is involved.
				var testValue = DateTime.Parse("1/2/2010 18:03:05");
				DateTime outValue;
				c.Execute.MockTestOutDateTime(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Decimal_Test()
		{

			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// Built from its raw integer parts with scale 9, the scale the Parameter attribute
				// declares; the out variable starts at 5, so a pass shows it was overwritten.
				decimal testValue = new decimal(-1395630315, 28744523, 0, false, 9);
				decimal outValue = new decimal(5);
				c.Execute.MockTestOutDecimal(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Double_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				double testValue = 123456789.12345679d;
				double outValue = 0d;
				c.Execute.MockTestOutDouble(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Byte_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				byte testValue = 100;
				byte outValue;
				c.Execute.MockTestOutByte(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Bool_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				bool testValue = true;
				bool outValue;
				c.Execute.MockTestOutBool(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_String_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				var testValue = "Test String";
				string outValue;
				c.Execute.MockTestOutString(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_Guid_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				Guid testValue = new Guid("7ecb2a98-b3a9-42a7-9ad5-13e665614700");
				Guid outValue;
				c.Execute.MockTestOutGuid(testValue, out outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestOut_ByteArray_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// Each input byte is compared with the output byte at the same index.
				byte[] testValue = new byte[] { 0x06, 0x14, 0xdc, 0x45 };
				byte[] outValue;
				c.Execute.MockTestOutByteArray(testValue, out outValue);
				for (int i = 0; i < testValue.Length; i++)
				{
					Assert.AreEqual(testValue[i], outValue[i]);
				}
			}
		}

		[Test]
		public void TestOut_Xml_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// OuterXml of the returned node must match this string exactly, so the
				// self-closing form and the attribute quoting have to come back unchanged.
				var testValue = @"<xml test=""test string"" />";
				XmlDocument testDoc = new XmlDocument();
				testDoc.LoadXml(testValue);
				XmlNode outValue;
				c.Execute.MockTestOutXml(testDoc.DocumentElement, out outValue);
				var outStringValue = outValue.OuterXml;
				Assert.AreEqual(testValue, outStringValue);

				// A NULL out value is handed back as a null node.
				c.Execute.MockTestOutXml(null, out outValue);
				Assert.IsNull(outValue);
			}
		}

		/// <summary>
		/// Passes only if an InvalidCastException with exactly this message is thrown; unlike the
		/// XmlNode case above, a NULL string output is not turned into null.
		/// </summary>
		[Test]
		[ExpectedException(typeof(InvalidCastException), ExpectedMessage = "Unable to cast 'outValue' parameter. See Inner Exception for more details.")]
		public void TestOut_NullString_Test()
		{
			using (DatabaseContext<IMockOutValues> c = new DatabaseContext<IMockOutValues>())
			{
				// The procedure copies NULL to the out value, which comes back as DBNull.
				string outValue;
				c.Execute.MockTestOutString(null, out outValue);
			}
		}
	}
}
