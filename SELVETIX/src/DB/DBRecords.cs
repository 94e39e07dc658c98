/*
 * Three small timestamped record types: PenData carries a measured value with an error code, while
 * SetData and ReleData carry an on/off state. Each orders itself by DT through IComparable, so
 * sorting a list of them puts the records in time order. Each also renders its fields as
 * single-quoted, comma-separated text.
 */
namespace DB
{

  public class PenData : System.IComparable
  {
    public System.DateTime DT;
    public double Value;
    public byte Error;
    
    /// <summary>
    /// Maps the Error byte to a short display label. 0 gives an empty string, codes 1, 3, 99 and
    /// 183 each have their own label, and any other code gets the generic error label.
    /// </summary>
    public string GetError()
    {
      switch(Error)
      {
        case 0: return "";
        case 1: return "-AL-";
        case 3: return "Обрыв";
        case 99: return "Связь";
        case 183: return "----------------";
        default: return "Ошибка";
      }
    }
    
    public PenData(System.DateTime DT, double Value, byte Error)
    {
      this.DT = DT;
      this.Value = Value;
      this.Error = Error;
    }
    
    public override string ToString()
    {
      // The date and number text follow the current culture, so the decimal separator in Value can
      // differ between machines.
      return "'" + DT.ToString() + "','" + Value.ToString() + "','" + Error.ToString() + "'";
    }

    /// <summary>
    /// Compares by DT only. An argument of another type, including null, compares as equal.
    /// </summary>
    public int CompareTo(object rhs)
    {
      if(rhs is PenData) 
      {
        PenData p = (PenData) rhs;
        if(DT < p.DT)
          return -1;
        if(DT > p.DT)
          return 1;
        return 0;
      }
      return 0;
    }
  }
  public class SetData : System.IComparable
  {
    public System.DateTime DT;    
    public bool State;

    public SetData(System.DateTime DT, bool State)
    {

      this.DT = DT;
      this.State = State;
    }
    
    public override string ToString()
    {
      // State is written as 1 or 0 rather than True or False.
      return "'" + DT.ToString() + "','" + System.Convert.ToByte(State).ToString () + "'";
    }
    public int CompareTo(object rhs)
    {
      if(rhs is SetData) 
      {
        SetData p = (SetData) rhs;
        if(DT < p.DT)
          return -1;
        if(DT > p.DT)
          return 1;
        return 0;
      }
      return 0;
    }
  }
  public class ReleData : System.IComparable
  {
    public System.DateTime DT;
    public bool State;
    
    public ReleData(System.DateTime DT, bool State)
    {
      this.DT = DT;
      this.State = State;
    }
    
    public override string ToString()
    {
      return "'" + DT.ToString() + "','" + System.Convert.ToByte(State).ToString () + "'";
    }
    public int CompareTo(object rhs)
    {
      if(rhs is ReleData) 
      {
        ReleData p = (ReleData) rhs;
        if(DT < p.DT)
          return -1;
        if(DT > p.DT)
          return 1;
        return 0;
      }
      return 0;
    }
  }
}
