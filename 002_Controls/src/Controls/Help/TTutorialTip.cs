/*
 * Shows tutorial hints that point at a screen area and unlock in order per page: a hint of a given
 * priority shows only after every lower priority on that page has been closed. Progress lives in a
 * static cache keyed by page and priority and backed by PlayerPrefs. A value of 0 means open, 1
 * means closed for this run only, and 2 means closed and saved. The same hint can be drawn in two
 * ways: as immediate-mode GUI queued on PostGUIList, or as a list of elements for a GUI manager.
 * Both draw a purple-framed black box with text, a close button, an outline around the target and
 * a connecting bar.
 */
using Common.Generic;
using Controls.Help;
using Loader;
using System;
using UnityEngine;

namespace Controls.Help
{
  /// <summary>
  /// As a control it stores one hint's arguments and hands them to the static OnGUI_IFN on every
  /// GUI pass.
  /// </summary>
  public class TTutorialTip : TControl
  {
    private Rect m_RectTarget;
    private string m_I18NKey;
    private string m_Page;
    private int m_Priority;
    /// <summary>
    /// An extra gate from the caller. When it is false, nothing is drawn and no progress is read or
    /// changed.
    /// </summary>
    private bool m_AdditionalConditionToDisplay;


    #region METHODS
    public TTutorialTip(Rect rect, Rect rectTarget, string i18nKey, string page, int priority, bool additionalConditionToDisplay)
      : base(rect)
    {
      m_RectTarget = rectTarget;
      m_I18NKey = i18nKey;
      m_Page = page;
      m_Priority = priority;
      m_AdditionalConditionToDisplay = additionalConditionToDisplay;
    }

    /// <summary>
    /// Lazy cache of progress values; GetValue fills each key from PlayerPrefs the first time it is
    /// asked.
    /// </summary>
    private static TDictionary<string, int> m_Dico = new TDictionary<string, int>(); // Key is page + Priority
    /// <summary>
    /// Set to true for a key once its hint has actually been drawn. ClosePriority reads it to
    /// choose between 1 and 2.
    /// </summary>
    private static TDictionary<string, bool> m_DicoDoNotShowAgain = new TDictionary<string, bool>(); // Key is page + Priority

    protected override void OnGUI()
    {
      TTutorialTip.OnGUI_IFN(m_RectTarget, m_I18NKey, m_Page, m_Priority, m_AdditionalConditionToDisplay);
    }

    /// <summary>
    /// Example: page "Map" with priority 2 gives "Map_2". The same string is the key in both
    /// dictionaries and in PlayerPrefs.
    /// </summary>
    private static string GetKeyFromPriority(string page, int priority)
    {
      string key = page + "_" + priority;
      return key;
    }
    /// <summary>
    /// On a cache miss it loads the stored integer. PlayerPrefs.GetInt returns 0 for a key that was
    /// never saved, so unseen steps count as open.
    /// </summary>
    private static int GetValue(string page, int priority)
    {
      string key = GetKeyFromPriority(page, priority);
      if (!m_Dico.ContainsKey(key))
      {
        m_Dico[key] = PlayerPrefs.GetInt(key);
      }
      return m_Dico[key];
    }
    /// <summary>
    /// A step whose hint was drawn gets 2 and is saved to disk, so it stays closed in later runs. A
    /// step closed without being drawn gets 1 in the cache only and reads as open again after a
    /// restart.
    /// </summary>
    private static void ClosePriority(string page, int priority)
    {
      string key = GetKeyFromPriority(page, priority);
      bool doNotDisplayAgain = false;
      if (m_DicoDoNotShowAgain.ContainsKey(key))
      {
        doNotDisplayAgain = m_DicoDoNotShowAgain[key];
      }
      m_Dico[key] = doNotDisplayAgain ? 2 : 1;
      if (doNotDisplayAgain)
      {
        PlayerPrefs.SetInt(key, 2);
        PlayerPrefs.Save();
      }
    }
    /// <summary>
    /// True for both 1 and 2, so a step counts as done whether or not it was saved.
    /// </summary>
    public static bool IsCancelled(string page, int priority)
    {
      return GetValue(page, priority) > 0;
    }
    /// <summary>
    /// Closes a step only when it is the current one, meaning every lower priority is done and this
    /// one is still 0. Example: with 0 and 1 closed, Cancel_IFN(page, 2) closes step 2, but
    /// Cancel_IFN(page, 3) returns early because step 2 is still open.
    /// </summary>
    public static void Cancel_IFN(string page, int priority)
    {
      for (int idPriority = 0; idPriority < priority; idPriority++)
      {
        if (GetValue(page, idPriority) == 0)
        {
          return;
        }
      }
      if (GetValue(page, priority) == 0)
      {
        ClosePriority(page, priority);
      }
    }
    /// <summary>
    /// Returns the hint as manager elements at depths z to z+3. The list is empty when GUI is
    /// disabled, the caller's condition is false, a lower step is open, or this step is already
    /// closed.
    /// </summary>
    public static TList<InGameGUI.TGUIElement> CreateGUIElementList(
      Rect rectTarget,
      string i18nKey,
      string page,
      int priority,
      bool additionalConditionToDisplay,
      InGameGUI.TGUIManager guiManager,
      float z)
    {
      var result = new TList<InGameGUI.TGUIElement>();
      if (GUI.enabled && additionalConditionToDisplay)
      {
        for (int idPriority = 0; idPriority < priority; idPriority++)
        {
          if (GetValue(page, idPriority) == 0)
          {
            return (result);
          }
        }
        if (GetValue(page, priority) == 0)
        {
          string msg = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, i18nKey);
          // HintRect places a 350 by 110 box relative to the target, and Grow with -10 then pulls
          // it in.
          UnityEngine.Rect hintRect = InGameGUI.THelperRect.Grow(InGameGUI.THelperGUI.HintRect(rectTarget, 350f, 110f, false), -10f);

          // A purple area with a black area 3 pixels inside it forms the frame. The text is laid
          // on top at z+2.
          result.Add(new InGameGUI.TGUITexture(guiManager, InGameGUI.THelperRect.Grow(hintRect, 0), z, Common.Geom.TColor.Purple));
          result.Add(new InGameGUI.TGUITexture(guiManager, InGameGUI.THelperRect.Grow(hintRect, -3), z + 1, Common.Geom.TColor.Black));

          result.Add(new InGameGUI.TGUIText(guiManager, hintRect, z + 2, msg, false));

          // The close button is a square 4.5% of the screen width on a side, anchored at the box's
          // top-left corner.
          Rect closeRect = hintRect;
          closeRect.width = 0.045f * Screen.width;
          closeRect.height = 0.045f * Screen.width;
          // Pressing the button closes this step and stamps THelperGUI.m_DateUtcLastPopModal with
          // the current UTC time.
          InGameGUI.TGUIButton tGUIbutton = new InGameGUI.TGUIButton(guiManager, closeRect, z + 3, Message.Ressource.TConst.GetSingleton().Image.InGameGUI.CloseIcon,
            () =>
            {
              ClosePriority(page, priority);
              InGameGUI.THelperGUI.m_DateUtcLastPopModal = DateTime.UtcNow;
            }
            );

          result.Add(tGUIbutton);

          // Marked as drawn while the elements are built, so the close callback stores 2 and saves
          // it.
          string key = GetKeyFromPriority(page, priority);
          m_DicoDoNotShowAgain[key] = true;

          // Four 3-pixel purple strips outline the target. The right and bottom strips start 2
          // pixels inside the edge so they stay within it.
          result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.xMin, rectTarget.yMin, 3f, rectTarget.height), z + 1, Common.Geom.TColor.Purple));
          result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.xMax - 2, rectTarget.yMin, 3f, rectTarget.height), z + 1, Common.Geom.TColor.Purple));
          result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.xMin, rectTarget.yMin, rectTarget.width, 3f), z + 1, Common.Geom.TColor.Purple));
          result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.xMin, rectTarget.yMax - 2, rectTarget.width, 3f), z + 1, Common.Geom.TColor.Purple));

          // The connecting bar runs through the target's centre when the target is narrower than
          // the box, and through the box's centre otherwise. It always spans the vertical gap
          // between the two.
          if (rectTarget.width < hintRect.width)
          {
            // Box below the target: the bar runs from the target's bottom to the box's top. The +1
            // makes it overlap both edges by a pixel. The else case mirrors this for a box above
            // the target.
            if (hintRect.yMin > rectTarget.yMax)
            {
              result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.center.x - 1, rectTarget.yMax, 3, 1 + hintRect.yMin - rectTarget.yMax), z + 1, Common.Geom.TColor.Purple));
            }
            else
            {
              result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(rectTarget.center.x - 1, hintRect.yMax, 3, 1 + rectTarget.yMin - hintRect.yMax), z + 1, Common.Geom.TColor.Purple));
            }
          }
          else
          {
            if (hintRect.yMin > rectTarget.yMax)
            {
              result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(hintRect.center.x - 1, rectTarget.yMax, 3, 1 + hintRect.yMin - rectTarget.yMax), z + 1, Common.Geom.TColor.Purple));
            }
            else
            {
              result.Add(new InGameGUI.TGUITexture(guiManager, new Rect(hintRect.center.x - 1, hintRect.yMax, 3, 1 + rectTarget.yMin - hintRect.yMax), z + 1, Common.Geom.TColor.Purple));
            }
          }
        }
      }
      return (result);
    }
    /// <summary>
    /// Immediate-mode version with the same gating as CreateGUIElementList. When the hint is due,
    /// it adds a drawing delegate to PostGUIList instead of drawing at once.
    /// </summary>
    public static void OnGUI_IFN(Rect rectTarget, string i18nKey, string page, int priority, bool additionalConditionToDisplay)
    {
      if (GUI.enabled && additionalConditionToDisplay)
      {
        for (int idPriority = 0; idPriority < priority; idPriority++)
        {
          if (GetValue(page, idPriority) == 0)
          {
            return;
          }
        }
        if (GetValue(page, priority) == 0)
        {
          // Translated once here and captured by the queued delegate.
          string msg = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, i18nKey);
          InGameGUI.THelperGUI.PostGUIList.Add(() =>
            {
              UnityEngine.Rect hintRect = InGameGUI.THelperRect.Grow(InGameGUI.THelperGUI.HintRect(rectTarget, 350f, 110f, false), -10f);

              InGameGUI.THelperGUI.ColoredArea(InGameGUI.THelperRect.Grow(hintRect, 0), Common.Geom.TColor.Purple);
              InGameGUI.THelperGUI.ColoredArea(InGameGUI.THelperRect.Grow(hintRect, -3), Common.Geom.TColor.Black);

              InGameGUI.THelperGUI.Label(hintRect, msg);

              Rect closeRect = hintRect;
              closeRect.width = 0.045f * Screen.width;
              closeRect.height = 0.045f * Screen.width;
              // Closes the step only on a pass where the button reports a press. The key is
              // flagged as drawn right after, so later closes save 2.
              if (InGameGUI.THelperGUI.Button(closeRect, Message.Ressource.TConst.GetSingleton().Image.InGameGUI.CloseIcon, true))
              {
                ClosePriority(page, priority);
              }
              string key = GetKeyFromPriority(page, priority);
              m_DicoDoNotShowAgain[key] = true;

              InGameGUI.THelperGUI.Rectangle(rectTarget, Common.Geom.TColor.Purple, 3);
              if (rectTarget.width < hintRect.width)
              {
                if (hintRect.yMin > rectTarget.yMax)
                {
                  InGameGUI.THelperGUI.ColoredArea(new Rect(rectTarget.center.x - 1, rectTarget.yMax, 3, 1 + hintRect.yMin - rectTarget.yMax), Common.Geom.TColor.Purple);
                }
                else
                {
                  InGameGUI.THelperGUI.ColoredArea(new Rect(rectTarget.center.x - 1, hintRect.yMax, 3, 1 + rectTarget.yMin - hintRect.yMax), Common.Geom.TColor.Purple);
                }
              }
              else
              {
                if (hintRect.yMin > rectTarget.yMax)
                {
                  InGameGUI.THelperGUI.ColoredArea(new Rect(hintRect.center.x - 1, rectTarget.yMax, 3, 1 + hintRect.yMin - rectTarget.yMax), Common.Geom.TColor.Purple);
                }
                else
                {
                  InGameGUI.THelperGUI.ColoredArea(new Rect(hintRect.center.x - 1, hintRect.yMax, 3, 1 + rectTarget.yMin - hintRect.yMax), Common.Geom.TColor.Purple);
                }
              }
            }
             );

        }
      }
    }

    #endregion
  }
}
