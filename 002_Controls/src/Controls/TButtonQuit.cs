/*
 * Two in-game controls. The first is a close button that asks for confirmation and then abandons
 * the current game. The second is a minimap that stacks a black backdrop, the map image, the
 * fog-of-war texture and dots for the units the player can see. The quit path goes from Draw
 * through a yes/no dialog to OnConfirm. OnConfirm sends an end-of-game command for the player's
 * people, blacks out the scene and pops the modal. The minimap builds its unit texture once in the
 * constructor and destroys it in OnRemove.
 */
using Common.CommandProtocol;
using Common.Unit;
using Controls.Help;
using Loader;
using Message.Ressource;
using Player;

namespace Controls
{
  public class TButtonQuitInGame : TControl
  {
    private TModal m_Modal;

    #region METHODS
    public TButtonQuitInGame(UnityEngine.Rect rect, TModal modal)
      : base(rect)
    {
      m_Modal = modal;
    }

    protected override void OnGUI()
    {
      Draw(MyRect, m_Modal);
    }

    public static void Draw(UnityEngine.Rect rectWindow, TModal modal)
    {
      // A square button near the top edge, shifted sideways by TButtonRankings.DecalNotKongregate.
      UnityEngine.Rect quitRect = InGameGUI.THelperRect.SubSquare2(rectWindow, 0.335f + TButtonRankings.DecalNotKongregate(), 0.005f, 0.065f, 1f);
      if (InGameGUI.THelperGUI.Button(quitRect, TConst.GetSingleton().Image.InGameGUI.CloseIcon))
      {
        {
          // The dialog reports the answer through the lambda, which captures modal so OnConfirm
          // knows which modal to pop.
          new TYesNoDialog(TScene.CurrentScene, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to quit?"), false, 0, false, "OK", "Cancel", b => OnConfirm(b, modal));
        }
      }
    }

    private static void OnConfirm(bool isYes, TModal modal)
    {
      if (isYes)
      {
        var sceneWorld = (modal.Scene as TSceneWorld);
        var world = sceneWorld.WorldSlave;
        var people = world.GetPeopleFromId(world.WorldClientData.PeopleId);
        // Marks the game as abandoned by the player's own people and reports the scheduler's
        // elapsed game time.
        TCommandEndOfGame endOfGameCommand = new TCommandEndOfGame();
        endOfGameCommand.EndedGamePeopleId = people.Id;
        endOfGameCommand.IsAbandon = true;
        endOfGameCommand.TotalGameTimeInSeconds = world.Scheduler.GameTimeInSeconds;
        sceneWorld.SendAIRequest(endOfGameCommand);
        sceneWorld.IsBlack = true;
        sceneWorld.PopModal(modal);
      }
    }

    #endregion
  }

  public partial class TDynamicMinimap : TControl
  {
    public readonly TSceneWorld Scene;
    private UnityEngine.Texture2D m_Texture2D;

    #region METHODS
    public TDynamicMinimap(UnityEngine.Rect rect, TSceneWorld scene)
      : base(rect)
    {
      Scene = scene;
      PrepareImageUnits();
    }

    /// <summary>
    /// Draws the units the player can see into m_Texture2D, one dot of their people's colour each,
    /// at their place on the map (texture rows go upwards).
    /// </summary>
    private void PrepareImageUnits()
    {
      // The texture is square, and its side comes from the debug config's FOWGranularity.
      int size = InGameDebug.TDebugConfig.GetSingleton().FOWGranularity();
      m_Texture2D = Canvas.THelperUnity.CreateTexture(size, size);
      Common.Geom.TVector2D worldSize = Scene.WorldSlave.Size;
      foreach (Common.Unit.TUnit unit in Scene.WorldSlave.UnitList)
      {
        if (unit.UnitClientData != null && unit.UnitClientData.IsVisibleForPlayer(true))
        {
          // Scales world position to texels. Example: size 64 and world width 200 put X 100 in
          // column 32. Y is flipped, so world Y 0 lands on row 63.
          int x = (int)(unit.Position2D.X * size / worldSize.X);
          int y = size - 1 - (int)(unit.Position2D.Y * size / worldSize.Y);
          m_Texture2D.SetPixel(x, y, Canvas.THelperUnity.ConvertColor(new Common.Geom.TColor(255, unit.People.ColorR, unit.People.ColorG, unit.People.ColorB)));
        }
      }
      // Apply uploads the SetPixel changes to the GPU texture; without it the dots would not
      // appear when drawn.
      m_Texture2D.Apply();
    }

    protected override void OnGUI()
    {
      // Layers are drawn back to front: black over the whole rect, then the minimap, the fog
      // texture and the unit dots, each inset by 20.
      var apply = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(new Common.Geom.TColor(255, 0, 0, 0));
      InGameGUI.THelperGUI.Image(MyRect, apply);
      var aa = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetMinimap(Scene.IdMapVer);
      if (aa != null)
      {
        InGameGUI.THelperGUI.Image(InGameGUI.THelperRect.Grow(MyRect, -20), aa);
      }
      if (Scene.FOWMaterial != null)
      {
        var fow = Scene.FOWMaterial.mainTexture;
        InGameGUI.THelperGUI.Image(InGameGUI.THelperRect.Grow(MyRect, -20), fow);
      }
      InGameGUI.THelperGUI.Image(InGameGUI.THelperRect.Grow(MyRect, -20), m_Texture2D);
    }
    public override void OnRemove()
    {
      base.OnRemove();
      // The texture was created by this control, so it is released when the control is removed.
      UnityEngine.GameObject.Destroy(m_Texture2D);
    }
    #endregion
  }
}
