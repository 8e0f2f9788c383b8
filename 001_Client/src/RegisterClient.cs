/*
 * Registers client-side rendering commands, particle types, blend modes, keyboard shortcuts,
 * colour transforms and interface builders with a TODX instance, passing the flag true for each.
 * It holds no state of its own: RegisterAll is one flat sequence of calls.
 */
using Client.CommandRendering;
using Client.Misc;
using Client.Particle;
using Common.ODX;
using Message.Base;
using Client.ConcreteInterfaceBuilder;

namespace Client
{
    public class RegisterClient
    {
        /// <summary>
        /// Adds each type to the given TODX instance in a fixed order. Only the first call passes a
        /// third argument, 1100, which all the others omit.
        /// </summary>
        public static void RegisterAll(TODX odx)
        {
            // Animation commands: each abstract type is listed just before the concrete types that
            // share its name stem, followed by the transform, image, sound, text and icon
            // commands.
            odx.RegisterType(typeof(TAbstractCommandPlayAnimationTime), true, 1100);
            odx.RegisterType(typeof(TCommandPlayAnimationTime), true);
            odx.RegisterType(typeof(TCommandPlayAnimationTime8Directions), true);
            odx.RegisterType(typeof(TAbstractCommandPlayAnimationMove), true);
            odx.RegisterType(typeof(TCommandPlayAnimationMove), true);
            odx.RegisterType(typeof(TCommandPlayAnimationMove8Directions), true);
            odx.RegisterType(typeof(TCommandOnSubMobile), true);
            odx.RegisterType(typeof(TCommandScaleForBellTrajectory), true);
            odx.RegisterType(typeof(TCommandScale), true);
            odx.RegisterType(typeof(TCommandRotate), true);
            odx.RegisterType(typeof(TCommandTranslate), true);
            odx.RegisterType(typeof(TCommandSetImage), true);
            odx.RegisterType(typeof(TCommandRotate3D), true);
            odx.RegisterType(typeof(TCommandOpacity), true);
            odx.RegisterType(typeof(TCommandLaunchSound), true);
            odx.RegisterType(typeof(TCommandLoopSound), true);
            odx.RegisterType(typeof(TCommand8Directions), true);
            odx.RegisterType(typeof(TCommandText), true);
            odx.RegisterType(typeof(TCommandPlayTextCountdown), true);
            odx.RegisterType(typeof(TCommandIconInGUI), true);
            odx.RegisterType(typeof(TCommandScaleDynamic), true);

            // Particle shapes, then the six blend modes, then the image particle type and finally
            // the particle command.
            odx.RegisterType(typeof(TParticleType), true);
            odx.RegisterType(typeof(TParticleTypeEllipse), true);
            odx.RegisterType(typeof(TParticleTypeRectangle), true);
            odx.RegisterType(typeof(TBlendMode), true);
            odx.RegisterType(typeof(TBlendModeAlpha), true);
            odx.RegisterType(typeof(TBlendModeAdditive), true);
            odx.RegisterType(typeof(TBlendModeSubtractive), true);
            odx.RegisterType(typeof(TBlendModeMask), true);
            odx.RegisterType(typeof(TBlendModeMultiply), true);
            odx.RegisterType(typeof(TBlendModeNone), true);
            odx.RegisterType(typeof(TParticleTypeImage), true);
            odx.RegisterType(typeof(TCommandParticle), true);

            // Keyboard shortcut settings are registered on their own, between the particle and
            // colour groups.
            odx.RegisterType(typeof(TKeyboardShortcuts), true);

            // Colour transforms: the base type, a list type and four named variants.
            odx.RegisterType(typeof(TColorTransform), true);
            odx.RegisterType(typeof(TColorTransformList), true);
            odx.RegisterType(typeof(TColorTransformPeople), true);
            odx.RegisterType(typeof(TColorTransformHidden), true);
            odx.RegisterType(typeof(TColorTransformHalo), true);
            odx.RegisterType(typeof(TColorTransformGray), true);


            // Interface builders, from grid and image through the translated and untranslated text
            // variants to an empty builder.
            odx.RegisterType(typeof(TConcreteInterfaceBuilderGrid), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderImage), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderNotTranslatedText), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderTranslatedText), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderTranslatedTextAndImage), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderNotTranslatedTextAndImage), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderUnitTypeIcon), true);
            odx.RegisterType(typeof(TConcreteInterfaceBuilderEmpty), true);
        }
    }
}
