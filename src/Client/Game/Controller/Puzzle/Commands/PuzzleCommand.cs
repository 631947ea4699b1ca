using System.Collections.Generic;
using System.Linq;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// One step of the board's changes waiting to be shown. Commands form a tree: a command's
    /// children play after it, all at once or one after another. command holds the class name,
    /// which the view parses as a CommandController.Command.
    /// </summary>
    public class PuzzleCommand
    {
        public enum Execute
        {
            Parallel,
            Sequential,
        }

        /// <summary> コマンド種別（クラス名） </summary>
        public string command { get; private set; }

        /// <summary> 入れ物として作られた時の名前 </summary>
        public string label { get; private set; }

        public int groupId { get; set; }

        /// <summary> 表示側で実行中か </summary>
        public bool execute { get; set; }

        public Execute childExecute { get; set; }

        /// <summary> 親コマンド（親を知らずに子へ足されたものは null） </summary>
        public PuzzleCommand parent { get; private set; }

        public List<PuzzleCommand> childCommandList = new List<PuzzleCommand>();

        public PuzzleCommand(PuzzleCommand parent, int groupId, string label = null)
        {
            this.command = this.GetType().Name;
            this.label = label;
            this.groupId = groupId;
            this.parent = parent;
            if (parent != null)
            {
                parent.childCommandList.Add(this);
            }
        }

        public int ChildCount()
        {
            return this.childCommandList.Count;
        }

        /// <summary> 子を含めたデバッグ用の文字列 </summary>
        public string Dump()
        {
            var text = this.command + (this.label != null ? "(" + this.label + ")" : "") + " group:" + this.groupId;
            if (this.childCommandList.Count > 0)
            {
                text += " [" + string.Join(", ", this.childCommandList.Select(child => child.Dump()).ToArray()) + "]";
            }
            return text;
        }
    }
}
