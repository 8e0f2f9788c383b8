using Common.ODX;

namespace Game.Tests
{
    /// <summary>
    /// The one TODX of the test run, registered as SPageStart registers it: the program has one,
    /// and the pooled fast serializers keep the TODX that was current when they were made.
    /// </summary>
    internal static class TGameODX
    {
        private static TODX m_ODX;

        public static TODX Get()
        {
            lock (typeof(TGameODX))
            {
                if (m_ODX == null)
                {
                    m_ODX = new TODX(new TODXDatabase(), Loader.TLoggerUnity.GetSingleton());
                    Common.RegisterCommon.RegisterAll(m_ODX);
                    Message.RegisterMessage.RegisterAll(m_ODX);
                    Client.RegisterClient.RegisterAll(m_ODX);
                    UnitTemplate.RegisterUnitTemplate.RegisterAll(m_ODX);
                    UnitTemplate.RegisterUnitTemplate.CreateGlobalObjects(m_ODX);
                    Player.RegisterPlayer.RegisterAll(m_ODX);
                }
                return m_ODX;
            }
        }
    }
}
