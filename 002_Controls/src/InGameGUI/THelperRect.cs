using System;
using Common.Geom;
using UnityEngine;

namespace InGameGUI
{
    /// <summary>
    /// Lays out GUI rectangles in pixels (y downwards). Proportions are fractions of the screen, or
    /// of the given rectangle for the Sub* methods.
    /// </summary>
    public static class THelperRect
    {
        /// <summary>
        /// Height of the out-game title band for a frame 497 wide.
        /// </summary>
        private const float OUTGAME_TOP_BAND = 35f / 497f;

        public static Rect FullWindow
        {
            get { return new Rect(0, 0, Screen.width, Screen.height); }
        }

        /// <summary>
        /// Standard button height: 8% of the screen height.
        /// </summary>
        public static float ButtonHeight
        {
            get { return 0.08f * Screen.height; }
        }

        /// <summary>
        /// Standard button width: 20% of the screen width.
        /// </summary>
        public static float ButtonWidth
        {
            get { return 0.2f * Screen.width; }
        }

        /// <summary>
        /// The rectangle at those proportions of the screen; it must lie within the screen.
        /// </summary>
        public static Rect CreateRect(float x, float y, float width, float height)
        {
            Contract.Assert(x >= -0.001f && y >= -0.001f && x + width <= 1.001f && y + height <= 1.001f, () => "Rect out of screen: " + x + " " + y + " " + width + " " + height);
            return CreateRectNoAssert(x, y, width, height);
        }

        /// <summary>
        /// As CreateRect, for a rectangle that may go past the screen's edges.
        /// </summary>
        public static Rect CreateRectNoAssert(float x, float y, float width, float height)
        {
            return new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height);
        }

        /// <summary>
        /// A rectangle at (x, y) proportions of the screen, heightProportion of the screen high and
        /// widthOverHeight times as wide as high (1 gives a square).
        /// </summary>
        public static Rect CreateSquare(float x, float y, float heightProportion, float widthOverHeight)
        {
            float height = heightProportion * Screen.height;
            return new Rect(x * Screen.width, y * Screen.height, height * widthOverHeight, height);
        }

        /// <summary>
        /// The smallest rectangle holding both points.
        /// </summary>
        public static Rect CreateBoundingRect(TVector2D_F point1, TVector2D_F point2)
        {
            float xMin = Math.Min(point1.X, point2.X);
            float yMin = Math.Min(point1.Y, point2.Y);
            return new Rect(xMin, yMin, Math.Max(point1.X, point2.X) - xMin, Math.Max(point1.Y, point2.Y) - yMin);
        }

        /// <summary>
        /// A button in that area: its full width, at most ButtonHeight high, centred vertically.
        /// </summary>
        public static Rect CreateButtonRect(Rect rect)
        {
            float height = Math.Min(rect.height, ButtonHeight);
            return new Rect(rect.x, rect.y + (rect.height - height) / 2, rect.width, height);
        }

        /// <summary>
        /// The part of rect at those proportions of it.
        /// </summary>
        public static Rect SubRect(Rect rect, float x, float y, float width, float height)
        {
            return new Rect(rect.x + x * rect.width, rect.y + y * rect.height, width * rect.width, height * rect.height);
        }

        /// <summary>
        /// A rectangle at (x, y) proportions of rect, heightProportion of its height high and
        /// widthOverHeight times as wide as high.
        /// </summary>
        public static Rect SubSquare(Rect rect, float x, float y, float heightProportion, float widthOverHeight)
        {
            float height = heightProportion * rect.height;
            return new Rect(rect.x + x * rect.width, rect.y + y * rect.height, height * widthOverHeight, height);
        }

        /// <summary>
        /// A rectangle at (x, y) proportions of rect, widthProportion of its width wide and
        /// widthOverHeight times as wide as high.
        /// </summary>
        public static Rect SubSquare2(Rect rect, float x, float y, float widthProportion, float widthOverHeight)
        {
            float width = widthProportion * rect.width;
            return new Rect(rect.x + x * rect.width, rect.y + y * rect.height, width, width / widthOverHeight);
        }

        /// <summary>
        /// The square at the left of rect, as high as rect; rest is what lies right of it.
        /// </summary>
        public static Rect SubRectSquaredLeft(Rect rect, out Rect rest)
        {
            rest = new Rect(rect.x + rect.height, rect.y, rect.width - rect.height, rect.height);
            return new Rect(rect.x, rect.y, rect.height, rect.height);
        }

        /// <summary>
        /// The square at the right of rect, as high as rect; rest is what lies left of it.
        /// </summary>
        public static Rect SubRectSquaredRight(Rect rect, out Rect rest)
        {
            rest = new Rect(rect.x, rect.y, rect.width - rect.height, rect.height);
            return new Rect(rect.xMax - rect.height, rect.y, rect.height, rect.height);
        }

        /// <summary>
        /// The largest square centred in rect.
        /// </summary>
        public static Rect SquareCenter(this Rect rect)
        {
            float side = Math.Min(rect.width, rect.height);
            return new Rect(rect.center.x - side / 2, rect.center.y - side / 2, side, side);
        }

        /// <summary>
        /// Cell (column, line) of a grid of nbColumn by nbLine cells filling rect, spanning
        /// nbColumnSpan by nbLineSpan cells. Cells are parted by margin of the screen's width
        /// (between columns) and height (between lines).
        /// </summary>
        public static Rect GridRect(Rect rect, int nbColumn, int nbLine, float margin, int column, int line, int nbColumnSpan = 1, int nbLineSpan = 1)
        {
            float marginX = margin * Screen.width;
            float marginY = margin * Screen.height;
            float cellWidth = (rect.width - (nbColumn - 1) * marginX) / nbColumn;
            float cellHeight = (rect.height - (nbLine - 1) * marginY) / nbLine;
            return new Rect(rect.x + column * (cellWidth + marginX), rect.y + line * (cellHeight + marginY),
                nbColumnSpan * cellWidth + (nbColumnSpan - 1) * marginX, nbLineSpan * cellHeight + (nbLineSpan - 1) * marginY);
        }

        /// <summary>
        /// rect grown by that many pixels on each side (shrunk if negative).
        /// </summary>
        public static Rect Grow(Rect rect, float pixels)
        {
            return new Rect(rect.x - pixels, rect.y - pixels, rect.width + 2 * pixels, rect.height + 2 * pixels);
        }

        public static Rect Translate(Rect rect, Vector2 offset)
        {
            return new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
        }

        /// <summary>
        /// rect scaled about its centre.
        /// </summary>
        public static Rect Scale(Rect rect, Vector2 scale)
        {
            float width = rect.width * scale.x;
            float height = rect.height * scale.y;
            return new Rect(rect.center.x - width / 2, rect.center.y - height / 2, width, height);
        }

        /// <summary>
        /// rect moved so that its centre is at those proportions of the screen.
        /// </summary>
        public static Rect CenterAt(Rect rect, float x, float y)
        {
            return new Rect(x * Screen.width - rect.width / 2, y * Screen.height - rect.height / 2, rect.width, rect.height);
        }

        /// <summary>
        /// The smallest rectangle holding both.
        /// </summary>
        public static Rect Merge(Rect rect1, Rect rect2)
        {
            float xMin = Math.Min(rect1.xMin, rect2.xMin);
            float yMin = Math.Min(rect1.yMin, rect2.yMin);
            return new Rect(xMin, yMin, Math.Max(rect1.xMax, rect2.xMax) - xMin, Math.Max(rect1.yMax, rect2.yMax) - yMin);
        }

        /// <summary>
        /// Whether inner lies wholly in outer.
        /// </summary>
        public static bool Contains(Rect outer, Rect inner)
        {
            return inner.xMin >= outer.xMin && inner.yMin >= outer.yMin && inner.xMax <= outer.xMax && inner.yMax <= outer.yMax;
        }

        public static float ToWidthProportion(this float pixels)
        {
            return pixels / Screen.width;
        }

        public static float ToHeightProportion(this float pixels)
        {
            return pixels / Screen.height;
        }

        /// <summary>
        /// Size taken by the text in the style "LeftAlignedText" over 70% of the screen's width, at
        /// (0, 0).
        /// </summary>
        public static Rect CalcGUISize(GUIContent content)
        {
            float width = 0.7f * Screen.width;
            return new Rect(0, 0, width, GUI.skin.GetStyle("LeftAlignedText").CalcHeight(content, width));
        }

        /// <summary>
        /// The title band of an out-game frame: its top, 35/497 of its width high.
        /// </summary>
        public static Rect OutGameTop(Rect rect)
        {
            return new Rect(rect.x, rect.y, rect.width, rect.width * OUTGAME_TOP_BAND);
        }

        /// <summary>
        /// The body of an out-game frame: what lies below its title band.
        /// </summary>
        public static Rect OutGameBottom(Rect rect)
        {
            float top = rect.width * OUTGAME_TOP_BAND;
            return new Rect(rect.x, rect.y + top, rect.width, rect.height - top);
        }

        /// <summary>
        /// The content area of an out-game frame's body: 86% of its width, centred, and 87% of its
        /// height, 3.5% below its top.
        /// </summary>
        public static Rect OutGameBottomInternal(Rect rect)
        {
            return SubRect(OutGameBottom(rect), 0.07f, 0.035f, 0.86f, 0.87f);
        }

        /// <summary>
        /// The skull emblem of an out-game frame: the square centred in its title band.
        /// </summary>
        public static Rect OutGameSkull(Rect rect)
        {
            return SquareCenter(OutGameTop(rect));
        }
    }
}
