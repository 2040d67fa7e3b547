/*
 * Returns the first Curve, in list order, that matches the level and the session player's
 * difficulty, as a truncated int; returns null when none match.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class nfloat : List<Curve> {

    public int? GetIntValue(int level) {
        foreach (var item in this) {
          var val = item.GetNullableValue(level, Session.sessionPlayer.DifficultyLevel);
          if (val.HasValue) {
              return val;
          }
        }
        return null;
    }
}
