/*
 * HumanActor drives one black, white or robot character on a tiled route map: it moves the
 * character, keeps a list of tiles to follow, and tracks which door or room it stands in.
 * Initialization loads one animation per key and direction from the HumanActorManager into
 * charaView and registers a circle collider with the CollisionManager. During a frame, OnCollision
 * adds hit results to resultList; CalcPushVector and WhiteHitCheck read them, and the next
 * unpaused OnUpdate clears them. Callers set currentDataPosition, and UpdatePosition then clamps
 * it against blocked tiles, moves the actor between tile character lists and places the view.
 * ChangeState records the previous state, clears a matching request and passes the state's name to
 * the FSMManager.
 */
using System;
using System.Collections.Generic;
using Client.Framework.ApplyAnimation;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Game.Controller.Buffs;
using Client.Game.Controller.Datas;
using Client.Game.Controller.Dungeon;
using Client.Game.Controller.Route;
using Client.Game.Controller.State;
using Client.Game.Controller.Tiled;
using Client.Game.MathUtil;
using Client.Game.SheetFlag;
using Client.Game.View;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Client.Game.Controller.Actors
{
    public class HumanActor : CrowdActor
    {
        /// <summary>
        /// GetAnimationKeyName adds a direction suffix to these names. White keys also get the
        /// humanColor digit, and non-white Attack keys get an extra color digit.
        /// </summary>
        public enum AnimationKey
        {
            WhiteIdle,
            BlackIdle,
            BlackWalk,
            BlackRun,
            Attack,
            Escape0,
            Escape1,
            Escape2,
            Afraid0,
            Afraid1,
            Afraid2,
            AfraidLoop0,
            AfraidLoop1,
            AfraidLoop2,
            Fall,
            RobotIdle,
            RobotMove,
            RobotAttack,
        }

        /// <summary>
        /// Initialize maps each value to the collider attributeType: White becomes 1, Black becomes
        /// 2 and Robot becomes 3.
        /// </summary>
        public enum Color
        {
            Black = 0,
            White = 1,
            Robot = 2,
        }

        /// <summary>
        /// Picks an end of followTileList: Top is index 0 and Tail is the last index.
        /// </summary>
        public enum Follow
        {
            Top = 0,
            Tail,
        }

        /// <summary>
        /// ChangeState sends state.ToString() to the FSMManager, so renaming a member changes the
        /// state name the FSM receives.
        /// </summary>
        public enum State
        {
            None = 0,
            Init,
            Start,
            Idle,
            EscapeIdle,
            InputMove,
            FollowMove,
            AssaultMove,
            TargetTileMove,
            TargetActorMove,
            EscapeMove,
            WarpMove,        // ワープ移動
            Attack,          // 攻撃
            AttackForceMove, // 攻撃強制移動
            Exit,            // 脱出
            Dead,            // 殺された
            Escape,          // 脱出実行
            Afraid,          // 怯える
            HitFall,
            ExitEscapeZone,
            AfraidEscapeZone,
            Fall,
            ZombieDead,
            RobotIdle,       // ロボ用追加
            RobotMove,
            RobotAttack,
        }

        public Color color;
        /// <summary>
        /// For White actors this number is written as a digit into every animation name. For
        /// example, Escape0 with humanColor 2 becomes "Escape02" followed by the direction suffix.
        /// </summary>
        public int humanColor;
        [HideInInspector]
        public AnimationKey currentAnimationKey;
        [HideInInspector]
        public int currentAnimationDir;

        /// <summary>
        /// Backs inputUser. While it is true, UpdateFollowTile leaves the list alone.
        /// </summary>
        private bool _inputUser;

        public HumanInputArrow inputArrow;

        /// <summary>
        /// The delegate starts as a no-op, so it can be called without a null check.
        /// </summary>
        public Action<HumanActor> onTouched = ( a ) => { };

        /// <summary>
        /// OnAnimationFinished calls whatever delegate is stored here at that moment, so assigning
        /// a new one needs no rewiring of charaView.
        /// </summary>
        public Action onAnimationFinished = () => { };
        [HideInInspector]
        public List<Tile> followTileList = new List<Tile>();
        public float moveSpeed = 3f;
        [HideInInspector]
        public const float InputLength = 90f;
        [HideInInspector]
        public const float ZombieRunSpeed = 0.03f;
        [HideInInspector]
        public const float ZombieFollowSpeed = 0.03f;
        [HideInInspector]
        public const float AnimationScaleZombieRun = 0.7f;
        /// <summary>
        /// ChangeState copies currentState here before switching.
        /// </summary>
        public State beforeState;
        public State currentState;
        [HideInInspector]
        public Tile routeTile;
        [HideInInspector]
        public int exitRoomIndex;
        [HideInInspector]
        public int moveCount;
        [HideInInspector]
        public bool inRoom;
        [HideInInspector]
        public bool isPanic;
        [HideInInspector]
        public bool isHitFall;
        [HideInInspector]
        public bool allAttackInRoom;
        [HideInInspector]
        public Vector3 firstDirection;
        [HideInInspector]
        public HumanActor lockonedActor;
        [HideInInspector]
        public bool pause;
        [HideInInspector]
        public GameObject arrowObject;
        [HideInInspector]
        public GameObject arrowSprite;
        public List<Tile> doorRouteList = new List<Tile>();
        [HideInInspector]
        public float arrowTime;
        [HideInInspector]
        public bool initialStop;
        [HideInInspector]
        public int attackRoomIndex;
        [HideInInspector]
        public RouteController.Room currentRoom;
        /// <summary>
        /// Set by RequestState and reset to None by both initializers. ChangeState clears it once
        /// the requested state is actually entered.
        /// </summary>
        public State requestState;
        public float searchInterval;
        public float waitTime;
        public int blackIndex;
        public Tile attackTile;
        public Tile targetTile;
        public Tile warpTargetTile;
        public Tile currentDoor;
        public int currentRoomIndex;
        public int currentDoorIndex;
        public HumanActor targetActor;
        public bool invincible;
        public bool deadRequest;
        public string sheetName;
        [HideInInspector]
        public float fallSpeed;
        public bool revColor;
        public int deadLockCount;
        public Vector3 startPosition;
        public float fastSpeed;
        public bool isAllView;
        public List<int> recordTimeList;
        /// <summary>
        /// The default clamp margin for AABBHit. UpdatePosition passes its own default of 0.48
        /// instead.
        /// </summary>
        private const float PushDistance = 0.45f;

        /// <summary>
        /// Returns null on an empty list. With three tiles, Top returns index 0 and Tail returns
        /// index 2.
        /// </summary>
        public Tile GetFollowTile( Follow follow = Follow.Tail )
        {
            if( followTileList.Count == 0 )
            {
                return null;
            }

            var index = follow == Follow.Top ? 0 : followTileList.Count - 1;
            return followTileList[index];
        }

        /// <summary>
        /// Takes the route-log tile for blackIndex and puts it at the top of the list. A null log
        /// tile with an empty list equals the null top, so it is skipped too.
        /// </summary>
        public void UpdateFollowTile( Tile exceptionTile = null )
        {
            if( inputUser )
            {
                return;
            }

            var tile = routeController.GetRouteTileLog( blackIndex );
            if( tile == exceptionTile )
            {
                return;
            }
            if( tile == GetFollowTile( Follow.Top ) )
            {
                return;
            }
            PushFollowTile( tile, Follow.Top );
        }

        /// <summary>
        /// If currentTile is already in the list, the list is cut at that tile. For example,
        /// [A,B,C,D] with currentTile C removes two items and leaves [A,B]. Otherwise, when adding
        /// is allowed and the actor changed tiles, beforeTile is pushed on the tail. The method
        /// returns true after a cut or a push attempt, even when PushFollowTile skips a duplicate.
        /// </summary>
        public bool UpdateTailFollowTile( bool addTail = true )
        {
            for( var i = 0; i < followTileList.Count; i++ )
            {
                if( followTileList[i] == currentTile )
                {
                    followTileList.RemoveRange( i, followTileList.Count - i );
                    return true;
                }
            }

            if( addTail == false )
            {
                return false;
            }

            // UpdatePosition sets beforeTile to the old currentTile on every call, so the two are
            // equal when the last move stayed on the same tile.
            if( currentTile == beforeTile )
            {
                return false;
            }

            PushFollowTile( beforeTile );
            return true;
        }

        /// <summary>
        /// A tile is skipped only when it equals the tile already at that end. The same tile can
        /// still appear elsewhere in the list.
        /// </summary>
        public void PushFollowTile( Tile tile, Follow type = Follow.Tail )
        {
            if( type == Follow.Top )
            {
                var top = GetFollowTile( Follow.Top );
                if( tile == top )
                {
                    return;
                }
                followTileList.Insert( 0, tile );
                return;
            }

            var tail = GetFollowTile();
            if( tile == tail )
            {
                return;
            }
            followTileList.Add( tile );
        }

        /// <summary>
        /// Removes the tail and returns the new tail. It returns null when the list was empty or
        /// becomes empty.
        /// </summary>
        public Tile PopFollowTile()
        {
            if( followTileList.Count <= 0 )
            {
                return null;
            }

            followTileList.RemoveAt( followTileList.Count - 1 );
            return GetFollowTile( Follow.Tail );
        }

        [HideInInspector]
        public bool inputUser
        {
            get { return _inputUser; }
            set { _inputUser = value; }
        }

        /// <summary>
        /// Only records the request. ChangeState clears it when that state is entered.
        /// </summary>
        public void RequestState( State state )
        {
            requestState = state;
        }

        /// <summary>
        /// The color must be Robot before Initialize(rootTransform) runs, so the collider gets
        /// attributeType 3. The view uses scale 0.3, and idle, move and attack animations are
        /// loaded for all eight directions.
        /// </summary>
        public void InitializeRobot( Transform rootTransform, RouteController routeController, string sheetName )
        {
            this.routeController = routeController;
            requestState = State.None;
            color = Color.Robot;
            fastSpeed = 1f;

            UpdateCharaSprite( sheetName, 0.3f );
            for( int dir = 0; dir < 8; dir++ )
            {
                charaView.SetAnimation( GetAnimationKeyName( AnimationKey.RobotIdle, dir ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.RobotIdle, dir ) ) );
                charaView.SetAnimation( GetAnimationKeyName( AnimationKey.RobotMove, dir ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.RobotMove, dir ) ) );
                charaView.SetAnimation( GetAnimationKeyName( AnimationKey.RobotAttack, dir ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.RobotAttack, dir ) ) );
            }
            Initialize( rootTransform );

            // This must come after Initialize, because Initialize creates a new collider and would
            // replace one changed earlier.
            collider.size = new Vector3( 0.4f, 0f, 0f );
        }

        /// <summary>
        /// The color is stored before Initialize(rootTransform) so that the collider attribute
        /// matches it. Black loads idle, walk, fall and three Attack variants (0 to 2). White loads
        /// idle, three escape, three afraid and three afraid-loop sets. Any other color loads no
        /// animations here.
        /// </summary>
        public void Initialize( Transform rootTransform, RouteController routeController, Color color, int humanColorType, string sheetName )
        {
            this.routeController = routeController;
            this.color = color;
            this.humanColor = humanColorType;
            requestState = State.None;

            UpdateCharaSprite( sheetName );

            for( int i = 0; i < 8; i++ )
            {
                if( color == Color.Black )
                {
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.BlackIdle, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.BlackIdle, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.BlackWalk, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.BlackWalk, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Attack, i, 0 ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Attack, i, 0 ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Attack, i, 1 ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Attack, i, 1 ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Attack, i, 2 ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Attack, i, 2 ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Fall, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Fall, i ) ) );
                }
                else if( color == Color.White )
                {
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.WhiteIdle, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.WhiteIdle, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Escape0, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Escape0, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Escape1, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Escape1, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Escape2, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Escape2, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Afraid0, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Afraid0, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Afraid1, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Afraid1, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.Afraid2, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.Afraid2, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.AfraidLoop0, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.AfraidLoop0, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.AfraidLoop1, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.AfraidLoop1, i ) ) );
                    charaView.SetAnimation( GetAnimationKeyName( AnimationKey.AfraidLoop2, i ), SceneSingleton<HumanActorManager>.Instance.GetAnimationModel( GetAnimationKeyName( AnimationKey.AfraidLoop2, i ) ) );
                }
            }
            Initialize( rootTransform );
        }

        /// <summary>
        /// Creates a new circle collider on each call and registers it with the CollisionManager.
        /// The attribute stays 1 unless the color is Black or Robot.
        /// </summary>
        public override void Initialize( Transform parent )
        {
            base.Initialize( parent );
            collider = new ColliderCircle( Vector2.zero, 0.25f );
            collider.parent = this;
            collider.onCollision = OnCollision;
            collider.attributeType = 1;
            if( color == Color.Black )
            {
                collider.attributeType = 2;
            }
            else if( color == Color.Robot )
            {
                collider.attributeType = 3;
            }
            SceneSingleton<CollisionManager>.Instance.AddCollider( collider );
        }

        /// <summary>
        /// An unchanged sheet returns early, so a different scale is ignored in that case. A new
        /// sheet rebuilds the view and hooks its animation callback again.
        /// </summary>
        public void UpdateCharaSprite( string sheetName, float scale = 0.5f )
        {
            if( this.sheetName == sheetName )
            {
                return;
            }

            this.sheetName = sheetName;
            charaView.Initialize( this.sheetName, scale );
            charaView.onAnimationFinished = OnAnimationFinished;
        }

        /// <summary>
        /// A pending request is cleared only when the new state matches it. Any other change leaves
        /// it pending.
        /// </summary>
        public void ChangeState( State state )
        {
            beforeState = currentState;
            currentState = state;

            if( requestState != State.None )
            {
                if( requestState == state )
                {
                    requestState = State.None;
                }
            }

            SceneSingleton<FSMManager>.Instance.ChangeState( this, state.ToString() );
        }

        /// <summary>
        /// A paused actor skips everything, including the clearing of resultList.
        /// </summary>
        public override void OnUpdate()
        {
            if( pause )
            {
                return;
            }

            base.OnUpdate();
            charaView.OnUpdate();

            CollisionClear();

            if( arrowObject != null )
            {
                if( isAllView )
                {
                    // AMath.Range limits the all-view arrow scale to between 0.25 and 0.75.
                    // Outside all-view, the scale is fixed at 0.25.
                    var scale = AMath.Range( 0.25f, AMath.Liner( routeController.areaDrawMaxSize, 3f, 7f, 0.25f, 0.75f ), 0.75f );
                    arrowSprite.transform.localScale = Vector3.one * scale;
                }
                else
                {
                    arrowSprite.transform.localScale = Vector3.one * 0.25f;
                }
            }
        }

        /// <summary>
        /// Tile flags come from the actor argument, while door and room fields are kept on this
        /// instance. There are three cases: a door tile that is not deleted, a room tile, or
        /// anything else, which resets all door and room state.
        /// </summary>
        public void UpdateInDoor( HumanActor actor )
        {
            if( actor.routeController.falling == true )
            {
                return;
            }

            var currentTile = actor.currentTile;

            if( Utility.IsBit( currentTile.flag, (int)Tile.FLAG.DOOR ) && !Utility.IsBit( currentTile.flag, (int)Tile.FLAG.DELETE ) )
            {
                // The room search runs only when the actor enters a different door. It checks the
                // four neighbors, and the first walkable room tile whose room exists becomes
                // currentRoom.
                if( currentDoor != currentTile )
                {
                    for( int n = 0; n < 4; ++n )
                    {
                        var nextTile = currentTile.nextTile[n];
                        if( nextTile == null )
                        {
                            continue;
                        }

                        if( !nextTile.isMove )
                        {
                            continue;
                        }

                        if( !Utility.IsBit( nextTile.flag, (int)Tile.FLAG.ROOM ) )
                        {
                            continue;
                        }

                        currentRoom = routeController.GetRoom( nextTile.RoomIndex );
                        if( currentRoom != null )
                        {
                            break;
                        }
                    }
                }
                currentDoor = currentTile;
                _UpdateDoorInfo( currentDoor );
                // Door and room indices are also shared through the HumanActorManager so other
                // code can read the user's position.
                SceneSingleton<HumanActorManager>.Instance.userRoomIndex = currentDoor.RoomIndex;
                SceneSingleton<HumanActorManager>.Instance.userDoorIndex = currentDoor.DoorIndex;

                // Entering a door clears the perfect-room timers and stop markers as well as the
                // room-attack state.
                attackRoomIndex = -1;

                actor.routeController.parfectRoomTime = 0;
                actor.routeController.parfectRoomCameraTime = 0;
                if( actor.routeController.parfectRoom != null )
                {
                    var room = actor.routeController.parfectRoom;
                    for( int i = 0; i < room.tiles.Count; i++ )
                    {
                        var tile = room.tiles[i];
                        tile.stopPoint = false;
                        tile.stopObject.SetActive( false );
                    }

                    actor.routeController.parfectRoom = null;
                }

                actor.routeController.roomAttackTime = 0;
                actor.routeController.attackRoom = null;
            }
            else if( Utility.IsBit( currentTile.flag, (int)Tile.FLAG.ROOM ) )
            {
                // Runs on a deleted room tile only while no room index is set yet. It condenses
                // the route to the room center and sends every black actor except list index 0 to
                // EscapeMove.
                if( Utility.IsBit( currentTile.flag, (int)Tile.FLAG.DELETE ) && currentRoomIndex == -1 )
                {
                    currentRoom = routeController.GetRoom( actor.currentTile.RoomIndex );
                    if( currentRoom == null )
                    {
                        return;
                    }
                    currentRoomIndex = currentRoom.index;

                    actor.routeController.CondenseRoute( currentRoom.centerTile );

                    var blackList = SceneSingleton<HumanActorManager>.Instance.blackActorList;
                    // The loop starts at 1, so the first black actor in the manager's list gets no
                    // request.
                    for( int i = 1; i < blackList.Count; i++ )
                    {
                        var black = blackList[i];
                        black.RequestState( State.EscapeMove );
                    }
                }

                // This applies only after coming through a door. IndexOf returns -1 when the door
                // is not one of the room's exits.
                if( currentDoor != null )
                {
                    var nextRoom = routeController.GetRoom( currentTile.RoomIndex );
                    currentRoomIndex = currentTile.RoomIndex;
                    currentDoorIndex = nextRoom.exits.IndexOf( currentDoor );
                    SceneSingleton<HumanActorManager>.Instance.userRoomIndex = currentTile.RoomIndex;
                    SceneSingleton<HumanActorManager>.Instance.userDoorIndex = nextRoom.exits.IndexOf( currentDoor );

                    // If the room has only one exit, the whole room can be attacked.
                    if( nextRoom.exits.Count == 1 )
                    {
                        allAttackInRoom = true;
                    }

                    // Markers of the previous room are cleared before currentRoom switches to the
                    // new one.
                    if( currentRoom != null )
                    {
                        _ClearDoorInfo();
                        currentRoom = nextRoom;
                    }
                    _UpdateDoorInfo( currentDoor );
                }
            }
            else
            {
                currentDoor = null;
                currentRoomIndex = -1;
                currentDoorIndex = -1;
                allAttackInRoom = false;
                attackRoomIndex = -1;
                SceneSingleton<HumanActorManager>.Instance.userRoomIndex = -1;
                SceneSingleton<HumanActorManager>.Instance.userDoorIndex = -1;

                _ClearDoorInfo();
            }
        }

        /// <summary>
        /// Changes only exits whose stop object is active. It hides the object, drops stopPoint and
        /// sets the arrow back to white.
        /// </summary>
        private void _ClearDoorInfo()
        {
            if( currentRoom == null )
            {
                return;
            }

            for( var i = 0; i < currentRoom.exits.Count; i++ )
            {
                var exit = currentRoom.exits[i];

                if( exit.stopObject.activeSelf == false )
                {
                    continue;
                }
                exit.stopPoint = false;
                exit.stopObject.SetActive( false );

                if( exit.arrowSprite != null )
                {
                    exit.arrowSprite.color = UnityEngine.Color.white;
                }
            }
        }

        /// <summary>
        /// Shows the stop marker on each other exit of currentRoom if any black actor at one of its
        /// stop points is Idle or FollowMove. Otherwise it hides the marker. The given tile is
        /// always shown and its arrow colored. currentRoom must not be null.
        /// </summary>
        private void _UpdateDoorInfo( Tile checkTile )
        {
            for( var i = 0; i < currentRoom.exits.Count; i++ )
            {
                var exit = currentRoom.exits[i];

                if( checkTile == exit )
                {
                    continue;
                }

                var result = false;
                for( var j = 0; j < exit.stopPointList.Count; j++ )
                {
                    var stopPoint = exit.stopPointList[j];
                    var count = stopPoint.charaBlackList.Count;
                    if( count == 0 )
                    {
                        continue;
                    }

                    // The break leaves only this inner loop. The outer loop keeps going, but
                    // result stays true.
                    for( var k = 0; k < count; ++k )
                    {
                        var blackActor = stopPoint.charaBlackList[k];
                        if( blackActor.currentState == State.Idle || blackActor.currentState == State.FollowMove )
                        {
                            result = true;
                            break;
                        }
                    }
                }

                if( result == true )
                {
                    exit.stopObject.SetActive( true );
                    result = true;
                    if( exit.arrowSprite != null )
                    {
                        exit.arrowSprite.color = TileConfig.ArrowColor;
                    }
                }
                else
                {
                    exit.stopPoint = false;
                    exit.stopObject.SetActive( false );
                    if( exit.arrowSprite != null )
                    {
                        exit.arrowSprite.color = UnityEngine.Color.white;
                    }
                }
            }

            checkTile.stopObject.SetActive( true );
            if( checkTile.arrowSprite != null )
            {
                checkTile.arrowSprite.color = TileConfig.ArrowColor;
            }
        }

        /// <summary>
        /// Tests the move along x alone and along y alone. An axis whose tile is missing or not
        /// walkable is clamped to the current tile center plus or minus push. For example, with the
        /// center at x 5 and push 0.45, a blocked move to x 5.7 becomes 5.45.
        /// </summary>
        private Vector3 AABBHit( Vector3 before, Vector3 after, float push = PushDistance )
        {
            var xTile = routeController.GetTile( new Vector3( after.x, before.y ) );
            var yTile = routeController.GetTile( new Vector3( before.x, after.y ) );

            var b = currentTile.position;
            var h = xTile == null || xTile.isMove == false ? AMath.Range( b.x - push, after.x, b.x + push ) : after.x;
            var v = yTile == null || yTile.isMove == false ? AMath.Range( b.y - push, after.y, b.y + push ) : after.y;

            // When both single-axis tiles exist but the diagonal target is blocked or missing,
            // both axes are clamped. This stops the actor from slipping through a corner.
            if( xTile != null && yTile != null )
            {
                var tile = routeController.GetTile( new Vector3( h, v ) );
                if( tile == null || tile.isMove == false )
                {
                    h = AMath.Range( b.x - push, after.x, b.x + push );
                    v = AMath.Range( b.y - push, after.y, b.y + push );
                }
            }

            return new Vector3( h, v );
        }

        /// <summary>
        /// Returns true when clamping changed the requested position. moveVector holds the distance
        /// actually moved.
        /// </summary>
        public bool UpdatePosition( float pushDistance = 0.48f )
        {
            var v = AABBHit( beforeDataPosition, currentDataPosition, pushDistance );
            var result = currentDataPosition != v;
            moveVector = v - beforeDataPosition;
            beforeDataPosition = v;
            currentDataPosition = v;

            var tile = routeController.GetTile( currentDataPosition );
            // Character lists are updated only when the actor changes tiles, so a tile never holds
            // the same actor twice.
            if( tile != currentTile )
            {
                currentTile.RemoveChara( this );
                tile.AddChara( this );
            }
            // The z value is reset to 0 before the collider and view use the position.
            currentDataPosition = new Vector3( currentDataPosition.x, currentDataPosition.y, 0f );
            beforeTile = currentTile;
            currentTile = tile;
            collider.SetPosition( currentDataPosition );
            var position = QuarterView.Instance.DataToQuarterPosition( currentDataPosition, 0f );
            SetPosition( position );
            return result;
        }

        /// <summary>
        /// Does nothing while the actor stands on a walkable tile. Otherwise it moves the actor to
        /// the nearest walkable neighbor of the four.
        /// </summary>
        public void ResetPosition()
        {
            if( currentTile.isMove == true )
            {
                return;
            }

            // The starting value of 1000 means that only neighbors with a squared distance below
            // 1000 can be chosen.
            var distance = 1000f;
            Tile conditionTile = null;
            for( int n = 0; n < 4; n++ )
            {
                var nextTile = currentTile.GetNextTile( n );
                if( nextTile == null )
                {
                    continue;
                }

                if( !nextTile.isMove )
                {
                    continue;
                }

                var d = ( nextTile.position - currentDataPosition ).sqrMagnitude;
                // Ties keep the neighbor found first.
                if( distance <= d )
                {
                    continue;
                }

                distance = d;
                conditionTile = nextTile;
            }

            if( conditionTile != null )
            {
                // The midpoint keeps the actor on the edge between the two tiles. The actor moves
                // to the new tile's character list here; the view follows on the next
                // UpdatePosition.
                currentDataPosition = ( currentTile.position + conditionTile.position ) * 0.5f;
                beforeDataPosition = currentDataPosition;
                currentTile.RemoveChara( this );
                conditionTile.AddChara( this );
                currentTile = conditionTile;
            }
        }

        /// <summary>
        /// Uses currentAnimationDir, so set the direction before calling.
        /// </summary>
        public void PlayAnimation( AnimationKey key, int otherColor = -1 )
        {
            currentAnimationKey = key;
            charaView.Play( GetAnimationKeyName( currentAnimationKey, currentAnimationDir, otherColor ) );
        }

        public void SetAnimationSpeed( float speed )
        {
            charaView.SetAnimationSpeed( speed );
        }

        /// <summary>
        /// For a non-white actor, Attack with otherColor 1 becomes "Attack1" plus the direction
        /// suffix. Only 0 to 2 match names registered in Initialize, and the default -1 yields
        /// "Attack-1". dir must be a valid index into Dir2ShortNameList; the initializers use 0 to
        /// 7.
        /// </summary>
        public string GetAnimationKeyName( AnimationKey key, int dir, int otherColor = -1 )
        {
            if( color == Color.White )
            {
                return key + humanColor.ToString() + Dir.Dir2ShortNameList[dir];
            }

            if( key == AnimationKey.Attack )
            {
                return key + otherColor.ToString() + Dir.Dir2ShortNameList[dir];
            }

            return key + Dir.Dir2ShortNameList[dir];
        }

        private void OnAnimationFinished()
        {
            onAnimationFinished();
        }

        public void OnDeadRequest()
        {
            deadRequest = true;
        }

        public bool DeadCheck()
        {
            return false;
        }

        public bool DamageCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns the sum of the push vectors, not their average. For example, hits of (0.1,0) and
        /// (0,0.2) give (0.1,0.2). No hits gives zero.
        /// </summary>
        public Vector3 CalcPushVector()
        {
            var moveVector = Vector3.zero;

            if( resultList.Count > 0 )
            {
                float average = 0;
                for( var i = 0; i < resultList.Count; i++ )
                {
                    var result = resultList[i];
                    if( !result.isHit )
                    {
                        continue;
                    }
                    moveVector += result.pushVector;
                    average += 1f;
                }
            }

            return moveVector;
        }

        /// <summary>
        /// Returns the first hit against a White actor. A hit is skipped while this actor stands on
        /// a door and the other actor is in a room. The explicit cast throws InvalidCastException
        /// if a parent is not a HumanActor.
        /// </summary>
        public HumanActor WhiteHitCheck()
        {
            for( var i = 0; i < resultList.Count; i++ )
            {
                var result = resultList[i];
                if( !result.isHit )
                {
                    continue;
                }

                if( result.parent == null )
                {
                    continue;
                }

                var h = (HumanActor)result.parent;
                if( h == null )
                {
                    continue;
                }

                if( h.color != Color.White )
                {
                    continue;
                }

                if( Utility.IsBit( currentTile.flag, (int)Tile.FLAG.DOOR ) && Utility.IsBit( h.currentTile.flag, (int)Tile.FLAG.ROOM ) )
                {
                    continue;
                }

                return h;
            }

            return null;
        }

        private void CollisionClear()
        {
            if( resultList.Count == 0 )
            {
                return;
            }

            resultList.Clear();
        }

        /// <summary>
        /// The parameter has the same name as the field, so "this." is needed to add to the list.
        /// </summary>
        private void OnCollision( CollisionResult resultList )
        {
            this.resultList.Add( resultList );
        }
    }
}
