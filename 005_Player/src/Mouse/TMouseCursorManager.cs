/*
 * Abstract cursor manager whose subclasses return a cursor image id, plus an FX id or zero through
 * an out parameter.
 */
namespace Player.Mouse
{

    using TConst = Message.Ressource.TConst;

    public abstract class TMouseCursorManager : TSuper
    {
        public abstract int GetImageIdVer(out int idFXVerOrZero);

        public TMouseCursorManager()
            : base()
        {
        }
    }
}
