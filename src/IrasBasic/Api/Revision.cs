/*
 * Describes one revision history entry: an id, state and name, plus start and stop records that
 * each hold a timestamp and a user id as strings. No constructor assigns anything, so every field
 * is null until set.
 */
namespace IrasBasic.Api
{
  /// <summary>
  /// Start and Stop have identical members and differ only in type.
  /// </summary>
  public class Start
  {
    private string _dateTime;
    private string _userID;

    public Start()
    {
    }

    public string dateTime 
    {
      get { return (_dateTime); }
      set { _dateTime = value; }                 
    }

    public string userID 
    {
      get { return (_userID); }
      set { _userID = value; }                 
    }       
  }

  public class Stop
  {
    private string _dateTime;
    private string _userID;

    public Stop()
    {
    }

    public string dateTime 
    {
      get { return (_dateTime); }
      set { _dateTime = value; }                 
    }

    public string userID 
    {
      get { return (_userID); }
      set { _userID = value; }                 
    }       
  }

  public class RevisionHistory
  {
    private string _revisionID;
    private Start _start;
    private Stop _stop;
    private string _state;
    private string _name;

    public RevisionHistory()
    {     
    }

    public string revisionID 
    {
      get { return (_revisionID); }
      set { _revisionID = value; }                 
    }

    public Start start 
    {
      get { return (_start); }
      set { _start = value; }                 
    }

    public Stop stop 
    {
      get { return (_stop); }
      set { _stop = value; }                 
    }

    /// <summary>
    /// state is free text here, and nothing in this class restricts its values.
    /// </summary>
    public string state 
    {
      get { return (_state); }
      set { _state = value; }                 
    }

    public string name 
    {
      get { return (_name); }
      set { _name = value; }                 
    }

    /// <summary>
    /// Returns name alone, which is null until it is set.
    /// </summary>
    public override string ToString ()
    {
      return (name);
    }
  }
}
