using Common.Avatar;
using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.User
{
    /// <summary>
    /// Smallest information possible.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public class TMsgStructAchievementSimple
        : TSuper
    {
        /// <summary>
        /// Id of achievement in campaign.
        /// </summary>
        [ODXConstraintIsIntPositiveOrZero(Tip = "Id", IsReadOnly = true)]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Id;

        /// <summary>
        /// Flag is the achievement in production (i.e. can users gain this achievement).
        /// </summary>
        [ODXConstraintIsBoolean(Tip = "Is in production?")]
        [ODXPropertyOrField(IsMandatory = true)]
        public bool IsInProd;

        /// <summary>
        /// Details of achievement (name, icon, etc.)
        /// </summary>
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Achievement details")]
        [ODXPropertyOrField(IsMandatory = true)]
        public TAchievement Achievement;

        /// <summary>
        /// Diamond earned for this daily achievement process.
        /// </summary>
        [ODXConstraintIsIntStrictlyPositive(Tip = "Diamond won when achievement is completed.")]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Diamond;
    }

	/// <summary>
	/// Contain campaign achievements.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMsgStructAchievement: TMsgStructAchievementSimple
	{

		/// <summary>
		/// Position of the achievement icon.
		/// </summary>
        [ODXConstraintIsIntPositiveOrZero(Tip = "X position")]
        [ODXPropertyOrField(IsMandatory=true)]
		public int X;

		/// <summary>
		/// Y uses the same non-negative rule as X; its tip text still reads "X position".
		/// </summary>
		[ODXConstraintIsIntPositiveOrZero(Tip = "X position")]
        [ODXPropertyOrField(IsMandatory=true)]
		public int Y;

		/// <summary>
		/// Name will be translated.
		/// </summary>
        [ODXConstraintIsStringNotNull(Tip = "Name to be translated")]
        [ODXPropertyOrField(IsMandatory=true)]
		public string Name;

		/// <summary>
		/// This is the ID of image (ModAdmin).
		/// </summary>
        [ODXConstraintIsImage(Tip = "Icon")]
        [ODXPropertyOrField(IsMandatory=true)]
		public int Icon;
	}
}
