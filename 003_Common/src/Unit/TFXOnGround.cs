namespace Common.Unit
{
    /// <summary>
    /// Values of TWeaponSplash.FXOnGround: an FX id, or ENone when no FX is played on the ground.
    /// </summary>
    public class TFXOnGround
    {
        public const int ENone = 0;
    }
}
