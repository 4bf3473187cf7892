/*
 * Implements IMockOutValues by passing each call to StoredProceduresExecutor.Execute with the
 * context from the constructor, a procedure name equal to the method name, and void as the result
 * type. Each method builds a two-slot parameter array, fills only the input, and after the call
 * copies whatever slot 1 holds into the ref argument. A failed cast is rethrown as
 * InvalidCastException that names the parameter and keeps the original as its inner exception.
 */
using System;
using System.Xml;
using SimplifiedDA;
using nUnit.OutParameterTests;

public class StoredProceduresProxy_47f79d89_64c4_4c42_9ad9_538b5d59729b : IMockOutValues
{
  /// <summary>
  /// Set once in the constructor and passed to every Execute call.
  /// </summary>
  private IDatabaseContext _context;

  public StoredProceduresProxy_47f79d89_64c4_4c42_9ad9_538b5d59729b(IDatabaseContext context)
  {
    _context = context;
  }

  public virtual void MockTestOutString(string inValue, ref string outValue)
  {
    object[] parameters = new object[2];
    // Slot 1 stays null going in, so the caller's current outValue is never sent and only what is
    // in slot 1 after the call reaches the caller.
    parameters[0] = inValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestOutString", typeof (void));

    try
    {
      outValue = (string) parameters[1];
    }
    catch (InvalidCastException exc)
    {
      // For example, a non-string object in slot 1 ends up here.
      throw new InvalidCastException("Unable to cast 'outValue' parameter. See Inner Exception for more details.", exc);
    }
    catch (NullReferenceException)
    {
    }
  }

  public virtual void MockTestOutByteArray(byte[] inValue, ref byte[] outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestOutByteArray", typeof (void));

    try
    {
      // Same pattern as the string version: slot 1 is read only after Execute returns.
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

  public virtual void MockTestOutXml(XmlNode inValue, ref XmlNode outValue)
  {
    object[] parameters = new object[2];
    parameters[0] = inValue;

    StoredProceduresExecutor.Execute(_context, parameters, "MockTestOutXml", typeof (void));

    try
    {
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
