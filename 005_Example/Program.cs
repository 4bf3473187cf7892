using System;
using System.Collections.Generic;
using SimplifiedDA;

namespace Example
{
	/// <summary>
	/// Each method runs the stored procedure of the same name, or the one its StoredProcedure
	/// attribute names, from db/schema.sql.
	/// </summary>
	[ConnectionName(ConnectionName = "ExampleConnection")]
	public interface IExample
	{
		void MockTestOutString(string inValue, out string outValue);

		[StoredProcedure(Name = "ReadData")]
		IEnumerable<IProduct> ReadProducts();

		ResultSet<string> MockTest2ResultsOfStrings(string inValue1, string inValue2);
	}

	/// <summary>
	/// The library emits a class for this interface and fills one per row.
	/// </summary>
	public interface IProduct
	{
		int Id { get; }
		string Name { get; }
		DateTime CreateDate { get; }
		DateTime? ModifyDate { get; }
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			using (DatabaseContext<IExample> c = new DatabaseContext<IExample>())
			{
				string outValue;
				c.Execute.MockTestOutString(string.Join(" ", args), out outValue);
				Console.WriteLine("MockTestOutString: " + outValue);

				Console.WriteLine("ReadData:");
				foreach (IProduct product in c.Execute.ReadProducts())
				{
					Console.WriteLine("  {0} {1} created {2:yyyy-MM-dd} modified {3:yyyy-MM-dd}", product.Id, product.Name, product.CreateDate, product.ModifyDate);
				}

				Console.WriteLine("MockTest2ResultsOfStrings:");
				ResultSet<string> result = c.Execute.MockTest2ResultsOfStrings("first set", "second set");
				while (result != null)
				{
					foreach (string item in result.Records)
					{
						Console.WriteLine("  " + item);
					}
					result = result.Next<string>();
				}
			}
		}
	}
}
