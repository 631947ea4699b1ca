/*
 * Keeps the scene's roster of human, infected and robot actors and drives them each frame.
 * Initialize must run first: it registers a state object with FSMManager under the name of each
 * HumanActor.State value, then fills animationMaster with the sprite sequences that
 * GetAnimationModel looks up by key. OnUpdate updates the actors from the back of actorList,
 * recounts survivors, exits and infected, and then runs collision. The Add, Remove and Update
 * methods keep actorList, blackActorList, escapeActorList and each actor's blackIndex in step, and
 * report new totals through the onExitActor and onBlackActor callbacks.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Framework.Dao.Model;
using Client.Game.Controller.State;
using Client.Game.MathUtil;
using Client.Framework.Vender;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Controller.Actors
{
	public class HumanActorManager : SceneSingleton<HumanActorManager>
	{
		/// <summary>
		/// Called by AddExitHuman with the new size of exitActorList; the empty default lambda lets
		/// it be invoked without a null check.
		/// </summary>
		[HideInInspector]
		public Action<int> onExitActor = a => {};
		/// <summary>
		/// Called with blackActorList.Count plus escapeActorList.Count whenever a Black actor is
		/// added or removed.
		/// </summary>
		[HideInInspector]
		public Action<int> onBlackActor = a => {};
		[SerializeField]
		public GameObject deadEffectPrefab;
		[HideInInspector]
		public  HumanActor  firstExitActor;					///< ゴールした1人目
		[HideInInspector]
		public  HumanActor  inputActor;						///< プレイヤーが操作するActor
		[HideInInspector]
		public  int  userRoomIndex;							///< プレイヤーの現在の部屋の番号
		[HideInInspector]
		public  int  userDoorIndex;							///< 現在の部屋のゴールの位置の番号
		[HideInInspector]
		public  float  elapsedTime;							///< 経過時間
		[HideInInspector]
		public  bool  windUp = false;						///< 勝利フラグ
        [HideInInspector]
        public  bool  VibrationActive = false;                       ///< 振動フラグ
		[HideInInspector]
		public  bool  cameraShake = false;					///< カメラを揺らしているかのフラグ
		[HideInInspector]
		public  Transform  objectRoot;						// ルートのオブジェクトデータ
		/// <summary>
		/// These three counts are rebuilt from scratch in every OnUpdate, so they reflect actor
		/// colors and flags as of the last update.
		/// </summary>
		private int  restHumanCount;						///< 生存人数
		private int  exitHumanCount;						///< 脱出人数
		private int  blackCount;							///< 感染人数
		/// <summary>
		/// Filled once by Initialize; each key joins an animation name, optional variant and color
		/// digits, and a direction short name.
		/// </summary>
		private SpriteAnimationMaster  animationMaster = new SpriteAnimationMaster();
		[HideInInspector]
		public  List<HumanActor>  actorList = new List<HumanActor>();
		/// <summary>
		/// Infected actors, with the input actor at slot 0 once AddInputActor has run; each entry's
		/// blackIndex is shifted as earlier entries leave.
		/// </summary>
		[HideInInspector]
		public  List<HumanActor>  blackActorList = new List<HumanActor>();
		[HideInInspector]
		public  List<HumanActor>  exitActorList = new List<HumanActor>();
		/// <summary>
		/// Black actors moved out of blackActorList by UpdateEscapeActor.
		/// </summary>
		[HideInInspector]
		public  List<HumanActor>  escapeActorList = new List<HumanActor>();
		/// <summary>
		/// Pin transforms in creation order; AddRouteLog addresses them by this index.
		/// </summary>
		private List<Transform>  routePinObjectList = new List<Transform>();
		public  bool  inputUserAttack = false;

		/// <summary>
		/// Records an exited actor and reports the new exit total. Only the first call starts slow
		/// motion: Time.timeScale drops to 0.25, a callback restores 1 after 0.5 seconds, and that
		/// actor becomes firstExitActor. Later calls leave both alone, and passing the same actor
		/// twice adds and counts it twice.
		/// </summary>
		public void AddExitHuman( HumanActor actor )
		{
			this.exitActorList.Add( actor );
			this.onExitActor( this.exitActorList.Count );
			if ( this.exitActorList.Count == 1 )
			{
				Debug.Log( "Start Slow." );
				Time.timeScale = 0.25f;
				CoroutineCommon.CallWaitForSeconds( 0.5f, () =>	// 画面をゆっくりにする演出
				{
					Debug.Log( "Stop Slow." );
					Time.timeScale = 1;
				} );
				this.firstExitActor = actor;
			}
		}

		/// <summary>
		/// 残りの人数を取得
		/// </summary>
		public int GetRestHumanCount()
		{
			return this.restHumanCount;
		}
		/// <summary>
		/// 脱出した人数を取得
		/// </summary>
		public int GetExitHumanCount()
		{
			return this.exitHumanCount;
		}
		/// <summary>
		/// 感染した人数を取得
		/// </summary>
		public int GetBlackCount()
		{
			return this.blackCount;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize()
		{
			//-------------------------------------
			// 状態遷移の追加
			//-------------------------------------
			FSMManager.Instance.AddState( HumanActor.State.Init.ToString()				, new HumanInit() );
			FSMManager.Instance.AddState( HumanActor.State.Idle.ToString()				, new HumanIdle() );
			FSMManager.Instance.AddState( HumanActor.State.EscapeIdle.ToString()				, new ZombieEscapeIdle() );
			FSMManager.Instance.AddState( HumanActor.State.InputMove.ToString()			, new HumanInputMove() );
			FSMManager.Instance.AddState( HumanActor.State.FollowMove.ToString()		    , new HumanFollowMove() );
			FSMManager.Instance.AddState( HumanActor.State.TargetActorMove.ToString()	, new HumanTargetActorMove() );
			FSMManager.Instance.AddState( HumanActor.State.AssaultMove.ToString()		, new HumanAssaultMove() );
			FSMManager.Instance.AddState( HumanActor.State.EscapeMove.ToString() , new ZombieEscapeMove() );
			FSMManager.Instance.AddState( HumanActor.State.WarpMove.ToString() , new HumanWarpMove() );
			FSMManager.Instance.AddState( HumanActor.State.Attack.ToString()			, new HumanAttack() );
			FSMManager.Instance.AddState( HumanActor.State.Exit.ToString()				, new HumanExit() );
			
			FSMManager.Instance.AddState( HumanActor.State.ZombieDead.ToString() , new ZombieDead() );
			FSMManager.Instance.AddState( HumanActor.State.ExitEscapeZone.ToString()	, new HumanExitEscapeZone() );
			FSMManager.Instance.AddState( HumanActor.State.AfraidEscapeZone.ToString()	, new HumanAfraidEscapeZone() );
			FSMManager.Instance.AddState( HumanActor.State.Dead.ToString()				, new HumanDead() );
			FSMManager.Instance.AddState( HumanActor.State.Escape.ToString()			, new HumanRun() );
			FSMManager.Instance.AddState( HumanActor.State.Afraid.ToString()			, new HumanAfraid() );
			FSMManager.Instance.AddState( HumanActor.State.HitFall.ToString()			, new HumanHitFall() );
			FSMManager.Instance.AddState( HumanActor.State.Fall.ToString()				, new HumanFall() );
			FSMManager.Instance.AddState( HumanActor.State.RobotIdle.ToString()			, new RobotIdle() );
			FSMManager.Instance.AddState( HumanActor.State.RobotMove.ToString()			, new RobotMove() );
			FSMManager.Instance.AddState( HumanActor.State.RobotAttack.ToString()		, new RobotAttack() );

			//-------------------------------------
			// アニメーションデータの登録
			//-------------------------------------
			_RegistManAnimationModel();
			_RegistRobotAnimationModel();

		}
		
		/// <summary>
		/// 人間のアニメーションのデータの登録(全色含む)
		/// </summary>
		private void _RegistManAnimationModel()
		{
			var dirList = new List<string>{ "U", "R", "R", "U", "UR", "RD", "UR", "LU" }; // M-Path、D-Path、D-F-Path、M-F-Path、M-SE、S-SE、S-F-SE、M-SW
			var loopList = new List<bool>{ false, false, true, true, false, false, true, false };

			// j runs over three color variants, 0 to 2, and is written as a digit into both the
			// key and the asset name. Each direction loop pairs dirList[i] and loopList[i] with
			// Dir.Dir2ShortNameList[i], so the three lists must stay in the same order. Example: j
			// = 1 and i = 4 give asset idle1UR00 under the key WhiteIdle1 followed by
			// Dir2ShortNameList[4].
			for ( int j = 0; j < 3; ++j )
			{
				//-------------------------------------
				// Idle
				//-------------------------------------
				for ( int i = 0; i < dirList.Count; i++)
				{
					var key = "WhiteIdle"+j+Dir.Dir2ShortNameList[i];
					var dir = dirList[i];
					var assetPath = new List<string>();
					for( int k = 0; k <= 0; ++k )
					{
						// {2:D2} pads the frame number to two digits; this loop yields the single
						// frame 00.
						assetPath.Add(string.Format("idle{0}{1}{2:D2}", j, dir, k));
					}
					animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.2f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
				}

				//-------------------------------------
				// Attack
				//-------------------------------------
				for ( int i = 0; i < dirList.Count; i++)
				{
					var key = "Attack"+j+Dir.Dir2ShortNameList[i];
					var dir = dirList[i];
					var assetPath = new List<string>();
					// Frames 00 to 16, 17 images in all, played once.
					for( int k = 0; k <= 16; ++k )
					{
						assetPath.Add(string.Format("attack{0}{1}{2:D2}", j, dir, k));
					}
					animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.166f, SpriteAnimationModel.PlayType.Once, loopList[i], false, assetPath.ToArray()) );
				}

				//-------------------------------------
				// Escape
				//-------------------------------------
				for ( int l = 0; l < 3; ++l )
				{
					// The outer l loop puts a second variant digit ahead of j, so these keys read
					// Escape, then l, then j, then the direction. For example l = 2, j = 0 and i =
					// 1 load escape20R00 to escape20R34, which is 35 frames.
					for ( int i = 0; i < dirList.Count; i++)
					{
						var key = "Escape"+l+j+Dir.Dir2ShortNameList[i];
						var dir = dirList[i];
						var assetPath = new List<string>();
						for( int k = 0; k <= 34; ++k )
						{
							assetPath.Add(string.Format("escape{0}{1}{2}{3:D2}",l, j, dir, k));
						}
						animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0166f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
					}

				//-------------------------------------
				// Afraid
				//-------------------------------------
					for ( int i = 0; i < dirList.Count; i++)
					{
						var key = "Afraid"+l+j+Dir.Dir2ShortNameList[i];
						var dir = dirList[i];
						var assetPath = new List<string>();
						var index = (l == 2) ? 14 : 14;
						// Afraid plays frames 01 to 14 once, and AfraidLoop goes on with frames 15
						// and 16 in Return mode, so the two keys split one run of assets.
						for( int k = 1; k <= index; ++k )
						{
							assetPath.Add(string.Format("afraid{0}{1}{2}{3:D2}",l, j, dir, k));
						}
						animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0996f, SpriteAnimationModel.PlayType.Once, loopList[i], false, assetPath.ToArray()) );
					}
					for ( int i = 0; i < dirList.Count; i++)
					{
						var key = "AfraidLoop"+l+j+Dir.Dir2ShortNameList[i];
						var dir = dirList[i];
						var assetPath = new List<string>();
						var startIndex = (l == 2) ? 15 : 15;
						for( int k = startIndex; k <= 16; ++k )
						{
							assetPath.Add(string.Format("afraid{0}{1}{2}{3:D2}",l, j, dir, k));
						}
						animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0996f, SpriteAnimationModel.PlayType.Return, loopList[i], false, assetPath.ToArray()) );
					}
				}
			}

			//-------------------------------------
			// Idle
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				// The infected idle, run and fall sequences carry no color or variant digit, so
				// each direction gets one key.
				var key = "BlackIdle"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 0; ++k )
				{
					assetPath.Add(string.Format("zombieIdle{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.2f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}

			//-------------------------------------
			// Run
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "BlackWalk"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				// 35 frames, 00 to 34, at the same 0.0166 frame time as Escape.
				for( int k = 0; k <= 34; ++k )
				{
					assetPath.Add(string.Format("zombieRun{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0166f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}
			
			//-------------------------------------
			// Fall
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "Fall"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 30; ++k )
				{
					assetPath.Add(string.Format("fall{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0664f, SpriteAnimationModel.PlayType.Once, loopList[i], false, assetPath.ToArray()) );
			}
			
		}

		/// <summary>
		/// ロボのアニメーションのデータの登録
		/// </summary>
		private void _RegistRobotAnimationModel()
		{
			var dirList = new List<string>{ "U", "R", "R", "U", "UR", "RD", "UR", "LU" }; // M-Path、D-Path、D-F-Path、M-F-Path、M-SE、S-SE、S-F-SE、M-SW
			var loopList = new List<bool>{ false, false, true, true, false, false, true, false };

			//-------------------------------------
			// Idle
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "RobotIdle"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 0; ++k )
				{
					assetPath.Add(string.Format("robotIdle{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.2f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}
			
			//-------------------------------------
			// Move
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "RobotMove"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				// Uses the same one-frame robotIdle asset as RobotIdle, under a different key.
				for( int k = 0; k <= 0; ++k )
				{
					assetPath.Add(string.Format("robotIdle{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.2f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}
			
			//-------------------------------------
			// Attack
			//-------------------------------------
			var lst = new[] {0, 16, 14, 12, 10, 7, 5, 2};
			// All directions share the single sequence robotAttack00 to robotAttack18. lst[i]
			// picks the starting frame and % 19 wraps around, so i = 1 with offset 16 plays 16,
			// 17, 18, 0, 1 and on to 15, which is still 19 frames.
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "RobotAttack"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 18; ++k )
				{
					var index = (lst[i] + k) % 19;
					assetPath.Add(string.Format("robotAttack{0:D2}", index));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0498f, SpriteAnimationModel.PlayType.Once, loopList[i], false, assetPath.ToArray()) );
			}
			
		}
		
		/// <summary>
		/// ゾンビのアニメーションのデータの登録
		/// </summary>
		private void _RegistZombieAnimationModel()
		{
			
			var dirList = new List<string>{ "U", "R", "R", "U", "UR", "RD", "UR", "LU" }; // M-Path、D-Path、D-F-Path、M-F-Path、M-SE、S-SE、S-F-SE、M-SW
			var loopList = new List<bool>{ false, false, true, true, false, false, true, false };

			//-------------------------------------
			// Idle
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "Idle"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				// Idle reuses walk frames 34 to 38, five frames in Return mode.
				for( int k = 34; k <= 38; ++k )
				{
					assetPath.Add(string.Format("zombieWalk{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.2f, SpriteAnimationModel.PlayType.Return, loopList[i], false, assetPath.ToArray()) );
			}
			
			//-------------------------------------
			// Walk
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "Walk"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 59; ++k )
				{
					assetPath.Add(string.Format("zombieWalk{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.0166f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}
			
			//-------------------------------------
			// attack
			//-------------------------------------
			for ( int i = 0; i < dirList.Count; i++)
			{
				var key = "Attack"+Dir.Dir2ShortNameList[i];
				var dir = dirList[i];
				var assetPath = new List<string>();
				for( int k = 0; k <= 40; ++k )
				{
					assetPath.Add(string.Format("zombieAttack{0}{1:D2}", dir, k));
				}
				animationMaster.AddModel( key, new SpriteAnimationModel(key, 0.05f, SpriteAnimationModel.PlayType.Loop, loopList[i], false, assetPath.ToArray()) );
			}
		}

		/// <summary>
		/// Updates every actor and returns true while at least one White actor without invincible
		/// set remains. White actors with invincible set count as exited, other White actors as
		/// remaining, and Black actors as infected; actors of any other color are updated but not
		/// counted.
		/// </summary>
		public bool OnUpdate()
		{
			var count = this.actorList.Count;
			this.restHumanCount = 0;
			this.exitHumanCount = 0;
			this.blackCount = 0;
			// Walking backwards means that if an actor removes itself from actorList during its
			// own update, the entries still to be visited keep their indices.
			for( var i = count-1 ; i >= 0  ; --i )
			{
				var actor = this.actorList[i];
				actor.OnUpdate();
				if ( actor.color == HumanActor.Color.White)
				{
					if(actor.invincible)
					{
						exitHumanCount++;
					}
					else
					{
						restHumanCount++;
					}
				}
				else if ( actor.color == HumanActor.Color.Black)
				{
					blackCount++;
				}
			}

			
			// 衝突判定
			CollisionManager.Instance.OnUpdate();

			return this.restHumanCount > 0;
		}

		public SpriteAnimationModel  GetAnimationModel( string key )
		{
			return this.animationMaster.GetModel( key );
		}

		/// <summary>
		/// Puts the player's actor at the front of both actorList and blackActorList with
		/// blackIndex 0. As long as nothing else is inserted at the front, OnUpdate updates it
		/// last, and AddBlackActor's index arithmetic allows for it holding slot 0.
		/// </summary>
		public void AddInputActor( HumanActor actor )
		{
			this.inputActor = actor;
			this.actorList.Insert( 0, actor );
			this.blackActorList.Insert( 0, actor );
			actor.blackIndex = 0;
		}

		public void AddActor( HumanActor actor )
		{
			this.actorList.Add( actor );
		}

		/// <summary>
		/// Ignores actors that are not Black and does not touch actorList. blackIndex is first set
		/// to the new list count and then lowered by one when an input actor exists. With the input
		/// actor and two others already present, for example, the new actor lands at position 3,
		/// gets 4 and then 3, so it matches its list position. A repeat call adds the actor twice.
		/// </summary>
		public void AddBlackActor( HumanActor actor )
		{
			if ( actor.color != HumanActor.Color.Black)
			{
				return;
			}
			this.blackActorList.Add( actor );
			actor.blackIndex = this.blackActorList.Count;
			this.onBlackActor( this.blackActorList.Count + this.escapeActorList.Count );
			if ( this.inputActor != null )
			{
				actor.blackIndex--;
			}
		}

		/// <summary>
		/// Returns early for actors that are not Black or not in blackActorList. The loop lowers
		/// the blackIndex of every entry after the removed one so the indices stay dense; it starts
		/// from actor.blackIndex, so that must be the actor's position. The actor then leaves both
		/// lists and the new black plus escape total is reported.
		/// </summary>
		public void RemoveBlackActor( HumanActor actor )
		{
			if ( actor.color != HumanActor.Color.Black)
			{
				return;
			}
			if ( this.blackActorList.Contains( actor ) == false )
			{
				return;
			}

			for(  int i = actor.blackIndex + 1 ; i < this.blackActorList.Count ; ++i )
			{
				this.blackActorList[i].blackIndex--;
			}
			this.blackActorList.Remove( actor );
			this.actorList.Remove( actor );
			this.onBlackActor( this.blackActorList.Count + this.escapeActorList.Count );
		}

		/// <summary>
		/// Moves a Black actor from blackActorList to escapeActorList and shifts later blackIndex
		/// values down, as RemoveBlackActor does. The actor stays in actorList and no callback
		/// fires, because the move leaves the black plus escape total unchanged.
		/// </summary>
		public void UpdateEscapeActor( HumanActor actor )
		{
			if ( actor.color != HumanActor.Color.Black)
			{
				return;
			}
			if ( this.escapeActorList.Contains( actor ) == true )
			{
				return;
			}
			if ( this.blackActorList.Contains( actor ) == false )
			{
				return;
			}

			for(  int i = actor.blackIndex + 1 ; i < this.blackActorList.Count ; ++i )
			{
				this.blackActorList[i].blackIndex--;
			}
			this.blackActorList.Remove( actor );
			this.escapeActorList.Add( actor );
		}

		public void AddRobot( HumanActor actor )
		{
			this.AddActor( actor );
		}

		/// <summary>
		/// Instantiates the RoutePin prefab at half scale under objectRoot and places it at the
		/// quarter-view position of a data coordinate. The parent is set before localPosition, so
		/// the position is relative to objectRoot.
		/// </summary>
		public void CreateRoutePin( Vector3 position )
		{
			// 配置のリソースを取得
			var go = ResourceManager.Instance.Get<GameObject>( "Prefabs/RoutePin" );

			// 配置
			var pint = GameObject.Instantiate<GameObject>( go, Vector3.zero, Quaternion.identity );
			pint.transform.parent = this.objectRoot;
			pint.transform.localScale = Vector3.one * 0.5f;
			pint.transform.localPosition = QuarterView.Instance.DataToQuarterPosition( position );

			this.routePinObjectList.Add( pint.transform );
		}
		
		/// <summary>
		/// Moves an existing pin, so index must be below the number of pins created; the List
		/// indexer throws ArgumentOutOfRangeException otherwise.
		/// </summary>
		public void AddRouteLog( int index, Vector3 dataPosition )
		{
			this.routePinObjectList[index].localPosition = QuarterView.Instance.DataToQuarterPosition( dataPosition );
		}
	}
}
