/*
 * Abstract factory through which view code creates leaves, animation getters and computers,
 * bitmaps and GUI icons without depending on the rendering back end. Init must be called with the
 * view before subclasses read View, which is null until then. The image loader is kept as object,
 * and getter-getters are returned and accepted as TSuper. Callers therefore pass them back to the
 * same factory rather than relying on their concrete type.
 */
using Client.Bitmap;
using Client.CommandRendering;
using Client.Loader;
using Client.Particle;
using Common.Geom;
using Message.Animation;

namespace Client.View
{
    public abstract class TLeefFactory : TSuper
    {
        TView m_View;
        protected IRessourceLoaderClient m_RessourceLoaderClient;
        protected object m_ImageLoader;

        protected TView View
        {
            get
            {
                return m_View;
            }
        }

        public TLeefFactory(IRessourceLoaderClient ressourceLoaderClient, object imageLoader)
        {
            m_RessourceLoaderClient = ressourceLoaderClient;
            m_ImageLoader = imageLoader;
        }

        public void Init(TView view)
        {
            m_View = view;
        }


        public abstract void ReplaceLeefWithLeefImage_IFN(TMobile mobile, bool doNotRotate);
        public abstract void ReplaceLeefWithLeefParticle_IFN(TMobile mobile, int pixelGranularity);
        public abstract void ReplaceLeefWithLeefText_IFN(TMobile mobile);
        public abstract TSuper CreateAnimationGetterGetter(int idAnimationVer);
        public abstract TAnimationComputer CreateAnimationComputerTime(TSuper animationGetterGetter, double animPeriod, double animPercentRandom, double random, bool isLooping);
        public abstract TSuper CreateAnimationGetterGetter(int animationN, int animationS, int animationNW, int animationSW, int animationNE, int animationSE, int animationE, int animationW);
        public abstract TAnimationComputer CreateAnimationComputerMove(TSuper animationGetterGetterMove, double animDistanceMove, TAnimationComputer animationComputerTime);
        public abstract void SetLeefImage(TLeefCommon leefImage, int imageId, TColorTransform colorTransform, TColor peopleColor);
        public abstract TBitmapCommon CreateBitmap_IFP(int idImageVer);
        public abstract void AddIconInGUI(TCommandIconInGUI commandIconInGUI, TKillable killable);
    }
}
