/*
 * Runs a tile puzzle board: it creates the board, rule logic, command and lock controllers,
 * changes the board model at once for each action, and records matching commands under the slide,
 * erase, fall and interval roots for playback. A swap enters ExecuteSlide, which resolves it
 * through ExecuteNormalErace or _ExecuteAbilitySlide. Ability ranges spread recursively through
 * _ExecuteAbilityErace, and each cleared drop is scored in ExecuteEraceDrops, with
 * ExecuteDeleteBlock damaging the blocks under it. ExecuteFall builds fall commands depth by depth
 * in _Fall, and its callback can request another fall that OnUpdate starts. comboCount,
 * breakBlockCount, reservationTileIdList and addPointDict are shared across these paths, and
 * Initialize must run before CreateStageData or SetBoardController.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Client.Game.Controller;
using Client.Framework.Core;
using System;
using Client.Framework.Dao;
using Client.Framework.Tiled;
using Client.Game.Model.Master;
using Client.Game.Controller.Puzzle.Commands;
using Client.Game.Controller.Puzzle;
using Client.Game.View.Puzzle;
using Client.Game.MathUtil;

namespace Client.Game.Puzzle
{
    /// <summary>
    /// The controllers created in Initialize are public fields so other code can reach them;
    /// HideInInspector keeps them out of the Unity inspector while leaving them accessible.
    /// </summary>
    public class PuzzleController : SystemBehaviour
    {
        const bool OutputCommand = false;
        const bool StepExecute = false;
        
        [HideInInspector]
        public Logic logic;

        [HideInInspector]
        public BoardController board;
        
        [HideInInspector]
        public CommandController commandController;
        
        [HideInInspector]
        public LockController lockController;

        [HideInInspector]
        public PuzzleParam puzzleParam;

        [HideInInspector]
        public TiledData tiled = null;

        [HideInInspector]
        public int totalPoint = 0;
        
        /// <summary>
        /// Drop master table fetched in Initialize. _InitializeDrops uses it to skip placed ids
        /// that have no model, or whose sprite name is the literal string "null".
        /// </summary>
        TiledDropsMaster master = null;
        
        /// <summary>
        /// Running count of blocks broken during the current erase chain. Several paths increment
        /// it, and ExecuteNormalErace and _ExecuteAbilitySlide reset it to zero after refreshing
        /// side locks, so a nonzero value only signals that the refresh is needed.
        /// </summary>
        int breakBlockCount = 0;

        /// <summary>
        /// The setter copies every assignment into logic once logic exists, so both hold the same
        /// combo. Before Initialize creates logic, only the backing field changes.
        /// </summary>
        [HideInInspector] public int comboCount
        {
            get
            {
                return _comboCount;
            }
            set
            {
                _comboCount = value;
                if( logic != null )
                {
                    logic.comboCount = value;
                }
            }
        }

        int _comboCount = 0;
       
        [SerializeField]
        public PuzzleContainer puzzleContainer;
        
        [SerializeField]
        public UIContainer uiContainer;

        List<Client.Game.Controller.Puzzle.Cell> moveCellList = null;
        FallStep fallStep = FallStep.Idle;
        int fallRequest = 0;

        /// <summary>
        /// First-in, first-out queue of tiled ids to spawn ahead of generated ones.
        /// ExecuteEraceDrops appends id 65, and _CreateDrops takes the head only for drops spawned
        /// at fall-in cells.
        /// </summary>
        List<int> reservationTileIdList = new List<int>();

        /// <summary>
        /// Per-color score fraction built up by AddPoint. ExecuteEraceDrops adds pt multiplied by
        /// this fraction to each erased drop of that color.
        /// </summary>
        Dictionary<Drops.Color, float> addPointDict = new Dictionary<Drops.Color, float>();

        /// <summary>
        /// Set inside the fall group's completion callback and consumed on the next OnUpdate call,
        /// so a follow-up fall starts outside that callback.
        /// </summary>
        bool eraceCheck = false;

        enum FallStep
        {
            Idle      = 0,
            FallCheck = 1,
        }
        public PuzzleController()
        {
        }

        /// <summary>
        /// Builds the collaborators in dependency order: the board first, then the command and lock
        /// controllers, which are linked to each other and to the board, then logic, which needs
        /// the board and the lock controller.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The master is needed by _InitializeDrops, so a missing TiledDropsMaster is flagged
            // here rather than at stage load.
            master = GameSingleton<MasterManager>.Instance.Get<TiledDropsMaster>();
            Debug.Assert( master != null, "TiledDropsMasterがセットされていません" );
            
            board     = new BoardController();
            commandController = new CommandController();
            lockController = new LockController();
            board.Initialize();

            commandController.Initialize( board, lockController );
            lockController.Initialize( board, commandController, puzzleContainer );
            commandController.Clear();

            logic = new Logic();
            logic.Initialize( board, lockController );
        }

        /// <summary>
        /// First runs a fall requested by the previous fall's callback. Then it resets the combo
        /// once the fall, erase and slide roots all exist and have no children; the interval root
        /// is not part of that check.
        /// </summary>
        public void OnUpdate()
        {
            if( eraceCheck )
            {
                eraceCheck = false;
                ExecuteFall();
            }

            if( commandController != null && commandController.fallCommandRoot != null && commandController.fallCommandRoot.ChildCount() == 0 &&
                    commandController.eraceCommandRoot != null && commandController.eraceCommandRoot.ChildCount() == 0 &&
                    commandController.slideCommandRoot != null && commandController.slideCommandRoot.ChildCount() == 0 )
            {
                comboCount = 0;
            }
        }

        /// <summary>
        /// Loads a Tiled file and builds the stage from its "cell", "drops" and block layers. The
        /// cells must exist before blocks and drops are placed. The drop rotation must be set
        /// before _InitializeDrops, because _FillPiece draws generated colors from it. Side locks
        /// are refreshed last, after every block is on the board.
        /// </summary>
        public void CreateStageData( string tiledFileName )
        {
            tiled = new TiledData();
            tiled.LoadFromFile( tiledFileName );

            puzzleParam = new PuzzleParam( tiled );
            
            board.CreateCell( tiled.GetIdList( "cell" ) );
            board.SetDropRot( puzzleParam.dropRotDict );
            _InitializeBlock( tiled );
            _InitializeDrops( tiled.GetIdList( "drops" ) );

            logic.UpdateSideLock( board.sideUnLockList );
        }

        public bool IsClear()
        {
            // The first point threshold gates every clear type. With clearPointList[0] = 1000 and
            // totalPoint 990, this returns false even on a Jelly stage with no jelly left.
            if( puzzleParam.totalPoint < puzzleParam.clearPointList[0] )
            {
                return false;
            }
            // Cake, Gumi and Heart never report a clear here. ItemDrop and Counter need restValue
            // at zero or below, and Jelly needs no jelly on the board. Score, like any type not
            // listed, clears once the threshold is met.
            switch( puzzleParam.clearType )
            {
                case PuzzleParam.ClearType.Cake:
                    return false;
                case PuzzleParam.ClearType.Gumi:
                    return false;
                case PuzzleParam.ClearType.Heart:
                    return false;
                case PuzzleParam.ClearType.ItemDrop:
                    if( puzzleParam.restValue > 0 )
                    {
                        return false;
                    }
                    break;
                case PuzzleParam.ClearType.Jelly:
                    if( logic.GetJellyCount() > 0 )
                    {
                        return false;
                    }
                    break;
                case PuzzleParam.ClearType.Counter:
                    if( puzzleParam.restValue > 0 )
                    {
                        return false;
                    }
                    break;
                case PuzzleParam.ClearType.Score:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Game over needs both conditions: no moves left, and no erase, fall, interval or slide
        /// command still pending. A cascade started by the last move can therefore still finish,
        /// and possibly reach IsClear, first.
        /// </summary>
        public bool IsGameOver()
        {
            if( puzzleParam.RestMove() > 0 )
            {
                return false;
            }
            if( commandController.eraceCommandRoot.ChildCount() > 0 )
            {
                return false;
            }
            if( commandController.fallCommandRoot.ChildCount() > 0 )
            {
                return false;
            }
            if( commandController.intervalCommandRoot.ChildCount() > 0 )
            {
                return false;
            }
            if( commandController.slideCommandRoot.ChildCount() > 0 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A cell counts as locked while the command controller holds at least one command for it.
        /// A missing dictionary entry and an empty list both mean the cell is free.
        /// </summary>
        public bool IsLockCell( Vector2 position )
        {
            Client.Game.Controller.Puzzle.Cell cell = board.GetCell( position );
            if( !commandController.commandDict.ContainsKey( cell ) )
            {
                return false;
            }

            if( commandController.commandDict[ cell ].Count == 0 )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A swap is allowed only when logic accepts it and neither the source cell nor its
        /// neighbor in direction dir is locked.
        /// </summary>
        public bool IsSlidable( Vector2 position, int dir )
        {
            if( !logic.IsSlidable(  position, dir ) )
            {
                return false;
            }
            
            Client.Game.Controller.Puzzle.Cell cell = board.GetCell( position );
            Client.Game.Controller.Puzzle.Cell destCell = board.GetCell( position + MathUtil.Dir.Dir2Vector2( dir ) );
            // Logic.Disable passed as the group id, so a lock held by any group blocks the swap.
            if( lockController.IsLock( cell.position, Logic.Disable ) )
            {
                return false;
            }
            if( lockController.IsLock( destCell.position, Logic.Disable ) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Values add up rather than replace. Calling this twice for one color with 0.1 gives 0.2,
        /// which then applies to every later erase of that color.
        /// </summary>
        public void AddPoint( Client.Game.Controller.Puzzle.Drops.Color color, float value )
        {
            if( addPointDict.ContainsKey( color ) )
            {
                addPointDict[ color ] += value;
            }
            else
            {
                addPointDict[ color ] = value;
            }
        }
        
        /// <summary>
        /// Swaps two drops and resolves the result, returning how many cells were erased or
        /// replaced. A result of zero means the swap was reversed and no move was spent. SnapBoard
        /// runs after each model change so the command side matches the board.
        /// </summary>
        public int ExecuteSlide( Vector2 position, int dir )
        {
            Client.Game.Controller.Puzzle.Cell srcCell  = board.GetCell( position );
            Client.Game.Controller.Puzzle.Cell destCell = board.GetCell( position + MathUtil.Dir.Dir2Vector2( dir ) );
            // add
            commandController.IncrimentGroupId();
            
            // logic
            logic.ExecuteReplace( srcCell, destCell );
            
            // comand
            ReplaceCommand command = commandController.Slide( srcCell.drops, destCell.drops, commandController.slideCommandRoot );
            commandController.SnapBoard();

            int ret = 0;
            // IsMixSlide picks a combined special effect over an ordinary match check. The combo
            // is raised here because _ExecuteAbilitySlide does not raise it itself, while
            // ExecuteNormalErace raises it only when something was erased.
            if( logic.IsMixSlide( srcCell.drops, destCell.drops ) )
            {
                // ability
                List<Client.Game.Controller.Puzzle.Cell> cellList = new List<Client.Game.Controller.Puzzle.Cell>()
                {
                    srcCell,
                    destCell
                };
                ret = _ExecuteAbilitySlide( cellList, command, commandController.currentGroupId );
                comboCount++;
            }
            else
            {
                // normal
                List<Client.Game.Controller.Puzzle.Cell> cellList = new List<Client.Game.Controller.Puzzle.Cell>()
                {
                    srcCell,
                    destCell
                };

                // Both moved cells seed the erase search, and the group id just allocated becomes
                // the erase's group.
                ret = ExecuteNormalErace( command.groupId, cellList, command );
            }
            commandController.SnapBoard();

            // A move is spent only if something was erased. Otherwise the model swap is applied
            // again to undo it, and a second slide command is chained under the first, so the
            // drops visibly swap back.
            if( ret > 0 )
            {
                puzzleParam.restMoveCount--;
            }
            else
            {
                // logic
                logic.ExecuteReplace( srcCell, destCell );

                // command
                commandController.Slide( srcCell.drops, destCell.drops, command );
                commandController.SnapBoard();
            }
            return ret;
        }

        /// <summary>
        /// Finds and clears matches starting from moveCellList, then resolves any abilities it set
        /// off. Returns the number of cells processed, including replaced cells and cells hit by
        /// abilities; 0 means nothing happened and nothing was changed.
        /// </summary>
        public int ExecuteNormalErace( int groupId, List<Client.Game.Controller.Puzzle.Cell> moveCellList, PuzzleCommand command )
        {
            // logic
            // エースを下準備して
            // モンスター・ブロック・エースを破壊リストに入れる コマンド生成
            List<UpdateOrCreateDropsCommand> commandList = new List<UpdateOrCreateDropsCommand>();
            List<Client.Game.Controller.Puzzle.Cell> eraceList = new List<Client.Game.Controller.Puzzle.Cell>();
            // CreateEraceList fills eraceList with cells to clear, and commandList with
            // replacements that put a new piece at a position instead of emptying it.
            logic.CreateEraceList( groupId, eraceList, moveCellList, commandList );
            Dictionary<Client.Game.Controller.Puzzle.Cell, Drops.Ability> abilityDic = new Dictionary<Client.Game.Controller.Puzzle.Cell, Drops.Ability>();
            // For a swap (ReplaceCommand) that matched nothing, the item-drop check is skipped.
            // For every other parent, such as the erase root used after falls, CheckItemDropped
            // always runs and may add cells and abilities even when no match was found.
            bool hasSpecialDrops = true;
            if( command.command == CommandController.Command.ReplaceCommand.ToString() )
            {
                if( eraceList.Count == 0 )
                {
                    hasSpecialDrops = false;
                }
            }
            if( hasSpecialDrops )
            {
                logic.CheckItemDropped( groupId, eraceList, abilityDic );
            }

            if( eraceList.Count == 0 )
            {
                return 0;
            }

            // Adds cells affected by contact with the erased ones. The returned block count feeds
            // breakBlockCount, which triggers the side-lock refresh below.
            int blockCount = logic.AddAroundContactEraceDrops( eraceList );
            breakBlockCount += blockCount;
        
            // ability
            List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand> abilityCommandList = new List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand>();
            commandController.IncrimentGroupId();
            // A new group id and a Parallel parent let every cell's erase in this pass start
            // together.
            Client.Game.Controller.Puzzle.Commands.PuzzleCommand parentErace = commandController.CreateCommand( command, "eraceParent" );
            parentErace.childExecute = PuzzleCommand.Execute.Parallel;
            int ret = 0;
            foreach( Client.Game.Controller.Puzzle.Cell srcCell in eraceList )
            {
                // 1. アビリティを実行して
                Client.Game.Controller.Puzzle.Drops drops = srcCell.drops;

                if( drops == null )
                {
                    continue;
                }

                // A cell inside a glass box of level 2 or more only loses block layers. Its drop
                // stays, and the cell does not count toward ret.
                if( srcCell.GlassBoxLevel() >= 2 )
                {
                    bool result = ExecuteDeleteBlock( srcCell, parentErace );
                    if( result )
                    {
                        breakBlockCount++;
                    }
                    continue;
                }

                Drops.Ability    ability = drops.ability;
                Drops.Color      color   = drops.color;
                PuzzleCommand commandParent = parentErace;
                // An ability drop gets an ExecuteAbility command that becomes the parent of its
                // own erase. Marking it Sequential orders the ability before the drop's removal;
                // the ability's range is resolved later in _ExecuteAbilityErace.
                if( ability != Drops.Ability.None )
                {
                    Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand abilityCommand = commandController.ExecuteAbility( srcCell.position, ability, color, drops.uniqId, parentErace );
                    abilityCommand.childExecute = PuzzleCommand.Execute.Sequential;
                    abilityCommandList.Add( abilityCommand );
                    commandParent = abilityCommand;
                }
                
                // 2. ドロップを安全な位置に更新して
                UpdateOrCreateDropsCommand updateDropsCommand = commandList.FirstOrDefault( cnd => cnd.position == srcCell.position );
                if( updateDropsCommand == null )
                {
                    // abilityDic holds the ability that CheckItemDropped gave this cell. It is
                    // passed on as the erase reason and falls back to None.
                    Client.Game.Controller.Puzzle.Drops.Ability parentAbility = abilityDic.ContainsKey( srcCell ) ? abilityDic[ srcCell ] : Drops.Ability.None;
                    PuzzleCommand eraceDropsCommand = ExecuteEraceDrops( drops, commandParent, parentAbility, eraceList.Count );
                }
                else
                {
                    Client.Game.Controller.Puzzle.Drops newDrops = logic.ExecuteUpdateOrCreateDrops( updateDropsCommand.position, updateDropsCommand.tiledId );
                    commandParent.childCommandList.Add( updateDropsCommand );
                    updateDropsCommand.uniqId = newDrops.uniqId;
                    updateDropsCommand.groupId = commandController.currentGroupId;
                    commandController.AddCommand( updateDropsCommand );
                    bool result = ExecuteDeleteBlock( srcCell, updateDropsCommand );
                    if( result )
                    {
                        breakBlockCount++;
                    }
                }
                // Counts each processed cell, whether erased or replaced. Cells with no drop and
                // glass-boxed cells were skipped earlier and are not counted.
                ret++;
            }

            // Ability ranges are resolved only after every direct erase is recorded, with groupId
            // passed as the exception id for range lookup.
            if( abilityCommandList.Count > 0 )
            {
                ret += _ExecuteAbilityErace( abilityCommandList, groupId );
            }
            if( ret > 0 )
            {
                comboCount++;
            }
            // Side locks are recomputed only when a block broke. Resetting the counter here stops
            // the same breaks from triggering a refresh in a later call.
            if( breakBlockCount > 0 )
            {
                breakBlockCount = 0;
                logic.UpdateSideLock( board.sideUnLockList );
            }
            return ret;
        }
        
        /// <summary>
        /// Erases one drop, scores it and damages the blocks beneath it, returning the command
        /// created, or null for a null drop. A drop with an evolutionId is upgraded in place
        /// instead and scores nothing.
        /// </summary>
        public PuzzleCommand ExecuteEraceDrops( Client.Game.Controller.Puzzle.Drops drops, PuzzleCommand parentCommand, Drops.Ability ability, int eraceCount = 0 )
        {
            // logic
            if( drops == null )
            {
                return null;
            }
            Client.Game.Controller.Puzzle.Cell srcCell = board.GetCell( drops.position );
            PuzzleCommand command = null;
            if( drops.evolutionId > 0 )
            {
                // 進化モンスターなら消さずに更新して
                command = commandController.UpdateOrCreateDrops( drops.position, drops.evolutionId, drops.uniqId, parentCommand );
                logic.ExecuteUpdateOrCreateDrops( drops.position, drops.evolutionId );
            }
            else
            {
                // 加算スコアを取得して 大理石は強いので点数たかーく
                int pt = 30;
                if( ability != Drops.Ability.None )
                {
                    pt = 30;
                }

                if( comboCount >= 1 )
                {
                    pt += ( comboCount ) * 10;
                }
                // Ids 65 and 49 to 54 replace the combo-adjusted score outright. The bonus and
                // color multipliers below still scale the replacement.
                if( drops.tiledId == 65 )
                {
                    pt = 500;
                }
                else if( drops.tiledId >= 49 && drops.tiledId <= 54 )
                {
                    pt = 3000;
                }

                // Example: pt 50 with bonusValue 1.5 becomes (int)75.0 = 75.
                if( puzzleParam.bonusValue != 1f )
                {
                    pt = (int)( pt * puzzleParam.bonusValue );
                }

                // Example: 75 with a color fraction of 0.1 adds (int)7.5 = 7, for 82. With 0.01
                // the product truncates to 0 and is raised to 1, so a registered color always adds
                // something.
                if( addPointDict.ContainsKey( drops.color ) )
                {
                    int addPt = (int)( pt * addPointDict[ drops.color ] );
                    if( addPt == 0 )
                    {
                        addPt = 1;
                    }
                    pt += addPt;
                }

                // On Counter stages, each erased drop of a color still owed lowers that color's
                // remainder and restValue by one. Colors already at zero leave both unchanged.
                if( puzzleParam.clearType == PuzzleParam.ClearType.Counter )
                {
                    int restCount = puzzleParam.GetRestColors( (int)drops.color );
                    if( restCount > 0 )
                    {
                        puzzleParam.DecRestColors( (int)drops.color );
                        puzzleParam.restValue -= 1;
                    }
                }

                // command
                command = commandController.Erace( drops, pt, ability, parentCommand );

                // logic
                board.EracePiece( drops );
                // A dropped-out item puts a flat 500 into puzzleParam, replacing the pt already
                // handed to the Erace command. On ItemDrop stages it also lowers restValue. While
                // more items are still owed than there are id-65 drops on the board, one id 65 is
                // queued for a later fall-in spawn. Example: restValue 3 with one on the board
                // queues one more.
                if( ability == Drops.Ability.DropOut )
                {
                    pt = 500;
                    if( puzzleParam.clearType == PuzzleParam.ClearType.ItemDrop )
                    {
                        puzzleParam.restValue -= 1;
                    }
                    if( puzzleParam.restValue > 0 )
                    {
                        int marbleCount = board.dropsList.Count( d => d.tiledId == 65 );
                        if( puzzleParam.restValue > marbleCount )
                        {
                            reservationTileIdList.Add( 65 );
                        }
                    }
                }
                puzzleParam.AddPoint( pt );
            }

            // Blocks under the cell are hit for both upgraded and erased drops. On Jelly stages,
            // restValue is set from the live jelly count rather than decremented.
            bool blockEraced = ExecuteDeleteBlock( srcCell, command );
            if( blockEraced )
            {
                breakBlockCount++;
                if( puzzleParam.clearType == PuzzleParam.ClearType.Jelly )
                {
                    puzzleParam.restValue = logic.GetJellyCount();
                }
            }
            return command;
        }
 
        /// <summary>
        /// Hits every block layer in the cell in one call, from the last index down to the first.
        /// Each layer scores, 100 for a glass box, 200 for jelly and 0 otherwise, even if it only
        /// evolves. Returns true only if at least one layer was removed outright.
        /// </summary>
        public bool ExecuteDeleteBlock( Client.Game.Controller.Puzzle.Cell cell, PuzzleCommand parentCommand )
        {
            bool eraced = false;
            for( int blockIndex = cell.blocks.Count-1; blockIndex >= 0; blockIndex-- )
            {
                Client.Game.Controller.Puzzle.Block block = cell.blocks[ blockIndex ];
                int pt            = 0;
                if( block.blockType == Block.BlockType.GlassBox )
                {
                    pt = 100;
                }
                else if( block.blockType == Block.BlockType.Jelly )
                {
                    pt = 200;
                }
                
                puzzleParam.AddPoint( pt );

                // A layer with an evolutionId is swapped for a block of that id. Its uniqId and
                // evolutionId are read first, before EracePiece removes the old block, so the
                // replacement reuses them. It does not count as erased.
                if( block.evolutionId > 0 )
                {
                    commandController.UpdateBlock( block.position, block.evolutionId, block.uniqId, pt, parentCommand );
                    int uniqId = block.uniqId;
                    int evolutionId = block.evolutionId;
                    board.EracePiece( block );
                    board.CreateBlock( cell.position, evolutionId, uniqId );
                    continue;
                }
                eraced = true;
                commandController.EraceBlock( block, pt, parentCommand );
                board.EracePiece( block );
            }
            return eraced;
        }

        /// <summary>
        /// Allocates a group id and creates the fall group command with its completion callback. It
        /// registers the group, then fills it through _Fall starting at depth 0 with an empty list
        /// of earlier fall commands.
        /// </summary>
        public FallGroupCommand ExecuteFall()
        {
            commandController.IncrimentGroupId();
            FallGroupCommand groupCommand = new FallGroupCommand( commandController.fallCommandRoot, commandController.currentGroupId, ( List<Client.Game.Controller.Puzzle.Cell> falledList ) =>
            {
                // エース・大理石のおちチェック
                int ret = ExecuteNormalErace( Logic.Disable, falledList, commandController.eraceCommandRoot );

                // When landed drops match nothing but free space remains, another fall is
                // requested through eraceCheck instead of starting from inside the callback.
                if( ret == 0 && falledList.Count > 0 )
                {
                    if( logic.IsFreeSpace() )
                    {
                        //次の落下を予約
                        eraceCheck = true;
                    }
                }
                //フリースペースを検査して、あれば次の落下判定を予約する
            } );
            commandController.AddCommand( groupCommand );

            List<Client.Game.Controller.Puzzle.Commands.FallCommand> parentFallCommandList = new List<FallCommand>();
            _Fall( groupCommand, parentFallCommandList, groupCommand.groupId, 0 );
            return groupCommand;
        }
        
        /// <summary>
        /// Appends the chain of first children below command to childList, depth first. Only the
        /// first child at each level is followed, and a node with more than one child is logged.
        /// </summary>
        void _GetChild( PuzzleCommand command, List<PuzzleCommand> childList )
        {
            if( command.ChildCount() == 0 )
            {
                return;
            }

            if( command.ChildCount() > 1 )
            {
                Debug.Log( command.Dump() + " の子供が" + command.ChildCount() + "個あります" );
            }
            childList.Add( command.childCommandList[ 0 ] );
            _GetChild( command.childCommandList[ 0 ], childList );
        }
        
        /// <summary>
        /// Applies an item at position. Every branch parents its commands to the interval root, so
        /// this work is kept apart from slide, erase and fall commands.
        /// </summary>
        public void ExecuteAbilityItem( PuzzleConfig.AbilityItem abilityItemType, Vector2 position )
        {
            Client.Game.Controller.Puzzle.Drops drops = this.board.GetCell( position ).drops;
            switch( abilityItemType )
            {
                case PuzzleConfig.AbilityItem.OneErase:
                    // A plain drop is simply erased. A drop that already has an ability fires that
                    // ability through _ReplaceAndErace.
                    if( drops.ability == Drops.Ability.None )
                    {
                        ExecuteEraceDrops( drops, commandController.intervalCommandRoot, Drops.Ability.None, 1 );    
                    }
                    else
                    {
                        _ReplaceAndErace( drops, drops.ability, commandController.intervalCommandRoot );
                    }
                    break;
                // These four cases turn the chosen drop into that ability in its own color and
                // fire it at once.
                case PuzzleConfig.AbilityItem.HorizonErase:
                    _ReplaceAndErace( drops, Drops.Ability.HorizonErase, commandController.intervalCommandRoot );
                    break;
                case PuzzleConfig.AbilityItem.VerticalErase:
                    _ReplaceAndErace( drops, Drops.Ability.VerticalErase, commandController.intervalCommandRoot );
                    break;
                case PuzzleConfig.AbilityItem.AroundErase:
                    _ReplaceAndErace( drops, Drops.Ability.AroundErase, commandController.intervalCommandRoot );
                    break;
                case PuzzleConfig.AbilityItem.ColorErace:
                    _ReplaceAndErace( drops, Drops.Ability.ColorErace, commandController.intervalCommandRoot );
                    break;
                // Turns one random plain drop into a horizontal or vertical stripe of the same
                // color, chosen by the parity of a random number. Nothing is erased here, and the
                // loop body runs exactly once.
                case PuzzleConfig.AbilityItem.ReplaceStripe:
                    for( int i = 0; i < 1; i++ )
                    {
                        Client.Game.Controller.Puzzle.Drops targetDrops = _GetRandomNormalDrops();
                        Drops.Ability ability = AMath.Rand( 0, 100 ) % 2 == 0 ? Drops.Ability.HorizonErase : Drops.Ability.VerticalErase;
                        int tileId = TiledConfig.Ability2TiledId( ability, targetDrops.color );
                        targetDrops = logic.ExecuteUpdateOrCreateDrops( targetDrops.position, tileId );
                        commandController.UpdateOrCreateDrops( targetDrops.position, tileId, targetDrops.uniqId, commandController.intervalCommandRoot );    
                    }
                    break;
                case PuzzleConfig.AbilityItem.ReplaceAround:
                    for(int i = 0; i < 1; i++)
                    {
                        Client.Game.Controller.Puzzle.Drops targetDrops = _GetRandomNormalDrops();
                        int tileId = TiledConfig.Ability2TiledId( Drops.Ability.AroundErase, targetDrops.color );
                        targetDrops = logic.ExecuteUpdateOrCreateDrops( targetDrops.position, tileId );
                        commandController.UpdateOrCreateDrops( targetDrops.position, tileId, targetDrops.uniqId, commandController.intervalCommandRoot );    
                    }
                    break;
                case PuzzleConfig.AbilityItem.ReplaceRainbow:
                    // Gives one random plain drop the ColorErace ability, keeping that drop's
                    // color when choosing its tile id.
                    Client.Game.Controller.Puzzle.Drops rainbowDrops = _GetRandomNormalDrops();
                    int rainbowTileId = TiledConfig.Ability2TiledId( Drops.Ability.ColorErace, rainbowDrops.color );
                    rainbowDrops = logic.ExecuteUpdateOrCreateDrops( rainbowDrops.position, rainbowTileId );
                    commandController.UpdateOrCreateDrops( rainbowDrops.position, rainbowTileId, rainbowDrops.uniqId, commandController.intervalCommandRoot );    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns up to count random plain drops into stripe drops without erasing them. count is
        /// first capped at the number of eligible drops, so asking for 5 with 3 eligible converts
        /// 3.
        /// </summary>
        public void RandomAbility( int count )
        {
            int gendoCount = board.GetMovableCellList().Count(
                cell=>
                {
                    return 
                    cell.drops != null
                    && cell.drops.IsNormalDrops() 
                    && cell.IsExistFieldDrops()
                    && cell.IsExitableDrops();
                });
            if( gendoCount < count )
            {
                count = gendoCount;
            }
            // Converted drops are collected here, so a drop drawn again after conversion is
            // skipped.
            List<Client.Game.Controller.Puzzle.Drops> timeLimitDrops = new List<Client.Game.Controller.Puzzle.Drops>();
            while( count > 0 )
            {
                int index = AMath.Rand( 0, board.dropsList.Count-1 );
                Client.Game.Controller.Puzzle.Drops drops = board.dropsList[ index ];
                if( timeLimitDrops.Contains( drops ) )
                {
                    continue;
                }

                if( !drops.IsNormalDrops() )
                {
                    continue;
                }

                Drops.Ability ability = AMath.Rand( 0, 100 ) % 2 == 0 ? Drops.Ability.VerticalErase : Drops.Ability.HorizonErase ;
                int tileId = TiledConfig.Ability2TiledId( ability, drops.color );
                Client.Game.Controller.Puzzle.Drops newDrops = logic.ExecuteUpdateOrCreateDrops( drops.position, tileId );
                UpdateOrCreateDropsCommand command = commandController.UpdateOrCreateDrops( newDrops.position, tileId, newDrops.uniqId, commandController.intervalCommandRoot );

                timeLimitDrops.Add( newDrops );
                count--;
            }
        }

        /// <summary>
        /// Fires every ability drop on the board at once, using a snapshot taken before anything is
        /// erased. Returns the cells erased in all ranges plus one for each fired drop.
        /// </summary>
        public int AbilityInvocation()
        {
            List<Client.Game.Controller.Puzzle.Drops> abilityDrops = board.dropsList.Where( drops => drops.ability != Drops.Ability.None ).ToList(); 
            
            List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand> commandList = new List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand>();
            foreach( Client.Game.Controller.Puzzle.Drops drops in abilityDrops )
            {
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( drops.position, drops.ability, drops.color, drops.uniqId, commandController.eraceCommandRoot );
                commandList.Add( command );
            }
            
            // Each firing drop is erased under its own ability command, with AllErase as the
            // reason, before any range is resolved.
            foreach( Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command in commandList ) 
            {
                Client.Game.Controller.Puzzle.Cell cell = this.board.GetCell( command.position );
                if( cell.drops != null )
                {
                    this.ExecuteEraceDrops( cell.drops, command, Drops.Ability.AllErase, 0 );    
                }
            }

            return this._ExecuteAbilityErace( commandList ) + abilityDrops.Count;
        }
        
        /// <summary>
        /// Builds a new BoardController from newBoard and points the command, lock and logic
        /// controllers at it. Pending commands are cleared as part of the switch.
        /// </summary>
        public void SetBoardController( BoardController newBoard )
        {
            this.board = new BoardController( newBoard );
            commandController.SetBoardController( this.board );
            commandController.Clear();
            lockController.SetBoardController( this.board );
            logic.SetBoardController( this.board );
        }

        /// <summary>
        /// Recolors the board until at least one slide exists and no match is already present.
        /// Returns the number of available slides.
        /// </summary>
        public int Shaffle()
        {
            lockController.SetEnable( false );
            // Every retry first restores this backup, so each attempt starts from the same board
            // rather than building on a failed one. Restoring also clears the commands of the
            // previous attempt.
            BoardController boardBackup = new BoardController( board );

            List<Client.Game.Controller.Puzzle.Logic.SlideInfo> infoList = logic.GetSlidableList( false );
            // When the board already has a slide, the loop body never runs and nothing is
            // recolored.
            while( infoList.Count == 0 )
            {
                SetBoardController( boardBackup );
                _ExecuteShaffle();
                infoList = logic.GetSlidableList( false );

                // A shuffle that already contains a match is rejected too, by emptying infoList so
                // the loop tries again.
                List<Cell> eraceList = new List<Cell>();
                logic.CreateEraceList( Logic.Disable, eraceList );
                if( eraceList.Count > 0 )
                {
                    infoList.Clear();
                }
            }
            // Locks stay disabled during the retries and are enabled again here. Side locks are
            // recomputed for the final board.
            lockController.SetEnable( true );
            logic.UpdateSideLock( board.sideUnLockList );
            return infoList.Count;
        }

        /// <summary>
        /// Creates jelly and present blocks from their Tiled layers. Each position on the maxWidth
        /// by maxHeight grid maps through board.GetIndex into the layer's flat id list; an id of 0
        /// means no block.
        /// </summary>
        void _InitializeBlock( TiledData tiledData )
        {
            List<int> cellList = tiledData.GetIdList( "objects" );
            List<int> jellyList = tiledData.GetIdList( "jelly" );
            List<int> presentList = tiledData.GetIdList( "present" );
            List<int> gumiList = tiledData.GetIdList( "gumi" );
            for( int j = 0; j < BoardController.maxHeight; j++ )
            {
                for( int k = 0; k < BoardController.maxWidth; k++ )
                {
                    Vector2 position = new Vector2( k, j );
                    Cell cell = board.GetCell( position );
                    
                    int index = board.GetIndex( position );
                    int jellyId = jellyList[ index ];
                    if( jellyId > 0 )
                    {
                        Block jellyBlock = board.CreateBlock( position, jellyId );
                        // If the jelly block cannot be created, the loop moves to the next cell,
                        // so a present on the same cell is skipped too.
                        if( jellyBlock == null )
                        {
                            continue;
                        }
                        commandController.CreateBlock( jellyBlock, commandController.intervalCommandRoot );
                    }

                    int presentId = presentList[ index ];
                    if( presentId > 0 )
                    {
                        Block presentBlock = board.CreateBlock( position, presentId );
                        if( presentBlock == null )
                        {
                            continue;
                        }
                        commandController.CreateBlock( presentBlock, commandController.intervalCommandRoot );
                    }

                    int gumiId = gumiList[ index ];
                    if( gumiId > 0 )
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Places the drops given in the Tiled "drops" layer, then lets _FillPiece generate the
        /// remaining ones.
        /// </summary>
        void _InitializeDrops( List<int> initalizeDropsList )
        {
            for( int j = 0; j < BoardController.maxHeight; j++ )
            {
                for( int k = 0; k < BoardController.maxWidth; k++ )
                {
                    Vector2 position = new Vector2( k, j );
                    int dropsArrayIndex = board.GetIndex( position );
                    int tiledId = initalizeDropsList[ dropsArrayIndex ];
                    // Id 0 means no placed drop. Ids missing from the master, or with the sprite
                    // name "null", are skipped as well.
                    if( tiledId == 0 )
                    {
                        continue;
                    }
                    TiledDropsModel model = master.Get( tiledId );
                    if( model == null )
                    {
                        continue;
                    }
                    if( model.spriteName == "null" )
                    {
                        continue;
                    }
                    
                    Client.Game.Controller.Puzzle.Drops drops = board.CreateDrops( position, tiledId );
                    commandController.CreateDrops( drops, commandController.intervalCommandRoot );
                }
            }
            _FillPiece( initalizeDropsList );
        }
        
        /// <summary>
        /// Fills each movable Normal cell that still has no drop with a generated one. Cells whose
        /// drops-layer id is 7 are left empty.
        /// </summary>
        void _FillPiece( List<int> initalizeDropsList )
        {
            List<Client.Game.Controller.Puzzle.Cell> cellList = board
            .GetMovableCellList()
            .Where( ( Client.Game.Controller.Puzzle.Cell cell ) =>
            {
                if (cell.drops != null)
                {
                    return false;
                }
                if (cell.type != Cell.CellType.Normal)
                {
                    return false;
                }
                return true;
            })
            .ToList();
            foreach( Client.Game.Controller.Puzzle.Cell cell in cellList )
            {
                int dropsArrayIndex = board.GetIndex( cell.position );
                int tiledId = initalizeDropsList[ dropsArrayIndex ];
                if( tiledId != 7 )
                {
                    _CreateInitalizeDrops( cell.position );
                }
            }
        }

        /// <summary>
        /// otherItemCreate asks for queued ids to be used first; the oldest entry in
        /// reservationTileIdList is taken. Without a reservation, the tile comes from
        /// _GetSafetyTiledId with ability tiles allowed.
        /// </summary>
        private Client.Game.Controller.Puzzle.Drops _CreateDrops( Vector2 position, bool otherItemCreate )
        {
            int tiledId = 0;
            if( otherItemCreate && reservationTileIdList.Count > 0 )
            {
                tiledId = reservationTileIdList[ 0 ];
                reservationTileIdList.RemoveAt( 0 );
            }
            else
            {
                tiledId = _GetSafetyTiledId( position, false );
            }
            return board.CreateDrops( position, tiledId );
        }
        
        /// <summary>
        /// Initial-fill drops never take reservations. Their creation commands go to the interval
        /// root.
        /// </summary>
        Client.Game.Controller.Puzzle.Drops _CreateInitalizeDrops( Vector2 position )
        {
            Client.Game.Controller.Puzzle.Drops drops = _CreateDrops( position, false );
            commandController.CreateDrops( drops, commandController.intervalCommandRoot );
            return drops;
        }

        /// <summary>
        /// Picks a tile id for position, preferring a color that would not line up three of a kind.
        /// When normalColorOnly is false and the first rotation draw is an ability tile, that tile
        /// is returned without any check.
        /// </summary>
        int _GetSafetyTiledId( Vector2 position, bool normalColorOnly = true )
        {
            int tiledId = board.GetTiledIdRot();
            if( !normalColorOnly && TiledConfig.TiledId2Ability( tiledId ) != Drops.Ability.None )
            {
                return tiledId;
            }

            // Only colors the rotation can give are candidates, so every one of them is tried.
            List<int> candidateList = board.GetTiledIdList().Where( id => id < (int)Drops.Color.Max && board.dropRotDict[ id ] > 0 ).ToList();
            Client.Game.Controller.Puzzle.Drops.Color color = Drops.Color.None;
            while( candidateList.Count > 0 )
            {
                // A color already tried, or not a candidate, is drawn again.
                color = (Drops.Color)board.GetTiledIdRot();
                if( !candidateList.Contains( (int)color ) )
                {
                    continue;
                }
                candidateList.Remove( (int)color );

                // safety becomes true, and the color is rejected, when two cells in a row from
                // position share the color, or when the cells on both sides of it do. Example: red
                // at the two cells to the left rejects red, as does red at both the left and right
                // neighbors.
                bool safety = false;
                for( int i = 0; i < 4; i++ )
                {
                    Client.Game.Controller.Puzzle.Cell aroundCell     = board.GetCell( position + MathUtil.Dir.Dir2Vector2( i ) );
                    Client.Game.Controller.Puzzle.Cell aroundCellNext = board.GetCell( position + MathUtil.Dir.Dir2Vector2( i ) * 2 );
                    Client.Game.Controller.Puzzle.Cell lowerCell      = board.GetCell( position - MathUtil.Dir.Dir2Vector2( i ) );
                    if( aroundCell != null && aroundCell.drops != null && aroundCell.drops.color == color
                        && aroundCellNext != null && aroundCellNext.drops != null && aroundCellNext.drops.color == color )
                    {
                        safety = true;
                        break;
                    }
                    if( aroundCell != null && aroundCell.drops != null && aroundCell.drops.color == color
                        && lowerCell != null && lowerCell.drops != null && lowerCell.drops.color == color )
                    {
                        safety = true;
                        break;
                    }
                }

                if( !safety )
                {
                    return (int)color;
                }
            }

            // When every candidate is rejected, a fresh rotation draw is returned unchecked, so it
            // may form a match.
            return board.GetTiledIdRot();
        }

        /// <summary>
        /// Resolves a swap of two special drops according to the combined ability from logic. It
        /// records each firing ability command, erases the firing drops, then resolves all ranges.
        /// Returns the erased count plus 2 for the two swapped drops.
        /// </summary>
        int _ExecuteAbilitySlide( List<Client.Game.Controller.Puzzle.Cell> moveCellList, PuzzleCommand parentCommand, int exceptionGroupId )
        {
            Client.Game.Controller.Puzzle.Drops srcDrops = moveCellList[ 0 ].drops;
            Client.Game.Controller.Puzzle.Drops destDrops = moveCellList[ 1 ].drops;
            Drops.Ability ability = logic.GetSlideAbility( srcDrops, destDrops );

            List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand> abilityCommandList = new List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand>();
            // The destination drop fires AllErase with no color. The source drop's ability is
            // cleared so it does not fire again on its own.
            if( ability == Drops.Ability.AllErase )
            {
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( destDrops.position, Drops.Ability.AllErase, Drops.Color.None, destDrops.uniqId, parentCommand );
                abilityCommandList.Add( command );
                srcDrops.ChangeAbility( Drops.Ability.None );
            }
            else if( ability == Drops.Ability.AroundColorErace )
            {
                // The ColorErace drop takes its target color from the other drop. Every plain,
                // ability-free drop in its range becomes an AroundErase drop of that color. A
                // second child group then fires each of them, except cells under glass level 2 or
                // more.
                Client.Game.Controller.Puzzle.Drops colorEraceDrops = srcDrops.ability == Drops.Ability.ColorErace ? srcDrops : destDrops;
                Client.Game.Controller.Puzzle.Drops otherDrops      = srcDrops.ability == Drops.Ability.ColorErace ? destDrops : srcDrops;
                Client.Game.Controller.Puzzle.Drops.Color color = otherDrops.color;
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( colorEraceDrops.position, Drops.Ability.ColorErace, color, colorEraceDrops.uniqId, parentCommand );
                // Sequential ordering lets the recolor group, created first, come before the group
                // that fires the recolored drops.
                command.childExecute = PuzzleCommand.Execute.Sequential;
                abilityCommandList.Add( command );
                
                // 子供を作る
                Client.Game.Controller.Puzzle.Commands.PuzzleCommand childParent = commandController.CreateCommand( command, "chnageColorParent" );
                List< Client.Game.Controller.Puzzle.Cell > abilityCellList = logic.GetAbilityRange( colorEraceDrops.position, colorEraceDrops.ability, color, exceptionGroupId );
                foreach( Client.Game.Controller.Puzzle.Cell cell in abilityCellList )
                {
                    if( cell.drops.ability != Drops.Ability.None )
                    {
                        continue;
                    }

                    if( !cell.drops.IsNormalDrops() )
                    {
                        continue;
                    }
                    
                    int tiledId = TiledConfig.Ability2TiledId( Drops.Ability.AroundErase, color );
                    Client.Game.Controller.Puzzle.Drops newDrops = logic.ExecuteUpdateOrCreateDrops( cell.position, tiledId );
                    commandController.UpdateOrCreateDrops( cell.drops.position, tiledId, newDrops.uniqId, childParent );
                }
                PuzzleCommand abilityUpdateCommand = commandController.CreateCommand( command, "childAbilityParent" );
                foreach( Client.Game.Controller.Puzzle.Cell cell in abilityCellList )
                {
                    if( cell.GlassBoxLevel() >= 2 )
                    {
                        continue;
                    }
                    Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand abilityCommand = commandController.ExecuteAbility( cell.drops.position, cell.drops.ability, cell.drops.color, cell.drops.uniqId, abilityUpdateCommand );
                    abilityCommandList.Add( abilityCommand );
                }
            }
            else if( ability == Drops.Ability.StripeColorErase )
            {
                // Same scheme as the AroundColorErace case, except the range is turned into
                // horizontal or vertical stripes chosen at random, and only ability-free drops are
                // converted.
                Client.Game.Controller.Puzzle.Drops stripeErase = srcDrops.ability == Drops.Ability.ColorErace ? srcDrops : destDrops;
                Client.Game.Controller.Puzzle.Drops otherDrops      = srcDrops.ability == Drops.Ability.ColorErace ? destDrops : srcDrops;
                Client.Game.Controller.Puzzle.Drops.Color color     = otherDrops.color;
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( stripeErase.position, Drops.Ability.ColorErace, color, stripeErase.uniqId, parentCommand );
                command.childExecute = PuzzleCommand.Execute.Sequential;
                abilityCommandList.Add( command );
                
                // 子供を作る
                List< Client.Game.Controller.Puzzle.Cell > abilityCellList = logic.GetAbilityRange( stripeErase.position, stripeErase.ability, color, exceptionGroupId );
                Client.Game.Controller.Puzzle.Commands.PuzzleCommand childParent = commandController.CreateCommand( command, "chnageColorParent" );
                foreach( Client.Game.Controller.Puzzle.Cell cell in abilityCellList )
                {
                    if( cell.drops.ability != Drops.Ability.None )
                    {
                        continue;
                    }
                    Drops.Ability newAbility = AMath.Rand( 0, 100 ) % 2 == 0 ? Drops.Ability.HorizonErase : Drops.Ability.VerticalErase;
                    int tiledId = TiledConfig.Ability2TiledId( newAbility, color );
                    Client.Game.Controller.Puzzle.Drops newDrops = logic.ExecuteUpdateOrCreateDrops( cell.position, tiledId );
                    Client.Game.Controller.Puzzle.Commands.UpdateOrCreateDropsCommand updateCommand = commandController.UpdateOrCreateDrops( cell.drops.position, tiledId, newDrops.uniqId, childParent );
                }
                
                PuzzleCommand abilityUpdateCommand = commandController.CreateCommand( command, "childAbilityParent" );
                foreach( Client.Game.Controller.Puzzle.Cell cell in abilityCellList )
                {
                    if( cell.GlassBoxLevel() >= 2 )
                    {
                        continue;
                    }

                    Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand abilityCommand = commandController.ExecuteAbility( cell.drops.position, cell.drops.ability, cell.drops.color, cell.drops.uniqId, abilityUpdateCommand );
                    abilityCommandList.Add( abilityCommand );
                }
            }
            else if( ability == Drops.Ability.ColorErace )
            {
                // A plain color-erase swap: the ColorErace drop targets the other drop's color and
                // erases that drop under its command.
                Client.Game.Controller.Puzzle.Drops colorDrops    = srcDrops.ability == Drops.Ability.ColorErace ? srcDrops : destDrops;
                Client.Game.Controller.Puzzle.Drops otherDrops      = srcDrops.ability == Drops.Ability.ColorErace ? destDrops : srcDrops;
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( colorDrops.position, Drops.Ability.ColorErace, otherDrops.color, colorDrops.uniqId, parentCommand );
                abilityCommandList.Add( command );

                ExecuteEraceDrops( otherDrops, command, Drops.Ability.ColorErace );
            }
            else if( ability == Drops.Ability.AroundErase )
            {
                // The destination drop fires the ground variant of the effect, and the source drop
                // is erased as part of it. The next two branches follow the same pattern with
                // GroundCrossErace and CrossErace.
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( destDrops.position, Drops.Ability.GroundAroundErase, destDrops.color, destDrops.uniqId, parentCommand );
                abilityCommandList.Add( command );
                ExecuteEraceDrops( srcDrops, command, Drops.Ability.GroundAroundErase );
            }
            else if( ability == Drops.Ability.GroundCrossErace )
            {
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( destDrops.position, Drops.Ability.GroundCrossErace, destDrops.color, destDrops.uniqId, parentCommand );
                abilityCommandList.Add( command );
                ExecuteEraceDrops( srcDrops, command, Drops.Ability.GroundCrossErace );
            }
            else if( ability == Drops.Ability.CrossErace )
            {
                Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( destDrops.position, Drops.Ability.CrossErace, destDrops.color, destDrops.uniqId, parentCommand );
                abilityCommandList.Add( command );
                ExecuteEraceDrops( srcDrops, command, Drops.Ability.CrossErace );
            }
            else
            {
                // Reached only when the combined ability has no branch here. No command is
                // created, and only the trailing +2 is returned.
                Debug.Assert( false, "スライドが本来実行されないところでされている src:" + srcDrops.ability + " / dest:" + destDrops.ability );
            }

            foreach( Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command in abilityCommandList )
            {
                // Each firing drop that is still on the board is erased under its own command
                // before the ranges are resolved.
                Client.Game.Controller.Puzzle.Cell cell = this.board.GetCell( command.position );
                if( cell.drops != null )
                {
                    this.ExecuteEraceDrops( cell.drops, command, Drops.Ability.AllErase, 0 );    
                }
            }

            // The +2 counts the two swapped drops on top of the cells erased in the ranges.
            int ret = this._ExecuteAbilityErace( abilityCommandList ) + 2;
            if( breakBlockCount > 0 )
            {
                breakBlockCount = 0;
                logic.UpdateSideLock( board.sideUnLockList );
            }
            return ret;
        }

        /// <summary>
        /// Erases every cell in each command's range, then recurses for abilities set off inside
        /// those ranges. A new group id is allocated per call. Only the first level uses the
        /// caller's exceptionId; deeper levels use Logic.Disable. Returns the number of cells
        /// erased.
        /// </summary>
        int _ExecuteAbilityErace( List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand> abilityCommandList, int exceptionId = Logic.Disable )
        {
            commandController.IncrimentGroupId();
            int ret = 0;
            foreach( Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand abilityCommand in abilityCommandList ) 
            {
                List< Client.Game.Controller.Puzzle.Cell > rangeList = logic.GetAbilityRange( abilityCommand.position, abilityCommand.ability, abilityCommand.color, exceptionId );
                PuzzleCommand childParent = commandController.CreateCommand( abilityCommand, "abilityEraceParent" );
                
                List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand> childAbilityCommandList = new List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand>();
                foreach( Client.Game.Controller.Puzzle.Cell cell in rangeList )
                {
                    Client.Game.Controller.Puzzle.Drops eraceDrops = cell.drops;
                    if( eraceDrops == null )
                    {
                        continue;
                    }

                    // Drops with the FallOut destruct type are skipped and left on the board.
                    if( eraceDrops.destructType == Drops.DestructType.FallOut )
                    {
                        continue;
                    }

                    // Cells under glass level 2 or more only lose block layers and are not
                    // counted.
                    if( cell.GlassBoxLevel() >= 2 )
                    {
                        bool result = ExecuteDeleteBlock( cell, childParent );
                        if( result )
                        {
                            breakBlockCount++;
                        }
                        continue;

                    }
                    
                    // A hit ability drop starts a nested Sequential ability command. That command
                    // becomes the parent for the rest of this range, so the following erases are
                    // chained after it.
                    if( eraceDrops.ability != Drops.Ability.None )
                    {
                        Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand childAbilityCommand = commandController.ExecuteAbility( cell.position, eraceDrops.ability, eraceDrops.color, eraceDrops.uniqId, childParent );
                        childAbilityCommand.childExecute = PuzzleCommand.Execute.Sequential;
                        childAbilityCommandList.Add( childAbilityCommand );
                        childParent = childAbilityCommand;
                    }

                    // Counts a block break in advance for glass-boxed cells and for non-evolving
                    // block drops, which feeds the side-lock refresh in the caller.
                    if( cell.GlassBoxLevel() >= 1 || eraceDrops.IsBlock() && eraceDrops.evolutionId == 0 )
                    {
                        breakBlockCount++;
                    }
                    ExecuteEraceDrops( eraceDrops, childParent, abilityCommand.ability, 0 );
                    ret++;

                }
                // Abilities found in this range are resolved in a recursive call, after the
                // current range is fully recorded.
                if( childAbilityCommandList.Count > 0 )
                {
                    ret += _ExecuteAbilityErace( childAbilityCommandList, Logic.Disable );    
                }
            }
            return ret;
        }
        
        /// <summary>
        /// One pass of gravity at the given depth. Each target cell takes at most one drop, and the
        /// pass recurses at depth+1 while anything moved, so depth is the step index of a drop's
        /// fall animation. Every move is applied to the board model at once, so each pass sees
        /// where the previous pass left drops.
        /// </summary>
        void _Fall( FallGroupCommand groupCommand, List<FallCommand> parentFallCommandList, int groupId, int depth )
        {
            int fallCount = 0;
            // Sources are tried in order: directly above (x, y-1) as direction 2, above-left as 1
            // and above-right as 3, so a straight fall is always preferred.
            int[] dirList   = new int[] { 0 ,-1,1 };
            int[] nextDir   = new int[] { 2, 1, 3 };

            foreach( Client.Game.Controller.Puzzle.Cell fieldCell in board.fallCellList )
            {
                if( !fieldCell.IsEntableDrops() )
                {
                    continue;
                }

                int x = (int)fieldCell.position.x;
                int y = (int)fieldCell.position.y;

                if( lockController.IsLock( fieldCell.position, groupId ) )
                {
                    continue;
                }

                for( int dir = 0; dir < dirList.Length; dir++  )
                {
                    // Diagonal sources are tried only for cells in sideUnLockList. Other cells
                    // stop after the straight check.
                    if( !board.sideUnLockList.Contains( fieldCell ) )
                    {
                        if( dir >= 1 )
                        {
                            break;
                        }
                    }
                    Client.Game.Controller.Puzzle.Cell upperCell = board.GetCell( new Vector2( x + dirList[ dir ], y - 1 ) );
                    if( upperCell == null )
                    {
                        continue;
                    }

                    // 2クッション移動の場合、上に道があるか探す
                    if( nextDir[ dir ] == 2 )
                    {
                        // For a straight fall, free-space cells above are looked past, up the same
                        // column. The first cell with an exitable drop becomes the source, while a
                        // missing cell, an immovable cell or a block drop abandons this direction.
                        int checkY = 2;
                        bool noHole = true;
                        while( upperCell.IsFreeSpace() )
                        {
                            upperCell = board.GetCell( new Vector2( x, y - checkY ) );
                            if( upperCell != null && upperCell.IsExitableDrops() )
                            {
                                break;
                            }
                            else if( upperCell == null || !upperCell.movableCell || upperCell.IsBlockDrops() )
                            {
                                noHole = false;
                                break;
                            }
                            checkY++;
                        }
                        if( !noHole )
                        {
                            continue;
                        }
                    }

                    bool isWarp = false;
                    // A warp-out cell is replaced by its target cell, so the drop is pulled from
                    // there.
                    if( upperCell.IsWarpOut() )
                    {
                        isWarp = true;
                        upperCell = upperCell.warpTargetCell;
                    }

                    // 上のマスが通常レイヤーの場合、ドロップが無いと落ちない
                    if( upperCell.IsNormalField() && !upperCell.IsExitableDrops() )
                    {
                        continue;
                    }

                    // 上も落ちてたら済みませんが……おあずけです
                    if( lockController.IsLock( upperCell.position, groupId ) )
                    {
                        continue;
                    }

                    // 1クッション移動の場合、上が同じ深度で同じものから移動しない
                    if( upperCell.drops != null )
                    {
                        // A drop that already has a command at this depth is skipped, so no drop
                        // moves twice in one pass.
                        FallCommand parentCommand = parentFallCommandList.FirstOrDefault( command => command.depth == depth && command.uniqId == upperCell.drops.uniqId );
                        if( parentCommand != null )
                        {
                            continue;
                        }
                    }

                    // 一つ上に動ける状態 且つ 自分が特殊マスで無い 次同じ深度で同じドロップがあるかどうか
                    PuzzleCommand commandParent = groupCommand;
                    // A drop that keeps falling is chained under its own command from depth-1, or
                    // failing that under its deepest earlier command. The steps then play in
                    // order. New spawns and unmatched cases attach to the group command.
                    if( depth > 0 && !upperCell.IsFallIn() && upperCell.drops != null )
                    {
                        commandParent = parentFallCommandList.FirstOrDefault( command => command.depth == depth-1 && command.uniqId == upperCell.drops.uniqId );
                        if( commandParent == null )
                        {
                            int dropId = upperCell.drops.uniqId;
                            List<FallCommand> lowerCommandList = parentFallCommandList.Where( command => command.uniqId == dropId ).ToList();
                            if( lowerCommandList != null && lowerCommandList.Count >= 1 )
                            {
                                commandParent = lowerCommandList.FindMax( cnd => cnd.depth );
                            }
                        }
                    }


                    if( commandParent == null )
                    {
                        commandParent = groupCommand;
                    }
                    // On success the target is added to falledCellList, which the group callback
                    // later checks for matches. The loop breaks so this cell takes no second drop
                    // in this pass.
                    FallCommand fallCommand = _RegistFallable( upperCell, fieldCell, nextDir[ dir ], depth, groupId, isWarp, commandParent );
                    if( fallCommand != null )
                    {
                        fallCount++;
                        parentFallCommandList.Add( fallCommand );
                        if( !groupCommand.falledCellList.Contains( fieldCell ) )
                        {
                            groupCommand.falledCellList.Add( fieldCell );
                        }
                        break;
                    }
                }
            }

            // Example: a drop that moves at depth 0 and again at depth 1 gets its depth-1 command
            // parented to its depth-0 command. Recursion stops at the first pass where nothing
            // moves.
            if( fallCount > 0 )
            {
                _Fall( groupCommand, parentFallCommandList, groupId, depth+1 );
            }
        }

        /// <summary>
        /// Moves the source drop into underCell in the model and returns the matching fall command,
        /// or null when nothing moves. Warp sources use WarpFall, fall-in cells spawn a new drop,
        /// and other sources move their own drop.
        /// </summary>
        FallCommand _RegistFallable( Client.Game.Controller.Puzzle.Cell upperCell, Client.Game.Controller.Puzzle.Cell underCell, int dir, int depth, int groupId, bool warp, PuzzleCommand parentCommand )
        {
            FallCommand ret = null;
            if( upperCell == null )
            {
                return ret;
            }

            Client.Game.Controller.Puzzle.Drops drops = upperCell.drops;
            if( warp )
            {
                ret = commandController.WarpFall( drops, underCell.position, groupId, depth, parentCommand );
            }
            else if( upperCell.IsFallIn() )
            {
                // Fall-in cells create a new drop, taking a reserved id first if one is queued.
                drops = _CreateDrops( upperCell.position, true );
                ret = commandController.CreateFall( drops, underCell.position, groupId, depth, parentCommand );
            }
            else
            {
                if( !upperCell.IsExitableDrops() )
                {
                    return null;
                }

                if( drops.moveType != Drops.MoveType.Fall )
                {
                    return null;
                }

                // 落ちると次動けなくなるなら移動しない 
                if( dir == 3 )
                {
                    // A diagonal move from the upper-right source is refused when the cell
                    // directly below that source can still take a drop, so the drop falls straight
                    // instead.
                    Client.Game.Controller.Puzzle.Cell cell = board.GetCell( new Vector2(upperCell.position.x, upperCell.position.y+1) );
                    if( cell != null && cell.IsEntableDrops() )
                    {
                        return null;
                    }
                }
                
                ret = commandController.Fall( drops, underCell.position, groupId, depth, parentCommand );
            }
            // The model changes at once: the drop gets its new position and the two cell
            // references are swapped, so later passes see the new layout.
            drops.Fall( underCell.position );
            underCell.drops = drops;
            upperCell.drops = null;
            return ret;
        }

        /// <summary>
        /// Draws random indices until it finds a normal drop with no ability on an exitable cell.
        /// Null entries are drawn again.
        /// </summary>
        Client.Game.Controller.Puzzle.Drops _GetRandomNormalDrops()
        {
            Client.Game.Controller.Puzzle.Drops ret = null;
            while( true )
            {
                int index = AMath.Rand( 0, board.dropsList.Count - 1 );
                ret = board.dropsList[ index ];
                if( ret == null )
                {
                    continue;
                }

                if( !ret.IsNormalDrops() )
                {
                    continue;
                }
                
                if( ret.ability != Drops.Ability.None )
                {
                    continue;
                }

                Client.Game.Controller.Puzzle.Cell cell = board.GetCell( ret.position );
                if( !cell.IsExitableDrops() )
                {
                    continue;
                }
                break;
            }
            return ret;
        }

        /// <summary>
        /// Records the ability command first and marks it Sequential, so the conversion to the
        /// ability tile comes before the erase. It then converts the drop in the model, erases it
        /// under that command, and resolves the ability's range with the default exception id.
        /// </summary>
        void _ReplaceAndErace( Client.Game.Controller.Puzzle.Drops drops, Drops.Ability ability, PuzzleCommand parentCommand )
        {
            int tiledId = TiledConfig.Ability2TiledId( ability, drops.color );
            Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand command = commandController.ExecuteAbility( drops.position, ability, drops.color, drops.uniqId, parentCommand );
            command.childExecute = PuzzleCommand.Execute.Sequential;
            drops = logic.ExecuteUpdateOrCreateDrops( drops.position, tiledId );
            UpdateOrCreateDropsCommand updateCommand = commandController.UpdateOrCreateDrops( drops.position, tiledId, drops.uniqId, command );
            PuzzleCommand eraceCommand = ExecuteEraceDrops( drops, command, ability, 1 );
            _ExecuteAbilityErace( new List<Client.Game.Controller.Puzzle.Commands.ExecuteAbilityCommand>(){ command } );
        }

        /// <summary>
        /// Gives every normal drop on a movable cell a new color that avoids three in a row, with
        /// ability tiles excluded. Cells are recolored in list order, so later cells are checked
        /// against colors already changed in this pass; the update commands go to the interval
        /// root.
        /// </summary>
        void _ExecuteShaffle()
        {
            List<Client.Game.Controller.Puzzle.Cell> cellList = board.GetMovableCellList();
            foreach( Client.Game.Controller.Puzzle.Cell cell in cellList )
            {
                Client.Game.Controller.Puzzle.Drops drops = cell.drops;
                if( drops == null )
                {
                    continue;
                }

                if( !drops.IsNormalDrops() )
                {
                    continue;
                }

                int tiledId         = _GetSafetyTiledId( drops.position, true );
                Client.Game.Controller.Puzzle.Drops newDrops = logic.ExecuteUpdateOrCreateDrops( drops.position, tiledId );
                UpdateOrCreateDropsCommand command = commandController.UpdateOrCreateDrops( drops.position, tiledId, newDrops.uniqId, commandController.intervalCommandRoot );
            }
        }
    }
}
