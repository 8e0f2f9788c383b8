/*
 * Unity-side client world data. It routes FX playback to the scene's view and shows text messages
 * as short-lived text FX. It reports no ping data: samples are dropped, there is no mean-time
 * calculator and the minimum half ping is 0.
 */
using UnityEngine;

using Message;
using Message.Ressource;

using Common;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;
using Common.RealTime;
using Common.Interface;
using Common.CommandBase;
using Common.CommandIAClient;

using Client.CommandRendering;

using Player;

namespace Player
{
    public class TWorldClientDataUnity : TWorldClientData
    {
        public readonly TSceneWorld Scene = null;

        public TWorldClientDataUnity(TSceneWorld scene, TWorld worldSlave, int playerPeopleIndice, ILog logger)
            : base(false, worldSlave, playerPeopleIndice, logger)
        {
            Scene = scene;
        }

        public override void AddPing(double halfPingMs, bool isReal)
        { }

        /// <summary>
        /// The text command is paired with an opacity held at 1.0 for 2.0 seconds, so the text
        /// stays fully opaque for two seconds. It is wrapped in a sub-mobile command and played
        /// with orientation (1,0), scale 1 and size 1x1, with launchEvenIfInvisible set.
        /// </summary>
        public override void DisplayTextMessage(string translatedText, Common.Geom.TColor color, TVector2D positionOnMapOrZero)
        {
            TCommandText command1 = new TCommandText();
            command1.Alpha = color.A;
            command1.Red = color.R;
            command1.Green = color.G;
            command1.Blue = color.B;
            command1.Text = translatedText;

            TCommandOpacity command2 = new TCommandOpacity();
            command2.StartOpacity = 1.0;
            command2.EndOpacity = 1.0;
            command2.TimeLengthInSeconds = 2.0;

            TCommandSequence command = new TCommandSequence(command1, command2);

            TCommandOnSubMobile commandi = new TCommandOnSubMobile();
            commandi.Command = command;

            PlayFX_IFP(commandi, positionOnMapOrZero, new TVector2D(1, 0), 1.0, new TVector2D(1, 1), People, true);
        }

        public override TMeanTimeCalculator MeanTimeCalculatorHalfPingOrNull
        {
            get
            {
                return null;
            }
        }

        public override double MinHalfPing
        {
            get
            {
                return 0;
            }
        }

        public override TRuntimeCmd PlayFX_IFP(TCommand command, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize, TPeople launcherPeople, bool launchEvenIfInvisible)
        {
            TMobile mobile;
            // The mobile created by the view is discarded; only the runtime command goes back to
            // the caller.
            TRuntimeCmd cmd = Scene.View.PlayFX_IFP(command, position2D, orientation2D, scale, defaultSize, launcherPeople, WorldSlave, launchEvenIfInvisible, out mobile);
            return cmd;
        }
        /// <summary>
        /// Minimap blips are not drawn by this client, so callers always get null.
        /// </summary>
        public override TKillable PlayMinimapBlip_IFP(TMinimapBlip minimapBlip, TVector2D position2D, TPeople launcherPeople)
        {
            return null;
        }

        public override TSuper ViewAsSuper
        {
            get
            {
                return Scene.View;
            }
        }
    }
}
