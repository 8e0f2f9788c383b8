namespace Common.Geom
{
    /// <summary>
    /// A mobile whose ZIndex is fixed when it is created.
    /// </summary>
    public class TMobileWithZIndex : TMobile
    {
        readonly int m_ZIndex;

        public TMobileWithZIndex(int zIndex)
        {
            m_ZIndex = zIndex;
        }

        public override int ZIndex
        {
            get { return m_ZIndex; }
        }
    }
}
