using System;
using System.Collections.Generic;

/// <summary>
/// A new record which is edited gets an XId of int.Minvalue. When this editable is created, then its XId is set to the
/// id, to check whether two editables are equal and so on. A editable can be identified with xid.
/// </summary>
public abstract class Editable : IComparable {
  private Dictionary<string, string> _Changes;
  public abstract IManagerSaveable ManagerSaveable {
    get;
  }

  public abstract int XId {
    get;
    set;
  }

  public abstract int Id {
    get;
    set;
  }

  public Dictionary<string, string> Changes {
    get {
      return _Changes;
    }
  }

  public Editable () {
    _Changes = new Dictionary<string, string> ();
  }

  public void Create () {
    ManagerSaveable.Create (this);
    // XId follows Id only after the manager call, and then the recorded changes are dropped.
    XId = Id;
    _Changes.Clear ();
  }

  public void Save () {
    // An Id of int.MinValue marks a record not yet stored, so it goes through Create instead.
    if (Id == int.MinValue) {
      Create ();
    }
    else {
      ManagerSaveable.Save (this);
      XId = Id;
      _Changes.Clear ();
    }
  }

  protected void ChangeValue (string key, string newValue) {
    // A later change to the same key replaces the earlier value.
    _Changes [key] = newValue;
  }

  public void Delete () {
    ManagerSaveable.Delete (this);
  }

  public int CompareTo (object obj) {
    return ToString ().CompareTo (obj.ToString ());
  }
}
