/*
 * Ref-parameter counterpart of the out-value proxy. Each method puts both the input and the
 * caller's current ref value into the two-slot array before calling
 * StoredProceduresExecutor.Execute with void as the result type. Afterwards it copies slot 1 back
 * into the ref argument, so the value goes in and comes back out. Cast failures are wrapped in an
 * InvalidCastException that names the parameter.
 */
using System;
using System.Xml;
using SimplifiedDA;
using nUnit.RefParameterTests;

public class StoredProceduresProxy_70a2a8df_52d0_494f_8c5f_5b980409c263 : IMockRefValues
{
  private IDatabaseContext _context;

  public StoredProceduresProxy_70a2a8df_52d0_494f_8c5f_5b980409c263(IDatabaseContext context)
  {
    _context = context;
  }

  public virtual void MockTestRefString(string inValue, ref string outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;
    // Unlike the out-only proxy, the incoming value is sent. If slot 1 is unchanged after the
    // call, a caller passing "a" gets "a" back.
    parameters[1] = outValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestRefString", typeof (void));

    try
    {
      outValue = (string) parameters[1];
    }
    catch (InvalidCastException exc)
    {
      throw new InvalidCastException("Unable to cast 'outValue' parameter. See Inner Exception for more details.", exc);
    }
    catch (NullReferenceException)
    {
    }
  }

  public virtual void MockTestRefByteArray(byte[] inValue, ref byte[] outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;
    // A null array is placed in slot 1 as null, and a null slot casts back to null without error.
    parameters[1] = outValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestRefByteArray", typeof (void));

    try
    {
      outValue = (byte[]) parameters[1];
    }
    catch (InvalidCastException exc)
    {
      throw new InvalidCastException("Unable to cast 'outValue' parameter. See Inner Exception for more details.", exc);
    }
    catch (NullReferenceException)
    {
    }
  }

  public virtual void MockTestRefXml(XmlNode inValue, ref XmlNode outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;
    parameters[1] = outValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestRefXml", typeof (void));

    try
    {
      // XmlNode is a reference type, so the caller receives whatever node object slot 1 holds, not
      // a copy.
      outValue = (XmlNode) parameters[1];
    }
    catch (InvalidCastException exc)
    {
      throw new InvalidCastException("Unable to cast 'outValue' parameter. See Inner Exception for more details.", exc);
    }
    catch (NullReferenceException)
    {
    }
  }
}
