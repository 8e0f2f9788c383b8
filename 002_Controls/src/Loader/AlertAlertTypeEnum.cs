namespace Loader
{
    /// <summary>
    /// Values of TMsgStructAlert.AlertTypeId.
    /// </summary>
    public static class AlertAlertTypeEnum
    {
        /// <summary>
        /// A new release is coming at UtcDateTimeInMessage.
        /// </summary>
        public const int NewRelease = 1;
    }
}
