/*
 * Represents a player by a name fixed at construction and a TPeople reference that callers can set
 * or replace at any time.
 */
using Common.Unit;


namespace Common.Player
{
    public class TPlayer : TSuper
    {
        private string m_Name;
        public string Name { get { return m_Name; } }

        private TPeople m_People;
        public TPeople People { get { return m_People; } set { m_People = value; } }


        public TPlayer(string name)
        {
            m_Name = name;            
        }
    }
}
