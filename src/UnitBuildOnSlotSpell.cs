/*
 * Builds a monster on a chosen slot's spawn point. SpellAction waits frame by frame until
 * BuildDelegate sets spawn, runs the base action while Effect adds the monster at that spawn, then
 * clears spawn so the next cast waits for a new choice.
 */
using System.Collections;
using UnityEngine;

public class UnitBuildOnSlotSpell : UnitBuildSpell
{
    public Transform GhostPrefab;
    private MonsterSpawn spawn;

    protected internal override void Effect(Vector3 effectPosition, Vector3 targetPosition, Attackable theTarget)
    {
        Monster m = spawn.AddMonster(monsterKind, player);

        if (m != null)
        {
            monsterDelegate(m);
        }
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        Debug.Log("UIStatus.SelectSlot");
        while (spawn == null)
        {
            yield return null;
        }
        yield return StartCoroutine(base.SpellAction(target));

        spawn = null;
    }

    private void BuildDelegate(Slot s)
    {
        spawn = s.monsterSpawn;
    }

    private bool CanBuildDelegate(Slot s)
    {
        return s.monsterSpawn != null && s.monsterSpawn.CanBuild(monsterKind);
    }

    public override void ToggleCast()
    {
        Cancel();
    }
    public override void Cancel()
    {
        // Cancelling, including through ToggleCast, resets the UI status to Normal before the base
        // cancellation.
        The.ui.uiStatus = UIStatus.Normal;
        base.Cancel();
    }
}
