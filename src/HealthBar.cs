/*
 * Draws a unit's floating health bar as separately instantiated planes that are repositioned in
 * world space every LateUpdate, plus an energy or bullet bar when the config's MaxEnergy is
 * positive. ManualStart must run first. It reads the Attackable's config, picks a red, green or
 * gray prefab by the local player's relation to the owner, creates the planes and draws once. Each
 * bar is a filled plane and a black plane whose widths add up to the full bar width, with the fill
 * snapped to segments. SetOffset lets a caller stack several bars over one unit, and the listener
 * setters forward changed HP and energy fractions.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Attackable))]
public class HealthBar : Script
{
	/// <summary>
	/// Number of HP segments; the HP fill is rounded up to a multiple of 1/8.
	/// </summary>
	const float BarSegmenCount = 8.0f;
	/// <summary>
	/// Segment count for the energy bar. It starts at 8, but GetEnergySegment overwrites it with
	/// the config's MaxEnergy in bullet mode, giving one segment per bullet.
	/// </summary>
	float energyBarSegmenCount;

	internal bool visible = false;
	/// <summary>
	/// Stores the flag that UpdateBarSize reads, and toggles both the active state and the
	/// renderers of whichever planes exist.
	/// </summary>
	public void SetVisible(bool aVisible)
	{
		this.visible = aVisible;
		if (leftPlane != null)
		{
			leftPlane.SetActive(aVisible);
			rightPlane.SetActive(aVisible);
		}

		if (leftPlane != null)
		{
			leftPlane.GetComponent<Renderer>().enabled = aVisible;
			rightPlane.GetComponent<Renderer>().enabled = aVisible;
		}

		if (leftPlaneEnergy != null)
		{
			leftPlaneEnergy.GetComponent<Renderer>().enabled = aVisible;
			rightPlaneEnergy.GetComponent<Renderer>().enabled = aVisible;
		}

		if (leftPlaneEnergy != null)
		{
			leftPlaneEnergy.SetActive(aVisible);
			rightPlaneEnergy.SetActive(aVisible);
		}
	}

	internal Attackable attackable;
	Boolean needEnergy;

	Vector3 offset;
	GameObject leftPlane;
	GameObject rightPlane;

	HPListener hpListener;
	EnergyListener energyListener;
	GameObject leftPlaneEnergy;
	GameObject rightPlaneEnergy;

	Vector3 origin;

	UnitLevelConfig config;
	Transform unit;
	Vector3 energyOffset;
	/// <summary>
	/// Number of bars stacked over the same unit, set by SetOffset; ClearOffset resets it to 1.
	/// </summary>
	int totalCount;

	/// <summary>
	/// Last fill fractions applied to the planes. The starting value of -1 forces the first draw to
	/// set scales, since no real fraction is negative.
	/// </summary>
	float currentHpSegment;
	float currentEnergySegment;

	/// <summary>
	/// Resource path of the colored prefab in use, compared in ManualStart to decide whether the
	/// planes must be rebuilt.
	/// </summary>
	String healthBar;

	float lastHp;
	float lastEnergy;

	Vector3 healthBarSize;

	internal void ManualStart()
	{
		currentHpSegment = -1f;
		currentEnergySegment = -1f;
		energyBarSegmenCount = BarSegmenCount;
		this.SetVisible(true);
		attackable = GetComponentAssert<Attackable>();
		config = attackable.config;
		origin = config.HealthBarOffset;
		// Energy planes are created, and energy is drawn, only when MaxEnergy exceeds float
		// epsilon.
		needEnergy = config.MaxEnergy > Single.Epsilon;
		// Resets stacking before the first draw so the bar follows this object's own transform.
		ClearOffset();
		healthBarSize = config.HealthBarSize;
		if (attackable != null && attackable.IsCurrentPlayerHero())
		{
			// The local player's hero gets a bar 1.5 times larger in both axes.
			healthBarSize *= 1.5f;
		}
		
		// The energy bar sits one bar height below the health bar.
		energyOffset = new Vector3(0,-healthBarSize.y * 1f, 0);

		string healthBarType;

		if (The.Players.Local.IsEnemy(attackable.player))
		{
			healthBarType = "HealthBar/HealthBarRed";
		}
		else if (The.Players.Local.IsFriend(attackable.player))
		{
			healthBarType = "HealthBar/HealthBarGreen";
		}
		else
		{
			healthBarType = "HealthBar/HealthBarGray";
		}

		// When the relation, and so the colour path, differs from the previous call, both health
		// planes are destroyed so they are recreated below from the new prefab.
		if (this.healthBar != healthBarType)
		{
			if (leftPlane != null)
			{
				UnityEngine.Object.Destroy(leftPlane);
				leftPlane = null;
			}
			if (rightPlane != null)
			{
				UnityEngine.Object.Destroy(rightPlane);
				rightPlane = null;
			}
			healthBar = healthBarType;
		}

		if (leftPlane == null)
		{
			// The planes are instantiated with no parent, so they do not follow the unit by
			// themselves and must be positioned every frame and destroyed in OnDestroy.
			leftPlane = Instantiate(Resources.Load(healthBarType, typeof(GameObject))) as GameObject;
			leftPlane.name = this.transform.name + " Green";
		}
		if (rightPlane == null)
		{
			rightPlane = Instantiate(Resources.Load("HealthBar/HealthBarBlack", typeof(GameObject))) as GameObject;
			rightPlane.name = this.transform.name + " Red";
		}

		if (needEnergy)
		{
			if (attackable.ShowBullets)
			{
				if (leftPlaneEnergy == null)
				{
					leftPlaneEnergy = Instantiate(Resources.Load("HealthBar/BulletBarBlue", typeof (GameObject))) as GameObject;
					leftPlaneEnergy.name = this.transform.name + " Blue";
				}
				if (rightPlaneEnergy == null)
				{
					rightPlaneEnergy = Instantiate(Resources.Load("HealthBar/BulletBarBlack", typeof (GameObject))) as GameObject;
					rightPlaneEnergy.name = this.transform.name + " Black";
				}
			}
			else
			{
				if (leftPlaneEnergy == null)
				{
					leftPlaneEnergy = Instantiate(Resources.Load("HealthBar/EnergyBarBlue", typeof (GameObject))) as GameObject;
					leftPlaneEnergy.name = this.transform.name + " Blue";
				}
				if (rightPlaneEnergy == null)
				{
					rightPlaneEnergy = Instantiate(Resources.Load("HealthBar/EnergyBarBlack", typeof (GameObject))) as GameObject;
					rightPlaneEnergy.name = this.transform.name + " Black";
				}
			}
		}

		UpdateBarSize();
	}

	void UpdateBarSize()
	{
		// When hidden, only renderers are switched off; the planes keep their last scale and
		// position. This branch expects the health planes to exist, which LateUpdate checks and
		// ManualStart provides.
		if (!ShowHealthbar() || unit == null || visible == false)
		{
			leftPlane.GetComponent<Renderer>().enabled = false;
			rightPlane.GetComponent<Renderer>().enabled = false;

			if (needEnergy)
			{
				leftPlaneEnergy.GetComponent<Renderer>().enabled = false;
				rightPlaneEnergy.GetComponent<Renderer>().enabled = false;
			}
		}
		else
		{
			// Centre of the bar. The offset is rotated with the unit, while the left and right
			// shifts below run along world X.
			Vector3 pos = unit.transform.position + unit.rotation * (origin + offset);

			float hp = attackable.HpPercent;
			// Listeners hear only changes larger than 0.0001, while lastHp is stored every frame.
			if (hpListener != null && Math.Abs(lastHp - hp) > 0.0001f)
			{
				hpListener.updateHp(attackable.HpPercent);
			}
			lastHp = hp;

			// Example: hp 0.3 gives ceil(2.4)/8 = 0.375, and any HP above zero shows at least one
			// segment.
			float hpSegment = GetHpSegment(hp);

			float leftGreenPlaneScale = hpSegment;
			float rightBlackPlaneScale = 1 - hpSegment;

			leftPlane.GetComponent<Renderer>().enabled = visible;
			rightPlane.GetComponent<Renderer>().enabled = visible;
			// Scales and textures are rewritten only when the segment changes; positions below
			// still update every frame as the unit moves.
			if (hpSegment != currentHpSegment)
			{
				currentHpSegment = hpSegment;

				leftPlane.transform.localScale = new Vector3(healthBarSize.x * leftGreenPlaneScale, healthBarSize.y, 0);
				rightPlane.transform.localScale = new Vector3(healthBarSize.x * rightBlackPlaneScale, healthBarSize.y, 0);
				leftPlane.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(leftGreenPlaneScale, 1);
				// A texture scale of f with an offset of 1 − f samples the right-hand fraction f
				// of the colored texture.
				leftPlane.transform.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(1 - leftGreenPlaneScale, 0);
				rightPlane.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(rightBlackPlaneScale,1);
			}

			// With width w and fill f, the left plane (width w·f) is centred w·(1−f)/2 left of pos
			// and the right plane (width w·(1−f)) w·f/2 right of it, so together they span pos ±
			// w/2. Example: w 2 and f 0.75 give a left plane covering pos−1..pos+0.5 and a right
			// plane covering pos+0.5..pos+1.
			leftPlane.transform.position = pos - new Vector3(healthBarSize.x * rightBlackPlaneScale / 2.0f, 0, 0);
			rightPlane.transform.position = pos + new Vector3(healthBarSize.x * leftGreenPlaneScale / 2.0f, 0, 0);

			if (needEnergy)
			{
				float energy = attackable.EnergyPercent;
				if (energyListener != null && Math.Abs(lastEnergy - energy) > 0.0001f)
				{
					energyListener.UpdateEnergy(attackable.EnergyPercent);
				}
				lastEnergy = energy;

				// GetEnergySegment must run before maxForBarCount is computed, because in bullet
				// mode it updates energyBarSegmenCount.
				float energySegment = GetEnergySegment(energy);
				float leftPlaneScale = energySegment;
				float rightPlaneScale = 1 - energySegment;

				if (attackable.config.MaxEnergy > Single.Epsilon)
				{
					leftPlaneEnergy.GetComponent<Renderer>().enabled = visible;
					rightPlaneEnergy.GetComponent<Renderer>().enabled = visible;
				}

				// Ratio of energy segments to HP segments; for example, 4 bullets give 0.5.
				float maxForBarCount = energyBarSegmenCount / BarSegmenCount;
				if (Math.Abs(energySegment - currentEnergySegment) > 0.0001f)
				{
					currentEnergySegment = energySegment;
					if (attackable.ShowBullets)
					{
						// Bullet bars are 0.25 units tall. Multiplying by energyBarSegmenCount /
						// BarSegmenCount and then dividing by maxForBarCount leaves the width at
						// healthBarSize.x times the fill.
						leftPlaneEnergy.transform.localScale = new Vector3(healthBarSize.x * leftPlaneScale * energyBarSegmenCount / BarSegmenCount / maxForBarCount, 0.25f, 0);
						rightPlaneEnergy.transform.localScale = new Vector3(healthBarSize.x * rightPlaneScale * energyBarSegmenCount / BarSegmenCount / maxForBarCount, 0.25f, 0);
						// A texture scale of count × fill repeats the bullet texture once per
						// filled bullet; the negative sign reverses its direction.
						leftPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(
							-energyBarSegmenCount * leftPlaneScale, 1);
						leftPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
						rightPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(
							-energyBarSegmenCount * rightPlaneScale, 1);
					}
					else
					{
						leftPlaneEnergy.transform.localScale = new Vector3(healthBarSize.x * leftPlaneScale, healthBarSize.y, 0);
						rightPlaneEnergy.transform.localScale = new Vector3(healthBarSize.x * rightPlaneScale, healthBarSize.y, 0);
						leftPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(leftPlaneScale, 1);
						leftPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(1 - leftPlaneScale, 0);
						rightPlaneEnergy.transform.GetComponent<Renderer>().material.mainTextureScale = new Vector2(rightPlaneScale, 1);
					}
				}

				// Same left/right layout as the health bar, shifted down by energyOffset.
				if (attackable.ShowBullets)
				{
					leftPlaneEnergy.transform.position =
						unit.transform.position + unit.rotation * (origin + offset + energyOffset) -
						new Vector3(healthBarSize.x * rightPlaneScale * (energyBarSegmenCount / BarSegmenCount) / 2.0f / maxForBarCount, 0, 0);
					rightPlaneEnergy.transform.position =
						unit.transform.position + unit.rotation * (origin + offset + energyOffset) +
						new Vector3(healthBarSize.x * leftPlaneScale * (energyBarSegmenCount / BarSegmenCount) / 2.0f / maxForBarCount, 0, 0);
				}
				else
				{
					leftPlaneEnergy.transform.position =
						unit.transform.position + unit.rotation * (origin + offset + energyOffset) - new Vector3(healthBarSize.x * rightPlaneScale / 2.0f, 0, 0);
					rightPlaneEnergy.transform.position =
						unit.transform.position + unit.rotation * (origin + offset + energyOffset) + new Vector3(healthBarSize.x * leftPlaneScale / 2.0f, 0, 0);
				}
			}
		}
		
	}

	/// <summary>
	/// Snaps energy to the nearest of energyBarSegmenCount steps. Example: MaxEnergy 6 in bullet
	/// mode and energy 0.45 give round(2.7)/6 = 0.5.
	/// </summary>
	float GetEnergySegment(float energy)
	{
		if (attackable.ShowBullets)
		{
			energyBarSegmenCount = attackable.config.MaxEnergy;
		}
		return Mathf.Round(energy * energyBarSegmenCount) / energyBarSegmenCount;
	}
	
	float GetHpSegment(float hp)
	{
		// Rounds up, so the bar drops a segment only when a whole segment is lost.
		return Mathf.Ceil(hp * BarSegmenCount) / BarSegmenCount;
	}

	/// <summary>
	/// Runs after Update, so the bar follows the unit's position for this frame; nothing is drawn
	/// before ManualStart creates leftPlane.
	/// </summary>
	void LateUpdate()
	{
		if(leftPlane != null)
			UpdateBarSize();
	}

	/// <summary>
	/// Needs a living unit that the local player sees (ignoring group hiding), or the local hero.
	/// It then shows when several bars are stacked or the unit is a hero. It also shows, since
	/// &amp;&amp; binds tighter than ||, when HP is above zero and below full, or when energy is
	/// below full.
	/// </summary>
	bool ShowHealthbar()
	{
		return attackable != null && attackable.IsAlive()
			&& (attackable.IsVisibleIgnoreGroup() || attackable.IsCurrentPlayerHero())
			&& (totalCount > 1 || (attackable.HP > 0 && attackable.HpPercent < 0.9999f || attackable.EnergyPercent < 0.9999f) || attackable.IsHero());
	}

	/// <summary>
	/// The planes are root objects, so they would outlive this component without explicit
	/// destruction.
	/// </summary>
	void OnDestroy()
	{
		if (leftPlane != null)
		{
			Destroy(leftPlane);
			Destroy(rightPlane);
		}
		if (leftPlaneEnergy != null)
		{
			Destroy(leftPlaneEnergy);
			Destroy(rightPlaneEnergy);
		}
	}

	/// <summary>
	/// Must be called after ManualStart, because the return value uses healthBarSize and
	/// needEnergy. Returns the offset for the next bar stacked above: baseOffset plus one bar
	/// height, or two with an energy bar. Example: baseOffset 1 and height 0.1 with energy give
	/// 1.2.
	/// </summary>
	public float SetOffset(Transform _unit, float baseOffset, int totalCount)
	{
		unit = _unit;
		offset = new Vector3(0, baseOffset, 0);
		this.totalCount = totalCount;

		return baseOffset + healthBarSize.y * (needEnergy ? 2 : 1);
	}

	/// <summary>
	/// Unstacked state: the bar sits at origin over this object's own transform, and ShowHealthbar
	/// no longer counts it as stacked.
	/// </summary>
	public void ClearOffset()
	{
		offset = Vector3.zero;
		totalCount = 1;
		if (transform != null)
		{
			unit = transform;
		}
	}

	/// <summary>
	/// Sends the current HP fraction at once, so the listener is in sync before the first change is
	/// seen.
	/// </summary>
	public void SetListener(HPListener hpListener1)
	{
		hpListener = hpListener1;
		hpListener.updateHp(attackable.HpPercent);
	}
	/// <summary>
	/// Same as SetListener, but for the energy fraction.
	/// </summary>
	public void SetEnergyListener(EnergyListener energyListener1)
	{
		energyListener = energyListener1;
		energyListener.UpdateEnergy(attackable.EnergyPercent);
	}
}
