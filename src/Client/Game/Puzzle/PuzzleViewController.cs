/*
 * Plays the puzzle board's animations by walking a tree of commands held by CommandController.
 * Initialize links the four phase roots (interval, slide, erase, fall) and must run before
 * CreateStageView and OnUpdate, which use the controllers it stores. Each OnUpdate passes every
 * root that has children to _ExecuteCommand. For each command, _ExecuteCommand starts its view
 * work and, when that work completes, runs the command's children in parallel or in sequence. A
 * command with no children left is removed from CommandController and reports completion to its
 * parent, and chained falls are merged so one drop moves through several cells in a single
 * animation.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Game.View.Puzzle;
using Client.Framework.Tiled;
using Client.Game.Controller.Puzzle;
using Client.Game.Controller.Puzzle.Modules;
using Client.Game.Controller.Puzzle.Commands;
using Client.Game.View;
using UnityEngine;

namespace Client.Game.Puzzle
{
	public class PuzzleViewController : Framework.Core.SystemBehaviour
	{
		/// <summary>
		/// Phases of the command tree; Initialize maps each one to a root command from
		/// CommandController.
		/// </summary>
		public enum Execute
		{
			Interval,
			Slide,
			Erace,
			Fall,
		}

		[SerializeField] PuzzleContainer puzzleContainer = null;
		[SerializeField] UIContainer uiContainer = null;

		/// <summary>
		/// Raised with the touched drop, forwarded from puzzleContainer through OnTouchDrops; the
		/// empty default handler means it can fire before anyone subscribes.
		/// </summary>
		[HideInInspector] public System.Action<DropsContainer> onTouchDrops = (DropsContainer a) => { };

		BoardController board;
		CommandController commandController;
		LockController lockController;
		Logic logic;
		PuzzleParam puzzleParam;
		Dictionary<Execute, RootCommand> rootCommandDict = new Dictionary<Execute, RootCommand>();
		/// <summary>
		/// Per-phase listeners set by OnExecutedCommand; a later call for the same phase replaces
		/// the earlier listener.
		/// </summary>
		Dictionary<Execute, System.Action> onColpletedDict = new Dictionary<Execute, System.Action>();
		/// <summary>
		/// Highest combo already shown by the combo effect, so each combo level is displayed once.
		/// </summary>
		int comboDispCount;
		
		/// <summary>
		/// The roots are stored by reference, so commands added under them later are found by
		/// OnUpdate without calling this again.
		/// </summary>
		public void Initialize(BoardController boardController, CommandController commandController, LockController lockController, Logic logic, PuzzleParam param)
		{
			puzzleContainer.onTouchDrops = OnTouchDrops;
			this.board = boardController;
			this.commandController = commandController;
			this.lockController = lockController;
			this.logic = logic;
			this.puzzleParam = param;
			rootCommandDict[Execute.Interval] = commandController.intervalCommandRoot;
			rootCommandDict[Execute.Slide] = commandController.slideCommandRoot;
			rootCommandDict[Execute.Erace] = commandController.eraceCommandRoot;
			rootCommandDict[Execute.Fall] = commandController.fallCommandRoot;
		}

		public void OnExecutedCommand(Execute execute, System.Action onCompleted)
		{
			onColpletedDict[execute] = onCompleted;
		}

		public void CreateStageView(TiledData tiled)
		{
			puzzleContainer.Initialize(commandController, lockController);
			puzzleContainer.CreateBoard(tiled.GetIdList("cell"), BoardController.maxWidth, BoardController.maxHeight);
		}

		public void OnUpdate()
		{
			// When the logic's combo count falls below what was shown, for example from 4 back to
			// 0, the shown value follows it down so that a new combo of 2 displays again.
			if(logic.comboCount < comboDispCount)
			{
				comboDispCount = logic.comboCount;
			}
			// Empty roots are skipped; roots that are already running are passed on, and children
			// still running are then skipped by their own execute flag.
			foreach (var execute in rootCommandDict.Keys)
			{
				if (rootCommandDict[execute].ChildCount() == 0)
				{
					continue;
				}
				ExecuteCommand(execute, () =>
				{
					if (onColpletedDict.ContainsKey(execute))
					{
						onColpletedDict[execute]();
					}
				});
			}
		}

		public void ExecuteCommand(Execute execute, System.Action onCompleted)
		{
			ExecuteCommand(rootCommandDict[execute], onCompleted);
		}


		public void ExecuteCommand(PuzzleCommand command, System.Action onCompleted)
		{
			_ExecuteCommand(command, onCompleted);
		}

		/// <summary>
		/// Returns false without doing anything if the command is already running, so repeated
		/// OnUpdate calls don't restart it; otherwise it starts the view work and returns true.
		/// </summary>
		bool _ExecuteCommand(PuzzleCommand command, System.Action onCompleted)
		{
			if (command.execute)
			{
				return false;
			}
			command.execute = true;
			// The command kind is stored as a string and parsed to the enum; a string that is not
			// an enum member makes Enum.Parse throw.
			switch ((CommandController.Command)System.Enum.Parse(
				typeof(CommandController.Command),
				command.command)
			)
			{
				case CommandController.Command.RootCommand:
					// A root clears its flag at once, so later OnUpdate calls can run it again and
					// pick up newly added children.
					command.execute = false;
					_ExecuteChildCommand(command, onCompleted);
					break;
				case CommandController.Command.PuzzleCommand:
					_ExecuteChildCommand(command, onCompleted);
					break;
				case CommandController.Command.FallGroupCommand:
					var fallGroupCommand = (FallGroupCommand)command;
					// The fall group hands its collected cells to its own callback only after all
					// of its children have finished.
					_ExecuteChildCommand(command, () =>
					{
						fallGroupCommand.onCompleted(fallGroupCommand.falledCellList);
						onCompleted();
					});
					break;
				case CommandController.Command.CreateDropsCommand:
					var createDropsCommand = (CreateDropsCommand)command;
					// Children of a created drop start only once the container reports that the
					// drop exists.
					puzzleContainer.CreateDrops(
						createDropsCommand.position,
						createDropsCommand.tiledId,
						createDropsCommand.uniqId,
						true,
						(DropsContainer dropsContainer) =>
						{
							_ExecuteChildCommand(createDropsCommand, onCompleted);
						}
					);
					GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("drops_create", 1);
					break;
				case CommandController.Command.CreateBlockCommand:
					var createBlockCommand = (CreateBlockCommand)command;
					puzzleContainer.CreateBlock(
						createBlockCommand.position,
						createBlockCommand.tiledId,
						createBlockCommand.uniqId,
						(DropsContainer BlockContainer) =>
						{
							_ExecuteChildCommand(createBlockCommand, onCompleted);
						}
					);
					break;
				case CommandController.Command.UpdateOrCreateDropsCommand:
					var createUpdateDropsCommand = (UpdateOrCreateDropsCommand)command;
					puzzleContainer.UpdateOrCreateDrops(
						createUpdateDropsCommand.uniqId,
						createUpdateDropsCommand.tiledId,
						createUpdateDropsCommand.position,
						() =>
						{
							_ExecuteChildCommand(createUpdateDropsCommand, onCompleted);
						}
					);
					break;
				case CommandController.Command.UpdateBlockCommand:
					var createUpdateBlockCommand = (UpdateBlockCommand)command;
					// The position is read before UpdateBlock runs, so the score popup appears
					// where the block was, converted from sprite to UI coordinates.
					var drops = puzzleContainer.GetDrops(createUpdateBlockCommand.uniqId);
					var beforeDropsPosition = drops.cachedTransform.localPosition;
					puzzleContainer.UpdateBlock(
						createUpdateBlockCommand.uniqId,
						createUpdateBlockCommand.tiledId,
						createUpdateBlockCommand.position,
						() =>
						{
							_ExecuteChildCommand(createUpdateBlockCommand, onCompleted);
						}
					);
					puzzleContainer.AddPoint(createUpdateBlockCommand.point, SceneSingleton<UIEffectManager>.Instance.SpritePosition2UIPosition(beforeDropsPosition), 0.2f);
					uiContainer.AddPoint();
					break;
				case CommandController.Command.ExecuteAbilityCommand:
					var executeAbilityCommand = (ExecuteAbilityCommand)command;
					puzzleContainer.ExecuteAbility(
						executeAbilityCommand.uniqId,
						executeAbilityCommand.ability,
						executeAbilityCommand.color,
						() =>
						{
							_ExecuteChildCommand(executeAbilityCommand, onCompleted);
						}
					);
					// The sound is chosen by ability family; abilities not listed here play no
					// sound.
					switch (executeAbilityCommand.ability)
					{
						case Drops.Ability.HorizonErase:
						case Drops.Ability.VerticalErase:
						case Drops.Ability.GroundCrossErace:
						case Drops.Ability.CrossErace:
							GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("ability_stripe", 1);
							break;
						case Drops.Ability.AroundErase:
						case Drops.Ability.GroundAroundErase:
							GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("ability_around", 1);
							break;
						case Drops.Ability.AllErase:
						case Drops.Ability.ColorErace:
						case Drops.Ability.StripeColorErase:
						case Drops.Ability.AroundColorErace:
							GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("ability_rainbow", 1);
							break;
					}
					break;
				case CommandController.Command.ReplaceCommand:
					var replaceCommand = (ReplaceCommand)command;
					GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("click2", 0);
					puzzleContainer.ReplaceDrops(
						replaceCommand.uniqId,
						replaceCommand.targetUniqId,
						replaceCommand.animation,
						() =>
						{
							_ExecuteChildCommand(replaceCommand, onCompleted);
						}
					);
					break;
				case CommandController.Command.EraceCommand:
					var eraceCommand = (EraceCommand)command;
					// The position is captured before EraceDrops starts, for the same reason as
					// for blocks above.
					var eraceDrops = puzzleContainer.GetDrops(eraceCommand.uniqId);
					var eraceDropsPosition = eraceDrops.cachedTransform.localPosition;
					puzzleContainer.EraceDrops(eraceCommand.uniqId, false, eraceCommand.color, () =>
					{
						_ExecuteChildCommand(eraceCommand, onCompleted);
					});
					puzzleContainer.AddPoint(eraceCommand.point, SceneSingleton<UIEffectManager>.Instance.SpritePosition2UIPosition(eraceDropsPosition), 0f);
					uiContainer.AddPoint();
					// The sound name is "link" followed by the number AMath.Range returns for the
					// current combo count.
					var serifId = AMath.Range(0, logic.comboCount - 1, 7);
					GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE(string.Format("link{0}", serifId), 1);
					// The combo effect appears only from the second link on, and only when the
					// count beats the last one shown, so several erases at the same combo step
					// trigger it once.
					if (logic.comboCount > 1 && logic.comboCount > comboDispCount)
					{
						comboDispCount = logic.comboCount;
						SceneSingleton<UIEffectManager>.Instance.Play(UIEffectManager.Effect.Combo, new Vector3(200f, 330f), comboDispCount);
					}
					break;
				case CommandController.Command.EraceBlockCommand:
					var eraceBlockCommand = (EraceBlockCommand)command;
					var block = puzzleContainer.GetDrops(eraceBlockCommand.uniqId);
					var blockBeforeDropsPosition = block.cachedTransform.localPosition;
					// The effect uses the block's x and y with z fixed at -1 instead of the
					// block's own depth; the score popup below reuses this adjusted position.
					blockBeforeDropsPosition = new Vector3(blockBeforeDropsPosition.x, blockBeforeDropsPosition.y, -1f);
					SceneSingleton<EffectManager>.Instance.Play(EffectManager.Effect.EraceBlock, blockBeforeDropsPosition, null);
					puzzleContainer.EraceDrops(eraceBlockCommand.uniqId, false, Drops.Color.None, () =>
					{
						_ExecuteChildCommand(eraceBlockCommand, onCompleted);
					});
					puzzleContainer.AddPoint(eraceBlockCommand.point, SceneSingleton<UIEffectManager>.Instance.SpritePosition2UIPosition(blockBeforeDropsPosition), 0.2f);
					uiContainer.AddPoint();
					break;
				case CommandController.Command.FallCommand:
					var fallCommand = (FallCommand)command;
					var fallDrops = puzzleContainer.GetDrops(fallCommand.uniqId);
					// FallCommand, CreateFallCommand and WarpFallCommand all go through _Fall,
					// which also handles any fall commands chained under this one.
					_Fall(fallCommand, fallDrops, onCompleted);
					break;
				case CommandController.Command.CreateFallCommand:
					var createFallCommand = (CreateFallCommand)command;
					// Spawned drops are staggered by depth: depth 0 starts at once, and depth 3
					// waits 0.45 seconds.
					var depth = createFallCommand.depth;
					Framework.Vender.CoroutineCommon.CallWaitForSeconds(depth * 0.15f, () =>
					{
						puzzleContainer.CreateDrops(
							createFallCommand.position,
							createFallCommand.tiledId,
							createFallCommand.uniqId,
							true,
							(DropsContainer createdDrops) =>
							{
								GameSingleton<Framework.Sounds.SoundManager>.Instance.PlaySE("create_fall", 1);
								_Fall(createFallCommand, createdDrops, onCompleted);
							}
						);
					});
					break;
				case CommandController.Command.WarpFallCommand:
					var warpFallCommand = (WarpFallCommand)command;
					var warpFallDrops = puzzleContainer.GetDrops(warpFallCommand.uniqId);
					_Fall(warpFallCommand, warpFallDrops, onCompleted);
					break;
				default:
					// An enum member with no case here leaves execute set and calls no callback,
					// so its parent never reports completion.
					Debug.LogError("ViewCommandが登録されていません:" + command.command);
					break;
			}
			return true;
		}


		bool _ExecuteChildCommand(PuzzleCommand currentCommand, System.Action onCompleted)
		{
			// The count is taken before any child runs, and the parallel branch compares
			// completions against this starting number.
			var childCount = currentCommand.childCommandList.Count;
			if (childCount == 0)
			{
				// 子供がいないなら終了
				_RemoveSelfCommand(currentCommand, onCompleted);
				return false;
			}
			if (currentCommand.childExecute == PuzzleCommand.Execute.Parallel)
			{
				// This counter is shared by every child callback; the parent removes itself when
				// the last of the childCount children reports, whatever the order.
				var executed = 0;
				for (var i = 0; i < childCount; ++i)
				{
					_ExecuteCommand(currentCommand.childCommandList[i], () =>
					{
						executed++;
						if (executed == childCount)
						{
							_RemoveSelfCommand(currentCommand, onCompleted);
						}
					});
				}
			}
			else
			{
				_ExecuteSequentialChild(currentCommand, 0, () =>
				{
					_RemoveSelfCommand(currentCommand, onCompleted);
				});
			}

			return true;
		}

		/// <summary>
		/// Each child starts only after the previous one reports completion; a finished child has
		/// already left the list, so the next one is at the same index.
		/// </summary>
		void _ExecuteSequentialChild(PuzzleCommand currentCommand, int index, System.Action onCompleted)
		{
			_ExecuteCommand(currentCommand.childCommandList[index], () =>
			{
				// Index starts at 0 and is passed on unchanged, so this test becomes true once the
				// list is empty.
				if (index >= currentCommand.childCommandList.Count)
				{
					onCompleted();
				}
				else
				{
					_ExecuteSequentialChild(currentCommand, index, onCompleted);
				}
			});
		}

		/// <summary>
		/// The command is removed from CommandController before the parent is notified, so the
		/// parent's next check of its child list no longer sees it.
		/// </summary>
		void _RemoveSelfCommand(PuzzleCommand command, System.Action onCompleted)
		{
			commandController.RemoveCommand(command);
			onCompleted();
		}

		/// <summary>
		/// Follows the first fall-type child at each level to build the path this drop travels; for
		/// example, A with child B with child C gives [A, B, C], and one Fall call animates the
		/// whole path.
		/// </summary>
		void _Fall(FallCommand command, DropsContainer drops, System.Action onCompleted)
		{
			// vieでポジションを指定して落とす.
			var currentCommand = command;
			var fallList = new List<FallCommand>();
			do
			{
				fallList.Add(currentCommand);
				currentCommand = (FallCommand)currentCommand.childCommandList.FirstOrDefault(
					cnd => cnd.command == CommandController.Command.FallCommand.ToString()
						|| cnd.command == CommandController.Command.CreateFallCommand.ToString()
						|| cnd.command == CommandController.Command.WarpFallCommand.ToString()
				);
			} while (currentCommand != null);

			drops.Fall(fallList, () =>
			{
				// From the second-to-last entry down to index 0, each passed-through command is
				// unlocked and removed; with [A, B, C] this removes B and then A, leaving C at
				// index 0.
				for (var i = fallList.Count - 2; i >= 0; --i)
				{
					falledCellList.Add(board.GetCell(fallList[i].position));
					lockController.RemoveMoveLock(fallList[i].position, fallList[i].targetPosition, fallList[i].groupId);
					commandController.RemoveCommand(fallList[i]);
					fallList.RemoveAt(i);
				}
				// The last command's cell is added after the earlier ones and its lock is
				// released. Its own children then run with the first command's onCompleted, so the
				// original parent is notified through the end of the chain.
				falledCellList.Add(board.GetCell(fallList[0].position));
				Debug.Assert(fallList.Count == 1, "Assert Failed!!");
				lockController.RemoveMoveLock(fallList[0].position, fallList[0].targetPosition, fallList[0].groupId);
				_ExecuteChildCommand(fallList[0], onCompleted);
			});
		}

		void OnTouchDrops(DropsContainer drops)
		{
			onTouchDrops(drops);
		}

		[HideInInspector] public System.Action onCannotSlide = () => { };

		/// <summary>
		/// Receives the cell of every command in a completed fall chain, in the order _Fall walks
		/// it.
		/// </summary>
		List<Cell> falledCellList = new List<Cell>();
	}
}
