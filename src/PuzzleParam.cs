/*
 * Holds one stage's rules and running progress, read from the "cell" layer properties of a Tiled
 * map: the move or time limit, the clear condition with star score thresholds, per-color remaining
 * counters and per-color droprot values. The constructor fills every field. After that, the
 * property setters and DecRestColors push each change to the public callbacks, so listeners can
 * track remaining moves or time, score, stars and color counters. AddPoint is the only way to
 * raise score and stars.
 */
using System.Collections.Generic;

public class PuzzleParam
{
	public enum LimitType
	{
		Move,
		Time,
	}
	public enum ClearType
	{
		Score,
		Jelly,
		ItemDrop,
		Counter,
        Gumi,
        Cake,
        Heart
	}

    public int stageIndex;
	public LimitType limitType { get; private set; }
	public int maxMoveCount { get; private set; }
	public int timeLimit { get; private set; }
	int _restMoveCount;
	float _restTime;
	public int restMoveCount
	{
		get { return _restMoveCount; }
		// Every assignment, including the first one in SetLimitParam, fires onDecLimitValue;
		// during construction the handler is still the empty default, so a listener attached
		// afterwards doesn't receive the starting value.
		set { _restMoveCount = value; onDecLimitValue(_restMoveCount); }
	}
	public float restTime
	{
		get { return _restTime; }
		// The callback gets the time truncated toward zero, so 12.7 gives 12.
		set { _restTime = value; onDecLimitValue((int)_restTime); }
	}
	public System.Action<int> onDecLimitValue = (a) => { };
	/// <summary>
	/// Returns whichever limit is in use, with time truncated the same way.
	/// </summary>
	public int RestMove()
	{
		return limitType == LimitType.Move
			? restMoveCount
			: (int)restTime;
	}
	public ClearType clearType;
	int _totalPoint;
	int _currentStar;
	public int totalPoint
	{
		get { return _totalPoint; }
		private set { _totalPoint = value ; onAddScore(_totalPoint); }
	}
	public System.Action<int> onAddScore = (a) => { };
	public int currentStar
	{
		get { return _currentStar; }
		private set { _currentStar = value; onAddStar(_currentStar); }
	}
	public System.Action<int> onAddStar = (a) => { };
	/// <summary>
	/// Target and remaining amount of the clear goal: for ItemDrop both come from the itemdrop
	/// property, and for Counter restValue is the sum of the color counters.
	/// </summary>
	public int value;
	public int restValue;
	public float bonusValue = 1.0f;
	public Dictionary<int, int> dropRotDict = new Dictionary<int, int>();
	/// <summary>
	/// One counter for each Drops.Color value, indexed by the color's enum number.
	/// </summary>
	int[] _restColors = new int[(int)Client.Game.Controller.Puzzle.Drops.Color.Max];
	public System.Action<int, int> onDecRestColor = (a, b) => { };
	public List<int> clearPointList = new List<int>();
	public int GetRestColors(int color)
	{
		return _restColors[color];
	}
	public void DecRestColors(int color)
	{
		// Stops at zero and fires no callback there, so a counter never goes negative.
		if (_restColors[color] <= 0)
		{
			return;
		}
		_restColors[color]--;
		onDecRestColor(color, _restColors[color]);
	}
	

	public PuzzleParam(Client.Framework.Tiled.TiledData tiled)
	{
		// スコアパラメータ設定
		var score1 = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.score1.ToString()));
		var score2 = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.score2.ToString()));
		var score3 = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.score3.ToString()));
		// 制限パラメータ設定
		var move = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.move.ToString()));
		var time = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.time.ToString()));
		// A non-zero move wins: move 0 with time 60 gives a 60-second time limit.
		var stepTimeOrMovement = move != 0 ? move : time;
		// クリアパラメータ設定
		var jelly = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.jelly.ToString()));
		var itemdrop = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.itemdrop.ToString()));
		// 設定クリアデータを読み込ませる為にクリアパラメータ設定を先に行う.
		var clearType = ClearType.Score;
		// The priority is jelly, then itemdrop, then color counters, with Score as the fallback.
		if (jelly != 0)
		{
			clearType = ClearType.Jelly;
		}
		else if (itemdrop != 0)
		{
			clearType = ClearType.ItemDrop;
		}
		else
		{
			// The list follows the color enum's order, so colors[i] is the key for color i; the
			// loop starts at Red, so earlier entries are never read.
			var colors = new List<Client.TiledConfig.ParamKey>()
			{
				Client.TiledConfig.ParamKey.clear_none,
				Client.TiledConfig.ParamKey.clear_red,
				Client.TiledConfig.ParamKey.clear_green,
				Client.TiledConfig.ParamKey.clear_blue,
				Client.TiledConfig.ParamKey.clear_yellow,
				Client.TiledConfig.ParamKey.clear_orange,
				Client.TiledConfig.ParamKey.clear_purple,
			};
			for (var i = (int)Client.Game.Controller.Puzzle.Drops.Color.Red; i < (int)Client.Game.Controller.Puzzle.Drops.Color.Max; ++i)
			{
				var color = colors[i];
				var param = tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), color.ToString());
				if(string.IsNullOrEmpty(param))
				{
					continue;
				}
				var counter = int.Parse(param);
				_restColors[i] = counter;
				restValue += counter;
				// Any positive counter makes this a Counter stage, and restValue keeps the total
				// across all colors.
				if(restValue > 0)
				{
					clearType = ClearType.Counter;
				}
			}
		}

		SetLimitParam((move != 0 ? LimitType.Move : LimitType.Time), stepTimeOrMovement);
		// Three thresholds, one per star, in the order the stars are earned.
		SetClearParam(clearType, new List<int>() { score1, score2, score3 }, itemdrop);

		// ひねり
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Red] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_red.ToString()));
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Green] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_green.ToString()));
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Blue] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_blue.ToString()));
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Yellow] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_yellow.ToString()));
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Orange] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_orange.ToString()));
		dropRotDict[(int)Client.Game.Controller.Puzzle.Drops.Color.Purple] = int.Parse(tiled.GetLayerPropertyString(Client.TiledConfig.LayerName.cell.ToString(), Client.TiledConfig.ParamKey.droprot_purple.ToString()));
	}

	public void SetLimitParam(LimitType limitType, int param)
	{
		this.limitType = limitType;
		if (limitType == LimitType.Move)
		{
			maxMoveCount = param;
			restMoveCount = param;
		}
		else
		{
			timeLimit = param;
			restTime = param;
		}
	}

	public void SetClearParam(ClearType clearType, List<int> clearPointList, int value)
	{
		this.clearType = clearType;
		this.clearPointList = clearPointList;
		if (clearType == ClearType.ItemDrop)
		{
			this.value = value;
			restValue = value;
		}
	}

	// 戻り値 : スターが増えたか.
	public bool AddPoint(int addPoint)
	{
		totalPoint += addPoint;
		// At most one star is awarded per call. With thresholds [1000, 3000, 5000] and 0 points,
		// AddPoint(3500) raises the star count to 1 and returns true; the second star waits for
		// the next call even though 3000 is already passed.
		if (currentStar < clearPointList.Count && clearPointList[currentStar] <= totalPoint)
		{
			currentStar++;
			return true;
		}
		return false;
	}
}
