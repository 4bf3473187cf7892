/*
 * Runs the same round trips as the out-parameter fixture, but through ref parameters. Each method
 * in IMockRefValues is pointed by StoredProcedure at the procedure the out fixture calls by name.
 * Each test seeds the ref variable with something different from the input and calls through
 * c.Execute inside its own DatabaseContext. It then asserts that the variable now holds the input,
 * which can only happen if the returned value replaced the seed.
 */
using System;
using NUnit.Framework;
using SimplifiedDA;
using System.Xml;

namespace nUnit
{
	[TestFixture]
	public class RefParameterTests
	{
		[ConnectionName(ConnectionName = "TestConnection")]
		public interface IMockRefValues
		{
			/// <summary>
			/// The Name overrides the method name, so MockTestRefInt runs the procedure
			/// MockTestOutInt; every method below follows the same pattern.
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
			/// Same Precision 19 and Scale 9 on both parameters as in the out fixture, so decimal
			/// and double values are described identically in both fixtures.
			/// </summary>
			[StoredProcedure(Name = "MockTestOutDecimal")]
			void MockTestRefDecimal([Parameter(Precision = 19, Scale = 9)] decimal inValue, [Parameter(Precision = 19, Scale = 9)] ref decimal outValue);

			[StoredProcedure(Name = "MockTestOutDouble")]
			void MockTestRefDouble([Parameter(Precision = 19, Scale = 9)] double inValue, [Parameter(Precision = 19, Scale = 9)] ref double outValue);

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
			void MockTestRefXml(XmlNode inValue, ref XmlNode outValue);
		}

		[Test]
		public void TestRef_int_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				// A ref argument must be initialized; it starts at 1, so the assertion shows the
				// call replaced it with 55.
				var outValue = 1;
				var testValue = 55;
				c.Execute.MockTestRefInt(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Single_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				float testValue = 1234.1234f;
				float outValue = 0f;
				c.Execute.MockTestRefFloat(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Long_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				// Larger than any int, so the full 64 bits must survive the ref round trip.
				long testValue = 1234567890123456789L;
				long outValue = 0;
				c.Execute.MockTestRefLong(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Short_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				short testValue = 32000;
				short outValue = 0;
				c.Execute.MockTestRefShort(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_DateTime_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				var testValue = DateTime.Parse("1/2/2010 18:03:05");
				// Seeded with the current time, which differs from testValue, so only a
				// written-back value passes.
				var outValue = DateTime.Now;
				c.Execute.MockTestRefDateTime(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Decimal_Test()
		{

			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				// Same scale-9 value as in the out fixture; outValue starts at 5, so it has to be
				// replaced.
				decimal testValue = new decimal(-1395630315, 28744523, 0, false, 9);
				decimal outValue = new decimal(5);
				c.Execute.MockTestRefDecimal(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Double_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				// Nine integer digits plus the declared Scale of 9 make 18, within Precision 19,
				// and no tolerance is given, so the double must come back unchanged.
				double testValue = 123456789.12345679d;
				double outValue = 0d;
				c.Execute.MockTestRefDouble(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Byte_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				byte testValue = 100;
				byte outValue = 0;
				c.Execute.MockTestRefByte(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Bool_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				bool testValue = true;
				bool outValue = false;
				c.Execute.MockTestRefBool(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_String_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				string testValue = "Test String";
				// Fifteen spaces, a value different from testValue, so equality afterwards means
				// the string was replaced.
				string outValue = "               ";
				c.Execute.MockTestRefString(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}

		[Test]
		public void TestRef_Guid_Test()
		{
			using (DatabaseContext<IMockRefValues> c = new DatabaseContext<IMockRefValues>())
			{
				Guid testValue = new Guid("7ecb2a98-b3a9-42a7-9ad5-13e665614700");
				// Guid.Empty differs from testValue, so the assertion checks that the returned
				// Guid replaced it.
				Guid outValue = Guid.Empty;
				c.Execute.MockTestRefGuid(testValue, ref outValue);
				Assert.AreEqual(testValue, outValue);
			}
		}
	}
}
