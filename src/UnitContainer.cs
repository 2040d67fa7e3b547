using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The registry of units on the field (The.Cells) or of corpses (The.DeadCells). Range queries
/// measure along x, the axis of the lanes, and count a unit as in range when its body (HalfWidth)
/// reaches the range. Every query answers a new list, so units may die while a caller walks it.
/// </summary>
public class UnitContainer {
    private readonly List<Attackable> units = new List<Attackable>();

    public void Add(Attackable attackable) {
        if (attackable != null && !units.Contains(attackable)) {
            units.Add(attackable);
        }
    }

    public void Remove(Attackable attackable) {
        units.Remove(attackable);
    }

    public List<Attackable> GetAllUnits() {
        Prune();
        return new List<Attackable>(units);
    }

    public List<Attackable> GetAllUnitsForPlayer(PlayerClass player) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (unit.player == player) {
                result.Add(unit);
            }
        }
        return result;
    }

    public List<Attackable> GetEnemies(PlayerClass player) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (unit.player != null && player.IsEnemy(unit.player)) {
                result.Add(unit);
            }
        }
        return result;
    }

    public List<Attackable> GetFriends(PlayerClass player) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (unit.player != null && player.IsFriend(unit.player)) {
                result.Add(unit);
            }
        }
        return result;
    }

    /// <summary>
    /// Enemies of the unit's side whose bodies reach within range of its body.
    /// </summary>
    public List<Attackable> GetEnemiesInRange(Attackable center, float range) {
        Prune();
        var result = new List<Attackable>();
        float x = center.Position.x;
        float reach = range + HalfWidth(center);
        foreach (var unit in units) {
            if (unit != center && unit.player != null && center.player.IsEnemy(unit.player) && InRange(unit, x - reach, x + reach)) {
                result.Add(unit);
            }
        }
        return result;
    }

    /// <summary>
    /// Units of the given sides within radius of the position.
    /// </summary>
    public List<Attackable> GetAttackablesInRange(IEnumerable<PlayerClass> players, Vector3 position, float radius) {
        Prune();
        var result = new List<Attackable>();
        var sides = new List<PlayerClass>(players);
        foreach (var unit in units) {
            if (sides.Contains(unit.player) && InRange(unit, position.x - radius, position.x + radius)) {
                result.Add(unit);
            }
        }
        return result;
    }

    public List<Attackable> GetAttackablesInRange(Player player, Vector3 position, float radius) {
        return GetAttackablesInRange(player, position, radius, radius);
    }

    /// <summary>
    /// Units of the side from left units before the position (along x) to right units after it.
    /// </summary>
    public List<Attackable> GetAttackablesInRange(Player player, Vector3 position, float left, float right) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (unit.player != null && unit.player.player == player && InRange(unit, position.x - left, position.x + right)) {
                result.Add(unit);
            }
        }
        return result;
    }

    public List<Attackable> GetAttackablesInRangeAllPlayers(Vector3 position, float left, float right) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (InRange(unit, position.x - left, position.x + right)) {
                result.Add(unit);
            }
        }
        return result;
    }

    /// <summary>
    /// Units of the side up to front ahead of the center unit (the way its side walks) and up to
    /// back behind it.
    /// </summary>
    public List<Attackable> GetAttackablesInRangeFrontBack(Player player, Attackable center, float front, float back) {
        bool facesRight = center.player == null || center.player.DefaultDirection == GraphDirection.Right;
        return GetAttackablesInRange(player, center.Position, facesRight ? back : front, facesRight ? front : back);
    }

    /// <summary>
    /// The monsters of one kind owned by the side.
    /// </summary>
    public List<Attackable> FindAllMonsters(Player player, MonsterKind monsterKind) {
        Prune();
        var result = new List<Attackable>();
        foreach (var unit in units) {
            if (unit.monster != null && unit.player != null && unit.player.player == player && unit.monster.MonsterKind == monsterKind) {
                result.Add(unit);
            }
        }
        return result;
    }

    private static float HalfWidth(Attackable unit) {
        return unit.config != null ? unit.config.HalfWidth : 0;
    }

    private static bool InRange(Attackable unit, float from, float to) {
        float x = unit.Position.x;
        float halfWidth = HalfWidth(unit);
        return x + halfWidth >= from && x - halfWidth <= to;
    }

    /// <summary>
    /// Drops units whose objects were destroyed.
    /// </summary>
    private void Prune() {
        units.RemoveAll(u => u == null);
    }
}
