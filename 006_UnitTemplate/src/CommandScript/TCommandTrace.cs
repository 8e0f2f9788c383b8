/*
 * Script command that, when run, writes Text to the script log at the chosen level. If no log was
 * supplied through SetLogScript, it does nothing.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Interface;
using Common.ODX;
using Common.World;


namespace UnitTemplate.CommandScript
{
  #region TCommandTrace
  [ODXDoc(Name = "Trace", Tip = "Displays a trace in test mode.")]
  public class TCommandTrace : TCommandAtomic, IScriptCommand
  {
    [ODXConstraintIsStringNotNull(Tip = "Information to display.")]
    [ODX]
    public string Text;

    [ODX]
    [ODXConstraintIsIntBorne(Min = 0, Max = 2, Tip = "Log Level.")]
    public int LogLevel;

    #region Private Fields
    ILog m_LogScriptOrNull;
    #endregion

    #region ITestCoherence
    /// <summary>
    /// Always valid, since the command refers to nothing in the world.
    /// </summary>
    public bool IsValid(TWorld world, out string error)
    {
      error = null;
      return true;
    }
    #endregion ITestCoherence

    #region IScriptCommand
    public void SetLogScript(ILog logScriptOrNull)
    {
      m_LogScriptOrNull = logScriptOrNull;
    }

    public override void ExecuteAtomic(IContextGetter contextGetter)
    {
      base.ExecuteAtomic(contextGetter);
      
      // Without a log the trace is dropped silently.
      if (m_LogScriptOrNull != null)
      {
        m_LogScriptOrNull.Log(LogLevel, delegate { return Text; });
      }
    }
    #endregion IScriptCommand
  }
  #endregion TCommandTrace
}
