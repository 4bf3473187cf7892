/*
 * Serializable data class that implements IMockProduct with four virtual properties, each a plain
 * get/set over its own private backing field, with no validation or side effects.
 */
using System;
using nUnit.ReturnResultSetTests;

[Serializable]
public class IMockProduct_35b2b49a_ecae_45e4_acd4_6198063f83ab : IMockProduct
{
  private int _Id;
  public virtual int Id
  {
    get
    {
      return _Id;
    }
    set
    {
      _Id = value;
    }
  }
  private string _Name;
  public virtual string Name
  {
    get
    {
      return _Name;
    }
    set
    {
      _Name = value;
    }
  }
  private DateTime _CreateDate;
  public virtual DateTime CreateDate
  {
    get
    {
      return _CreateDate;
    }
    set
    {
      _CreateDate = value;
    }
  }
  /// <summary>
  /// Nullable, unlike CreateDate, so a product can have no modification date; it stays null until
  /// set.
  /// </summary>
  private DateTime? _ModifyDate;
  public virtual DateTime? ModifyDate
  {
    get
    {
      return _ModifyDate;
    }
    set
    {
      _ModifyDate = value;
    }
  }
}
