/*
 * Drives a mob through a coroutine loop. While the mob lives, the loop waits a short interval and
 * tries each castable spell, aiming at a found target or turning toward it when the target is
 * outside the spell's angle. When no spell is casting, the mob moves toward its default target. A
 * separate static method builds a 16-byte array from the device ID hash by stepping through a
 * fixed chain of states.
 */
using System.Collections;
using UnityEngine;

internal class SimpleMobAI : AbstractAI
{
	private const float ReactionTime = 0.2f;

	public SimpleMobAI()
	{
	}

	public override AiType GetAI()
	{
		return AiType.SimpleMobAI;
	}

	public override void ManualStart(bool isIdle)
	{
		RunAI();
	}

	public override void RunAI()
	{
		// The flag stops repeated calls from starting a second coroutine.
		if (AiRunning == false)
		{
			AiRunning = true;
			StartCoroutine("AI");
		}
	}

    private IEnumerator AI()
    {
        // The first move waits one frame after the coroutine starts.
        yield return null;
        AutoMove();
		while (IsAlive())
		{
		    // Waits at most 0.2 seconds, or less if the next attack is due sooner: when
		    // GetDelayTillNextAttack returns 0.05, the wait is 0.05.
		    yield return new WaitForSeconds(Mathf.Min(ReactionTime, SpellContainer.GetDelayTillNextAttack()));
			if (SpellContainer.IsCasting())
		    {
		        continue;
		    }
            foreach(Spell spell in SpellContainer.allSpells)
            {
                if(spell.CanCast(false)){
                	if (spell.WantsTarget){
                		var target = SearchTarget(spell, false);
                		if (target != null){
                			var inAngle = spell.IsInAngle(target.transform);
                			if (inAngle){
                				spell.Cast(target, true, false);
                			}
                			else{
                				// When the target is out of angle, the mob turns toward it instead
                				// of casting, and the spell can be tried again on a later pass.
                				if (monster != null){
                					monster.StartLookAtTarget(target);
                				}
                			}
                		}
                	}
                	else{
                		spell.Cast(null, true, false);
                	}
                }
            }
            if (!SpellContainer.IsCasting())
		    {
		        AutoMove();
            }
        }
    }

    private void AutoMove()
    {
        if (monster != null && AllowMove)
        {
            monster.MoveToDefaultTarget();
        }
    }
    internal static byte[] GetAiRandom()
	{
		byte[] result = new byte[16];
		// Indexes up to 19 are read, so the hash must hold at least 20 bytes.
		byte[] deviceIdHash = GlobalSetup.DeviceIdHash;
		int state = 0;
		// The states run in a fixed chain 0, 123, 9, 8, 2, 11, 5, 6, 1, 10, 3, 12 and stop at -16.
		// Each step also XORs the current state value into its byte.
		while (state != -16)
		{
			switch (state)
			{
			case 3:
				result[0] = (byte)(deviceIdHash[17] ^ 93 ^ state);
				state = 12;
				continue;
			case 10:
				// With state 10, the index is 10 - 10 = 0. Additive operators bind tighter than ^,
				// so the sum is taken before the XOR.
				result[5] = (byte)(deviceIdHash[10 - state] + 43 ^ state);
				state = 3;
				continue;
			case 0:
				result[7] = (byte)(deviceIdHash[4] ^ 42 ^ state);
				state = 123;
				continue;
			case 2:
				result[2] = (byte)(deviceIdHash[2] - 76 ^ state);
				state = 11;
				continue;
			case 123:
				result[15] = (byte)(deviceIdHash[12] + 155 ^ state);
				state = 9;
				continue;
			case 9:
				result[11] = (byte)(deviceIdHash[8] ^ 33 ^ state);
				state = 8;
				continue;
			case 11:
				result[12] = (byte)(deviceIdHash[19] - 226 ^ state);
				state = 5;
				continue;
			case 1:
				result[4] = (byte)(deviceIdHash[13] + 59 ^ state);
				state = 10;
				continue;
			case 6:
				result[14] = (byte)(deviceIdHash[18] ^ 138 ^ state);
				state = 1;
				continue;
			case 8:
				result[1] = (byte)(deviceIdHash[9] - 44 ^ state);
				state = 2;
				continue;
			case 5:
				result[8] = (byte)(deviceIdHash[5 + state] - 127 ^ state);
				state = 6;
				continue;
			case 12:
				result[3] = (byte)(deviceIdHash[7] ^ 35 ^ state);
				state = -16;
				continue;
			}
		}
		return result;
	}
}
