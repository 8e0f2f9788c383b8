namespace Client.View {
  /// <summary>
  /// Drawing layers in declaration order; later members are meant to draw on top, so reordering
  /// changes the layering.
  /// </summary>
  public enum TLeefZIndex {
    Ground,
    Sticker0,
    Sticker1,
    Sticker2,
    Sticker3,
    Sticker4,
    Scenery,
    CacheScenery,
    ShadowScenery,
    ShadowUnit,
    SelectionUnit,
    UnitBar,
    Cadaver,
    ArtifactOnGround,
    Mover,
    Projectile,
    DebugGridOnGround,
    SelectionMark,
    FX,
    SelectionRectangle,
    Text,
    FogOfWar,
    MouseCursor,
    ScenarioTip
  }
}
