/*
 * Implements IMockRefValues by calling StoredProceduresExecutor.Execute with the stored context,
 * the method name as the procedure name, and the declared return type. The executor's result is
 * cast straight to that type and returned. Only MockTestOutString also reads slot 1 back into a
 * ref argument. The other methods pass inputs only, or nothing.
 */
using System;
using System.Collections.Generic;
using SimplifiedDA;
using nUnit.ReturnResultSetTests;

public class StoredProceduresProxy_50239819_831b_4db1_8c5b_4f3059b25fc9 : IMockRefValues
{
  private IDatabaseContext _context;

  public StoredProceduresProxy_50239819_831b_4db1_8c5b_4f3059b25fc9(IDatabaseContext context)
  {
    _context = context;
  }

  public virtual IEnumerable<string> MockTestOutString(string inValue, ref string outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;

    // The cast sits outside the try, so an executor result of another type throws a plain
    // InvalidCastException before outValue is touched.
    IEnumerable<string> results = (IEnumerable<string>) StoredProceduresExecutor.Execute(_context, parameters, "MockTestOutString", typeof (IEnumerable<string>));

    try
    {
      // Copied after results is assigned. If this cast fails, results is discarded and the wrapped
      // exception propagates.
      outValue = (string) parameters[1];
    }
    catch (InvalidCastException exc)
    {
      throw new InvalidCastException("Unable to cast 'outValue' parameter. See Inner Exception for more details.", exc);
    }
    catch (NullReferenceException)
    {
    }

    return results;
  }

  public virtual ResultSet<string> MockTest2ResultsOfStrings(string inValue, string inValue2)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;
    // Both slots hold inputs here, and nothing is read back from the array after the call.
    parameters[1] = inValue2;

    ResultSet<string> result = (ResultSet<string>) StoredProceduresExecutor.Execute(_context, parameters, "MockTest2ResultsOfStrings", typeof (ResultSet<string>));

    return result;
  }

  public virtual IEnumerable<MockProduct> MockTestProduct()
  {
    // An empty array makes the call with no parameters.
    object[] parameters = new object[0];

    IEnumerable<MockProduct> results = (IEnumerable<MockProduct>) StoredProceduresExecutor.Execute(_context, parameters, "MockTestProduct", typeof (IEnumerable<MockProduct>));

    return results;
  }

  public virtual IEnumerable<IMockProduct> MockTestIProduct()
  {
    object[] parameters = new object[0];

    // Same as MockTestProduct except the type passed to Execute and the cast use the interface
    // element type.
    IEnumerable<IMockProduct> results = (IEnumerable<IMockProduct>) StoredProceduresExecutor.Execute(_context, parameters, "MockTestIProduct", typeof (IEnumerable<IMockProduct>));

    return results;
  }
}
