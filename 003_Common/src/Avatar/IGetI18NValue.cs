namespace Common.Avatar
{
    /// <summary>
    /// GetI18NValue takes either a numeric key or a string key; args fill the placeholders in the
    /// text.
    /// </summary>
    public interface IGetI18NValue
    {
        string GetI18NValue(int id18nKey, params object[] args);
        string GetI18NValue(bool isFromCode, string i18nKey, params object[] args);

        /// <summary>
        /// May be null during tests
        /// </summary>
        TAvatarStaticInfo GetCurrentAvatarStaticInfoOrNull();
    }
}
