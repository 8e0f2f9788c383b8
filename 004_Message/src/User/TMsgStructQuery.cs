/*
 * Pairs a numeric query id with its name and titles, the entry type returned in
 * TMessageGetQueryList.QueryList.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// ID/Query title.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public class TMsgStructQuery : TSuper
    {
        [ODXPropertyOrField(IsMandatory = true)]
        public int Id;

        [ODXPropertyOrField(IsMandatory = true)]
        public string Name;

        [ODXPropertyOrField(IsMandatory = true)]
        public string Titles;

        public TMsgStructQuery()
        {
        }

        /// <summary>
        /// The title argument is stored in the Titles field; the empty constructor leaves Id zero
        /// and both strings null.
        /// </summary>
        public TMsgStructQuery(int id, string name, string title)
        {
            Id = id;
            Name = name;
            Titles = title;
        }
    }
}
