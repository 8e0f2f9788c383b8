/*
 * Bundles one user's data: login and id, admin and dev flags, root directory, group memberships,
 * Facebook link, message timing and tracking switches, saved configuration, locked campaign maps
 * and an optional info list. Several fields carry IsNullAuthorized alongside IsMandatory, and most
 * of those also say OrNull in their name.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Local user data.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMsgStructUserDetail: TSuper
    {
        [ODXPropertyOrField(IsMandatory=true)]
        public string Login;

        [ODXPropertyOrField(IsMandatory=true)]
        public int UserId;

        [ODXPropertyOrField(IsMandatory=true)]
        public string AuthenticationData;

        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsAdmin;

        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsDev;

        [ODXPropertyOrField(IsMandatory=true)]
        public int RootDirectoryId;

        /// <summary>
        /// Each entry is a TMsgStructUserGroupMembership giving group id, name, root directory and
        /// master/companion flags.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public TList<TMsgStructUserGroupMembership> GroupList;

		[ODXPropertyOrField(IsMandatory=true, IsNullAuthorized=true)]
		public TSuper KeyboardShortcutsOrNull;

        [ODXPropertyOrField(IsMandatory=true, IsNullAuthorized=true)]
        public string IdFacebookOrNull;

		[ODXPropertyOrField(IsMandatory=true)]
		public double FireMessageInterval;

		[ODXPropertyOrField(IsMandatory=true)]
		public bool SendTrackingInfo;

		[ODXPropertyOrField(IsMandatory=true)]
		public bool IsSimulatedLogin;

        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsFacebookLogin;

        /// <summary>
        /// Same TMsgStructUserConfig type that TMessageSaveUserConfig sends, holding unlocked
        /// avatars, tutorial flags and language.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true, IsNullAuthorized=true)]
        public TMsgStructUserConfig MsgStructUserConfigOrNull;

        [ODXPropertyOrField(IsMandatory=true, IsNullAuthorized=true)]
        public TList<int> LockedCampaignMapList;

		/// <summary>
		/// Would you mind sending error info, like server authentication failure.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public bool SendAssertInfo;

		/// <summary>
		/// Entries may be any TMsgStructInfo subclass, such as the text-to-translate variants with
		/// or without a date; each renders through its GetDoc override.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false, IsNullAuthorized=true)]
		public TList<TMsgStructInfo> InfoList;

        /// <summary>
        /// If set to true, pops up a user creation scene.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public bool IsFirstLogin;
    }
}
