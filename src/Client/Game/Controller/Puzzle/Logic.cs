/*
 * Logic applies the puzzle rules to a BoardController grid, using a LockController to exclude
 * locked cells. It decides whether two neighbouring cells can swap, finds runs of three or more
 * same-coloured chain drops, picks the ability piece each run produces, lists the cells an ability
 * clears, and combines two swapped abilities into one. GetSlidableList tries every swap in place
 * with ExecuteReplace, scores it with CreateEraceList, then swaps back. CreateEraceList writes
 * into lists and a dictionary the caller owns instead of returning new ones. Initialize must run
 * first, because every check reads the board and lock fields it sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Client.Game;

namespace Client.Game.Controller.Puzzle
{
    using Commands;

    public class Logic
    {
        /// <summary>
        /// Sentinel group id passed as exceptGroupId when the caller names no lock group to exclude
        /// from the lock test.
        /// </summary>
        public const int Disable = -1;

        public int comboCount = 0;

        private BoardController board;
        private LockController lockController;

        public Logic()
        {
        }

        /// <summary>
        /// Both references must be set before any query, since every method dereferences the board
        /// and most also query the lock controller.
        /// </summary>
        public void Initialize(BoardController board, LockController lockController)
        {
            SetBoardController (board);
            this.lockController = lockController;
        }

        /// <summary>
        /// Replaces only the board and leaves the lock controller as it is.
        /// </summary>
        public void SetBoardController(BoardController board)
        {
            this.board = board;
        }

        /// <summary>
        /// Looks up the cell and its neighbour one step in dir, using the Dir2Vector2 offset for
        /// indices 0 to 3 as the loops below pass them. It returns false when either lookup is off
        /// the board (null) or when either cell refuses to slide.
        /// </summary>
        public bool IsSlidable(Vector2 position, int dir)
        {
            Cell cell = this.board.GetCell(position);
            Cell destCell = this.board.GetCell(position + MathUtil.Dir.Dir2Vector2(dir));

            if (cell == null || destCell == null) {
                return false;
            }
            if (cell.IsSlidable () == false || destCell.IsSlidable () == false) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The check is symmetric in src and dest. Traced: ColorErace with a normal drop gives true
        /// at the first check; VerticalErase with a plain drop gives false at the second;
        /// VerticalErase with AroundErase gives true, since both carry an ability.
        /// </summary>
        public bool IsMixSlide(Drops src, Drops dest)
        {
            // カラー消し能力＋通常ドロップスの場合の能力合体許可
            if (src.ability == Drops.Ability.ColorErace || dest.ability == Drops.Ability.ColorErace) {
                if (src.IsNormalDrops() || dest.IsNormalDrops()) {
                    return true;
                }
            }
            if (src.ability == Drops.Ability.None || dest.ability == Drops.Ability.None) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as one cell in board.fallCellList can accept drops, is not locked,
        /// and has a usable cell in row y - 1 of its own column or, when side-unlocked, a diagonal
        /// one. It returns false only after every cell and offset fails.
        /// </summary>
        public bool IsFreeSpace()
        {
            // Column offsets into row y - 1: index 0 is the same column and indexes 1 and 2 are
            // the two diagonal neighbours.
            int[] dirs = new int[]{
                0, // Fall
                -1, 1 , // Side
            };

            // Paired with dirs by index. Only the value 2, which is at index 0, triggers the
            // column scan below.
            int[] dstos = new int[]{
                2, // Top
                1, 3
            };

            foreach (Cell cell in this.board.fallCellList) { 
                if (cell.IsEntableDrops () == false) {
                    continue;
                }

                int x = (int)cell.position.x;
                int y = (int)cell.position.y;

                // Disable means no lock group is excluded, so any lock on the receiving cell rules
                // it out.
                if (this.lockController.IsLock (cell.position, Logic.Disable)) {
                    continue;
                }

                for (int i = 0; i < dirs.Length; i++) {
                    // The diagonal offsets are tried only for cells in board.sideUnLockList. The
                    // loop breaks rather than continues because every index from 1 onward is a
                    // diagonal.
                    if (this.board.sideUnLockList.Contains (cell) == false && i >= 1) {
                        break;
                    }

                    // エッジ先を確認
                    Cell edgeCell = this.board.GetCell (new Vector2 (x + dirs[i], y - 1));
                    // The offset fell off the board.
                    if (edgeCell == null) {
                        continue;
                    }
                    // Only the straight column walks past free cells. The diagonals take the cell
                    // at y - 1 as it is.
                    if (dstos[i] == 2) {
                        // 2の場合は通れる決まったチルドがないかを確認する
                        int len = 2;
                        bool preCheck = true;
                        // While the current cell is free space, the next cell down the same column
                        // (y - 2, y - 3, ...) is examined. Reaching a cell with exitable drops
                        // succeeds; a missing, unmovable or blocking cell fails the whole offset.
                        // Example: a cell at y = 5 with y = 4 free and y = 3 exitable ends with
                        // edgeCell at y = 3. If y - 1 is not free, the loop never runs and
                        // edgeCell stays at y - 1.
                        while (edgeCell.IsFreeSpace ()) {
                            edgeCell = this.board.GetCell (new Vector2 (x, y - len));
                            if (edgeCell != null && edgeCell.IsExitableDrops ()) {
                                break;
                            }
                            if (edgeCell == null || edgeCell.movableCell == false || edgeCell.IsBlockDrops ()) {
                                preCheck = false;
                                break;
                            }
                            len++;
                        }
                        if (preCheck == false) {
                            continue;
                        }
                    }

                    // A warp-out cell stands for its target, so the checks below are made on
                    // warpTargetCell.
                    if (edgeCell.IsWarpOut ()) {
                        edgeCell = edgeCell.warpTargetCell;
                    }

                    // A normal field cell with no drops that can leave it has nothing to supply.
                    if (edgeCell.IsNormalField() == true && edgeCell.IsExitableDrops () == false) {
                        continue;
                    }

                    if (this.lockController.IsLock (edgeCell.position, Logic.Disable)) {
                        continue;
                    }

                    // The first offset that passes every check settles the answer.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the movable cells whose jelly level is above zero.
        /// </summary>
        public int GetJellyCount()
        {
            return this.board.GetMovableCellList().Count(cell => cell.JellyLevel() > 0);
        }

        /// <summary>
        /// Swaps the drops held by the two cells and rewrites each drop's position to its new cell.
        /// Both cells must hold drops, since both positions are written. Calling it twice with the
        /// same cells restores the board, and GetSlidableList relies on that.
        /// </summary>
        public void ExecuteReplace(Cell srcCell, Cell destCell)
        {
            Drops srcDrops = srcCell.drops;
            Drops destDrops = destCell.drops;

            srcDrops.position = destCell.position;
            destDrops.position = srcCell.position;

            srcCell.drops = destDrops;
            destCell.drops = srcDrops;
        }

        /// <summary>
        /// 指定座標にあるドロップスを以下の処理で更新する
        /// - 既存ドロップスは削除
        /// - 指定の情報で新ドロップスを生成
        ///   新ドロップスに引き継がれる既存ドロップスの情報
        /// </summary>
        public Drops ExecuteUpdateOrCreateDrops(Vector2 position, int tiledId)
        {
            // The uniqId of the drop being replaced is carried into CreateDrops as bindUniqId. It
            // stays 0 when the cell is empty.
            Cell cell = board.GetCell(position);
            int bindUniqId = 0;
            if (cell.drops != null) {
                bindUniqId = cell.drops.uniqId;
                // The old drop is removed before the new one is created at the same position.
                this.board.EracePiece(cell.drops);
            }

            return this.board.CreateDrops(position, tiledId, bindUniqId);
        }

        /// <summary>
        /// For every cell in the list, its four neighbours holding Contact-type drops and not
        /// already in the list are collected, appended and counted. New finds go into a separate
        /// list that is appended only at the end, so only neighbours of the cells as passed are
        /// checked. Calling again with the grown list reaches the next ring.
        /// </summary>
        public int AddAroundContactEraceDrops(List<Cell> currentDepthEraceList)
        {
            List<Cell> resultEraceList = new List<Cell>();
            foreach (Cell cell in currentDepthEraceList) {
                for (int dir = 0; dir < 4; dir++) {
                    Cell destCell = this.board.GetCell(cell.position + MathUtil.Dir.Dir2Vector2(dir));
                    if (destCell == null) {
                        continue;
                    }
                    if (destCell.IsExistDrops() == false) {
                        continue;
                    }
                    if (currentDepthEraceList.Contains(destCell)) {
                        continue;
                    }
                    if (destCell.drops.destructType != Drops.DestructType.Contact) {
                        continue;
                    }
                    resultEraceList.Add(destCell);
                }
            }
            currentDepthEraceList.AddRange(resultEraceList);
            return resultEraceList.Count;
        }

        /// <summary>
        /// ロックをスキャンし、横方向の移動可能領域を再計算。
        /// LockController側で移動制限を行った結果、
        /// TryMoveの際にFieldとDropsの移動もKeepされる場合がある。
        /// </summary>
        public void UpdateSideLock(List<Cell> sideUnLockList)
        {
            // The caller's list is emptied and rebuilt from scratch.
            sideUnLockList.Clear();

            Debug.Log("UpdateSideLock===============>");

            // Each column is scanned downward from y = 10, independent of
            // BoardController.maxHeight. elongTop marks the highest row not yet walked.
            for (int x = 0; x < BoardController.maxWidth; x++) {
                int elongTop = 10;
                for (int y = 10; y >= 0; y--) {
                    Cell cell = this.board.GetCell(new Vector2(x, y));
                    // 上面が出口の場合は移動するので何もしない
                    if (cell.IsFallIn () == true || cell.IsWarpOut () == true) {
                        elongTop = y - 1;
                        continue;
                    }
                    // Open cells (movable, not blocked, no glass box) only extend the stretch.
                    // Processing starts only when a closed cell is met.
                    if (_IsThroughCell(cell) == true) {
                        continue;
                    }
                    // On meeting a closed cell at y, the rows from elongTop down to y + 1 are
                    // walked. A normal-field cell is unlocked when the cell below it is closed or
                    // holds no exitable drops. Example: rows 10 to 6 open and row 5 closed; at yy
                    // = 6 the cell below is closed, so (x, 6) is added.
                    for (int yy = elongTop; yy > y; yy--) {
                        elongTop = yy;

                        Cell lastCell = this.board.GetCell(new Vector2(x, yy));
                        if (lastCell.IsNormalField () == false) {
                            continue;
                        }
                        // A cell reached again by a later walk in the same column is not added
                        // twice.
                        if (sideUnLockList.Contains (lastCell) == true) {
                            continue;
                        }

                        Cell nextCell = this.board.GetCell(new Vector2(x, yy - 1));
                        // 上が出口の場合は移動するので何もしない
                        if (nextCell.IsFallIn () == true || nextCell.IsWarpOut () == true) {
                            // The walk stops at a fall-in or warp-out cell below, leaving elongTop
                            // at that row.
                            break;
                        }
                        if (_IsThroughCell(nextCell) == false || nextCell.IsExitableDrops () == false) {
                            sideUnLockList.Add(lastCell);
                        }
                    }
                }
            }

            string msg = "Unlock:";
            if (sideUnLockList.Count > 0) {
                foreach (Cell cell in sideUnLockList) {
                    msg += cell.position.ToString () + "/";
                }
            }
            this.board.DumpSideUnLockList(true);
        }
        /// <summary>
        /// A cell lets drops through only when it is movable, holds no block drop and has a glass
        /// box level of 0.
        /// </summary>
        bool _IsThroughCell(Cell cell)
        {
            if (cell.movableCell == false) {
                return false;
            }
            if (cell.IsBlockDrops () == true) {
                return false;
            }
            if (cell.GlassBoxLevel () > 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 動かすことができるドロップスとの交換リスト
        ///   消せるチェック
        /// </summary>
        public class SlideInfo
        {
            /// <summary>
            /// cell is where the swap starts, and dir is the index (0 to 3) toward its partner, as
            /// passed to IsSlidable.
            /// </summary>
            public Cell cell;
            public int dir;
            /// <summary>
            /// The initializer is replaced by the constructor argument, so the field holds whatever
            /// list the caller passes, which may be empty.
            /// </summary>
            public List<Cell> eraceCellList = new List<Cell>();

            public SlideInfo(Cell cell, int dir, List<Cell> eraceCellList)
            {
                this.cell = cell;
                this.dir = dir;
                this.eraceCellList = eraceCellList;
            }
        }
        /// <summary>
        /// ドロップスを移動した情報をリストするメソッド
        /// </summary>
        public List<SlideInfo> GetSlidableList(bool abilityEraceCheck = true)
        {
            // Lists every swap that would erase a run or combine abilities. Each pair of cells is
            // tried once from each side, since all four directions are tried from every candidate.
            List<SlideInfo> slidableInfoList = new List<SlideInfo>();

            // Candidates are the movable cells that hold field drops.
            List<Cell> cellContainBlockDorpsList = (from cell in this.board.GetMovableCellList() where cell.IsExistFieldDrops() select cell).ToList ();

            foreach (Cell cell in cellContainBlockDorpsList)
            {
                for (int dir = 0; dir < 4; dir++)
                {
                    // 移動可能チェック
                    if (!this.IsSlidable(cell.position, dir))
                    {
                        continue;
                    }

                    Cell destCell = this.board.GetCell(cell.position + MathUtil.Dir.Dir2Vector2(dir));
                    // The swap is made on the live board and undone at the end of this iteration.
                    // Any early exit between the two calls would leave the board swapped.
                    ExecuteReplace(cell, destCell);

                    List<Cell> eraceList = new List<Cell>();
                    // Passing both swapped cells keeps only the runs that include one of them, so
                    // runs already present on the board do not count for this swap.
                    List<Cell> moveCellList = new List<Cell>() { cell, destCell };
                    // Null ability and type lists mean only eraceList is filled and no ability
                    // commands are queued.
                    int eraceCount = CreateEraceList(Logic.Disable, eraceList, moveCellList, null, null);

                    // 通常チル三つのみ消しを行う
                    if (eraceCount > 0) {
                        slidableInfoList.Add(new SlideInfo(cell, dir, eraceList));
                    }

                    // ドロップスの能力がある場合
                    // 通常チルと能力では消せるかどうかは基本分からない
                    if (abilityEraceCheck && IsMixSlide(cell.drops, destCell.drops)) {
                        slidableInfoList.Add(new SlideInfo(cell, dir, eraceList));
                    }

                    ExecuteReplace(cell, destCell);
                }
            }
            return slidableInfoList;
        }

        /// <summary>
        /// 能力消しの範囲を取得する
        /// </summary>
        public List<Cell> GetAbilityRange(Vector2 position, Drops.Ability ability, Drops.Color color = Drops.Color.None, int exceptGroupId = Logic.Disable)
        {
            List<Cell> resultCellList = new List<Cell>();

            switch(ability) {
            case Drops.Ability.VerticalErase: // たて消し
                // The whole column at position.x.
                for (int y = 0; y < BoardController.maxHeight; y++) {
                    Cell destCell = this.board.GetCell(new Vector2(position.x, (float)y));
                    // 自身の能力は除く
                    if (destCell.position == position) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    if (destCell.IsExistFieldDrops()) {
                        resultCellList.Add(destCell);
                    }
                }
                break;
            case Drops.Ability.HorizonErase: // よこ消し
                // The whole row at position.y.
                for (int x = 0; x < BoardController.maxWidth; x++) {
                    Cell destCell = this.board.GetCell(new Vector2((float)x, position.y));
                    if (destCell.position == position) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    if (destCell.IsExistFieldDrops()) {
                        resultCellList.Add(destCell);
                    }
                }
                break;
            case Drops.Ability.AroundErase: // 花火消し
                // The 3 by 3 block around the piece, so at most 8 cells.
                for (int x = -1; x <= 1; x++) {
                    for (int y = -1; y <= 1; y++) {
                        Cell destCell = this.board.GetCell(new Vector2(position.x + x, position.y + y));
                        if (destCell == null) {
                            continue;
                        }
                        if (destCell.position == position) {
                        continue;
                        }
                        if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                            continue;
                        }
                        if (destCell.IsExistFieldDrops()) {
                            resultCellList.Add(destCell);
                        }                        
                    }
                }
                break;
            case Drops.Ability.GroundAroundErase: // ボム消し
                // A 5 by 5 square centred on the piece; offsets off the board have no cell.
                for (int x = -2; x <= 2; x++) {
                    for (int y = -2; y <= 2; y++) {
                        Cell destCell = this.board.GetCell(new Vector2(position.x + x, position.y + y));
                        if (destCell == null) {
                            continue;
                        }
                        if (destCell.position == position) {
                        continue;
                        }
                        if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                            continue;
                        }
                        if (destCell.IsExistFieldDrops()) {
                            resultCellList.Add(destCell);
                        }
                    }
                }
                break;
            // The column pass and then the row pass. The row pass skips cells already collected.
            case Drops.Ability.CrossErace:
                // たて消し
                for (int y = 0; y < BoardController.maxHeight; y++) {
                    Cell destCell = this.board.GetCell(new Vector2(position.x, (float)y));
                    if (destCell.position == position) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    if (destCell.IsExistFieldDrops()) {
                        resultCellList.Add(destCell);
                    }
                }
                // よこ消し
                for (int x = 0; x < BoardController.maxWidth; x++) {
                    Cell destCell = this.board.GetCell(new Vector2((float)x, position.y));
                    // 自身とかぶるチルは含めない
                    if (destCell.position == position) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    if (destCell.IsExistFieldDrops() && resultCellList.Contains(destCell) == false) {
                        resultCellList.Add(destCell);
                    }
                }
                break;
            // Three full columns (x - 1 to x + 1) and then three full rows (y - 1 to y + 1).
            // Example: at (4, 4) this covers columns 3 to 5 and rows 3 to 5, and the Contains
            // checks keep the shared 3 by 3 block from being added twice.
            case Drops.Ability.GroundCrossErace: // ボムよこたて
                for (int y = 0; y < BoardController.maxHeight; y++) {
                    for (int x = -1; x <= 1; x++) { 
                        Cell destCell = this.board.GetCell(new Vector2(position.x + x, (float)y));
                        if (destCell == null) {
                            continue;
                        }
                        if (destCell.position == position) {
                            continue;
                        }
                        if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                            continue;
                        }
                        if (destCell.IsExistFieldDrops() && resultCellList.Contains(destCell) == false) {
                            resultCellList.Add(destCell);
                        }
                    }
                }
                for (int x = 0; x < BoardController.maxWidth; x++) {
                    for (int y = -1; y <= 1; y++) { 
                        Cell destCell = this.board.GetCell(new Vector2((float)x, position.y + y));
                        if (destCell == null) {
                            continue;
                        }
                        if (destCell.position == position) {
                            continue;
                        }
                        if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                            continue;
                        }
                        if (destCell.IsExistFieldDrops()) {
                            if (resultCellList.Contains(destCell) == false) {
                                resultCellList.Add(destCell);
                            }
                        }
                    }
                }
                break;
            case Drops.Ability.ColorErace:
            case Drops.Ability.AroundColorErace:
            case Drops.Ability.StripeColorErase:
                // ランダムシード値からどのカラーを消すか決める
                if (color == Drops.Color.None) {
                    // The colour comes from board.GetTiledIdRot() cast to Drops.Color.
                    color = (Drops.Color)this.board.GetTiledIdRot();
                }
                // The three colour abilities share this range: every movable cell whose drop has
                // the chosen colour.
                List<Cell> colorFieldList = this.board.GetMovableCellList ();
                foreach (Cell destCell in colorFieldList)
                {
                    if (destCell.position == position) {
                        continue;
                    }
                    if (!destCell.IsExistFieldDrops()) {
                        continue;
                    }
                    if (destCell.drops.color != color) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    resultCellList.Add(destCell);
                }
                break;
            case Drops.Ability.AllErase:
                // Every movable cell with field drops except the piece itself and locked cells.
                List<Cell> allFieldList = this.board.GetMovableCellList ();
                foreach (Cell destCell in allFieldList)
                {
                    if (destCell.position == position) {
                        continue;
                    }
                    if (!destCell.IsExistFieldDrops()) {
                        continue;
                    }
                    if (this.lockController.IsLock (destCell.position, exceptGroupId)) {
                        continue;
                    }
                    resultCellList.Add (destCell);
                }
                break;
            }

            return resultCellList;
        }

        /// <summary>
        /// Scans rows and then columns for runs of three or more unlocked, same-coloured Chain
        /// drops, and resolves them in priority order. Runs of 5 or more give ColorErace, a row run
        /// crossing a column run gives AroundErase, runs of 4 give a line ability, and the
        /// remaining runs of 3 are erased plain. Each stage removes the runs it handles, so later
        /// stages see only what is left. It returns eraceList.Count, which includes any cells the
        /// caller's list already held.
        /// </summary>
        public int CreateEraceList(int exceptGroupId, List<Cell> eraceList, List<Cell> moveCellList = null, List<UpdateOrCreateDropsCommand> updateAbilityList = null, Dictionary<Cell, Drops.Ability> eraceType = null)
        {
            // slideChainList holds horizontal runs (fixed y, x varying). holzChainList below holds
            // vertical runs (fixed x, y varying).
            List<List<Cell>> slideChainList = new List<List<Cell>>();
            for (int y = 0; y < BoardController.maxHeight; y++)
            {
                List<Cell> chainList = new List<Cell>();
                for (int x = 0; x < BoardController.maxWidth; x++)
                {
                    Cell cell = this.board.GetCell(new Vector2((float)x, (float)y));
                    // A locked cell ends the current run and is never added to one.
                    bool isLock = this.lockController.IsLock(cell.position, exceptGroupId);
                    // スライドチェインリスト登録
                    if (!this.IsSameColorDrops(chainList, cell.drops) || isLock == true)
                    {
                        if (chainList.Count >= 3)
                        {
                            if (moveCellList == null || moveCellList.Any(cel => chainList.Contains(cel)))
                            {
                                slideChainList.Add(chainList);
                            }
                            // A fresh list is needed because the kept run is now referenced from
                            // slideChainList. Clearing it would empty the saved run.
                            chainList = null;
                            chainList = new List<Cell>();
                        }
                        else
                        {
                            chainList.Clear();
                        }
                    }

                    // Only cells with field drops of Chain type that are unlocked join a run.
                    if (cell.IsExistFieldDrops() && cell.drops.destructType == Drops.DestructType.Chain && isLock == false)
                    {
                        chainList.Add(cell);
                    }
                }
                // The run that reaches column 10 has no following cell to close it.
                if (chainList.Count >= 3 && (moveCellList == null || moveCellList.Any(cel => chainList.Contains(cel)))) slideChainList.Add(chainList);
            }

            // The same scan down each column, with x fixed.
            List<List<Cell>> holzChainList = new List<List<Cell>>();
            for (int x = 0; x < BoardController.maxWidth; x++)
            {
                List<Cell> chainList = new List<Cell>();
                for (int y = 0; y < BoardController.maxHeight; y++)
                {
                    Cell cell = this.board.GetCell(new Vector2((float)x, (float)y));
                    bool isLock = this.lockController.IsLock(cell.position, exceptGroupId);
                    if (!this.IsSameColorDrops(chainList, cell.drops) || isLock == true)
                    {
                        if (chainList.Count >= 3)
                        {
                            if (moveCellList == null || moveCellList.Any(cel => chainList.Contains(cel)))
                            {
                                holzChainList.Add(chainList);
                            }
                            chainList = null;
                            chainList = new List<Cell>();
                        }
                        else
                        {
                            chainList.Clear();
                        }
                    }

                    if (cell.IsExistFieldDrops() && cell.drops.destructType == Drops.DestructType.Chain && isLock == false)
                    {
                        chainList.Add(cell);
                    }
                }
                if (chainList.Count >= 3 && (moveCellList == null || moveCellList.Any(cel => chainList.Contains(cel)))) holzChainList.Add(chainList);
            }

            // カラー消し能力チェック
            for (int i = slideChainList.Count - 1; i >= 0; i--)
            {
                // 5つ消しチェック
                if (slideChainList[i].Count < 5) {
                    continue;
                }

                // Every cell of a row run of 5 or more is erased. A ColorErace command is queued
                // at the first moved cell in the run. If no moved cell is present, as on a cascade
                // with moveCellList null, the command is queued at the middle cell instead.
                bool registAbilityPoint = false;
                slideChainList[i].ForEach (cell => {
                    eraceList.Add (cell);
                    if (registAbilityPoint == false && moveCellList != null && moveCellList.Contains (cell) && updateAbilityList != null) {
                        registAbilityPoint = true;
                        updateAbilityList.Add (new UpdateOrCreateDropsCommand (cell.position,
                            TiledConfig.Ability2TiledId (Drops.Ability.ColorErace, cell.drops.color)));
                    }
                    if (eraceType != null && !eraceType.ContainsKey(cell)) {
                        eraceType[cell] = Drops.Ability.ColorErace;
                    }
                });
                if (registAbilityPoint == false && updateAbilityList != null) {
                    // Middle index is Count / 2: index 2 for a run of 5 and index 3 for a run of
                    // 6.
                    Cell cell = slideChainList[i][slideChainList[i].Count / 2];
                    updateAbilityList.Add (new UpdateOrCreateDropsCommand (cell.position,
                        TiledConfig.Ability2TiledId (Drops.Ability.ColorErace, cell.drops.color)));
                }
                // Removing at i does not disturb unvisited runs, because the loop runs from the
                // end.
                slideChainList.RemoveAt(i);
            }

            // Column runs of 5 or more add only the cells not yet listed. A column sharing a cell
            // with an erased row run queues no command. Otherwise the command goes to the first
            // moved cell, with no middle-cell fallback as rows have.
            for (int i = holzChainList.Count - 1; i >= 0; i--) {
                if (holzChainList[i].Count < 5) {
                    continue;
                }
                bool exist = false;
                holzChainList[i].ForEach (cell => {
                    if (eraceList.Contains(cell) == false) {
                        eraceList.Add(cell);
                        if (eraceType != null && !eraceType.ContainsKey(cell)) {
                            eraceType[cell] = Drops.Ability.ColorErace;
                        }
                    } else {
                        exist = true;
                    }
                });
                if (exist == false && moveCellList != null && updateAbilityList != null) {
                    foreach (Cell cell in holzChainList[i]) {
                        if (moveCellList.Contains(cell)) {
                            updateAbilityList.Add (new UpdateOrCreateDropsCommand (cell.position,
                                TiledConfig.Ability2TiledId (Drops.Ability.ColorErace, cell.drops.color)));
                            break;
                        }
                    }
                }
                holzChainList.RemoveAt(i);
            }

            // 花火消し能力チェック
            for (int i = slideChainList.Count - 1; i >= 0; i--)
            {
                // Pairs each remaining row run with the first column run that shares a cell. An
                // AroundErase command is queued at the shared cell, and both runs are erased and
                // removed. Example: row run (2..4, 5) and column run (3, 4..6) share (3, 5),
                // giving five erased cells.
                bool outerLoopBreak = false;
                foreach (Cell cell in slideChainList[i])
                {
                    for (int j = holzChainList.Count - 1; j >= 0; j--)
                    {
                        if (holzChainList[j].Contains(cell) == false)
                        {
                            continue;
                        }
                        
                        // 花火消しとして、消
                        if (updateAbilityList != null) {
                            updateAbilityList.Add(new UpdateOrCreateDropsCommand(cell.position,
                                TiledConfig.Ability2TiledId(Drops.Ability.AroundErase, cell.drops.color)));
                        }

                        // ドロップスをリストに追加
                        foreach (Cell destCell in slideChainList[i])
                        {
                            if (eraceList.Contains(destCell))
                            {
                                continue;
                            }
                            eraceList.Add(destCell);
                            if (eraceType != null && !eraceType.ContainsKey(destCell)) {
                                eraceType[destCell] = Drops.Ability.AroundErase;
                            }
                        }
                        foreach (Cell destCell in holzChainList[j])
                        {
                            if (eraceList.Contains(destCell))
                            {
                                continue;
                            }
                            eraceList.Add(destCell);
                            if (eraceType != null && !eraceType.ContainsKey(destCell)) {
                                eraceType[destCell] = Drops.Ability.AroundErase;
                            }
                        }

                        // チェイン消しリストから削除
                        slideChainList.RemoveAt(i);
                        holzChainList.RemoveAt(j);

                        // Both loops stop right after the removals, so the foreach never continues
                        // over the row run that was just removed.
                        outerLoopBreak = true;
                        break;
                    }
                    if (outerLoopBreak)
                    {
                        break;
                    }
                }
            }

            // たて消し能力チェック
            for (int i = slideChainList.Count - 1; i >= 0; i--)
            {
                // 4つ消しのみ処理
                if (slideChainList[i].Count < 4)
                {
                    continue;
                }

                // Remaining row runs of 4 or more are exactly 4, since longer ones were removed
                // earlier. Their new cells are typed HorizonErase, and a VerticalErase command is
                // queued at the first moved cell that was newly added; with no such cell no
                // command is queued.
                bool registAbilityPoint = false;
                foreach (Cell cell in slideChainList[i])
                {
                    if (eraceList.Contains(cell))
                    {
                        continue;
                    }
                    eraceList.Add(cell);
                    if (eraceType != null && !eraceType.ContainsKey(cell)) {
                        eraceType[cell] = Drops.Ability.HorizonErase;
                    }

                    if (registAbilityPoint == false && updateAbilityList != null && moveCellList != null && moveCellList.Contains(cell))
                    {
                        updateAbilityList.Add(new UpdateOrCreateDropsCommand(cell.position,
                            TiledConfig.Ability2TiledId(Drops.Ability.VerticalErase, cell.drops.color)));
                        registAbilityPoint = true;
                    }
                }
                slideChainList.RemoveAt(i);
            }

            // よこ消し能力チェック
            for (int i = holzChainList.Count - 1; i >= 0; i--)
            {
                // 4つ消しのみ処理
                if (holzChainList[i].Count < 4)
                {
                    continue;
                }

                // Remaining column runs of 4 are typed VerticalErase, and a HorizonErase command
                // is queued at the first newly added moved cell.
                bool registAbilityPoint = false;
                foreach (Cell cell in holzChainList[i])
                {
                    if (eraceList.Contains(cell))
                    {
                        continue;
                    }
                    eraceList.Add(cell);
                    if (eraceType != null && !eraceType.ContainsKey(cell)) {
                        eraceType[cell] = Drops.Ability.VerticalErase;
                    }

                    if (registAbilityPoint == false && updateAbilityList != null && moveCellList != null && moveCellList.Contains(cell))
                    {
                        updateAbilityList.Add(new UpdateOrCreateDropsCommand(cell.position,
                            TiledConfig.Ability2TiledId(Drops.Ability.HorizonErase, cell.drops.color)));
                        registAbilityPoint = true;
                    }
                }
                holzChainList.RemoveAt(i);
            }

            // スライド消し
            for (int i = slideChainList.Count - 1; i >= 0; i--) {
                // Whatever row runs are left have exactly 3 cells. They are erased with type None
                // and queue no command.
                foreach (Cell cell in slideChainList[i]) {
                    if (eraceList.Contains(cell)) {
                        continue;
                    }
                    eraceList.Add(cell);
                    if (eraceType != null && !eraceType.ContainsKey(cell)) {
                        eraceType[cell] = Drops.Ability.None;
                    }
                }
                slideChainList.RemoveAt(i);
            }
            // 縦方向消し
            for (int i = holzChainList.Count - 1; i >= 0; i--) {
                // The same for the remaining 3-cell column runs.
                foreach (Cell cell in holzChainList[i]) {
                    if (eraceList.Contains(cell)) {
                        continue;
                    }
                    eraceList.Add(cell);
                    if (eraceType != null && !eraceType.ContainsKey(cell)) {
                        eraceType[cell] = Drops.Ability.None;
                    }
                }
                holzChainList.RemoveAt(i);
            }

            return eraceList.Count;
        }

        /// <summary>
        /// 落下アイテムの処理
        /// コインは落下して消える処理
        /// </summary>
        public void CheckItemDropped(int groupId, List<Cell> eraceList, Dictionary<Cell, Drops.Ability> deleteTypeDict)
        {
            // Each fall cell holding FallOut-type drops whose cell in the Down direction is a
            // FallOut cell is added to eraceList, and its type is set to DropOut. deleteTypeDict
            // must not be null, and an existing entry for the cell is overwritten.
            foreach (Cell cell in this.board.fallCellList)
            {
                Drops drops = cell.drops;
                if (drops == null) {
                    continue;
                }
                if (drops.destructType != Drops.DestructType.FallOut) {
                    continue;
                }
                Cell destCell = this.board.GetCell(cell.position + MathUtil.Dir.Dir2Vector2(MathUtil.Dir.Direction.Down));
                if (destCell == null) {
                    continue;
                }
                if (destCell.type != Cell.CellType.FallOut) {
                    continue;
                }
                eraceList.Add (cell);
                deleteTypeDict[cell] = Drops.Ability.DropOut;
            }
        }

        /// <summary>
        /// ドロップスのスライド + スライドでの結果
        ///   込み合わせの結果、能力として残ったもの
        /// </summary>
        public Drops.Ability GetSlideAbility(Drops srcDrops, Drops destDrops)
        {
            // The checks run in priority order, so every ColorErace pairing is settled before the
            // others. Traced: ColorErace + ColorErace gives AllErase; ColorErace + None gives
            // ColorErace; AroundErase + HorizonErase gives GroundCrossErace; VerticalErase +
            // VerticalErase gives CrossErace; any pair with no rule, including one side None,
            // gives None.
            if (srcDrops.ability == Drops.Ability.ColorErace &&
                destDrops.ability == Drops.Ability.ColorErace) {
                return Drops.Ability.AllErase;
            }
            if ((srcDrops.ability == Drops.Ability.ColorErace &&
                destDrops.ability == Drops.Ability.AroundErase) ||
                (srcDrops.ability == Drops.Ability.AroundErase &&
                destDrops.ability == Drops.Ability.ColorErace)) {
                return Drops.Ability.AroundColorErace;
            }
            if ((srcDrops.ability == Drops.Ability.ColorErace &&
                destDrops.ability == Drops.Ability.VerticalErase) ||
                (srcDrops.ability == Drops.Ability.ColorErace &&
                destDrops.ability == Drops.Ability.HorizonErase) ||
                (srcDrops.ability == Drops.Ability.VerticalErase &&
                destDrops.ability == Drops.Ability.ColorErace) ||
                (srcDrops.ability == Drops.Ability.HorizonErase &&
                destDrops.ability == Drops.Ability.ColorErace)) {
                return Drops.Ability.StripeColorErase;
            }
            if (srcDrops.ability == Drops.Ability.ColorErace ||
                destDrops.ability == Drops.Ability.ColorErace) {
                return Drops.Ability.ColorErace;
            }
            if (srcDrops.ability == Drops.Ability.AroundErase &&
                destDrops.ability == Drops.Ability.AroundErase) {
                return Drops.Ability.AroundErase;
            }
            if ((srcDrops.ability == Drops.Ability.VerticalErase &&
                destDrops.ability == Drops.Ability.AroundErase) ||
                (srcDrops.ability == Drops.Ability.HorizonErase &&
                destDrops.ability == Drops.Ability.AroundErase) ||
                (srcDrops.ability == Drops.Ability.AroundErase &&
                destDrops.ability == Drops.Ability.VerticalErase) ||
                (srcDrops.ability == Drops.Ability.AroundErase &&
                destDrops.ability == Drops.Ability.HorizonErase)) {
                return Drops.Ability.GroundCrossErace;
            }
            if ((srcDrops.ability == Drops.Ability.VerticalErase &&
                destDrops.ability == Drops.Ability.HorizonErase) ||
                (srcDrops.ability == Drops.Ability.VerticalErase &&
                destDrops.ability == Drops.Ability.VerticalErase) ||
                (srcDrops.ability == Drops.Ability.HorizonErase &&
                destDrops.ability == Drops.Ability.VerticalErase) ||
                (srcDrops.ability == Drops.Ability.HorizonErase &&
                destDrops.ability == Drops.Ability.HorizonErase)) {
                return Drops.Ability.CrossErace;
            }
            return Drops.Ability.None;
        }

        /// <summary>
        /// An empty run accepts any Chain drop whose colour is not None. A non-empty run also needs
        /// the colour of its first cell's drop, so that first cell must still hold drops.
        /// </summary>
        private bool IsSameColorDrops(List<Cell> dropsList, Drops target)
        {
            if (target == null)
            {
                return false;
            }
            if (target.color == Drops.Color.None)
            {
                return false;
            }

            if (dropsList.Count > 0 && dropsList[0].drops.color != target.color)
            {
                return false;
            }

            if (target.destructType != Drops.DestructType.Chain)
            {
                return false;
            }

            return true;
        }
    }
}
