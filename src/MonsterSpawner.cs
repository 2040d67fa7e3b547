using UnityEngine;

public class MonsterSpawner : MonoBehaviour
{
    public MonsterKind mobToSpawn;
    public Node spawnPoint;

    public Player player;
    public bool waitForAction = false;
    public int period; //in seconds
    public int initialDelay; //in seconds

    /// <summary>
    /// Negative one marks "no spawn scheduled"; Update only fires while this is above zero.
    /// </summary>
    private float nextSpawnTime = -1;

    void Start()
    {
        // A zero delay spawns once right away, so a zero delay with a zero period gives exactly
        // one unit.
        if (initialDelay == 0)
        {
            AddUnit();
        }
        // With a nonzero period and zero delay, the next spawn lands one period after the
        // immediate one.
        if (period != 0 || initialDelay != 0)
        {
            nextSpawnTime = Time.time + (initialDelay == 0 ? period : initialDelay);
        }
    }

    void AddUnit()
    {
        The.gameLogic.AddMonster(The.Players.GetPlayer(player), mobToSpawn, spawnPoint, waitForAction, null, true);
    }

    void Update()
    {
        if (nextSpawnTime > 0 && nextSpawnTime <= Time.time)
        {
            AddUnit();
            // A zero period makes the spawner one-shot: it spawns once after the delay, then
            // stops.
            if (period != 0)
            {
                nextSpawnTime = Time.time + period;
            }
            else
            {
                nextSpawnTime = -1;
            }
        }
    }

}
