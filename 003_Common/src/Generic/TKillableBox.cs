/*
 * Holds one value of any type as a TKillable object.
 */
namespace Common.Generic
{
  public class TKillableBox<T> : TKillable
  {
    public T Item;
    //==========
    public TKillableBox(T t)
    {
      Item = t;
    }
  }
}
