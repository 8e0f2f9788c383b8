/*
 * Builds command trees for rising visual effects on the client: a displayed command (text, an
 * image, or text with an image) is paired with a translate command that moves it over time.
 * CreateFXForCommandRising puts the displayed command and a sleep into one sequence and the
 * translate into a second sequence, and places both inside one concurrent command. The text and
 * image helpers only build the displayed command and pass it to that method. The combined
 * text-and-image helper builds a parallel command first and then wraps it the same way.
 */
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Client.CommandRendering;
using Message.Ressource;

namespace Player.Helper
{
    public class THelperFX
    {
        public static TCommand CreateFXForCommandRising(TCommand command)
        {
            // The returned tree is concurrent(sequence(command, sleep), sequence(translate)), so
            // the caller receives a single command regardless of what is wrapped.
            TCommandConcurrent concurrent = new TCommandConcurrent();
            concurrent.List = new Common.Generic.TList<TCommand>();
            TCommandSequence sequenceMustBeKilled = new TCommandSequence();
            sequenceMustBeKilled.List = new Common.Generic.TList<TCommand>();
            sequenceMustBeKilled.List.Add(command);
            sequenceMustBeKilled.List.Add(new TCommandSleep());
            concurrent.List.Add(sequenceMustBeKilled);
            TCommandSequence sequence = new TCommandSequence();
            sequence.List = new Common.Generic.TList<TCommand>();
            concurrent.List.Add(sequence);
            TCommandTranslate commandTranslate = new TCommandTranslate();
            // The offset goes from -0.5 to -1.5 on the second axis over 2 seconds, a shift of -1
            // at 0.5 units per second, while the X offset stays 0.
            commandTranslate.StartTranslate = new TVector2D(0,-0.5);
            commandTranslate.EndTranslate = new TVector2D(0,-1.5);
            commandTranslate.TimeLengthInSeconds = 2;
            sequence.List.Add(commandTranslate);
            return concurrent;
        }
        public static TCommand CreateFXForTextRising(string text, byte a, byte r, byte g, byte b)
        {
            return CreateFXForCommandRising(new TCommandText() { Text = text, Alpha = a, Red = r, Green = g, Blue = b });
        }

        public static TCommand CreateFXForImageRising(int idImageVer)
        {
            return CreateFXForCommandRising(new TCommandSetImage() { Image = idImageVer });
        }

        public static TCommand CreateFXForTextAndImageRising(string text, byte a, byte r, byte g, byte b, int idImageVer)
        {
            // The text and the sub-mobile sequence sit side by side in one parallel command, and
            // that whole command is then wrapped by CreateFXForCommandRising, so both move with
            // the same translate.
            TCommandParallel concurrent = new TCommandParallel();
            concurrent.List = new Common.Generic.TList<TCommand>();
            TCommandText commandText = new TCommandText();
            commandText.Text = text;
            commandText.Alpha = a;
            commandText.Red = r;
            commandText.Green = g;
            commandText.Blue = b;
            concurrent.List.Add(commandText);
            TCommandOnSubMobile commandOnSubMobile = new TCommandOnSubMobile();
            TCommandSequence sequence = new TCommandSequence();
            commandOnSubMobile.Command = sequence;
            sequence.List = new Common.Generic.TList<TCommand>();
            concurrent.List.Add(commandOnSubMobile);
            TCommandTranslate commandTranslate = new TCommandTranslate();
            sequence.List.Add(commandTranslate);
            // A zero-length translate places the sub-mobile at once at (0.5, 0), beside the text,
            // before the image is set on it.
            commandTranslate.TimeLengthInSeconds = 0;
            commandTranslate.StartTranslate = new TVector2D(0, 0);
            commandTranslate.EndTranslate = new TVector2D(0.5, 0);
            TCommandSetImage commandSetImage = new TCommandSetImage();
            commandSetImage.Image = idImageVer;
            sequence.List.Add(commandSetImage);
            sequence.List.Add(new TCommandSleep());
            return CreateFXForCommandRising(concurrent);
        }
    }
}
