/*
 * Checks how procedure results are turned into enumerables, chained result sets and mapped
 * objects. IMock methods return IEnumerable of scalars, ResultSet<string> for several result sets,
 * or IEnumerable of a class or an interface filled from the ReadData procedure. Each test creates
 * its own DatabaseContext and reads the results fully inside the using block. One test shows that
 * a fully read empty result leaves the context usable for the next call.
 */
using System;
using System.Collections.Generic;
using SimplifiedDA;
using NUnit.Framework;

namespace nUnit
{
	[TestFixture]
	public class ReturnResultSetTests
	{
		#region Class Structure

		/// <summary>
		/// Concrete row type read from ReadData; ModifyDate is DateTime? so it can hold null.
		/// </summary>
		public class MockProduct
		{
			private int _Id;
			private string _name;
			private DateTime _createDate;
			private DateTime? _modifyDate;

			public int Id
			{
				get { return _Id; }
				set { _Id = value; }
			}
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}
			public DateTime CreateDate
			{
				get { return _createDate; }
				set { _createDate = value; }
			}
			public DateTime? ModifyDate
			{
				get { return _modifyDate; }
				set { _modifyDate = value; }
			}

			/// <summary>
			/// Has no setter and returns a new empty list on every read, so nothing can be stored
			/// through it.
			/// </summary>
			public List<int> OtherValues
			{
				get { return new List<int>(); }
			}
		}

		#endregion

		[ConnectionName(ConnectionName = "TestConnection")]
		public interface IMock
		{
			/// <summary>
			/// Here the out parameter comes before inValue, unlike the out fixture's declaration of
			/// the same procedure name; the rows read are expected to count up from inValue.
			/// </summary>
			IEnumerable<int> MockTestOutInt(out int outValue, int inValue);

			IEnumerable<string> MockTestOutString(string inValue, out string outValue);

			ResultSet<string> MockTest2ResultsOfStrings(string inValue1, string inValue2);

			/// <summary>
			/// With useNull true the procedure selects nothing, so the result has no rows.
			/// </summary>
			IEnumerable<bool> MockTestScalarBool(bool inValue, bool useNull);

			[StoredProcedure(Name = "ReadData")]
			IEnumerable<MockProduct> MockTestProduct();

			[StoredProcedure(Name = "ReadData")]
			IEnumerable<IMockProduct> MockTestIProduct();

			/// <summary>
			/// Same ReadData procedure, but the map sends the ID column into ProductId, since
			/// IMockProduct2 has no Id property.
			/// </summary>
			[StoredProcedure(Name = "ReadData")]
			[DbColumnMap(DbColumnName = "ID",PropertyName="ProductId")]
			IEnumerable<IMockProduct2> MockTestIProduct2();
		}

		[Test]
		public void Test_Product_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				IEnumerable<MockProduct> result = c.Execute.MockTestProduct();
				List<MockProduct> l = new List<MockProduct>(result);
				// ReadData is expected to return five rows; the same count is asserted for all
				// three ReadData mappings.
				Assert.AreEqual(5, l.Count);
			}
		}

		/// <summary>
		/// Id and CreateDate have only getters, so the objects in the result come from the call,
		/// not from the test.
		/// </summary>
		public interface IMockProduct
		{
			int Id { get; }
			string Name { get; set; }
			DateTime CreateDate { get; }
			DateTime? ModifyDate { get; set; }
		}

		[Test]
		public void Test_IProduct_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				IEnumerable<IMockProduct> result = c.Execute.MockTestIProduct();
				List<IMockProduct> l = new List<IMockProduct>(result);
				Assert.AreEqual(5, l.Count);
			}
		}

		public interface IMockProduct2
		{
			int ProductId { get; }
			string Name { get; set; }
			DateTime CreateDate { get; }
			DateTime? ModifyDate { get; set; }
		}

		[Test]
		public void Test_IProductWithMap_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				IEnumerable<IMockProduct2> result = c.Execute.MockTestIProduct2();
				List<IMockProduct2> l = new List<IMockProduct2>(result);
				Assert.AreEqual(5, l.Count);
			}
		}

		[Test]
		public void Test_int_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				var testValue = 55;
				int outValue = 0;
				IEnumerable<int> result = c.Execute.MockTestOutInt(out outValue, testValue);

				foreach (var item in result)
				{
					// testValue++ compares and then increments: with input 55 the first row must
					// be 55, the second 56, and so on.
					Assert.AreEqual(testValue++, item);
				}
			}
		}

		[Test]
		public void Test_EmptyResultThenNextCall_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				// Reading a result with no rows to its end must release the reader, or the next
				// call on the same context finds the connection still in use.
				List<bool> empty = new List<bool>(c.Execute.MockTestScalarBool(true, true));
				Assert.AreEqual(0, empty.Count);

				int outValue = 0;
				List<int> l = new List<int>(c.Execute.MockTestOutInt(out outValue, 9));
				// The first row equals the input, 9, the same pattern Test_int_Test checks.
				Assert.AreEqual(9, l[0]);
			}
		}

		[Test]
		public void Test_string_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				var testValue = "Input Test String";
				var resultSetCount = 1;

				string outValue;
				IEnumerable<string> result = c.Execute.MockTestOutString(testValue, out outValue);
				var resultCount = 0;
				foreach (var item in result)
				{
					Assert.AreEqual(testValue, item);
					resultCount++;
				}

				Assert.AreEqual(resultSetCount, resultCount);

				// A NULL row is read as a null string.
				CollectionAssert.AreEqual(new string[] { null }, new List<string>(c.Execute.MockTestOutString(null, out outValue)));
			}
		}

		[Test]
		public void Test_2ResultsOfStrings_Test()
		{
			using (DatabaseContext<IMock> c = new DatabaseContext<IMock>())
			{
				var testValue1 = "Input Test String #1";
				var testValue2 = "Input Test String #2";
				var resultSetCount = 2;
				var recordCount = 1;

				ResultSet<string> result = c.Execute.MockTest2ResultsOfStrings(testValue1, testValue2);
				var resultCount = 0;

				string testValue = testValue1;
				// Walks the chain until Next returns null. Pass one checks one row holding the #1
				// string; Next moves to the second set and testValue switches to #2. Pass two
				// checks one #2 row, and the following Next ends the loop with resultCount at 2.
				while (result != null)
				{
					resultCount++;
					var countRecords = 0;
					foreach (string item in result.Records)
					{
						Assert.AreEqual(testValue, item);
						countRecords++;
					}
					Assert.AreEqual(recordCount, countRecords);

					result = result.Next<string>();
					testValue = testValue2;
				}
				Assert.AreEqual(resultSetCount, resultCount);
			}
		}

	}
}
