/*
 * Script command that, when run once, passes GameSpeed to the world scheduler. If SetLogScript was
 * called beforehand with a log, it then logs the new value at level 0.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Interface;
using Common.ODX;
using Common.World;


namespace UnitTemplate.CommandScript
{
  #region TCommandSetGameSpeed
 
  [ODXDoc(Name = "Set Game Speed", Tip = "Set game speed.")]
  public class TCommandSetGameSpeed : TCommandAtomic, IScriptCommand
  {
    /// <summary>
    /// The editor constraint keeps the value between 0.1 and 10.0. ExecuteAtomic does no range
    /// check of its own.
    /// </summary>
    [ODXConstraintIsDoubleBorne(Tip = "Game Speed (default is 1).", Min = 0.1, Max = 10.0)]
    [ODX]
    public double GameSpeed;
    
    #region Private Fields
    ILog m_LogScriptOrNull;
    #endregion

    #region Public Methods
    public void SetLogScript(ILog logScriptOrNull)
    {
      m_LogScriptOrNull = logScriptOrNull;
    }

    public override void ExecuteAtomic(IContextGetter contextGetter)
    {
      base.ExecuteAtomic(contextGetter);
      
      contextGetter.World.Scheduler.SetGameSpeed(GameSpeed);
      
      if (m_LogScriptOrNull != null)
      {
        // The message goes in as a delegate, so the string is built only if the log calls it.
        m_LogScriptOrNull.Log(0, delegate { return "Game Speed is now " + GameSpeed; });
      }
    }
    #endregion

    #region ITestCoherence
    /// <summary>
    /// Always reports valid, because the command refers to nothing in the world that could be
    /// missing.
    /// </summary>
    public bool IsValid(TWorld world, out string error)
    {
      error = null;
      return true;
    }
    #endregion ITestCoherence
  }
  #endregion TCommandSetGameSpeed
}
