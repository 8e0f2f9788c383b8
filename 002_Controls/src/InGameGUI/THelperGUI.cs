using System;
using System.Collections.Generic;
using System.Linq;
using Canvas;
using Client.Particle;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Loader;
using UnityEngine;

namespace InGameGUI
{
    /// <summary>
    /// The project's immediate-mode GUI calls over UnityEngine.GUI: texts, images from the image
    /// loader, coloured areas, buttons, and the mouse or touch state shared by the scenes.
    /// </summary>
    public static class THelperGUI
    {
        /// <summary>
        /// A press counts as a long press (and a click as ignored after a modal closed) within this
        /// many seconds.
        /// </summary>
        private const double CLICK_DELAY_IN_SECONDS = 0.3;

        /// <summary>
        /// Set during a GUI pass when the pointer is over a button, image, box or coloured area;
        /// the manager clears it before each pass.
        /// </summary>
        public static bool IsMouseOnGUI;

        /// <summary>
        /// Drawings queued during a GUI pass, run after it so that they lie on top.
        /// </summary>
        public static readonly List<Action> PostGUIList = new List<Action>();

        /// <summary>
        /// When a modal was last closed: a click right after it is not taken by the buttons below.
        /// </summary>
        public static DateTime m_DateUtcLastPopModal = DateTime.MinValue;

        private static bool m_IsFreezeTouch0ForJoystick;
        private static bool m_IsDown;
        private static bool m_IsStartPending;
        private static bool m_IsEndPending;
        private static DateTime m_DateStartMouseOrTouchDown = DateTime.UtcNow;
        private static Vector2 m_StartMouseOrTouchDownPosition;

        #region Mouse or touch

        public static DateTime DateStartMouseOrTouchDown
        {
            get { return m_DateStartMouseOrTouchDown; }
        }

        public static Vector2 StartMouseOrTouchDownPosition
        {
            get { return m_StartMouseOrTouchDownPosition; }
        }

        /// <summary>
        /// Whether a mouse drives the pointer (not on Android, where touches do).
        /// </summary>
        public static bool HasMouse()
        {
            return Application.platform != RuntimePlatform.Android;
        }

        /// <summary>
        /// While the joystick follows the first touch, the GUI reads the second one.
        /// </summary>
        public static void SetFreezeTouch0ForJoystick(bool isFreeze)
        {
            m_IsFreezeTouch0ForJoystick = isFreeze;
        }

        /// <summary>
        /// Pointer position in GUI space (y downwards). hasPosition is false when there is no
        /// pointer (no mouse, no free touch); isDown tells whether it is pressed.
        /// </summary>
        public static Vector2 GetMouseOrTouchPosition(out bool hasPosition, out bool isDown)
        {
            int touchIndex = m_IsFreezeTouch0ForJoystick ? 1 : 0;
            if (Input.touchCount > touchIndex)
            {
                Vector2 touch = Input.GetTouch(touchIndex).position;
                hasPosition = true;
                isDown = true;
                return new Vector2(touch.x, Screen.height - touch.y);
            }
            hasPosition = HasMouse();
            isDown = hasPosition && Input.GetMouseButton(0);
            return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }

        /// <summary>
        /// Reads the pointer and notes a press that starts (its date and place) or ends.
        /// </summary>
        private static Vector2 UpdateMouseOrTouch()
        {
            bool hasPosition;
            bool isDown;
            Vector2 position = GetMouseOrTouchPosition(out hasPosition, out isDown);
            if (isDown && !m_IsDown)
            {
                m_DateStartMouseOrTouchDown = DateTime.UtcNow;
                m_StartMouseOrTouchDownPosition = position;
                m_IsStartPending = true;
                m_IsEndPending = false;
            }
            else if (!isDown && m_IsDown)
            {
                m_IsEndPending = true;
            }
            m_IsDown = isDown;
            return position;
        }

        /// <summary>
        /// True once for each press that starts: the first caller after the press takes it.
        /// </summary>
        public static bool StartMouseOrTouchDown()
        {
            UpdateMouseOrTouch();
            bool result = m_IsStartPending;
            m_IsStartPending = false;
            return result;
        }

        /// <summary>
        /// True once for each press that ends: the first caller after the release takes it.
        /// </summary>
        public static bool EndMouseOrTouchUp()
        {
            UpdateMouseOrTouch();
            bool result = m_IsEndPending;
            m_IsEndPending = false;
            return result;
        }

        public static bool IsMouseOrTouchDown(out Vector2 position)
        {
            position = UpdateMouseOrTouch();
            return m_IsDown;
        }

        /// <summary>
        /// Forgets the press under way (on a scene or modal change): its timing starts again and
        /// its start and end are not reported.
        /// </summary>
        public static void ResetDateStartMouseOrTouchDown()
        {
            m_DateStartMouseOrTouchDown = DateTime.UtcNow;
            m_IsStartPending = false;
            m_IsEndPending = false;
        }

        /// <summary>
        /// Whether the pointer is over the area.
        /// </summary>
        public static bool IsAreaHighlighted(Rect rect)
        {
            bool hasPosition;
            bool isDown;
            Vector2 position = GetMouseOrTouchPosition(out hasPosition, out isDown);
            return hasPosition && rect.Contains(position);
        }

        private static void MarkMouseOnGUI(Rect rect)
        {
            if (IsAreaHighlighted(rect))
            {
                IsMouseOnGUI = true;
            }
        }
        #endregion

        public static void SetIsEnabled(bool isEnabled)
        {
            GUI.enabled = isEnabled;
        }

        #region Texts

        public static void Label(Rect rect, string text)
        {
            GUI.Label(rect, text);
        }

        public static void Label(Rect rect, string text, string styleName)
        {
            GUI.Label(rect, text, styleName);
        }

        public static void Label(Rect rect, string text, GUIStyle style)
        {
            GUI.Label(rect, text, style);
        }

        public static void LabelRightAligned(Rect rect, string text)
        {
            LabelRightAligned(rect, text, "label");
        }

        /// <summary>
        /// The text in that style, aligned on the right of rect.
        /// </summary>
        public static void LabelRightAligned(Rect rect, string text, string styleName)
        {
            GUIStyle style = new GUIStyle(GUI.skin.GetStyle(styleName));
            style.alignment = TextAnchor.MiddleRight;
            GUI.Label(rect, text, style);
        }

        public static void TextArea(Rect rect, string text, string styleName)
        {
            GUI.TextArea(rect, text, styleName);
        }

        public static bool Toggle(Rect rect, bool value, string text)
        {
            return GUI.Toggle(rect, value, text);
        }

        /// <summary>
        /// One line a value (icon and text), in the order of their keys, then the values given by
        /// image id.
        /// </summary>
        public static void DynamicInfo(Rect rect, TDynamicInfo dynamicInfo, bool isSmallText)
        {
            List<KeyValuePair<int, TDynamicInfoItem>> lines = dynamicInfo.Dico.OrderBy(pair => pair.Key.DisplayOrder).Select(pair => new KeyValuePair<int, TDynamicInfoItem>(pair.Key.Icon, pair.Value)).ToList();
            lines.AddRange(dynamicInfo.Dico2);
            for (int i = 0; i < lines.Count; i++)
            {
                Rect textRect;
                Image(THelperRect.SubRectSquaredLeft(THelperRect.GridRect(rect, 1, lines.Count, 0, 0, i), out textRect), lines[i].Key);
                Label(textRect, lines[i].Value.ToDisplayableString(), isSmallText ? "SmallText" : "LeftAlignedText");
            }
        }
        #endregion

        #region Images

        private static TImageLoaderUnity ImageLoader
        {
            get { return TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity; }
        }

        public static void Image(Rect rect, Texture texture)
        {
            MarkMouseOnGUI(rect);
            if (texture != null)
            {
                GUI.DrawTexture(rect, texture);
            }
        }

        public static void Image(Rect rect, IApplyTexture2D applyTexture2D)
        {
            if (applyTexture2D != null)
            {
                Image(rect, applyTexture2D.GetTexture2D());
            }
        }

        /// <summary>
        /// The image once the loader has it; nothing until then.
        /// </summary>
        public static void Image(Rect rect, int idImageVer)
        {
            bool isLoaded;
            IApplyTexture2D image = ImageLoader.GetOrCreateBitmapSourceGetter(idImageVer, out isLoaded);
            if (isLoaded)
            {
                Image(rect, image);
            }
        }

        public static void Image(Rect rect, int idImageVer, int limitPixelSize)
        {
            bool isLoaded;
            IApplyTexture2D image = ImageLoader.GetOrCreateBitmapSourceGetterWithLimitPixel(idImageVer, limitPixelSize, out isLoaded);
            if (isLoaded)
            {
                Image(rect, image);
            }
        }

        /// <summary>
        /// The image recoloured by colorTransform (a null transform draws it as it is).
        /// </summary>
        public static void Image(Rect rect, int idImageVer, TColorTransform colorTransform)
        {
            Image(rect, idImageVer, Message.Image.TMsgStructImage.LIMIT_PIXEL, colorTransform);
        }

        public static void Image(Rect rect, int idImageVer, int limitPixelSize, TColorTransform colorTransform)
        {
            if (colorTransform == null)
            {
                Image(rect, idImageVer, limitPixelSize);
                return;
            }
            bool isLoaded;
            IApplyTexture2D image = (ImageLoader as Client.View.IImageLoader<IApplyTexture2D>).GetOrCreateBitmapSourceGetter(idImageVer, limitPixelSize, colorTransform, TColor.White, out isLoaded);
            if (isLoaded)
            {
                Image(rect, image);
            }
        }

        /// <summary>
        /// The image, grown by 2 pixels on each side while the pointer is over highlightArea.
        /// </summary>
        public static void ImageWithHighlight(Rect rect, int idImageVer, Rect highlightArea)
        {
            Image(IsAreaHighlighted(highlightArea) ? THelperRect.Grow(rect, 2) : rect, idImageVer);
        }

        public static void ColoredArea(Rect rect, TColor color)
        {
            Image(rect, ImageLoader.GetColorTexture(color));
        }

        /// <summary>
        /// The outline of rect, thickness pixels wide, inside it.
        /// </summary>
        public static void Rectangle(Rect rect, TColor color, int thickness)
        {
            ColoredArea(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
            ColoredArea(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
            ColoredArea(new Rect(rect.xMin, rect.yMin, thickness, rect.height), color);
            ColoredArea(new Rect(rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
        }

        public static void Box(Rect rect)
        {
            MarkMouseOnGUI(rect);
            GUI.Box(rect, string.Empty, "box");
        }

        /// <summary>
        /// A black bar filled with color from the left over proportion (0 to 1) of its width.
        /// </summary>
        public static void ProportionBar(Rect rect, float proportion, TColor color)
        {
            ColoredArea(rect, TColor.Black);
            ColoredArea(THelperRect.SubRect(rect, 0, 0, Math.Max(0, Math.Min(proportion, 1)), 1), color);
        }

        /// <summary>
        /// nbImage square images in a row, the first proportion of them showing imageOn and the
        /// others imageOff.
        /// </summary>
        public static void ProportionBarWithImages(Rect rect, float proportion, int nbImage, int imageOn, int imageOff)
        {
            int nbOn = (int)Math.Round(proportion * nbImage);
            for (int i = 0; i < nbImage; i++)
            {
                Image(THelperRect.SquareCenter(THelperRect.GridRect(rect, nbImage, 1, 0, i, 0)), i < nbOn ? imageOn : imageOff);
            }
        }

        /// <summary>
        /// A box width by height pixels centred under the target, or above it when there is no room
        /// below (or when isBelowFirst is false and there is room above), kept within the screen.
        /// </summary>
        public static Rect HintRect(Rect target, float width, float height, bool isBelowFirst)
        {
            bool isRoomBelow = target.yMax + height <= Screen.height;
            bool isRoomAbove = target.yMin - height >= 0;
            bool isBelow = isBelowFirst ? isRoomBelow || !isRoomAbove : !isRoomAbove;
            float x = Math.Max(0, Math.Min(target.center.x - width / 2, Screen.width - width));
            float y = isBelow ? Math.Min(target.yMax, Screen.height - height) : target.yMin - height;
            return new Rect(x, y, width, height);
        }
        #endregion

        #region Buttons

        /// <summary>
        /// Whether a click on the button is taken: it is dropped right after a modal closed, and a
        /// taken click plays the button sound.
        /// </summary>
        private static bool TakeClick(bool isClicked)
        {
            if (isClicked && DateTime.UtcNow > m_DateUtcLastPopModal.AddSeconds(CLICK_DELAY_IN_SECONDS))
            {
                TSoundEngineUnity.LaunchButtonSound_IFN();
                return true;
            }
            return false;
        }

        public static bool Button(Rect rect, string text)
        {
            return Button(rect, text, "button");
        }

        public static bool Button(Rect rect, string text, string styleName)
        {
            MarkMouseOnGUI(rect);
            return TakeClick(GUI.Button(rect, text, styleName));
        }

        public static bool Button(Rect rect, int idImageVer)
        {
            return Button(rect, idImageVer, true);
        }

        /// <summary>
        /// An image button; with isHighlighted the image grows while the pointer is over it.
        /// </summary>
        public static bool Button(Rect rect, int idImageVer, bool isHighlighted)
        {
            if (isHighlighted)
            {
                ImageWithHighlight(rect, idImageVer, rect);
            }
            else
            {
                Image(rect, idImageVer);
            }
            return TakeClick(GUI.Button(rect, string.Empty, GUIStyle.none));
        }

        public static bool Button(Rect rect, int idImageVer, TColorTransform colorTransform)
        {
            Image(rect, idImageVer, colorTransform);
            return TakeClick(GUI.Button(rect, string.Empty, GUIStyle.none));
        }
        #endregion
    }
}
