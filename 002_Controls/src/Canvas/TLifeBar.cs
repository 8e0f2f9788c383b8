/*
 * Draws a unit's health bar and, when the unit has mana, a mana bar 4 units below it. Each bar has
 * a colored filled part and a translucent dark remainder. The bars show only when two flags are
 * both true. m_Show1 is recomputed by OnDecorate and is true only when health or mana is below
 * full and screenshot mode is off. m_Show2 is set from outside through IsVisible. OnDecorate must
 * run each frame to refresh m_Show1, the colors, the positions and the widths.
 */
using Common.Geom;
using Common.Unit;
using Client.View;
using Common.Helper;
using Loader;
using Client.Helper;

namespace Canvas
{
    public class TLifeBar : TSuper, IUnitySprite, IUnitDecorator
    {
        TUnitySprite m_LeftPV;
        TUnitySprite m_RightPV;
        TUnitySprite m_LeftMana;
        TUnitySprite m_RightMana;

        /// <summary>
        /// True when health or mana is below full and no screenshot is being taken; only OnDecorate
        /// writes it.
        /// </summary>
        bool m_Show1;
        /// <summary>
        /// Pilotable par user
        /// </summary>
        bool m_Show2;
        /// <summary>
        /// Combined visibility last pushed to the four sprites, so OnDecorate touches their
        /// IsVisible only when the value changes.
        /// </summary>
        bool m_LastIsVisible;

        public TLifeBar()
        {
            m_LeftPV = new TUnitySprite();
            m_RightPV = new TUnitySprite();
            m_LeftMana = new TUnitySprite();
            m_RightMana = new TUnitySprite();
            m_Show1 = false;
            m_Show2 = false;
        }

        public void Destroy()
        {
            m_LeftPV.Destroy();
            m_RightPV.Destroy();
            m_LeftMana.Destroy();
            m_RightMana.Destroy();
        }

        public void OnDecorate(TUnit unit, TVector2D_F positionProjected, TVector2D_F sizeProjected, int zIndex)
        {
            double pv;
            byte rPV, gPV, bPV;
            THelperPV.CalculatePVColor(unit, out pv, out rPV, out gPV, out bPV);

            bool hasMana = THelperMana.HasMana(unit);
            double mana;
            byte r, g, b;
            if (hasMana)
            {
                bool hiden;
                THelperMana.CalculateManaColor(unit, out mana, out r, out g, out b, out hiden);
            }
            else
            {
                // Without mana the ratio counts as full, so mana alone never makes the bar appear;
                // the mana sprites get zero height further down.
                mana = 1;
                r = 0;
                g = 0;
                b = 0;
            }

            // Example: pv 0.5 with no mana gives true outside screenshot mode, while pv 1 and mana
            // 1 give false and hide the bar.
            this.m_Show1 = (mana < 1 || pv < 1) && !THelperScreenshot.IsScreenshotMode;

            if (m_LastIsVisible != (m_Show1 && m_Show2))
            {
                m_LastIsVisible = m_Show1 && m_Show2;
                m_LeftPV.IsVisible = m_LastIsVisible;
                m_RightPV.IsVisible = m_LastIsVisible;
                m_LeftMana.IsVisible = m_LastIsVisible;
                m_RightMana.IsVisible = m_LastIsVisible;
            }

            if (m_LastIsVisible)
            {
                if (hasMana)
                {
                    m_LeftPV.Height = 4;
                    m_RightPV.Height = 4;
                    m_LeftMana.Height = 4;
                    m_RightMana.Height = 4;
                }
                else
                {
                    m_LeftPV.Height = 4;
                    m_RightPV.Height = 4;
                    m_LeftMana.Height = 0;
                    m_RightMana.Height = 0;
                }

                float pvFloat = (float)pv;
                // Sprites are centered on their position because the quad spans -0.5 to 0.5. With
                // width 40 and pv 0.75, the left part is 30 wide with its center offset by -5, so
                // it spans -20 to +10 around the unit's center.
                m_LeftPV.Position2D = positionProjected.Add(new TVector2D_F(-0.5f * sizeProjected.X * (1f - pvFloat), 0));
                m_LeftPV.ZIndex = zIndex;
                var colorTexture = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(new TColor(255, rPV, gPV, bPV));
                colorTexture.ApplyTexture2D(m_LeftPV);

                // The offset works out to 0.5 * width * pv, so with width 40 and pv 0.75 the
                // remainder is centered at +15 with width 10. It spans +10 to +20 and ends exactly
                // where the filled part ends.
                m_RightPV.Position2D = positionProjected.Add(new TVector2D_F(-0.5f * sizeProjected.X * pvFloat + sizeProjected.X * pvFloat, 0));
                m_RightPV.ZIndex = zIndex;
                // The empty part of both bars uses the same constant ARGB color, alpha 128 black,
                // whatever the unit's state.
                colorTexture = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(TColor.FromArgb(128, 0, 0, 0));
                colorTexture.ApplyTexture2D(m_RightPV);

                m_LeftPV.Width = (float)(sizeProjected.X * pv);
                m_RightPV.Width = (float)(sizeProjected.X * (1 - pv));

                {
                    if (hasMana)
                    {
                        float manaFloat = (float)mana;
                        // The mana row repeats the health split, moved 4 units along Y to match
                        // the 4-unit bar height.
                        m_LeftMana.Position2D = positionProjected.Add(new TVector2D_F(-0.5f * sizeProjected.X * (1f - manaFloat), 4));
                        m_LeftMana.ZIndex = zIndex;
                        var colorTexture2 = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(new TColor(255, r, g, b));
                        colorTexture2.ApplyTexture2D(m_LeftMana);

                        m_RightMana.Position2D = positionProjected.Add(new TVector2D_F(-0.5f * sizeProjected.X * manaFloat + sizeProjected.X * manaFloat, 4));
                        m_RightMana.ZIndex = zIndex;
                        colorTexture2 = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(TColor.FromArgb(128, 0, 0, 0));
                        colorTexture2.ApplyTexture2D(m_RightMana);

                        m_LeftMana.Width = (float)(sizeProjected.X * mana);
                        m_RightMana.Width = (float)(sizeProjected.X * (1 - mana));
                    }
                }
            }
        }
        public bool IsVisible
        {
            get
            {
                return m_Show2;
            }
            // Applies the combined flag at once but leaves m_LastIsVisible unchanged, so the next
            // OnDecorate may apply the same value to the sprites again.
            set
            {
                m_Show2 = value;
                m_LeftPV.IsVisible = m_Show2 && m_Show1;
                m_RightPV.IsVisible = m_Show2 && m_Show1;
                m_LeftMana.IsVisible = m_Show2 && m_Show1;
                m_RightMana.IsVisible = m_Show2 && m_Show1;
            }
        }
    }
}
