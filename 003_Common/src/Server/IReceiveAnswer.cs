/*
 * Callback that receives a TCommandAnswer delivered for a command.
 */
namespace Common.Server
{
    public interface IReceiveAnswer
    {
        void ReceiveAnswer(TCommandAnswer commandAnswer);
    }
}
