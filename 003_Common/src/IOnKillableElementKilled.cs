/*
 * Global-namespace callback told which killable was killed, together with the reference that sent
 * the notice.
 */
using Common.Unit;

public interface IOnKillableElementKilled
{
    void OnKillableElementKilled(TKillable killable, TKillableRefBase sender);
}
