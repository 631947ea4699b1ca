/*
 * Commands are built by the builder methods, each stamped with currentGroupId (the fall builders
 * take the caller's group instead), hung under their parent by the PuzzleCommand constructor and
 * then listed in commandDict under every board cell they touch. RemoveCommand undoes both steps
 * once the view has shown a command. Initialize or SetBoardController must run before any builder
 * that registers cells, since registering looks the cells up on the board. Clear empties the trees
 * and the cell lists between uses while the four roots live on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// Builds the commands that tell the view what the board did, under four roots that the view
    /// plays side by side. Each command waiting to be shown is listed under the cells it touches
    /// (commandDict); a cell with such a command is busy, and LockController reads it from here.
    /// </summary>
    public class CommandController
    {
        /// <summary> PuzzleCommand.command の値（クラス名と同じ） </summary>
        public enum Command
        {
            RootCommand,
            PuzzleCommand,
            FallGroupCommand,
            CreateDropsCommand,
            CreateBlockCommand,
            UpdateOrCreateDropsCommand,
            UpdateBlockCommand,
            ExecuteAbilityCommand,
            ReplaceCommand,
            EraceCommand,
            EraceBlockCommand,
            FallCommand,
            CreateFallCommand,
            WarpFallCommand,
        }

        public RootCommand intervalCommandRoot { get; private set; }
        public RootCommand slideCommandRoot { get; private set; }
        public RootCommand eraceCommandRoot { get; private set; }
        public RootCommand fallCommandRoot { get; private set; }

        /// <summary> セルごとの未表示のコマンド </summary>
        public Dictionary<Cell, List<PuzzleCommand>> commandDict { get; private set; }

        /// <summary>
        /// Starts at 0, the group every root also carries, and only grows through IncrimentGroupId;
        /// Clear leaves it as it is, so ids keep rising across clears.
        /// </summary>
        public int currentGroupId { get; private set; }

        BoardController board;

        /// <summary> 直近の盤面（デバッグ用） </summary>
        string snapText = string.Empty;

        /// <summary>
        /// The board stays null until Initialize or SetBoardController, so any builder that
        /// registers cells throws a NullReferenceException before then; among the builders,
        /// CreateCommand alone needs no board.
        /// </summary>
        public CommandController()
        {
            this.intervalCommandRoot = new RootCommand();
            this.slideCommandRoot = new RootCommand();
            this.eraceCommandRoot = new RootCommand();
            this.fallCommandRoot = new RootCommand();
            this.commandDict = new Dictionary<Cell, List<PuzzleCommand>>();
        }

        /// <summary> Locks are read from commandDict, so the lock controller needs nothing from here. </summary>
        public void Initialize(BoardController board, LockController lockController)
        {
            SetBoardController(board);
        }

        public void SetBoardController(BoardController board)
        {
            this.board = board;
        }

        /// <summary> The roots stay the same objects (the view holds them); only what hangs under them goes. </summary>
        public void Clear()
        {
            foreach (var root in new[] { intervalCommandRoot, slideCommandRoot, eraceCommandRoot, fallCommandRoot })
            {
                root.childCommandList.Clear();
            }
            // Emptying the dictionary frees every cell at once, even for commands that were never
            // removed.
            commandDict.Clear();
        }

        public void IncrimentGroupId()
        {
            // Commands built after this call get the new id, so LockController treats cells still
            // held by earlier groups as locked for them; commands already built keep their old id.
            currentGroupId++;
        }

        public void SnapBoard()
        {
            snapText = board.DumpDropsColorData(false);
        }

        // ----------------------------------------
        // Builder

        public ReplaceCommand Slide(Drops drops, Drops targetDrops, PuzzleCommand parent)
        {
            // Listed under both pieces' cells, so a swap of (0,0) with (1,0) keeps both cells busy
            // for other groups until the view removes it; true asks for the swap to be animated.
            var command = new ReplaceCommand(parent, currentGroupId, drops, targetDrops, true);
            _Regist(command, drops.position, targetDrops.position);
            return command;
        }

        /// <summary> A container whose children play together; label only names it. </summary>
        public PuzzleCommand CreateCommand(PuzzleCommand parent, string label)
        {
            // Nothing is registered, so a container locks no cell; only the registered commands
            // hung under it do.
            return new PuzzleCommand(parent, currentGroupId, label);
        }

        public ExecuteAbilityCommand ExecuteAbility(Vector2 position, Drops.Ability ability, Drops.Color color, int uniqId, PuzzleCommand parent)
        {
            var command = new ExecuteAbilityCommand(parent, currentGroupId, position, ability, color, uniqId);
            _Regist(command, position);
            return command;
        }

        public UpdateOrCreateDropsCommand UpdateOrCreateDrops(Vector2 position, int tiledId, int uniqId, PuzzleCommand parent)
        {
            var command = new UpdateOrCreateDropsCommand(parent, currentGroupId, position, tiledId, uniqId);
            _Regist(command, position);
            return command;
        }

        public PuzzleCommand Erace(Drops drops, int point, Drops.Ability ability, PuzzleCommand parent)
        {
            var command = new EraceCommand(parent, currentGroupId, drops, point);
            _Regist(command, drops.position);
            return command;
        }

        public UpdateBlockCommand UpdateBlock(Vector2 position, int tiledId, int uniqId, int point, PuzzleCommand parent)
        {
            var command = new UpdateBlockCommand(parent, currentGroupId, position, tiledId, uniqId, point);
            _Regist(command, position);
            return command;
        }

        public EraceBlockCommand EraceBlock(Block block, int point, PuzzleCommand parent)
        {
            var command = new EraceBlockCommand(parent, currentGroupId, block, point);
            _Regist(command, block.position);
            return command;
        }

        public CreateBlockCommand CreateBlock(Block block, PuzzleCommand parent)
        {
            var command = new CreateBlockCommand(parent, currentGroupId, block);
            _Regist(command, block.position);
            return command;
        }

        public CreateDropsCommand CreateDrops(Drops drops, PuzzleCommand parent)
        {
            var command = new CreateDropsCommand(parent, currentGroupId, drops);
            _Regist(command, drops.position);
            return command;
        }

        /// <summary> The piece is still at its source; both cells stay busy until the move is shown. </summary>
        public FallCommand Fall(Drops drops, Vector2 target, int groupId, int depth, PuzzleCommand parent)
        {
            // Listed under drops.position and target, for example (2,3) and (2,4) for a one-cell
            // drop; the groupId argument, not currentGroupId, decides whose locks it passes over.
            return _RegistFall(new FallCommand(parent, groupId, drops, target, depth));
        }

        public FallCommand CreateFall(Drops drops, Vector2 target, int groupId, int depth, PuzzleCommand parent)
        {
            return _RegistFall(new CreateFallCommand(parent, groupId, drops, target, depth));
        }

        public FallCommand WarpFall(Drops drops, Vector2 target, int groupId, int depth, PuzzleCommand parent)
        {
            return _RegistFall(new WarpFallCommand(parent, groupId, drops, target, depth));
        }

        // ----------------------------------------
        // Register

        /// <summary> Registers a command that was hung under its parent by hand. </summary>
        public void AddCommand(PuzzleCommand command)
        {
            // Only an UpdateOrCreateDropsCommand gets its cell listed; any other command passed
            // here stays in its tree but locks nothing.
            var update = command as UpdateOrCreateDropsCommand;
            if (update != null)
            {
                _Regist(update, update.position);
            }
        }

        /// <summary>
        /// Called by the view when a command has been shown: it leaves its parent and frees its
        /// cells. A root is never removed.
        /// </summary>
        public void RemoveCommand(PuzzleCommand command)
        {
            if (command is RootCommand)
            {
                return;
            }

            // parent is null for a command added to a child list without naming its parent, so the
            // trees are searched for the list that holds it; if none does, only the cell lists are
            // cleaned.
            var parent = command.parent ?? _FindParent(command);
            if (parent != null)
            {
                parent.childCommandList.Remove(command);
            }

            // The keys are copied with ToList because removing a key while enumerating
            // Dictionary.Keys throws. Every cell is scanned since a command does not record its
            // own cells, and an emptied list is dropped so that a missing key marks a free cell.
            foreach (var cell in commandDict.Keys.ToList())
            {
                var list = commandDict[cell];
                list.Remove(command);
                if (list.Count == 0)
                {
                    commandDict.Remove(cell);
                }
            }
        }

        FallCommand _RegistFall(FallCommand command)
        {
            _Regist(command, command.position, command.targetPosition);
            return command;
        }

        /// <summary>
        /// A position where GetCell gives null is skipped. The Contains check keeps a command
        /// listed once per cell even when two positions name the same cell, because List.Remove in
        /// RemoveCommand takes out only one entry and a second would leave the cell locked.
        /// </summary>
        void _Regist(PuzzleCommand command, params Vector2[] positions)
        {
            foreach (var position in positions)
            {
                var cell = board.GetCell(position);
                if (cell == null)
                {
                    continue;
                }
                List<PuzzleCommand> list;
                if (!commandDict.TryGetValue(cell, out list))
                {
                    list = new List<PuzzleCommand>();
                    commandDict[cell] = list;
                }
                if (!list.Contains(command))
                {
                    list.Add(command);
                }
            }
        }

        PuzzleCommand _FindParent(PuzzleCommand command)
        {
            // Depth-first over the four trees: each popped command is checked for holding the
            // command directly before its children are pushed, so the first holder found is
            // returned.
            var stack = new Stack<PuzzleCommand>(new PuzzleCommand[] { intervalCommandRoot, slideCommandRoot, eraceCommandRoot, fallCommandRoot });
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (current.childCommandList.Contains(command))
                {
                    return current;
                }
                foreach (var child in current.childCommandList)
                {
                    stack.Push(child);
                }
            }
            return null;
        }
    }
}
