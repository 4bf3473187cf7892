/*
 * Checks methods that return rows rather than single values. IMock declares methods that return
 * IEnumerable of a scalar, a class or an interface, and one that returns ResultSet<string>, which
 * chains to later result sets through Next<T>(). Each test opens its own DatabaseContext, calls
 * through ctx.Execute and checks either the row count or each row's value. Three methods share the
 * Name "ReadData" and differ only in the element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimplifiedDA;
using nUnit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace nUnit
{
    [TestClass]
    public class ReturnResultSetTests
    {
        public class MockProduct
        {
            private int _Id;
            private string _name;
            private DateTime _createDate;
            private DateTime? _modifyDate;

            public int Id { get { return _Id; } set { _Id = value; } }
            public string Name { get { return _name; } set { _name = value; } }
            public DateTime CreateDate { get { return _createDate; } set { _createDate = value; } }
            public DateTime? ModifyDate { get { return _modifyDate; } set { _modifyDate = value; } }
            /// <summary>
            /// OtherValues has no setter and returns a new empty list on every read.
            /// </summary>
            public List<int> OtherValues { get { return new List<int> {}; } }
        }
        /// <summary>
        /// Id and CreateDate have only getters, while Name and ModifyDate have both; the test over
        /// this type checks only the row count.
        /// </summary>
        public interface IMockProduct
        {
            int Id { get; }
            string Name { get; set; }
            DateTime CreateDate { get; }
            DateTime? ModifyDate { get; set; }
        }
        public interface IMockProduct2
        {
            int ProductId { get; }
            string Name { get; set; }
            DateTime CreateDate { get; }
            DateTime? ModifyDate { get; set; }
        }
		[ConnectionName(ConnectionName = "TestConnection")]
        public interface IMock
        {
            /// <summary>
            /// The out parameter comes before the input here, the reverse of the order in the
            /// out-parameter tests.
            /// </summary>
            IEnumerable<int> MockTestOutInt(out int outValue, int inValue);
            IEnumerable<string> MockTestOutString(string inValue, out string outValue);
            ResultSet<string> MockTest2ResultsOfStrings(string inValue1, string inValue2);

            [StoredProcedure(Name = "ReadData")]
            IEnumerable<MockProduct> MockTestProduct();

            [StoredProcedure(Name = "ReadData")]
            IEnumerable<IMockProduct> MockTestIProduct();

            /// <summary>
            /// IMockProduct2 names its key ProductId rather than Id; this attribute pairs the
            /// column name ID with that property.
            /// </summary>
            [StoredProcedure(Name = "ReadData")]
            [DbColumnMap(DbColumnName = "ID", PropertyName = "ProductId")]
            IEnumerable<IMockProduct2> MockTestIProduct2();
        }

        [TestMethod]
        public void Test_Product_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                IEnumerable<MockProduct> results = ctx.Execute.MockTestProduct();

                // Copying into a List enumerates the whole sequence, so Count covers every row
                // returned.
                List<MockProduct> prodList = new List<MockProduct>(results);

                Assert.AreEqual(5, prodList.Count);
            }
        }

        [TestMethod]
        public void Test_IProduct_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                IEnumerable<IMockProduct> results = ctx.Execute.MockTestIProduct();

                List<IMockProduct> prodList = new List<IMockProduct>(results);

                Assert.AreEqual(5, prodList.Count);
            }
        }

        [TestMethod]
        public void Test_IProductWithMap_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                IEnumerable<IMockProduct2> results = ctx.Execute.MockTestIProduct2();

                List<IMockProduct2> prodList = new List<IMockProduct2>(results);

                Assert.AreEqual(5, prodList.Count);
            }
        }

        [TestMethod]
        public void Test_int_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                int valueToReturn = 55;
                int outValue = 0;

                IEnumerable<int> results = ctx.Execute.MockTestOutInt(out outValue, valueToReturn);

                foreach (int result in results)
                {
                    // Post-increment sets the expected values: the first row must be 55, the next
                    // 56, and so on; an empty sequence passes without any assertion.
                    Assert.AreEqual(valueToReturn++, result);
                }
            }
        }

        [TestMethod]
        public void Test_string_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                const string inputString = "Input Test String";
                const int expectedResults = 1;
                string outputString;
                IEnumerable<string> results = ctx.Execute.MockTestOutString(inputString, out outputString);
                int resultCount = 0;
                foreach (string result in results)
                {
                    Assert.AreEqual(inputString, result);
                    resultCount++;
                }
                // Exactly one row must come back, and it must equal the input string.
                Assert.AreEqual(expectedResults, resultCount);
            }
        }

        [TestMethod]
        public void Test_2ResultsOfStrings_Test()
        {
            using (DatabaseContext<IMock> ctx = new DatabaseContext<IMock>())
            {
                const string inputString1 = "Input Test String #1";
                const string inputString2 = "Input Test String #2";
                const int expectedResultSets = 2;
                const int expectedResults = 1;
                ResultSet<string> results = ctx.Execute.MockTest2ResultsOfStrings(inputString1, inputString2);
                int resultSetCount = 0;
                String expectedString = inputString1;
                // A null ResultSet ends the loop; each pass counts one set, checks its records,
                // and then moves on with Next<String>(). The first set is compared with
                // inputString1; after that expectedString becomes inputString2 for every later
                // set, and exactly two sets are required.
                while(results != null)
                {
                    resultSetCount++;
                    int resultCount = 0;
                    foreach (string result in results.Records)
                    {
                        Assert.AreEqual(expectedString, result);
                        resultCount++;
                    }
                    Assert.AreEqual(expectedResults, resultCount);
                    results = results.Next<String>();
                    expectedString = inputString2;
                }
                Assert.AreEqual(expectedResultSets, resultSetCount);
            }
        }
    }
}
