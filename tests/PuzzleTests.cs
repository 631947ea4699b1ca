using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Game.Controller.Puzzle;
using Client.Game.Controller.Puzzle.Commands;
using Client.Game.Puzzle;
using Client.Game.Scene;
using Client.Game.View.Puzzle;
using Headless;
using UnityEngine;
using Xunit;
using Cell = Client.Game.Controller.Puzzle.Cell;
using Color = Client.Game.Controller.Puzzle.Drops.Color;
using Ability = Client.Game.Controller.Puzzle.Drops.Ability;

namespace Game.Tests
{
	/// <summary>The match-3 engine as PuzzleScene plays it: the controllers, the view and the frame loop.</summary>
	public class PuzzleTests : SceneTest
	{
		const string Stage1 = "Texts/Tiled/Puzzle/puzzle1", Stage2 = "Texts/Tiled/Puzzle/puzzle2";
		const int Right = 1, Down = 2, Left = 3;
		PuzzleController pc;
		PuzzleViewController view;
		PuzzleContainer container;
		string stage;

		public PuzzleTests()
		{
			Engine.SceneBuilt += (scene, root) => Set(root.GetComponent<PuzzleScene>(), "stageName", stage);
		}

		/// <summary>The scene loaded as the player loads it, playing the stage; its board built and shown.</summary>
		void Start(string stage)
		{
			Random.InitState(7);
			this.stage = stage;
			Load("PuzzleScene");
			pc = Object.FindObjectOfType<PuzzleController>();
			view = Object.FindObjectOfType<PuzzleViewController>();
			container = pc.puzzleContainer;
			Settle();
		}

		/// <summary>The finger put on the piece at (x, y) (its pointer-down, as the player's tap gives it) and moved by (dx, dy) on the screen.</summary>
		void Swipe(int x, int y, float dx, float dy)
		{
			Assert.True(HostUI.Tap(container.GetDrops(At(x, y).uniqId).gameObject));
			HostInput.Drag(320, 568, 320 + dx, 568 + dy);
			while (HostInput.Pending) Engine.Frame();
			HostInput.Release();
			Engine.Frames(2);
		}

		RootCommand[] Roots => new[] { pc.commandController.intervalCommandRoot, pc.commandController.slideCommandRoot, pc.commandController.eraceCommandRoot, pc.commandController.fallCommandRoot };

		/// <summary>Frames until every command is shown and nothing is left to fall; the view then matches the board.</summary>
		void Settle()
		{
			for (int i = 0; i < 3000 && (Roots.Any(r => r.ChildCount() > 0) || pc.logic.IsFreeSpace()); i++)
				Engine.Frame();
			Assert.All(Roots, r => Assert.Equal(0, r.ChildCount()));
			Assert.Empty(pc.commandController.commandDict);
			foreach (var cell in Field)
			{
				Assert.NotNull(cell.drops);
				var shown = container.GetDrops(cell.drops.uniqId);
				Assert.Equal(cell.drops.tiledId, shown.tiledId);
				Assert.Equal(PuzzleContainer.Cell2Position(cell.position), shown.cachedTransform.localPosition);
			}
		}

		IEnumerable<Cell> Field => pc.board.GetMovableCellList().Where(c => c.IsNormalField());
		Drops At(int x, int y) => pc.board.GetCell(new Vector2(x, y)).drops;
		int Matches() => pc.logic.CreateEraceList(-1, new List<Cell>());

		/// <summary>Turns the piece at (x, y) into a tile, on the board and on screen.</summary>
		void Paint(int x, int y, int tiledId)
		{
			var drops = pc.logic.ExecuteUpdateOrCreateDrops(new Vector2(x, y), tiledId);
			pc.commandController.UpdateOrCreateDrops(drops.position, tiledId, drops.uniqId, pc.commandController.intervalCommandRoot);
		}

		/// <summary>Four colours laid so that no swap makes a line; orange and purple are left for the shapes.</summary>
		void Stuck()
		{
			foreach (var cell in Field.ToList())
				Paint((int)cell.position.x, (int)cell.position.y, ((int)cell.position.x + 2 * ((int)cell.position.y % 2)) % 4 + 1);
		}

		void Shape(int tiledId, params (int x, int y)[] cells)
		{
			Stuck();
			foreach (var (x, y) in cells) Paint(x, y, tiledId);
			Settle();
		}

		[Fact]
		public void StageIsBuiltFromTheTiledFile()
		{
			Start(Stage1);
			var param = pc.puzzleParam;
			Assert.Equal((PuzzleParam.LimitType.Move, 20, PuzzleParam.ClearType.Score), (param.limitType, param.RestMove(), param.clearType));
			Assert.Equal(new[] { 1000, 3000, 6000 }, param.clearPointList);
			Assert.Equal(49, Field.Count());
			Assert.Equal(0, Matches());
			Assert.False(pc.IsClear());

			Start(Stage2);
			Assert.Equal(PuzzleParam.ClearType.Jelly, pc.puzzleParam.clearType);
			Assert.Equal(5, pc.logic.GetJellyCount());
			Assert.Equal(2, pc.board.GetCell(new Vector2(5, 8)).JellyLevel());
		}

		/// <summary>A field over the whole 11 by 11 board, each cell holding the piece that tiledId gives it (no line of three unless placed), and its logic.</summary>
		static (BoardController board, Logic logic) FullBoard(System.Func<int, int, int> tiledId = null)
		{
			var board = new BoardController();
			board.Initialize();
			board.CreateCell(Enumerable.Repeat(1, BoardController.maxIndex).ToList());
			for (int x = 0; x < 11; x++)
				for (int y = 0; y < 11; y++)
					board.CreateDrops(new Vector2(x, y), tiledId?.Invoke(x, y) ?? (x + 2 * (y % 2)) % 4 + 1);
			var commands = new CommandController();
			var locks = new LockController();
			commands.Initialize(board, locks);
			locks.Initialize(board, commands, null);
			var logic = new Logic();
			logic.Initialize(board, locks);
			return (board, logic);
		}

		[Fact]
		public void RunsReachingTheLastColumnAndRowMatch()
		{
			var edge = new[] { (8, 0), (9, 0), (10, 0), (0, 8), (0, 9), (0, 10) };
			var (_, logic) = FullBoard((x, y) => edge.Contains((x, y)) ? 6 : (x + 2 * (y % 2)) % 4 + 1);
			Assert.Equal(6, logic.CreateEraceList(Logic.Disable, new List<Cell>()));
		}

		[Fact]
		public void AbilitiesFiredOnTheBoardEdgeReachOnlyTheBoard()
		{
			var (_, logic) = FullBoard();
			Vector2[] Range(int x, int y, Ability ability) => logic.GetAbilityRange(new Vector2(x, y), ability).Select(c => c.position).ToArray();
			// a bomb in the corner and on the left edge: the cells around it on the board, none from the right edge
			Assert.Equal(3, Range(0, 0, Ability.AroundErase).Length);
			Assert.Equal(5, Range(0, 5, Ability.AroundErase).Length);
			Assert.All(Range(0, 5, Ability.AroundErase), p => Assert.True(p.x <= 1));
			// two bombs in the far corner: the 3 by 3 of the 5 by 5 that is on the board
			Assert.Equal(8, Range(10, 10, Ability.GroundAroundErase).Length);
			// a bomb and a stripe from the first column: columns 0 and 1 and rows 4 to 6
			Assert.Equal(22 + 33 - 6 - 1, Range(0, 5, Ability.GroundCrossErace).Length);
		}

		[Fact]
		public void AnEmptyCellInTheFirstColumnTakesThePieceDiagonallyAboveIt()
		{
			var (board, logic) = FullBoard();
			// the corner's piece under a glass box and (0,1) emptied: nothing falls straight into (0,1), so it may take (1,0)'s piece sideways
			board.CreateBlock(new Vector2(0, 0), 3);
			board.EracePiece(board.GetCell(new Vector2(0, 1)).drops);
			logic.UpdateSideLock(board.sideUnLockList);
			Assert.Contains(board.GetCell(new Vector2(0, 1)), board.sideUnLockList);
			Assert.True(logic.IsFreeSpace());
		}

		[Fact]
		public void SwapClearsARunOrIsUndone()
		{
			Start(Stage1);
			Shape(6, (2, 5), (3, 5), (4, 4));
			Assert.True(pc.IsSlidable(new Vector2(4, 4), Down));
			Assert.Equal(3, pc.ExecuteSlide(new Vector2(4, 4), Down));
			Assert.Equal(19, pc.puzzleParam.restMoveCount);
			Assert.True(pc.IsLockCell(new Vector2(3, 5)));
			Settle();
			Assert.True(pc.puzzleParam.totalPoint >= 90);
			Assert.Equal(0, Matches());

			Stuck();
			Settle();
			var before = Field.Select(c => c.drops.tiledId).ToList();
			Assert.Equal(0, pc.ExecuteSlide(new Vector2(4, 4), Right));
			Assert.Equal(19, pc.puzzleParam.restMoveCount);
			Settle();
			Assert.Equal(before, Field.Select(c => c.drops.tiledId).ToList());
		}

		[Fact]
		public void ASwipeOnAPieceSlidesIt()
		{
			Start(Stage1);
			Tap("okButton");
			Engine.Seconds(0.5f);
			Shape(6, (2, 5), (3, 5), (4, 4));
			var before = Field.Select(c => c.drops.uniqId).ToList();
			Engine.TakeLog();
			// the right-hand piece swiped right, off the board: not taken
			Swipe(8, 5, 100, 0);
			Settle();
			Assert.Equal(before, Field.Select(c => c.drops.uniqId).ToList());
			Assert.DoesNotContain(Engine.TakeLog(), l => l.StartsWith("[Exception]"));

			Swipe(4, 4, 0, -100);
			Assert.Equal(19, pc.puzzleParam.restMoveCount);
			Settle();
			Assert.True(pc.puzzleParam.totalPoint >= 90);
			Assert.Equal(0, Matches());
		}

		[Fact]
		public void TheLastMoveEndsThePlay()
		{
			Start(Stage1);
			Tap("okButton");
			Engine.Seconds(0.5f);
			pc.puzzleParam.restMoveCount = 1;
			Shape(6, (2, 5), (3, 5), (4, 4));
			Swipe(4, 4, 0, -100);
			Settle();
			Engine.Frames(10);
			Assert.Single(Engine.TakeLog(), l => l == "PuzzleScene: game over");
			Shape(6, (2, 5), (3, 5), (4, 4));
			// swipes are no longer taken
			Swipe(4, 4, 0, -100);
			Assert.Equal(6, At(4, 4).tiledId);
		}

		[Fact]
		public void LongRunsAndCrossingsMakeSpecialPieces()
		{
			Start(Stage1);
			// a row of 4 gives a vertical stripe, a column of 4 a horizontal one, 5 a rainbow, an L a bomb; each at the moved cell
			var cases = new (Ability ability, int erased, (int x, int y)[] cells, int dir)[]
			{
				(Ability.VerticalErase, 4, new[] { (2, 5), (3, 5), (5, 5), (4, 4) }, Down),
				(Ability.HorizonErase, 4, new[] { (4, 2), (4, 3), (4, 5), (3, 4) }, Right),
				(Ability.ColorErace, 5, new[] { (2, 5), (3, 5), (5, 5), (6, 5), (4, 4) }, Down),
				(Ability.AroundErase, 5, new[] { (2, 5), (3, 5), (4, 6), (4, 7), (4, 4) }, Down),
			};
			foreach (var (ability, erased, cells, dir) in cases)
			{
				Shape(6, cells);
				var moved = new Vector2(cells.Last().x, cells.Last().y);
				Assert.Equal(erased, pc.ExecuteSlide(moved, dir));
				var made = ability == Ability.HorizonErase ? At(4, 4) : At(4, 5);
				Assert.Equal(ability, made.ability);
				Assert.Equal(TiledConfig.Ability2TiledId(ability, Color.Purple), made.tiledId);
				Settle();
			}
		}

		[Fact]
		public void SwappedSpecialPiecesCombine()
		{
			Start(Stage1);
			// two stripes clear the row and the column through the target
			Stuck();
			Paint(4, 5, TiledConfig.Ability2TiledId(Ability.HorizonErase, Color.Purple));
			Paint(5, 5, TiledConfig.Ability2TiledId(Ability.VerticalErase, Color.Orange));
			Settle();
			pc.ExecuteSlide(new Vector2(4, 5), Right);
			Assert.All(Field.Where(c => c.position.x == 5 || c.position.y == 5), c => Assert.Null(c.drops));
			Settle();

			// a rainbow and a plain piece clear that colour
			Stuck();
			Paint(4, 5, TiledConfig.Ability2TiledId(Ability.ColorErace, Color.None));
			Settle();
			var color = At(5, 5).color;
			pc.ExecuteSlide(new Vector2(4, 5), Right);
			Assert.DoesNotContain(Field, c => c.drops != null && c.drops.color == color);
			Settle();

			// a rainbow and a bomb turn that colour into bombs, which all go off
			Stuck();
			Paint(4, 5, TiledConfig.Ability2TiledId(Ability.ColorErace, Color.None));
			Paint(5, 5, TiledConfig.Ability2TiledId(Ability.AroundErase, Color.Red));
			Settle();
			pc.ExecuteSlide(new Vector2(4, 5), Right);
			Assert.DoesNotContain(Field, c => c.drops != null && c.drops.color == Color.Red);
			Settle();

			// two bombs clear the 5x5 square around the target
			Stuck();
			Paint(4, 5, TiledConfig.Ability2TiledId(Ability.AroundErase, Color.Purple));
			Paint(5, 5, TiledConfig.Ability2TiledId(Ability.AroundErase, Color.Orange));
			Settle();
			pc.ExecuteSlide(new Vector2(4, 5), Right);
			Assert.All(Field.Where(c => Mathf.Abs(c.position.x - 5) <= 2 && Mathf.Abs(c.position.y - 5) <= 2), c => Assert.Null(c.drops));
			Settle();
		}

		[Fact]
		public void ClearAndGameOver()
		{
			Start(Stage2);
			// a run of 5 over the jelly row: four jellies go, the double one drops a level under the new rainbow
			Shape(6, (3, 8), (4, 8), (6, 8), (7, 8), (5, 7));
			Assert.Equal(5, pc.ExecuteSlide(new Vector2(5, 7), Down));
			Settle();
			Assert.Equal(1, pc.logic.GetJellyCount());
			Assert.True(pc.puzzleParam.totalPoint >= pc.puzzleParam.clearPointList[0]);
			Assert.False(pc.IsClear());
			pc.ExecuteSlide(new Vector2(5, 8), Left);
			Settle();
			Assert.Equal(0, pc.logic.GetJellyCount());
			Assert.True(pc.IsClear());

			pc.puzzleParam.restMoveCount = 1;
			Shape(6, (2, 5), (3, 5), (4, 4));
			pc.ExecuteSlide(new Vector2(4, 4), Down);
			Assert.Equal(0, pc.puzzleParam.RestMove());
			Assert.False(pc.IsGameOver());
			Settle();
			Assert.True(pc.IsGameOver());
		}

		[Fact]
		public void ShuffleWhenStuck()
		{
			Start(Stage1);
			Stuck();
			Settle();
			Assert.Empty(pc.logic.GetSlidableList(false));
			Assert.True(pc.Shaffle() > 0);
			Settle();
			Assert.NotEmpty(pc.logic.GetSlidableList(false));
			Assert.Equal(0, Matches());
		}

		[Fact]
		public void AIPicksTheBestScoringSlide()
		{
			Start(Stage1);
			PlayerPrefs.SetInt("PuzzleDebugCalcAI", 1);
			// a run of 3 in purple and a run of 4 in orange: the 4 scores more
			Shape(6, (2, 3), (3, 3), (4, 2));
			Paint(2, 7, 5); Paint(3, 7, 5); Paint(5, 7, 5); Paint(4, 8, 5);
			Settle();
			var ai = new GameObject("AI").AddComponent<AIController>();
			ai.Initialize(pc.board, container, pc.puzzleParam);
			var best = ai.Think(pc.board);
			var pair = new[] { best.cell.position, best.cell.position + Client.Game.MathUtil.Dir.Dir2Vector2(best.dir) };
			Assert.Contains(new Vector2(4, 8), pair);
			Assert.Contains(new Vector2(4, 7), pair);
			Assert.Equal(5, At(4, 8).tiledId);
		}
	}
}
