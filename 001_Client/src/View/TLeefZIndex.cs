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
    ScenarioTip,
    // The names below are placed by THelperLeef.ZIndex, not by their order: most share the layer
    // of a member above, INFINITE lies under the ground and OVER above the movers.
    INFINITE,
    BACKGROUND_0,
    Sticker,
    StickerLow,
    StickerMedium,
    StickerHigh,
    StickerUI,
    FootprintShadow,
    UnitStatik,
    UnitShadow,
    SelectionCircle,
    CLOTHING_PLUS,
    UnitSign,
    BUILDING,
    OVER,
    ProjectileFX,
    LifeBar,
    Particle2D,
    TowerCaption,
    TileCenterBasedSorting0,
    Scenario
  }
}
