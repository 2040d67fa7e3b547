/*
 * Runs the in-game UI layer from externally called ManualAwake, ManualStart and ManualUpdate, plus
 * Unity's OnGUI. A UI status (Normal, BuildingMode, WaitForSpellTarget, Popup) decides what OnGUI
 * draws and how touches are read, and every change of status is broadcast to the build panels.
 * Each frame, input is routed to the menus, to hero movement or shooting, and to spell casting;
 * touch-targeted spells run a coroutine that waits for a confirming touch. The class also rebuilds
 * shader substitution tables for the current quality level and patches tile renderers with them.
 * It nests camera locks and cinematic mode, scales the main camera into a smaller render texture,
 * and feeds messages, the console and goal text.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI : Script
{
	/// <summary>
	/// Created in ManualStart, so it is null before then; OnGUI draws it and ManualUpdate clears it
	/// every frame.
	/// </summary>
	internal Messages messages;
	/// <summary>
	/// Filled by Log and LogTool and rendered by DrawConsole; it is also cleared every frame in
	/// ManualUpdate.
	/// </summary>
	internal Messages consoleMessages;
	public Transform minimapPanel;
	public Transform HeroAura;
	public Transform EnemyAura;

	/// <summary>
	/// Reused for every console refresh: its Length is reset to 0 instead of allocating a new
	/// builder.
	/// </summary>
	private StringBuilder consoleBuilder = new StringBuilder(256);
	private UIStatus _uiStatus = UIStatus.Normal;
	/// <summary>
	/// The setter notifies panels only when the value actually changes. ManualAwake assigns Normal,
	/// which equals the initial backing value, so that assignment sends no notification.
	/// </summary>
	internal UIStatus uiStatus
	{
		get { return _uiStatus; }
		set
		{
			if (_uiStatus != value)
			{
				_uiStatus = value;

				NotifyBuildingStatusChange();
			}
		}
	}

	/// <summary>
	/// Overwritten on every SetCinematicMode call, including a leaving call that omits customSkip,
	/// which sets it back to null.
	/// </summary>
	public System.Action CustomSkipCinematic;

	internal Spell currentSpell;
	/// <summary>
	/// Divisor for the render-texture resolution used by SetCameraScale: 1 renders straight to the
	/// screen, and values above 1 render into a smaller texture.
	/// </summary>
	internal float CameraScale = 1;

	internal bool CinematicMode = false;


	internal Minimap minimap;
	internal bool MinimapEnabled = true;
	internal Transform FogOfWar;


	internal Transform CurrentSelectedBuilding;
	internal Transform closestBuildingOrSlotLeft;
	internal Transform closestBuildingOrSlotRight;
	internal Transform firstBuildingOrSlot;

	internal Camera cameraFX;
	UITexture halfCameraTexture;
	internal RenderTexture RenderTexture;

	/// <summary>
	/// Screen metrics shared by all code, recomputed by RecalculateDpi at start and after every
	/// resize.
	/// </summary>
	internal static float ScreenHeightInInches;
	internal static float ScreenSideAspect;
	internal static float PhoneK;
	internal static bool IsHiDef;
	internal static bool IsPhone;
	internal static float ButtonSizeY;
	internal static float ButtonSizePixels;

	Camera[] childCameras;

	AccumulatedNumber experienceText;

	/// <summary>
	/// Shader name pairs from source to replacement. UpdateQualitySettings resolves them into the
	/// Shader-keyed dictionaries below and skips any pair whose shaders cannot be found.
	/// </summary>
	Dictionary<string, string> TransparentMonsterShaderNames = new Dictionary<string, string>
	{
		{"Mobile/Bumped Diffuse", "Monster/Bumped Diffuse"},
		{"Mobile/Bumped Specular", "Monster/Bumped Specular"},
		{"Diffuse", "Monster/Diffuse"},
		{"Mobile/2Sided", "Monster/2Sided"},
		{"Unlit/Texture", "Monster/Diffuse"},
		{"Bumped Diffuse", "Monster/Bumped Diffuse"},
		{"Bumped Specular", "Monster/Bumped Specular"},
		{"Transparent/Diffuse", "Monster/Transparent Diffuse"},
	};

	Dictionary<string, string> MobileMonsterShaderNames = new Dictionary<string, string>
	{
		{"Mobile/Bumped Diffuse", "Unlit/Texture"},
		{"Mobile/Diffuse", "Unlit/Texture"},
		{"Diffuse", "Unlit/Texture"},
		{"Bumped Diffuse", "Unlit/Texture"},
		{"Bumped Specular", "Unlit/Texture"},
	};

	Dictionary<string, string> PlatformMonsterShaderNames = new Dictionary<string, string>
	{
	};

	Dictionary<string, string> MobileTileShaderNames = new Dictionary<string, string>
	{
		{"Transparent/Diffuse", "Unlit/Transparent"},
		{"Diffuse", "Unlit/Texture"},
	};

	/// <summary>
	/// Each forward map has an inverse from replacement to source. Several sources can share one
	/// target, so the inverse keeps whichever source was enumerated last.
	/// </summary>
	internal Dictionary<Shader, Shader> TransparentMonsterShaders = new Dictionary<Shader, Shader>();
	internal Dictionary<Shader, Shader> TransparentMonsterShadersInversed = new Dictionary<Shader, Shader>();

	internal Dictionary<Shader, Shader> MobileMonsterShaders = new Dictionary<Shader, Shader>();
	internal Dictionary<Shader, Shader> PlatformMonsterShaders = new Dictionary<Shader, Shader>();
	internal Dictionary<Shader, Shader> MobileMonsterShadersInversed = new Dictionary<Shader, Shader>();

	internal Dictionary<Shader, Shader> MobileTileShaders = new Dictionary<Shader, Shader>();

	/// <summary>
	/// Cached by UpdateQualitySettings and assigned to TileCanBeOpaque renderers at MEDIUM quality
	/// or lower.
	/// </summary>
	Shader UnlitTextureShader;

	/// <summary>
	/// Written by Attackable touch input; CastTouchSpell passes it to AllowAction when its loop
	/// ends without the action being allowed.
	/// </summary>
	private Attackable currentSpellTarget;

	/// <summary>
	/// Picks the first child camera of the main camera whose culling mask includes the
	/// SpriteSheetFX layer. cameraFX stays null if none matches, and every later use checks for
	/// that.
	/// </summary>
	public void ManualAwake()
	{
		uiStatus = UIStatus.Normal;

		childCameras = Camera.main.GetComponentsInChildren<Camera>();
		int mask = 1 << LayerMask.NameToLayer("SpriteSheetFX");
		Camera temp = null;
		foreach (var c in childCameras)
		{
			if ((c.cullingMask & mask) == mask)
			{
				temp = c;
				break;
			}
		}
		cameraFX = temp;
	}


	/// <summary>
	/// Changed only by LockCamera and UnlockCamera; while it is true, CameraFollow and
	/// CameraFollowHero requests are ignored.
	/// </summary>
	public bool IsCameraLocked { get; private set; }

	/// <summary>
	/// The message queues must exist before OnGUI or ManualUpdate run. UpdateQualitySettings also
	/// patches tile objects that are already in the scene.
	/// </summary>
	public void ManualStart()
	{
		messages = new Messages(The.gameLogic.style);
		consoleMessages = new Messages(The.gameLogic.style);

		UpdateQualitySettings();

		RecalculateDpi();

		FogOfWar = InstantiatePrefab("FogOfWar");
	}

	/// <summary>
	/// Example: a screen 1080 pixels high at 400 dpi is 2.7 inches tall, so PhoneK = (7 - 2.7) / 7
	/// ≈ 0.61, IsHiDef is false because the height is not above 3.5, and IsPhone is true.
	/// </summary>
	public static void RecalculateDpi()
	{
		float dpi = Screen.dpi;
		// Screen.dpi reports 0 when the density is unknown; falling back to 100 avoids dividing by
		// zero below.
		if (dpi < 0.0001f) dpi = 100f;
	
		ScreenHeightInInches = Screen.height / dpi;
		ScreenSideAspect = Screen.width / (float) Screen.height;
		// Screens 7 inches tall or taller give 0, and the value approaches 1 as the height shrinks
		// toward 0.
		PhoneK = Mathf.Clamp01((7 - ScreenHeightInInches) / 7);
		IsHiDef = dpi > 200 && ScreenHeightInInches > 3.5f;
		IsPhone = ScreenHeightInInches < 3f;
	}

	private void OnGUI()
	{
		// While any popup is shown, messages are only marked as shown and nothing else is drawn
		// this pass.
		if (IngamePopup.PopupsShown())
		{
			messages.SetShowed();
			return;
		}

		GuiBase.SetGuiMatrix();
		// Reset on every GUI pass, so SetSkin assigns the skin at most once per pass.
		skinSet = false;

		messages.Draw();

		GameUIPanel.DrawMinimapSwitches();

		switch (uiStatus)
		{
			case UIStatus.BuildingMode:
				The.ui.SetSkin();
				The.gameLogic.gui.DrawBuildingOrUpgradesSpinButtons();
				break;
			case UIStatus.WaitForSpellTarget:
				The.ui.SetSkin();
				DrawUnitGroupIcons();	
				break;
		}
	}

	/// <summary>
	/// Static, so the once-per-pass guard is shared by every UI instance.
	/// </summary>
	static bool skinSet = false;
	public void SetSkin()
	{
		if (!skinSet)
		{
			skinSet = true;
			GUI.skin = The.gameLogic.DefaultSkin;
		}
	}

	/// <summary>
	/// For each group of a target player, keeps the monster kinds that have at least one member the
	/// spell can target in range and vision, then draws one button per kind in a row centred above
	/// the group. Example with three 64 px icons: left edges at x-96, x-32 and x+32, and the top
	/// edge 40 px plus half an icon above the projected point.
	/// </summary>
	private void DrawUnitGroupIcons()
	{
		if (currentSpell.WantsTarget)
		{
			foreach (var player in currentSpell.TargetPlayers)
			{
				foreach (var monsterGroup in player.Groups)
				{
					// Counts from 1 within a single group and resets for the next group.
					int iconPosition = 0;
					var kinds = monsterGroup.Keys;
					if (kinds.Count == 0)
					{
						continue;
					}

					List<MonsterKind> good_kinds = new List<MonsterKind>();

					foreach (MonsterKind monsterKind in kinds)
					{
						if (monsterGroup[monsterKind].IsEmpty())
						{
							continue;
						}

						foreach (var monster in monsterGroup[monsterKind])
						{
							if (currentSpell.CanBeTargeted(monster.attackable) && currentSpell.IsInRangeAndVision(monster.attackable, 1))
							{
								good_kinds.Add(monsterKind);
								break;
							}
						}
					}

					foreach (MonsterKind monsterKind in good_kinds)
					{
						++iconPosition;
						var prefabConfig = PrefabLibrary.GetMonsterPrefabConfig(monsterKind);
						var monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind);
						Vector3 groundPosition = monsterGroup.GetPosition().position + monsterConfig.UnitConfig.HealthBarOffset;
						Vector3 screenPosition = The.camera.WorldToScreenPoint(groundPosition);
						// WorldToScreenPoint measures y from the bottom of the screen, while IMGUI
						// measures it from the top.
						screenPosition.y = Screen.height - screenPosition.y;
						var icon = prefabConfig.Icon;
						var stack = monsterGroup[monsterKind];

						// Positions are divided by resizeKoef to undo the scaling set by
						// SetGuiMatrix; the icon width and height are left unscaled.
						if (GUI.Button(new Rect((screenPosition.x - (good_kinds.Count * icon.width) / 2f + icon.width * (iconPosition - 1)) / GuiBase.resizeKoef, (screenPosition.y - 40 - icon.height / 2f) / GuiBase.resizeKoef, icon.width, icon.height), icon))
						{
							CastCurrentSpellOnStack(stack);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans the stack for the best valid target, using the first valid monster as the starting
	/// candidate and IsBetterTarget to replace it. Either way, status returns to Normal, which ends
	/// the icon drawing.
	/// </summary>
	private void CastCurrentSpellOnStack(MonsterStack monsterStack)
	{
		Attackable attackable = null;
		foreach (var monster in monsterStack)
		{
			if (currentSpell.CanBeTargeted(monster.attackable) && currentSpell.IsInRangeAndVision(monster.attackable, 1.0f))
			{
				if (attackable == null || currentSpell.IsBetterTarget(monster.attackable, attackable))
				{
					attackable = monster.attackable;
				}
			}
		}
		if (attackable != null)
		{
			currentSpell.AllowAction(attackable);
		}
		else
		{
			Warning("Spell Target Not Found");
		}
		uiStatus = UIStatus.Normal;
	}

	/// <summary>
	/// Returns true when a running cast is toggled or the spell is targeted and cast now. Otherwise
	/// it returns whatever the spell's container returns when queuing it.
	/// </summary>
	public bool TryCastSpell(Spell spell)
	{
		if (spell.IsCasting())
		{
			spell.ToggleCast();
			return true;
		}
		else if (spell.CanCast(false) && TargetAndCast(spell))
		{
			return true;
		}
		else
		{
			return spell.spellContainer.Enqueue(spell);
		}
	}

	public void CancelSpell(Spell spell)
	{
		spell.spellContainer.Cancel(spell);
	}

	internal void ToggleBuildingStatus()
	{
		// Going through the property setter also broadcasts the new status to the panels.
		if (uiStatus == UIStatus.BuildingMode)
			uiStatus = UIStatus.Normal;
		else
			uiStatus = UIStatus.BuildingMode;
	}
	
	internal void NotifyBuildingStatusChange()
	{
		GameUIPanel.NotifyBuildingStatusChange(uiStatus);

		foreach (var panel in The.gameLogic.gui.smallBuildPanels)
		{
			panel.NotifyBuildingStatusChange(uiStatus);
		}
	}

	public void Warning(string channel)
	{
		messages.Add(channel, MessageKind.SubCentred, channel, 2, null);		
	}

	/// <summary>
	/// Touch spells start the targeting coroutine, but return false while another spell is already
	/// waiting, so TryCastSpell queues instead. Spells that want a target need a local hero and
	/// return true even if the search finds nothing. Other spells report Cast's own result.
	/// </summary>
	bool TargetAndCast(Spell spell)
	{
		if (spell.RequiresTouchInput != TouchInputKind.None)
		{
			if (uiStatus != UIStatus.WaitForSpellTarget)
			{
				StartCoroutine(CastTouchSpell(spell));
				return true;
			}
			return false;
		}
		
		if (spell.WantsTarget)
		{
			if (The.Players.Local.Hero != null)
			{
				var targetAttackable = The.Players.Local.Hero.attackable.ai.SearchTarget(spell, false);
				if (targetAttackable != null)
				{
				 	// When the target is outside the spell's angle, the hero is turned toward it
				 	// (skipped while walking) and the spell is queued instead of cast.
				 	if (spell.IsInAngle(targetAttackable.transform))
				 	{
						spell.Cast(targetAttackable, true);
					}
					else
					{
						if (The.Players.Local.Hero.state != MonsterState.Walk)
							The.Players.Local.Hero.StartLookAt(targetAttackable.transform.position);
						The.Players.Local.Hero.SpellContainer.Enqueue(spell);
					}
				}
				return true;
			}
			return false;
		}
		return spell.Cast(null, true);
	}

	/// <summary>
	/// Cast(null) must succeed first. Then, once per frame, touches are scanned until the action is
	/// allowed, the caster check fails, or a touch owned by the spell reaches the spell's required
	/// phase.
	/// </summary>
	IEnumerator CastTouchSpell(Spell spell)
	{
		if (!spell.Cast(null, true))
		{
			Debug.Log("!spell.Cast(null)");
			yield break;
		}
        
		uiStatus = UIStatus.WaitForSpellTarget;
		currentSpell = spell;
		currentSpell.Activated();
		currentSpellTarget = null;

		while (!currentSpell.ActionIsAllowed && currentSpell.CheckCaster(false))
		{
			// If several touches are marked Spell, the last one in the list is taken as the
			// spell's touch.
			InputManager.Touch spellTouch = null;
			foreach (var touch in The.gameLogic.inputManager.Touches)
			{
				if (touch.usage == TouchUsage.Spell)
				{
					spellTouch = touch;
				}
			}

			bool targetConfirmed = false;
			foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
			{
				if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					if (IsSpellTargetArea(touch.position))
					{
						// Only the touch that already owns the spell, or any touch when none owns
						// it, may aim; a touch that stops aiming at a valid spot is released back
						// to Free.
						if ((spellTouch == touch || spellTouch == null) && ProcessTouchInput(spell, touch.position))
						{
							touch.usage = TouchUsage.Spell;
						}
						else if (touch.usage == TouchUsage.Spell)
							touch.usage = TouchUsage.Free;
					}
				}
				if (currentSpell.config.RequiredTouchPhase == touch.phase)
				{
					if (touch.usage == TouchUsage.Spell)
					{
						targetConfirmed = true;
						break;
					}
				}
			}
			if (targetConfirmed)
				break;
			// Waits one frame before scanning again.
			yield return null;
		}

		// Status goes back to Normal whether the target was confirmed or the caster check failed.
		uiStatus = UIStatus.Normal;
		if (!currentSpell.ActionIsAllowed) //cast was not allowed because of really weird circumstances
		{
			spell.AllowAction(currentSpellTarget);
		}
	}

	/// <summary>
	/// Tells whether the touch gives a usable target. For GraphPosition, the first nearby graph
	/// position on an edge that allows touch spells and is accepted by the spell decides; its
	/// distance must be within AttackRange plus 0.0001 to allow for float rounding. For Attackable,
	/// the best target near the touch ray must also be in range and vision.
	/// </summary>
	bool ProcessTouchInput(Spell spell, Vector2 position)
	{
		switch (spell.RequiresTouchInput)
		{
			case TouchInputKind.None:
				return false;
			case TouchInputKind.AbsolutePosition:
				spell.ProcessScreenTouchInput(position);
				return true;
			case TouchInputKind.GraphPosition:
				var graphPositions = The.AllGraph.GetNearesetPositionToRay(The.camera.ScreenPointToRay(position), spell.caster.Position, spell.config.AttackRange);
				foreach (var graphPosition in graphPositions)
				{
					if (graphPosition.Key.Edge.AllowTouchSpells && spell.ProcessGraphTouchInput(graphPosition.Key))
					{
						float distance = Vector3.Distance(graphPosition.Key.GetRealPosition(), spell.caster.Position);
						return distance <= spell.config.AttackRange + 0.0001f;
					}
				}
				return false;
			case TouchInputKind.Attackable:
				currentSpellTarget = spell.GetBestAttackableNearRay(The.camera.ScreenPointToRay(position), 3f);
				return currentSpellTarget != null && spell.IsInRangeAndVision(currentSpellTarget, 1);
			default:
				throw new System.Exception("Unsupported RequiresTouchInput " + spell.RequiresTouchInput);

		}
	}

	/// <summary>
	/// Runs in a fixed order: back button, pause, mode keys, log toggle, cheats, and then hero
	/// input and queued spells, which run only while the local hero's AI is enabled.
	/// </summary>
	private void ProcessInput()
	{
		if (Utils.BackButtonWasPressed())
		{
			// Back leaves building mode and is ignored during a popup. Otherwise it closes to
			// Normal when a dialog is open, or toggles the in-game menu unless the game has ended,
			// pre-win or resurrect has been called, or a popup is shown.
			switch (uiStatus)
			{
				case UIStatus.BuildingMode:
					uiStatus = UIStatus.Normal;
					break;
				case UIStatus.Popup:
					break;
				default:
					if (The.gameLogic.dialog.IsAny())
					{
						uiStatus = UIStatus.Normal;
					}
					else
					{
						if (!The.gameLogic.GameEnded && !The.gameLogic.PreWinCalled && !The.gameLogic.ResurrectWindowCalled && !IngamePopup.PopupsShown())
							The.gameLogic.gui.ToggleIngameMenu();
					}
					break;
			}
		}
		
		if (!The.gameLogic.GameEnded && !The.gameLogic.PreWinCalled && !The.gameLogic.ResurrectWindowCalled && cInput.GetKeyDown("Pause"))
		{
			The.gameLogic.gui.ToggleIngameMenu();
		}

		if (cInput.GetKeyDown("BuildingMode"))
		{
			The.ui.ToggleBuildingStatus();
		}
		if (cInput.GetKeyDown("EquipmentScreenMode"))
		{
			GameUIPanel.ToggleEquipment();
		}

		if (Utils.GetKeyDown(KeyCode.Insert))
		{
			GlobalSetup.ShowLog = !GlobalSetup.ShowLog;
			The.gameLogic.gui.logButton.UpdateVisibility();
		}

		The.gameLogic.Cheats();
		The.gameLogic.NetworkCheats();

		if (The.Players.Local.Hero != null && The.Players.Local.Hero.ai != null && The.Players.Local.Hero.ai.enabled)
		{
			if (!InputIsBlocked())
			{
				The.Players.Local.ProcessInput();

				if (GlobalSetup.MoveWithTouch)
				{
					ProcessHeroMove();
				}
				else
				{
					ProcessHeroShoot();
				}
			}
			
			// At most one queued spell is taken per frame, and only when the hero is not already
			// casting.
			if (!The.Players.Local.Hero.SpellContainer.IsCasting())
			{
				Spell spell = The.Players.Local.Hero.SpellContainer.Dequeue();
				if (spell != null)
				{
					TryCastSpell(spell);
				}
			}
		}
	}

	void ProcessHeroMove()
	{
		foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
		{
			ProcessHeroMoveTouch(touch);
		}
	}
	
	/// <summary>
	/// Decides whether a touch may drive the hero with the given usage, claiming free touches for
	/// it. Besides free finger or left-mouse touches in the move area, the condition also accepts
	/// touches already holding this usage and Spell touches in the outer 5% of screen width. A ray
	/// hit on an object tagged CustomTouch hands the touch to that object and rejects it.
	/// </summary>
	bool CanUseTouchForMove(InputManager.Touch touch, TouchUsage usage)
	{
		if ((uiStatus == UIStatus.Normal || uiStatus == UIStatus.BuildingMode || uiStatus == UIStatus.WaitForSpellTarget) &&
			IsHeroMoveArea(touch.position) && !The.ui.IsOnGuiElement(touch.position) &&
			((touch.type == TouchType.Finger || touch.type == TouchType.MouseLeft) && touch.usage == TouchUsage.Free) ||
			((touch.usage == usage)
			|| (touch.usage == TouchUsage.Spell && (touch.position.x < Screen.width * 0.05f || touch.position.x > Screen.width * 0.95f))))
		{
			Ray ray = The.camera.ScreenPointToRay(SdUtils.ScreenToCamera(touch.position));
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.gameObject.tag == "CustomTouch")
			{
				InputManager.SetTouchUsage(touch, TouchUsage.CustomTouch);
				return false;
			}
			
			// Only free touches are reassigned, so a touch already owned by this usage keeps it.
			if (touch.usage == TouchUsage.Free) {
				InputManager.SetTouchUsage(touch, usage);
			}
			return true;
		}
		return false;
	}

	void ProcessHeroMoveTouch(InputManager.Touch touch)
	{
		if (CanUseTouchForMove(touch, TouchUsage.HeroMove))
		{
			Vector3 position = SdUtils.ScreenToGame(touch.position, 0f);
			// Only horizontal distance is compared, with a 0.3 dead zone: with the hero at x = 2,
			// a touch mapping to x = 2.2 moves nothing, while one at 2.4 moves the hero for one
			// frame.
			if (Mathf.Abs(The.Players.Local.Hero.transform.position.x - position.x) > 0.3)
			{
				The.gameLogic.DisableSkirmishAi();
				The.Players.Local.MoveHeroOneFrame(Graph.GetDirection(The.Players.Local.Hero.transform.position, position));
			}
		}
	}

	void ProcessHeroShoot()
	{
		foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
		{
			if (CanUseTouchForMove(touch, TouchUsage.HeroShoot))
			{
				The.gameLogic.DisableSkirmishAi();
				The.Players.Local.ShootHero();
			}
		}
	}

	/// <summary>
	/// A touch counts as over GUI if the event system reports a pointer over an object, or if a ray
	/// from the GUI camera hits any collider.
	/// </summary>
	public bool IsOnGuiElement(Vector3 position)
	{
		var currentEventSystem = UnityEngine.EventSystems.EventSystem.current;
		if (currentEventSystem != null && currentEventSystem.IsPointerOverGameObject())
		{
			return true;
		}

		Ray ray = GuiBase.GuiCamera.ScreenPointToRay(position);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit))
		{
			return true;
		}
		return false;
	}

	internal void CameraFollowHero(Monster target, float FlySpeed = 1f, float velocityPower = 2f)
	{
		if (!IsCameraLocked)
		{
			The.gameLogic.cameraScroller.FollowHero(target, FlySpeed, velocityPower);
		}
	}

	internal void CameraFollow(Transform target, float scrollSpeed = 1f, float power = 2f)
	{
		if (!IsCameraLocked)
		{
			The.gameLogic.cameraScroller.Follow(target, scrollSpeed, power);
		}
	}
	
	/// <summary>
	/// Positions are converted with PixelToScreen and must lie inside the main camera's viewport
	/// rect and outside the minimap.
	/// </summary>
	public static bool IsSpellTargetArea(Vector2 screenPosition)
	{
		bool in_minimap = Minimap.MinimapArea.Contains(Utils.PixelToScreen(screenPosition));
		return (!in_minimap) && The.camera.rect.Contains(Utils.PixelToScreen(screenPosition));
	}

	public static bool IsHeroMoveArea(Vector2 screenPosition)
	{ 
		return IsSpellTargetArea(screenPosition);
	}

	public bool Is2D() { return The.gameLogic.Dimension == GameDimenstion._2D; }
	public bool Is3D() { return The.gameLogic.Dimension == GameDimenstion._3D; }

	/// <summary>
	/// Logs an error for a missing shader and returns null; every caller skips pairs where either
	/// shader is null.
	/// </summary>
	private Shader FindShader(string name)
	{
		var shader = Shader.Find(name);
		if (shader == null)
		{
			Debug.LogError(string.Format("Cannot find shader {0}", name));
		}
		return shader;
	}
	
	/// <summary>
	/// Clears and rebuilds all shader maps, so it can run again after a quality change.
	/// MobileTileShaders is filled only when UseMobileShader is true, that is, below MAX quality.
	/// It then patches every tagged tile and removes night when no pixel lights are allowed.
	/// </summary>
	public void UpdateQualitySettings()
	{
		TransparentMonsterShaders.Clear();
		TransparentMonsterShadersInversed.Clear();
		MobileMonsterShaders.Clear();
		PlatformMonsterShaders.Clear();
		MobileMonsterShadersInversed.Clear();
		foreach (var names in TransparentMonsterShaderNames)
		{
			var from = FindShader(names.Key);
			var to = FindShader(names.Value);
			if (from != null && to != null) 
			{
				// The forward map uses Add, while the inverse uses the indexer because several
				// sources map to the same target.
				TransparentMonsterShaders.Add(from, to);
				TransparentMonsterShadersInversed[to] = from;
			}
		}
		foreach (var names in MobileMonsterShaderNames)
		{
			var from = FindShader(names.Key);
			var to = FindShader(names.Value);
			if (from != null && to != null) 
			{
				MobileMonsterShaders.Add(from, to);
				MobileMonsterShadersInversed[to] = from;
			}
		}
		foreach (var names in PlatformMonsterShaderNames)
		{
			var from = FindShader(names.Key);
			var to = FindShader(names.Value);
			if (from != null && to != null) 
			{
				PlatformMonsterShaders.Add(from, to);
			}
		}

		UnlitTextureShader = FindShader("Unlit/Texture");

		MobileTileShaders.Clear();
		foreach (var names in MobileTileShaderNames)
		{
			var from = FindShader(names.Key);
			var to = FindShader(names.Value);
			if (from != null && to != null) 
			{
				if (UseMobileShader) {
					MobileTileShaders.Add(from, to);
				} else {
					MobileMonsterShaders[to] = from;
				}
			}
		}
		
		// Shared across the four tag searches so each root object is patched only once.
		var processed = new HashSet<GameObject>();
		foreach (var tile in GameObject.FindGameObjectsWithTag("Tile")) {
			OptimizeRenderers(tile, processed);	
		}
		foreach (var tile in GameObject.FindGameObjectsWithTag("TileCanHide")) {
			OptimizeRenderers(tile, processed);	
		}
		foreach (var tile in GameObject.FindGameObjectsWithTag("TileCanBeOpaque")) {
			OptimizeRenderers(tile, processed);	
		}
		foreach (var tile in GameObject.FindGameObjectsWithTag("TileForceTransparent")) {
			OptimizeRenderers(tile, processed);	
		}

		if (QualitySettings.pixelLightCount == 0) {
			The.gameLogic.RemoveNight();	
		}
	}

	/// <summary>
	/// Acts on each child renderer's own tag, not the root's. TileCanHide renderers are disabled at
	/// MEDIUM or lower, TileCanBeOpaque ones get Unlit/Texture at MEDIUM or lower,
	/// TileForceTransparent ones are swapped only at MEDIUM or lower, and the rest get the mobile
	/// swap. Writing to sharedMaterial changes the material for every renderer that uses it.
	/// </summary>
	void OptimizeRenderers(GameObject tile, HashSet<GameObject> processed) {
		if (processed.Contains(tile)) return;
		processed.Add(tile);

		foreach (var renderer in tile.GetComponentsInChildren<Renderer>()) {
			if (renderer.sharedMaterial != null) {
				switch (renderer.tag) {
				case "TileCanHide":
					if (QualityDetection.IsAtmost(Quality.MEDIUM)) {
						renderer.enabled = false;
					} else if (QualityDetection.IsAtmost(Quality.MAX)) {
						SetMobileShader(renderer);
					}
					break;
				case "TileCanBeOpaque":
					if (QualityDetection.IsAtmost(Quality.MEDIUM)) {
						renderer.sharedMaterial.shader = UnlitTextureShader;
					} else if (QualityDetection.IsAtmost(Quality.MAX)) {
						SetMobileShader(renderer);
					}
					break;
				case "TileForceTransparent":
					if (QualityDetection.IsAtmost(Quality.MEDIUM)) {
						if (renderer.sharedMaterial.shader == UnlitTextureShader) {
							Debug.LogError(renderer + " masked as TileForceTransparent, but it is " + renderer.sharedMaterial.shader);
						}
						SetMobileShader(renderer);
					}
					break;	
				default:
					SetMobileShader(renderer);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Swaps only shaders found in MobileTileShaders, which is empty at MAX quality, so nothing
	/// changes at that level.
	/// </summary>
	void SetMobileShader(Renderer r)
	{
		Shader shader;
		if (MobileTileShaders.TryGetValue(r.sharedMaterial.shader, out shader))
		{
			r.sharedMaterial.shader = shader;
		}
	}

	/// <summary>
	/// True whenever quality is below MAX.
	/// </summary>
	public static bool UseMobileShader
	{
		get { return !AllowTransaparency; }
	}

	public static bool AllowTransaparency
	{
		get { return QualityDetection.IsAtleast(Quality.MAX); }
	}

	public void OnResizeScreen()
	{
		QualityDetection.AutoChooseQualityLevel();
		RecalculateDpi();
	}

	/// <summary>
	/// The first LockCamera sets the lock and the matching UnlockCamera clears it at depth 0;
	/// depths above 1 or below 0 are logged as errors.
	/// </summary>
	int cameraLockDepth = 0;
	public void LockCamera()
	{
		if (cameraLockDepth == 0)
			IsCameraLocked = true;
		cameraLockDepth++;
		if (cameraLockDepth > 1)
			Debug.LogError("Too many LockCamera");
	}

	public void UnlockCamera()
	{
		cameraLockDepth--;
		if (cameraLockDepth == 0)
			IsCameraLocked = false;
		if (cameraLockDepth < 0)
			Debug.LogError("Too many UnlockCamera");
	}

	/// <summary>
	/// Works only at MAX quality. While the floating number is alive, the amount is added to it and
	/// it is moved above the hero; once it has expired or was never created, a new one is spawned.
	/// </summary>
	public void AccumulateExperienceText(float totalDamage)
	{
		if (QualityDetection.IsAtleast(Quality.MAX)) {
			Vector3 worldPosition = The.Players.Local.Hero.transform.position + The.Players.Local.Hero.config.UnitLevelConfig.HealthBarOffset + new Vector3(0,0.5f);

			if (experienceText == null || experienceText.IsExpired())
			{
				var xpText = GuiBase.SpawnExpText(worldPosition);
				if (xpText != null)
				{
				    experienceText = xpText.GetComponent<AccumulatedNumber>();
					experienceText.Add(totalDamage);
				}
			}
			else
			{
				experienceText.Add(totalDamage);
				experienceText.UpdatePosition(worldPosition);
			}
		}
	}
	
	/// <summary>
	/// Nesting counter: the entering effects run only when depth goes from 0 to 1 and the leaving
	/// effects only when it returns to 0. Example: enter, enter, leave leaves depth at 1 and stays
	/// cinematic.
	/// </summary>
	int cinematicDepth = 0;
	public void SetCinematicMode(bool cinematicMode = true, bool instant = false, System.Action customSkip = null)
	{
		Debug.Log("SetCinematicMode: " + cinematicMode + " " + instant + " " + cinematicDepth);
		CustomSkipCinematic = customSkip;

		if (cinematicMode && cinematicDepth == 0) {
			The.ui.CinematicMode = true;

			GameUIPanel.AddCinematicCinematicLines(instant);

			The.gameLogic.gui.HideGameGUI();
			SetCameraScale(CameraScale);

			if (The.Players.Local.Hero != null)
			{
				The.Players.Local.Hero.StopMove();
			}
			
		}
		
		if (cinematicMode) 
			cinematicDepth++;
		else 
			cinematicDepth--;

		if (!cinematicMode && cinematicDepth == 0) {
			The.ui.CinematicMode = false;
			GameUIPanel.RemoveCinematicLines();

			The.gameLogic.gui.ShowGameGUI();

			SetCameraScale(CameraScale);
		}
	}

	/// <summary>
	/// Writes CinematicMode directly, bypassing cinematicDepth and the GUI and camera changes made
	/// by SetCinematicMode.
	/// </summary>
	public bool AllowHeroMove
	{
		get 
		{ 
			return !The.ui.CinematicMode;
		}
		set 
		{ 
			The.ui.CinematicMode = !value;
		}
	}

	/// <summary>
	/// Re-armed with 0.25 on every refresh, so the console text is rebuilt only when the timer has
	/// ended.
	/// </summary>
	private RealTimer UpdateConsole = new RealTimer();

	/// <summary>
	/// Called externally each frame: message queues are emptied before the console and input add
	/// new entries.
	/// </summary>
	public void ManualUpdate()
	{
		messages.Clear();
		consoleMessages.Clear();

		DrawConsole();

		ProcessInput();
	}

	private void DrawConsole()
	{
		if (UpdateConsole.IsEnded() && GameLogic.NeedConsole)
		{
			UpdateConsole = new RealTimer(0.25f);

			consoleBuilder.Length = 0;
			Utils.AppendFormatLine(consoleBuilder, "FPS {0} {1}", The.gameLogic.fps.stringFPS, QualityDetection.GetLevel());
			// The time scale line is added only when it differs from 1 by more than 0.0001.
			if (System.Math.Abs(Time.timeScale - 1) > 0.0001f)
			{
				Utils.AppendFormatLine(consoleBuilder, "Time Scale {0}", Time.timeScale);
			}
			consoleMessages.DrawCosole(consoleBuilder);
			The.gameLogic.gui.SetLogText(consoleBuilder.ToString());
		}
	}

	/// <summary>
	/// An empty channel falls back to the message text as the channel; with debug set, the message
	/// also goes to the Unity log.
	/// </summary>
	internal static void Log(string message, string channel = "", bool debug = true)
	{
		if (The.ui != null && The.ui.messages != null)
		{
			The.ui.consoleMessages.Add(message, MessageKind.Tool, channel != string.Empty ? channel : message, 30, null);
		}
		if (debug)
		{
			Debug.Log(message);
		}
	}

	internal static void LogTool(string message)
	{
		The.ui.consoleMessages.Add(message, MessageKind.Tool, string.Empty, 0, null);
	}
	
	/// <summary>
	/// Localizes the key and formats it with args, like SetGoal but with the instant flag set; a
	/// null or empty key clears the goal.
	/// </summary>
	public void SetInstantGoal(string message, params object[] args)
	{
		if (string.IsNullOrEmpty(message))
		{
			ClearGoal();
		}
		else
		{
			GameUIPanel.SetGoal(string.Format(Localization.Get(message), args), true);
		}
	}

	public void ClearGoal()
	{
		GameUIPanel.ClearGoal();
	}

	public void SetGoal(string message, params object[] args)
	{
		if (string.IsNullOrEmpty(message))
		{
			ClearGoal();
		}
		else
		{
			GameUIPanel.SetGoal(string.Format(Localization.Get(message), args), false);
		}
	}

	/// <summary>
	/// Passes the text through without localization or formatting.
	/// </summary>
	public void SetGoalUntranslated(string message, bool instant = false)
	{
		GameUIPanel.SetGoal(message, instant);
	}

	public void SetGoalTemp(string tmpMessage, bool bounce = true)
	{
		GameUIPanel.SetGoalTemp(tmpMessage, bounce);
	}

	/// <summary>
	/// Does nothing when the scale is unchanged. Otherwise it frees the previous texture and
	/// overlay, then, for scale above 1, renders the main and FX cameras into a reduced texture
	/// shown by an NGUI UITexture stretched to the screen. Example: 1920x1080 at scale 2 gives a
	/// 960x540 texture with a 24-bit depth buffer.
	/// </summary>
	public void SetCameraScale(float scale)
	{
		if (CameraScale == scale) return;

		CameraScale = scale;

		if (RenderTexture != null)
		{
			RenderTexture.Release();
			RenderTexture = null;
		}
		if (halfCameraTexture != null)
		{
			NGUITools.Destroy(halfCameraTexture.gameObject);
			halfCameraTexture = null;
		}

		if (scale > 1.0f)
		{
			RenderTexture = new RenderTexture((int) (Screen.width / scale), (int) (Screen.height / scale), 24);
			RenderTexture.name = "RenderTexture";

			The.camera.targetTexture = RenderTexture;
			if (cameraFX != null) {
				cameraFX.targetTexture = RenderTexture;
			}

			halfCameraTexture = NGUITools.AddChild<UITexture>(GuiBase.GuiCamera.gameObject);
			halfCameraTexture.mainTexture = RenderTexture;
			halfCameraTexture.transform.localPosition = new Vector2(0, 0);
			halfCameraTexture.transform.localScale = new Vector2(Screen.width, Screen.height);

			// While cinematic lines are enabled, the FX camera renders straight to the screen
			// instead of into the texture.
			if (GameUIPanel.CinematicEnabled() && cameraFX != null) {
				cameraFX.targetTexture = null;
			}
		}
		else
		{
			The.camera.targetTexture = null;

			if (cameraFX != null) {
				cameraFX.targetTexture = null;
			}
		}
	}

	/// <summary>
	/// Blocks an element only while the tutorial blocks input, something is animating, and the
	/// element is not the animated object.
	/// </summary>
	public bool GuiElementIsBlocked(GameObject go)
	{
		return The.gameLogic.gui.inputBlockedByTutorial && The.gameLogic.gui.IsSomethingAnimated() && go != The.gameLogic.gui.GetCurrentAnimatedObject();
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so cinematic mode alone blocks input, while the tutorial
	/// blocks it only while something is animating.
	/// </summary>
	public static bool InputIsBlocked()
	{
		return The.ui.CinematicMode || The.gameLogic.gui.inputBlockedByTutorial && The.gameLogic.gui.IsSomethingAnimated();
	}
}
